/*
 * Moves the car between its starting pose and an APA spot, and switches views through named
 * callbacks on SingletonManager. Start turns on every mask object and stores the car's pose.
 * ResetScene restores that pose, and LoadAPAMap moves only the position, keeping the current
 * rotation. Each name must already be attached as a parameterless method, or the call only logs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResetGame : MonoBehaviour
{
    public Transform car;
    private Vector3 carPostion;
    private Quaternion carRoation;
    public List<GameObject> gameObjectsMasks;
    [Header("APA map")]
    public Transform apaPosition;
    void Start()
    {
        OnEnableMask();
        // Captured after the masks are enabled, so a later reset returns the car to its pose at
        // scene start.
        carPostion = car.position;
        carRoation = car.rotation;
    }

    public void ResetScene()
    {
        car.position = carPostion;
        car.rotation = carRoation;
        MonoBehaviourSingleton<SingletonManager>.Instance.InvokeMethod("CloseAPA");
        MonoBehaviourSingleton<SingletonManager>.Instance.InvokeMethod("OpenBEVTrackingBox");
    }
    public void LoadAPAMap()
    {
        car.position = apaPosition.position;
        MonoBehaviourSingleton<SingletonManager>.Instance.InvokeMethod("OpenAPA");
        MonoBehaviourSingleton<SingletonManager>.Instance.InvokeMethod("CloseBEVTrackingBox");
    }

    void OnEnableMask()
    {
        for (int i = 0; i < gameObjectsMasks.Count; i++)
        {
            gameObjectsMasks[i].SetActive(true);
        }
    }
}
