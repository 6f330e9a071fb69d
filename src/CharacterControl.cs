/*
 * A first-person walker that locks the cursor, pitches the child Camera with mouse Y and yaws the
 * body with mouse X. It then moves with CharacterController.SimpleMove.
 */
using UnityEngine;

public class CharacterControl : MonoBehaviour
{
    public float speed = 10;
    public float sensitivity = 100;
    float xRotation = 0;
    Transform cam;
    CharacterController charController;

    void Start()
    {
        Cursor.lockState = CursorLockMode.Locked;
        charController = GetComponent<CharacterController>();
        cam = transform.Find("Camera");
    }

    void Update()
    {
        CameraMovement();
        Vector3 movement = transform.right * Input.GetAxis("Horizontal") + transform.forward * Input.GetAxis("Vertical");
        // ClampMagnitude keeps diagonal input from exceeding full speed, and Left Shift raises
        // speed from 10 to 16 units per second.
        charController.SimpleMove(Vector3.ClampMagnitude(movement, 1.0f) * (Input.GetKey(KeyCode.LeftShift) ? speed * 1.6f : speed));
    }

    void CameraMovement()
    {
        Vector2 mouseInput = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
        mouseInput = Vector2.Scale(mouseInput, new Vector2(sensitivity * Time.deltaTime, sensitivity * Time.deltaTime));
        // The stored pitch is clamped to 70 degrees up or down.
        xRotation = Mathf.Clamp(xRotation - mouseInput.y, -70, 70);
        cam.localRotation = Quaternion.Euler(xRotation, 0, 0);
        transform.transform.Rotate(Vector3.up * mouseInput.x);
    }
}
