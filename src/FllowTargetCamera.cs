/*
 * Keeps this object at the same offset from target that it had at Start, applying it after other
 * updates.
 */
using UnityEngine;

public class FllowTargetCamera : MonoBehaviour
{
    public Transform target;
    private Vector3 offset = new Vector3(0, 0, 0);
    void Start()
    {
        offset = target.position - transform.position;
    }

    void LateUpdate()
    {
        transform.position = target.position - offset;
    }
}
