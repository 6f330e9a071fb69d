/*
 * Each physics step drives a WheelCollider vehicle around a looping waypoint list. The front
 * wheels turn fully toward the current waypoint, and the rear torque is scaled by currentSpeed,
 * which AdjustSpeed sets.
 */
using UnityEngine;

public class StanleyController : MonoBehaviour
{
    public Transform[] waypoints;
    public WheelCollider[] frontWheels;
    public WheelCollider[] rearWheels;
    public float maxSteerAngle = 30f;
    public float maxMotorTorque = 150f;
    public float maxSpeed = 111f;

    private float currentSpeed = 33f;
    private int currentWaypointIndex = 0;

    private void FixedUpdate()
    {
        Transform targetWaypoint = waypoints[currentWaypointIndex];
        Vector3 targetPosition = targetWaypoint.position - transform.position;
        targetPosition.y = 0;
        targetPosition.Normalize();

        // Steering is all-or-nothing. Mathf.Sign returns 1 for zero, so a waypoint dead ahead
        // turns the wheels fully right.
        float steerAngle = maxSteerAngle * Mathf.Sign(Vector3.Dot(transform.right, targetPosition));

        foreach (WheelCollider wheel in frontWheels)
        {
            wheel.steerAngle = steerAngle;
        }

        foreach (WheelCollider wheel in rearWheels)
        {
            wheel.motorTorque = maxMotorTorque;
        }

        // Within 0.5 units the next waypoint is chosen, wrapping back to the first after the last.
        if (Vector3.Distance(transform.position, targetWaypoint.position) < 0.5f)
        {
            currentWaypointIndex++;
            if (currentWaypointIndex >= waypoints.Length)
            {
                currentWaypointIndex = 0;
            }
        }

        currentSpeed = Mathf.Clamp(currentSpeed, 0f, maxSpeed);

        foreach (WheelCollider wheel in rearWheels)
        {
            // With the defaults, 150 · 33 / 111 gives about 44.6 torque.
            wheel.motorTorque = maxMotorTorque * currentSpeed / maxSpeed;
        }
    }

    public void AdjustSpeed(float newSpeed)
    {
        currentSpeed = newSpeed;
    }
}
