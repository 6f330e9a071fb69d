/*
 * Registers a single ManagerData as IManagerData in Awake, before Start-time Resolve calls.
 */
using UnityEngine;

public class InitManagerData : MonoBehaviour
{
    void Awake()
    {
        DependencyInJector.Register<IManagerData>(new ManagerData());
    }
}
