/*
 * Places each steering controller against hand-placed waypoints or targets, runs a few frames and
 * checks the wheel colliders, the transform or the public results, with expected values worked out
 * from the geometry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class VehicleControlTests : SceneTest
{
    static WheelCollider[] Wheels(Component car, int count)
    {
        // Each wheel is a child of the car named wheel0, wheel1 and so on; callers split them into
        // front and rear by order.
        return Enumerable.Range(0, count).Select(i => Make<WheelCollider>("wheel" + i, car.transform)).ToArray();
    }

    [Fact]
    public void CarControllerDrivesRoundASquareLoop()
    {
        var car = Make<CarController>();
        car.transform.position = new Vector3(-2, 0, 2);
        Vector3[] corners = { new Vector3(0, 0, 5), new Vector3(5, 0, 5), new Vector3(5, 0, 0), new Vector3(0, 0, 0) };
        car.targetPoints = corners.Select(c => Point(c.x, c.y, c.z)).ToArray();
        var reached = new List<int>();
        // Runs until five corner visits or 2400 frames; a corner counts when the car is within 0.5
        // of it and it isn't the same corner as the last visit.
        for (int frame = 0; frame < 2400 && reached.Count < 5; frame++)
        {
            SceneRunner.Step(1);
            for (int i = 0; i < corners.Length; i++)
            {
                if (Vector3.Distance(car.transform.position, corners[i]) < 0.5f && (reached.Count == 0 || reached.Last() != i))
                {
                    reached.Add(i);
                }
            }
        }
        // The car must go round in order and come back to the first corner, so it loops over the
        // list.
        Assert.Equal(new[] { 0, 1, 2, 3, 0 }, reached);
    }

    [Fact]
    public void StanleyControllerLocksTheFrontWheelsTowardTheWaypoint()
    {
        var car = Make<StanleyController>();
        car.waypoints = new[] { Point(5, 0, 5), Point(-5, 0, 5) };
        WheelCollider[] wheels = Wheels(car, 4);
        car.frontWheels = wheels.Take(2).ToArray();
        car.rearWheels = wheels.Skip(2).ToArray();
        SceneRunner.Step(3);
        // Both waypoints are 5 ahead, one 5 to each side; the first gives 30 degrees and torque
        // scaled by 33/111 before AdjustSpeed(111), the second -30 and the full 150 after it.
        Assert.All(car.frontWheels, w => Assert.Equal(30, w.steerAngle));
        Assert.All(car.rearWheels, w => Assert.Equal(150f * 33 / 111, w.motorTorque, 3));
        car.transform.position = new Vector3(5, 0, 5);
        car.AdjustSpeed(111);
        SceneRunner.Step(3);
        Assert.All(car.frontWheels, w => Assert.Equal(-30, w.steerAngle));
        Assert.All(car.rearWheels, w => Assert.Equal(150, w.motorTorque));
    }

    [Fact]
    public void VehicleControllerSteersDrivesAndBrakesAtTheTarget()
    {
        var car = Make<VehicleController>();
        car.target = Point(3, 0, 10);
        car.wheelColliders = Wheels(car, 4);
        SceneRunner.Step(3);
        // The target lies 3 right and 10 ahead, √109 away, so 3/√109 is the sideways part of its
        // unit direction: 30 × 3/√109 ≈ 8.62 degrees.
        Assert.Equal(30 * 3 / Mathf.Sqrt(109), car.wheelColliders[0].steerAngle, 3);
        Assert.Equal(1000, car.wheelColliders[3].motorTorque);
        // Within 0.5 of the target every wheel must cut torque and brake hard; moving the target
        // away must release the brake.
        car.transform.position = new Vector3(3, 0, 9.5f);
        SceneRunner.Step(3);
        Assert.All(car.wheelColliders, w =>
        {
            Assert.Equal(0, w.motorTorque);
            Assert.Equal(100000, w.brakeTorque);
            Assert.Equal(10000, w.wheelDampingRate);
        });
        car.target.position = new Vector3(3, 0, 20);
        SceneRunner.Step(3);
        Assert.Equal(1000, car.wheelColliders[3].motorTorque);
        Assert.All(car.wheelColliders, w => Assert.Equal(0, w.brakeTorque));
    }

    [Fact]
    public void PurePursuitControllerTurnsToTheClampedPursuitAngle()
    {
        var gentle = Make<PurePursuitController>();
        gentle.target = Point(1, 0, 20);
        var longer = Make<PurePursuitController>();
        longer.transform.localScale = new Vector3(1, 1, 2);
        longer.target = Point(1, 0, 10);
        var sharp = Make<PurePursuitController>();
        sharp.target = Point(1, 0, 0.5f);
        SceneRunner.Step(1);
        // The expected yaw equals atan(2 · s · x / d²) with s the z scale: target (1, 20) gives d²
        // = 401 and atan(2/401); the scaled car with (1, 10) gives atan(4/101); (1, 0.5) would
        // give about 58 degrees and is clamped to 30.
        Assert.Equal(Mathf.Atan2(2, 401) * Mathf.Rad2Deg, gentle.transform.eulerAngles.y, 2);
        Assert.Equal(Mathf.Atan2(4, 101) * Mathf.Rad2Deg, longer.transform.eulerAngles.y, 2);
        Assert.Equal(30, sharp.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void PurePersuitComputesTheSteeringAngleOfTheFileExample()
    {
        var pursuit = Make<PurePersuit>();
        pursuit.right_wheelF = Point(1, 0, 2.5f);
        pursuit.right_wheelR = Point(1, 0, 0);
        pursuit.left_wheelF = Point(-1, 0, 2.5f);
        pursuit.left_wheelR = Point(-1, 0, 0);
        pursuit.targetPoint = Point(5, 0, -10 * Mathf.Cos(30 * Mathf.Deg2Rad));
        SceneRunner.Step(1);
        Assert.Equal(2.5f, pursuit.L, 3);
        Assert.Equal(10, pursuit.Ld, 3);
        Assert.Equal(30, pursuit.a, 2);
        // Wheelbase 2.5 from front to rear wheels, and the target is 10 from the origin at 30
        // degrees: atan(2 · 2.5 · sin 30° / 10) = atan(0.25) ≈ 14.04 degrees.
        Assert.Equal(14.04, pursuit.angle, 2);
    }

    [Fact]
    public void KeyScriptLaysTenStepsAlongTheSteerAngle()
    {
        var key = Make<KeyScript>();
        key.wheelA = Point(0, 0, 0);
        key.wheelB = Point(0, 0, 2.5f);
        key.wheelC = Point(1.5f, 0, 2.5f);
        key.point = Point(0, 0, 0);
        key.lineRenderer = Make<LineRenderer>();
        key.wheelCollider = Make<WheelCollider>();
        key.wheelCollider.steerAngle = 10;
        SceneRunner.Step(1);
        float r = new Vector3(-1.5f, 0, 1.5f * Mathf.Atan(11)).magnitude;
        Assert.Equal(new Vector3(0, 0, 2.5f + 1.5f * Mathf.Atan(11)), key.point.position);
        Vector3[] line = Positions(key.lineRenderer);
        Assert.Equal(10, line.Length);
        var expected = Vector3.zero;
        // Each expected vertex adds a step of length r turned a further 10 degrees, raised 0.1
        // above the ground, up to 100 degrees for the tenth.
        for (int i = 0; i < 10; i++)
        {
            float ang = (i + 1) * 10 * Mathf.Deg2Rad;
            expected += new Vector3(r * Mathf.Cos(ang), 0, -r * Mathf.Sin(ang));
            Assert.True(Vector3.Distance(expected + new Vector3(0, 0.1f, 0), line[i]) < 1e-3f, line[i].ToString());
        }
    }

    [Fact]
    public void VehicleLineDrawsTheTurningCircleRoundItsCentre()
    {
        var vehicle = Make<VehicleLine>();
        vehicle.wheelB = Point(1, 0, 0);
        vehicle.wheelB_L = Point(-1, 0, 0);
        vehicle.wheelF = Point(1, 0, 2.5f);
        vehicle.wheelF_L = Point(-1, 0, 2.5f);
        vehicle.target_P = Point(0, 0, 0);
        vehicle.lineRenderer = Make<LineRenderer>();
        SceneRunner.Step(1);
        // Wheelbase 2.5 and half track 1 at 25 degrees: 2.5 / tan 25° + 1 ≈ 6.36, and the centre
        // must move to (6.36, 0, 0).
        float radius = 2.5f / Mathf.Tan(25 * Mathf.Deg2Rad) + 1;
        Assert.Equal(new Vector3(radius, 0, 0), vehicle.target_P.position);
        Assert.Equal(25, vehicle.wheelF.localEulerAngles.y, 3);
        Vector3[] circle = Positions(vehicle.lineRenderer);
        Assert.Equal(327, circle.Length);
        // Every one of the 327 circle points must lie that radius from the centre.
        Assert.All(circle, p => Assert.Equal(radius, Vector3.Distance(p, vehicle.target_P.position), 3));
    }
}
