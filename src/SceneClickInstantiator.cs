/*
 * Component that only holds a prefab reference set on the object.
 */
using UnityEngine;

public class SceneClickInstantiator : MonoBehaviour
{
    public GameObject prefab;
}
