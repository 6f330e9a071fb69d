/*
 * Provides three singleton bases: a lazily created plain-class instance, and two MonoBehaviour
 * variants. In each MonoBehaviour variant, Awake destroys the previous instance's GameObject and
 * registers the new component.
 */
using UnityEngine;

public abstract class Singleton<T> where T : Singleton<T>, new()
{

    private static T _instance = null;
    public static T instance
    {
        get
        {
            // Created on the first read of instance, through the parameterless constructor.
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }

    static Singleton() { }
}

public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour, new()
{
    public static T Instance { get; protected set; }

    protected void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(Instance.gameObject);
        }
        Instance = this as T;
    }
}

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; protected set; }

    protected void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(Instance.gameObject);
        }
        Instance = this as T;
    }

}
