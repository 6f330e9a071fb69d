/*
 * Keeps this object fixed relative to carMode. Start records its position and rotation in
 * carMode's local frame, and each physics step turns them back into world space, so the object
 * moves and turns with the car.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    public Transform carMode;
    private Vector3 initialPositionOffset;
    private Quaternion initialRotationOffset;
    private IManagerData _managerData;
    private void Start()
    {
        _managerData = DependencyInJector.Resolve<IManagerData>();
        initialPositionOffset = carMode.InverseTransformPoint(transform.position);
        initialRotationOffset = Quaternion.Inverse(carMode.rotation) * transform.rotation;
    }

    private void FixedUpdate()
    {
        transform.position = carMode.TransformPoint(initialPositionOffset);
        transform.rotation = carMode.rotation * initialRotationOffset;
    }
}
