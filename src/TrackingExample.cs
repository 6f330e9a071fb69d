using UnityEngine;

public class TrackingExample : MonoBehaviour
{
    private KalmanFilter kalmanFilter;

    private void Start()
    {
        // Initialize the Kalman filter with initial state and time step
        Vector2 initialState = new Vector2(0, 0);
        float timeStep = Time.deltaTime;
        kalmanFilter = new KalmanFilter(initialState, timeStep);
    }

    private void Update()
    {
        // Get the current measured position from your sensor or tracking system
        Vector2 measuredPosition = GetMeasuredPosition();

        // Apply the Kalman filter update step
        Vector2 estimatedPosition = kalmanFilter.Update(measuredPosition);

        // Update the position of the tracked object
        transform.position = new Vector3(estimatedPosition.x, estimatedPosition.y, transform.position.z);
    }

    private Vector2 GetMeasuredPosition()
    {
        // Return a random position for demonstration purposes
        return new Vector2(Random.Range(-10f, 10f), Random.Range(-10f, 10f));
    }
}
