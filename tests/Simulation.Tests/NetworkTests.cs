/*
 * Checks the simulator's networking: that LoadConfig picks ZeroMQ or UDP from a network file, that
 * a separately built Simulator.exe publishes its scene over ZeroMQ and quits on command, that the
 * UDP server answers each datagram with four EventData replies and stores a received
 * VehicleMotion, and that VehicleControllerMotion applies that motion to its wheels once the UI
 * toggle is on. Shared state goes through the IManagerData resolved from DependencyInJector.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using NetMQ;
using NetMQ.Sockets;
using Simulation.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NetworkTests : SceneTest
{
    /// <summary>
    /// Resolved on every access rather than cached.
    /// </summary>
    static IManagerData data => DependencyInJector.Resolve<IManagerData>();

    [Fact]
    public void LoadConfigActivatesZeroMqOrUdpAsTheNetworkFileSays()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        string shipped = Application.streamingAssetsPath;
        foreach (string mode in new[] { "1", "5" })
        {
            Directory.CreateDirectory(Path.Combine(dir, mode));
            // Each file holds "network": followed by its mode number, 1 or 5.
            File.WriteAllText(Path.Combine(dir, mode, "network"), "\"network\": " + mode);
        }
        try
        {
            // A missing folder must log "load error" and activate ZeroMQ, mode 1 selects UDP, mode
            // 5 and the shipped file select ZeroMQ; Path.Combine returns its second argument when
            // that is rooted, so the last case reads the shipped folder when its path is absolute.
            foreach (var (folder, zmqActive) in new[] { ("missing", true), ("1", false), ("5", true), (shipped, true) })
            {
                SceneRunner.Reset();
                Application.streamingAssetsPath = Path.Combine(dir, folder);
                Make<InitManagerData>();
                var config = Make<LoadConfig>();
                config.zmq = new GameObject("zmq");
                config.udp = new GameObject("udp");
                config.zmq.SetActive(false);
                config.udp.SetActive(false);
                data.networkMode = 0;
                SceneRunner.Step(3);
                Assert.Equal(zmqActive, config.zmq.activeSelf);
                Assert.Equal(!zmqActive, config.udp.activeSelf);
            }
            Assert.Contains("load error", logs);
        }
        finally
        {
            // Restores the shared streamingAssetsPath and removes the temporary folders even when
            // an assertion fails.
            Application.streamingAssetsPath = shipped;
            Directory.Delete(dir, true);
        }
    }

    [OpenCvFact]
    public void ZmqServerPublishesTheSceneUntilTheProgramQuits()
    {
        string bin = AppDomain.CurrentDomain.BaseDirectory;
        // The executable is looked up in the example project's output, in a folder named like the
        // parent of this test's output directory.
        string exe = Path.GetFullPath(Path.Combine(bin, "../../../../../example/Simulator/bin", new DirectoryInfo(bin).Parent.Name, "net48/Simulator.exe"));
        var start = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(exe) };
        start.EnvironmentVariables["MONO_THREADS_SUSPEND"] = "preemptive";
        using (var program = Process.Start(start))
        {
            program.OutputDataReceived += (sender, e) => { };
            // Standard output is redirected and read asynchronously with its lines discarded, so
            // the child cannot block on a full pipe.
            program.BeginOutputReadLine();
            try
            {
                AsyncIO.ForceDotNet.Force();
                var topics = new HashSet<string>();
                FrameData frame = null;
                using (var subscriber = new SubscriberSocket())
                {
                    subscriber.Connect("tcp://127.0.0.1:5556");
                    subscriber.SubscribeToAnyTopic();
                    var deadline = DateTime.Now.AddSeconds(30);
                    // Reads until all five topics have been seen and a RoadLaneData frame with
                    // three track boxes has arrived, or 30 seconds pass; each message is two
                    // frames, the topic string then the protobuf payload, and the one-second
                    // receive timeout keeps the deadline checked.
                    while (DateTime.Now < deadline && (topics.Count < 5 || frame == null))
                    {
                        if (!subscriber.TryReceiveFrameString(TimeSpan.FromSeconds(1), out string topic))
                        {
                            continue;
                        }
                        byte[] payload = subscriber.ReceiveFrameBytes();
                        topics.Add(topic);
                        if (topic == "RoadLaneData" && FrameData.Parser.ParseFrom(payload) is FrameData f && f.TrackBoxs.Count == 3)
                        {
                            frame = f;
                        }
                    }
                }
                Assert.Equal(new[] { "APAData", "RoadBoundData", "RoadLaneData", "TrafficLightData", "VehicleInfoData" }, topics.OrderBy(t => t, StringComparer.Ordinal));
                Assert.NotNull(frame);
                Assert.Equal(3, frame.Lans.Count);
                // Writing quit to standard input must make the program exit within 10 seconds with
                // code 0.
                program.StandardInput.WriteLine("quit");
                program.StandardInput.Flush();
                Assert.True(program.WaitForExit(10000));
                Assert.Equal(0, program.ExitCode);
            }
            finally
            {
                // Kills the child if it is still running after a failure;
                // NetMQConfig.Cleanup(false) shuts NetMQ down without waiting for pending
                // messages.
                if (!program.HasExited)
                {
                    program.Kill();
                }
                NetMQConfig.Cleanup(false);
            }
        }
    }

    /// <summary>
    /// Sends one datagram to the server on loopback port 9001 and reads exactly four replies; each
    /// Receive waits up to the socket's ReceiveTimeout, 5000 ms as the caller sets it, and then
    /// throws a SocketException.
    /// </summary>
    static List<EventData> Exchange(UdpClient client, byte[] datagram)
    {
        client.Send(datagram, datagram.Length, new IPEndPoint(IPAddress.Loopback, 9001));
        var replies = new List<EventData>();
        var from = new IPEndPoint(IPAddress.Any, 0);
        for (int i = 0; i < 4; i++)
        {
            replies.Add(EventData.Parser.ParseFrom(client.Receive(ref from)));
        }
        return replies;
    }

    [Fact]
    public void UdpServerRepliesWithTheSceneAndTakesTheVehicleMotion()
    {
        Make<InitManagerData>();
        Make<UdpServerSend>();
        SceneRunner.Step(1);
        data.roadbounddata = new byte[] { 1, 2, 3 };
        data.vehicleMotion = new VehicleMotion();
        var motion = new VehicleMotion { SteerAngle = 12, MotorTorque = 300, BrakeTorque = 5 };
        using (var client = new UdpClient())
        {
            client.Client.ReceiveTimeout = 5000;
            var replies = Exchange(client, new EventData { Type = "VehicleMotion", Payload = motion.ToByteString() }.ToByteArray());
            // The replies come in a fixed order, and the second carries the road-bound bytes set
            // just before.
            Assert.Equal(new[] { "FrameData", "FreeSpaceRoadBound", "TrafficLightInfo", "APAData" }, replies.Select(r => r.Type));
            Assert.Equal(new byte[] { 1, 2, 3 }, replies[1].Payload.ToByteArray());
            // The motion is stored asynchronously, so it is polled every 20 ms for up to 2
            // seconds.
            for (int i = 0; i < 100 && !data.vehicleMotion.Equals(motion); i++)
            {
                Thread.Sleep(20);
            }
            Assert.Equal(motion, data.vehicleMotion);

            // An arbitrary three-byte datagram must still get four replies and, after 100 ms,
            // leave the stored motion as it was.
            replies = Exchange(client, new byte[] { 0x0A, 0xFF, 0x01 });
            Assert.Equal(4, replies.Count);
            Thread.Sleep(100);
            Assert.Equal(motion, data.vehicleMotion);
        }
    }

    [Fact]
    public void VehicleControllerMotionAppliesTheReceivedMotionOnceToggledOn()
    {
        Make<InitManagerData>();
        var ui = Make<SimuMap2DUI>();
        ui.buttonSwitchCar = Make<Button>();
        ui.gameObjectSetingPopup = new GameObject("popup");
        ui.toggleSwitchVehicle = Make<Toggle>();
        var car = new GameObject("car");
        ui.prometeoCarController = car.AddComponent<PrometeoCarController>();
        var controller = ui.vehicleControllerMotion = car.AddComponent<VehicleControllerMotion>();
        // Starts disabled; the three steps before the toggle show that no steering is applied
        // while it is off.
        controller.enabled = false;
        controller.textCarSpeed = Make<Text>();
        controller.wheelColliders = Enumerable.Range(0, 4).Select(i => Make<WheelCollider>("wheel" + i, car.transform)).ToArray();
        controller.transformsWheel = Enumerable.Range(0, 4).Select(i => Point(0, 0, 0, "model" + i)).ToList();
        controller.wheelColliders[0].radius = 0.4f;
        controller.wheelColliders[0].rpm = 100;
        controller.wheelColliders[2].transform.position = new Vector3(-1, 0.3f, -1.2f);
        data.vehicleMotion = new VehicleMotion { SteerAngle = 12, MotorTorque = 300, BrakeTorque = 50 };
        SceneRunner.Step(3);
        Assert.Equal(0, controller.wheelColliders[0].steerAngle);
        ui.toggleSwitchVehicle.isOn = true;
        SceneRunner.Step(3);
        // Once toggled on, the first two wheels take the steer angle, the last two the motor
        // torque, and all four the brake torque.
        Assert.Equal(new[] { 12f, 12, 0, 0 }, controller.wheelColliders.Select(w => w.steerAngle));
        Assert.Equal(new[] { 0f, 0, 300, 300 }, controller.wheelColliders.Select(w => w.motorTorque));
        Assert.All(controller.wheelColliders, w => Assert.Equal(50, w.brakeTorque));
        // Matches wheel 0's radius 0.4 and 100 rpm expressed in km/h: 2π × 0.4 × 100 × 60 / 1000 ≈
        // 15.08, shown as 15.
        Assert.Equal("15", controller.textCarSpeed.text);
        // Wheel model 2 must follow the world position of wheel collider 2.
        Assert.Equal(new Vector3(-1, 0.3f, -1.2f), controller.transformsWheel[2].position);
    }
}
