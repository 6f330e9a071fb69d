// Stand-in for the Asset Store car controller that the scene drives by keyboard: Input's Vertical
// axis accelerates or brakes, Horizontal steers, the transform moves, and Speed is the speed it
// made this frame (km/h), from the distance moved.
using UnityEngine;

public class PrometeoCarController : MonoBehaviour
{
    public float maxSpeed = 25f;
    public float acceleration = 5f;
    public float maxSteeringAngle = 27f;
    public float wheelBase = 2.6f;
    public float Speed;

    float velocity;

    void Update()
    {
        float dt = Time.deltaTime;
        float throttle = Input.GetAxis("Vertical");
        if (throttle != 0)
        {
            velocity = Mathf.Clamp(velocity + throttle * acceleration * dt, -maxSpeed / 2, maxSpeed);
        }
        else
        {
            velocity -= Mathf.Sign(velocity) * Mathf.Min(Mathf.Abs(velocity), acceleration * dt);
        }
        float steer = Input.GetAxis("Horizontal") * maxSteeringAngle * Mathf.Deg2Rad;
        Vector3 before = transform.position;
        transform.Rotate(new Vector3(0, velocity / wheelBase * Mathf.Tan(steer) * dt * Mathf.Rad2Deg, 0));
        transform.Translate(Vector3.forward * velocity * dt);
        Speed = dt > 0 ? Vector3.Distance(before, transform.position) / dt * 3.6f : 0;
    }
}
