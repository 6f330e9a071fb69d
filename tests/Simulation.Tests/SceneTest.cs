/*
 * Base for the scene tests: resets the simulated scene before each test, collects log messages
 * into logs until disposed, and offers helpers to make components, set non-public fields and read
 * line positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Each test starts on an empty scene and can read what was logged.</summary>
public abstract class SceneTest : IDisposable
{
    protected readonly List<string> logs = new List<string>();

    protected SceneTest()
    {
        SceneRunner.Reset();
        Application.logMessageReceived += OnLog;
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        // The lock keeps concurrent log callbacks from adding to the list at the same time.
        lock (logs)
        {
            logs.Add(condition);
        }
    }

    public void Dispose()
    {
        // Without unsubscribing, later tests would keep adding to this instance's list.
        Application.logMessageReceived -= OnLog;
    }

    protected static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        if (parent != null)
        {
            // worldPositionStays false keeps the new object's zero local pose relative to the
            // parent.
            go.transform.SetParent(parent, false);
        }
        return go.AddComponent<T>();
    }

    /// <summary>Sets a serialized private field, as the inspector would.</summary>
    protected static void Set(object target, string field, object value)
    {
        // GetField returns null for an unknown name, so a misspelt field ends in a
        // NullReferenceException.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    protected static Vector3[] Positions(LineRenderer line)
    {
        var points = new Vector3[line.positionCount];
        line.GetPositions(points);
        return points;
    }

    protected static Transform Point(float x, float y, float z, string name = "point")
    {
        var t = new GameObject(name).transform;
        t.position = new Vector3(x, y, z);
        return t;
    }
}
