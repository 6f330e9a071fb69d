/*
 * Drives the car's four wheel colliders from the shared vehicleMotion values while the
 * data-control flag is on. It also shows the speed as text and moves the wheel meshes to match.
 * SimuMap2DUI enables this component and sets the flag. When the flag is off, each physics step
 * does nothing beyond the null check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VehicleControllerMotion : MonoBehaviour
{
    public float maxSteerAngle = 30f;
    public float motorForce = 1000f;
    public WheelCollider[] wheelColliders;
    public List<Transform> transformsWheel = new List<Transform>();
    public float speed;

    public float brakeTorque;
    public Text textCarSpeed;

    private IManagerData _managerData;
    private void OnEnable()
    {
  
    }
    private void Start()
    {
        _managerData = DependencyInJector.Resolve<IManagerData>();
    }
    private void FixedUpdate()
    {
        // Resolves again if Start has not set the field yet, so a physics step never reads a null
        // reference here.
        if (_managerData == null)
        {
            _managerData = DependencyInJector.Resolve<IManagerData>();
        }
        if (_managerData.isDataVehicleController)
        {
            // Needs at least four colliders: 0 and 1 are steered, 2 and 3 get motor torque, and
            // all of them get the brake torque.
            wheelColliders[0].steerAngle = _managerData.vehicleMotion.SteerAngle;
            wheelColliders[1].steerAngle = _managerData.vehicleMotion.SteerAngle;
            wheelColliders[2].motorTorque = _managerData.vehicleMotion.MotorTorque;
            wheelColliders[3].motorTorque = _managerData.vehicleMotion.MotorTorque;
            // Converts rpm to km/h with the radius in metres: circumference times rpm gives metres
            // per minute, times 60 gives metres per hour, over 1000 gives kilometres. Radius 0.35
            // at 500 rpm gives 2π·0.35·500·60/1000 ≈ 66.0, shown as 66.
            speed = 2 * Mathf.PI * wheelColliders[0].radius * wheelColliders[0].rpm * 60 / 1000;
            // Abs keeps the shown speed positive when the wheel turns backwards.
            textCarSpeed.text = Mathf.RoundToInt(Mathf.Abs(speed)).ToString();
            foreach (var item in wheelColliders)
            {
                item.brakeTorque = _managerData.vehicleMotion.BrakeTorque;
            }
            AnimateWheelMeshes();
        }

        // Copies each collider's world pose onto the wheel transform with the same index. An
        // exception, such as a missing transform, is logged as a warning and the physics step
        // carries on.
        void AnimateWheelMeshes()
        {
            try
            {
                Quaternion quaternionFrontLeft;
                Vector3 positionFrontLeft;
                wheelColliders[0].GetWorldPose(out positionFrontLeft, out quaternionFrontLeft);
                transformsWheel[0].transform.position = positionFrontLeft;
                transformsWheel[0].transform.rotation = quaternionFrontLeft;

                Quaternion quaternionFrontRight;
                Vector3 positionFrontRight;
                wheelColliders[1].GetWorldPose(out positionFrontRight, out quaternionFrontRight);
                transformsWheel[1].transform.position = positionFrontRight;
                transformsWheel[1].transform.rotation = quaternionFrontRight;

                Quaternion quaternionRearLeft;
                Vector3 positionRearLeft;
                wheelColliders[2].GetWorldPose(out positionRearLeft, out quaternionRearLeft);
                transformsWheel[2].transform.position = positionRearLeft;
                transformsWheel[2].transform.rotation = quaternionRearLeft;

                Quaternion quaternionRearRight;
                Vector3 positionRearRight;
                wheelColliders[3].GetWorldPose(out positionRearRight, out quaternionRearRight);
                transformsWheel[3].transform.position = positionRearRight;
                transformsWheel[3].transform.rotation = quaternionRearRight;

            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e);
            }
        }
    }
}
