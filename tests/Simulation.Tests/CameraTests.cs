/*
 * Builds camera and first-person components with Make, wires their targets, drives them with
 * simulated axes, keys and mouse buttons through Input, steps frames and checks the resulting
 * transforms against hand-computed positions and angles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class CameraTests : SceneTest
{
    [Fact]
    public void CameraRotationTurnsWithADragAndZoomsWithinItsLimits()
    {
        Make<EventSystem>();
        var orbit = Make<CameraRotation>();
        orbit.gameObject.AddComponent<Camera>();
        orbit.target = Point(2, 0, 3);
        SceneRunner.Step(10);
        float yaw = orbit.transform.eulerAngles.y;
        Input.SetAxis("Mouse X", 1);
        SceneRunner.Step(10);
        // Mouse X alone, without the left button held, must leave the yaw unchanged to three
        // decimals.
        Assert.Equal(yaw, orbit.transform.eulerAngles.y, 3);
        Input.SetMouseButton(0, true);
        SceneRunner.Step(10);
        Assert.NotEqual(yaw, orbit.transform.eulerAngles.y, 0);
        // The drag only turns the camera, so its distance to the target at (2, 0, 3) stays
        // sqrt(34) ≈ 5.831; the scroll below then brings it to sqrt(9.25) ≈ 3.041.
        Assert.Equal(Mathf.Sqrt(9 + 25), Vector3.Distance(orbit.transform.position, orbit.target.position), 3);
        Input.SetMouseButton(0, false);
        Input.SetAxis("Mouse ScrollWheel", 1);
        SceneRunner.Step(10);
        Assert.Equal(Mathf.Sqrt(9 + 0.25f), Vector3.Distance(orbit.transform.position, orbit.target.position), 3);

        // At 20 frames per second a single held frame must turn the yaw by xSpeed × smoothTime
        // degrees; Mathf.DeltaAngle gives the signed shortest difference, so a wrap past 360 does
        // not break the comparison.
        Application.targetFrameRate = 20;
        SceneRunner.Step(200);
        yaw = orbit.transform.eulerAngles.y;
        Input.SetMouseButton(0, true);
        SceneRunner.Step(1);
        Assert.Equal(orbit.xSpeed * orbit.smoothTime, Mathf.DeltaAngle(yaw, orbit.transform.eulerAngles.y), 2);
    }

    [Fact]
    public void FollowCameraKeepsItsOffsetAsTheCarMovesAndTurns()
    {
        Make<InitManagerData>();
        var follow = Make<FollowCamera>();
        follow.transform.position = new Vector3(0, 10, -5);
        follow.transform.rotation = Quaternion.Euler(60, 0, 0);
        follow.carMode = Point(0, 0, 0, "car");
        SceneRunner.Step(2);
        follow.carMode.position = new Vector3(3, 0, 4);
        follow.carMode.rotation = Quaternion.Euler(0, 90, 0);
        SceneRunner.Step(2);
        // The offset (0, 10, -5) turned 90° about Y becomes (-5, 10, 0); added to the car's new
        // position (3, 0, 4) it gives (-2, 10, 4), and the camera's 60° pitch gains the car's 90°
        // yaw.
        Assert.True(Vector3.Distance(new Vector3(-2, 10, 4), follow.transform.position) < 1e-4f, follow.transform.position.ToString());
        Assert.Equal(Quaternion.Euler(60, 90, 0), follow.transform.rotation);
    }

    [Fact]
    public void FllowTargetCameraKeepsItsOffsetAsTheTargetMoves()
    {
        var follow = Make<FllowTargetCamera>();
        follow.transform.position = new Vector3(0, 10, -5);
        follow.target = Point(1, 0, 1, "target");
        SceneRunner.Step(1);
        follow.target.position = new Vector3(4, 0, 9);
        follow.target.rotation = Quaternion.Euler(0, 45, 0);
        SceneRunner.Step(1);
        // The offset from the first target position, (0, 10, -5) − (1, 0, 1) = (-1, 10, -6), is
        // added unrotated to (4, 0, 9), giving (3, 10, 3); the target's 45° turn has no effect.
        Assert.Equal(new Vector3(3, 10, 3), follow.transform.position);
    }

    [Fact]
    public void CharacterControlWalksRunsAndClampsItsPitch()
    {
        var walker = Make<CharacterControl>();
        walker.gameObject.AddComponent<CharacterController>();
        var cam = Make<Camera>("Camera", walker.transform);
        Input.SetAxis("Vertical", 1);
        SceneRunner.Step(60);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.Equal(10, walker.transform.position.z, 3);
        Input.SetKey(KeyCode.LeftShift, true);
        SceneRunner.Step(60);
        // Holding LeftShift for the same 60 frames adds 16 instead of 10, so running is 1.6 times
        // walking speed.
        Assert.Equal(26, walker.transform.position.z, 3);
        Input.SetAxis("Vertical", 0);
        Input.SetAxis("Mouse Y", -1);
        Input.SetAxis("Mouse X", 0.6f);
        SceneRunner.Step(60);
        // After 60 frames of Mouse Y at -1 the pitch is expected to stop at 70°, while 60 frames
        // of Mouse X at 0.6 give a 60° yaw; reversing Mouse Y for 6 frames brings the pitch back
        // to 60°.
        Assert.Equal(70, cam.transform.localEulerAngles.x, 3);
        Assert.Equal(60, walker.transform.eulerAngles.y, 3);
        Input.SetAxis("Mouse Y", 1);
        SceneRunner.Step(6);
        Assert.Equal(60, cam.transform.localEulerAngles.x, 3);
    }

    [Fact]
    public void CameraTSetsItsCameraAspect()
    {
        var t = Make<cameraT>();
        t.TCamera = Make<Camera>();
        SceneRunner.Step(1);
        Assert.Equal(0.5f, t.TCamera.aspect);
    }
}
