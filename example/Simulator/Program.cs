// The start: builds the simulator scene from the project's components, wired as the Unity scene
// wires them, and runs the player loop in real time until Ctrl-C, "quit" or --seconds N.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Filled by Control during BuildScene and read by Command. Registering a second control under
    /// a name already present replaces the first, so a click reaches only the latest one.
    /// </summary>
    static readonly Dictionary<string, Selectable> controls = new Dictionary<string, Selectable>();

    static int Main(string[] args)
    {
        int at = Array.IndexOf(args, "--seconds");
        // IndexOf gives -1 when the flag is absent, which leaves seconds null. With "--seconds
        // 2.5" the next argument is read in the invariant culture as 2.5. If the flag is the last
        // argument, or its value is not a number, Main throws before the scene is built.
        double? seconds = at >= 0 ? double.Parse(args[at + 1], CultureInfo.InvariantCulture) : (double?)null;

        BuildScene();
        // Setting Cancel keeps Ctrl-C from ending the process, and the handler only asks the
        // runner to stop. Run can then return normally and Quit still runs.
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            SceneRunner.Stop();
        };
        // A background thread does not keep the process alive, so a reader still blocked in
        // ReadLine does not delay the exit after Main returns.
        new Thread(ReadCommands) { IsBackground = true }.Start();
        SceneRunner.Run(seconds);
        SceneRunner.Quit();
        return 0;
    }

    /// <summary>Standard input stands in for the mouse and keyboard, one command a line.</summary>
    static void ReadCommands()
    {
        string line;
        // ReadLine gives null when input ends; the loop then stops reading but does not stop the
        // runner.
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting on spaces with empty entries removed turns "  click   Reset " into [click,
            // Reset]. A line of only spaces gives no words and is skipped.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            // quit is handled on this thread rather than posted, and it also ends the reader.
            if (words[0] == "quit")
            {
                SceneRunner.Stop();
                return;
            }
            // Each pass declares its own words array, so the posted lambda keeps the words of its
            // own line even if more lines arrive before it runs.
            SceneRunner.Post(() => Command(words));
        }
    }

    static void Command(string[] words)
    {
        // A click needs exactly two words and a name registered by Control. "click Reset" runs the
        // listeners added in BuildUi, here ResetGame.ResetScene; an unknown name falls through to
        // the usage message.
        if (words[0] == "click" && words.Length == 2 && controls.TryGetValue(words[1], out Selectable control))
        {
            if (control is Button button)
            {
                button.onClick.Invoke();
            }
            else if (control is Toggle toggle)
            {
                // Toggles are clicked by flipping isOn. A registered control that is neither a
                // Button nor a Toggle is ignored.
                toggle.isOn = !toggle.isOn;
            }
        }
        else if (words[0] == "key" && words.Length == 2 && Enum.TryParse(words[1], out KeyCode key))
        {
            Input.PressKey(key);
        }
        else if (words[0] == "axis" && words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            Input.SetAxis(words[1], value);
        }
        else
        {
            // Also reached when a known word has the wrong number of arguments, such as "click" on
            // its own.
            Console.WriteLine("unknown command: " + string.Join(" ", words) + " (click NAME, key KEYCODE, axis NAME VALUE, quit)");
        }
    }

    /// <summary>
    /// Builds a new GameObject and returns the component T from it. For Transform it returns the
    /// object's own transform, which every GameObject already has; for any other type it adds a new
    /// component.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, Vector3 position = default, string tag = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            // worldPositionStays false makes the position below an offset from the parent. For
            // example, a wheel at (0.8, 0.35, 1.3) is placed relative to the car.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = position;
        if (tag != null)
        {
            go.tag = tag;
        }
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    /// <summary>
    /// Adds a control under the given parent and registers it by name, so Command can find it for a
    /// click.
    /// </summary>
    static T Control<T>(string name, Transform canvas) where T : Selectable
    {
        var control = Add<T>(name, canvas);
        controls[name] = control;
        return control;
    }

    /// <summary>
    /// Each camera built here looks straight down. It sits height units above the origin, is
    /// pitched 90 degrees about x, and is orthographic with size as half the visible height, so
    /// size 20 covers 40 units from top to bottom. FollowCamera receives the car through carMode.
    /// </summary>
    static Camera TopCamera(string name, Transform car, float height, float size)
    {
        var camera = Add<Camera>(name, null, new Vector3(0, height, 0));
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.orthographic = true;
        camera.orthographicSize = size;
        camera.gameObject.AddComponent<FollowCamera>().carMode = car;
        return camera;
    }

    static void BuildScene()
    {
        // Prefabs are assets in Unity; here they wait under an inactive object.
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        var managers = new GameObject("Managers");
        managers.AddComponent<InitManagerData>();
        managers.AddComponent<SingletonManager>();
        var config = managers.AddComponent<LoadConfig>();
        // Both network objects are built, handed to LoadConfig and then deactivated, so they begin
        // inactive.
        config.zmq = Add<zmqserver>("ZMQ").gameObject;
        config.zmq.SetActive(false);
        config.udp = Add<UdpServerSend>("UDP").gameObject;
        config.udp.SetActive(false);

        // The ego car at the origin facing +z, driven by keyboard until the toggle hands it to VehicleMotion.
        var car = Add<Transform>("Car");
        var keyboard = car.gameObject.AddComponent<PrometeoCarController>();
        var motion = car.gameObject.AddComponent<VehicleControllerMotion>();
        motion.enabled = false;
        // Wheel offsets from the car's origin, ordered front left, front right, rear left, rear
        // right. They are 1.6 apart across, 2.6 apart lengthwise and 0.35 up.
        var wheels = new[] { new Vector3(-0.8f, 0.35f, 1.3f), new Vector3(0.8f, 0.35f, 1.3f), new Vector3(-0.8f, 0.35f, -1.3f), new Vector3(0.8f, 0.35f, -1.3f) };
        motion.wheelColliders = new WheelCollider[4];
        for (int i = 0; i < 4; i++)
        {
            // The i-th collider and the i-th wheel model added here share one offset.
            motion.wheelColliders[i] = Add<WheelCollider>("WheelCollider" + i, car, wheels[i]);
            motion.transformsWheel.Add(Add<Transform>("WheelModel" + i, car, wheels[i]));
        }
        Add<Radar4D>("Roof", car, new Vector3(0, 1.6f, 0));

        // Three top-down cameras follow the car at heights 30, 20 and 10, with half heights 20, 10
        // and 10. The first two feed the object finders, which also receive the car.
        var top = TopCamera("TopCamera", car, 30, 20);
        var bev = top.gameObject.AddComponent<FindObjectsInCameraViewOverlap>();
        bev.topDownCamera = top;
        bev.car = car;
        var apaCamera = TopCamera("APACamera", car, 20, 10);
        var apa = apaCamera.gameObject.AddComponent<FindObjectsInCameraAPA>();
        apa.topAPACamera = apaCamera;
        apa.car = car;
        var roadCamera = TopCamera("RoadCamera", car, 10, 10);
        // A 128 by 128 texture with a 24-bit depth buffer. The same object is this camera's target
        // and ContourDetectionRoadBound's source, so both hold one texture.
        roadCamera.targetTexture = new RenderTexture(128, 128, 24);
        roadCamera.gameObject.AddComponent<ContourDetectionRoadBound>().sourceRenderTexture = roadCamera.targetTexture;

        BuildRoad();
        var apaPosition = Add<Transform>("APAPosition", null, new Vector3(60, 0, 0));
        // The parking slot sits 3 units along +x and 2 along z from APAPosition.
        var park = Add<ParkProperty>("APAPark", null, new Vector3(63, 0, 2), "APAPark");
        // Corners of a 2.5 by 5 rectangle, in order around it and local to the slot. The first
        // corner is therefore at world (61.75, 0, -0.5).
        foreach (var corner in new[] { new Vector3(-1.25f, 0, -2.5f), new Vector3(1.25f, 0, -2.5f), new Vector3(1.25f, 0, 2.5f), new Vector3(-1.25f, 0, 2.5f) })
        {
            park.parkBound.Add(Add<Transform>("Corner", park.transform, corner));
        }

        // The template sits under the inactive Prefabs object. Both parsers share it, and each
        // places its lines under its own transform.
        var template = Add<LineRenderer>("LineTemplate", prefabs.transform);
        var crosswalks = Add<ParserCrossWalkData>("CrossWalks");
        crosswalks.lineRenderer = template;
        crosswalks.lineRenderParent = crosswalks.transform;
        var junctions = Add<ParserjunctionData>("Junctions");
        junctions.lineRenderer = template;
        junctions.lineRenderParent = junctions.transform;

        BuildUi(car, keyboard, motion, apaPosition, prefabs.transform);

        var cloud = Add<InstancedIndirectExample>("PointCloud");
        cloud.instanceMesh = new Mesh { triangles = new int[36] };
        cloud.instanceMaterial = new Material(Shader.Find("Instanced/PointCloud"));
    }

    static void BuildRoad()
    {
        // Three parked cars tagged TrackBox, each a 1.9 by 1.5 by 4.6 box whose center is raised
        // 0.75 so its bottom rests on y = 0. Yaw 180 turns the second car to face -z, and the
        // third is turned 5 degrees.
        foreach (var (position, yaw) in new[] { (new Vector3(3, 0, 10), 0f), (new Vector3(-3, 0, 18), 180f), (new Vector3(3.5f, 0, -8), 5f) })
        {
            var box = Add<BoxCollider>("Car", null, position, "TrackBox");
            box.transform.rotation = Quaternion.Euler(0, yaw, 0);
            box.center = new Vector3(0, 0.75f, 0);
            box.size = new Vector3(1.9f, 1.5f, 4.6f);
            var property = box.gameObject.AddComponent<CarProperty>();
            property.boxCollider = box;
            property.carType = CarType.car;
        }

        var lamp = Add<LightProperty>("Lamppost", null, new Vector3(-6, 0, 14), "Lamppost");
        lamp.status = LightStatus.Red;
        // The red lamppost is the only object added to AllLightObJData's lightObjects list.
        Add<AllLightObJData>("Lights").lightObjects.Add(lamp.gameObject);

        // Crossing line at z = 15, type 1, with its ends 5 units either side of its center, at x =
        // -5 and x = 5.
        var crossing = Add<LanePointProperty>("CrossingLine", null, new Vector3(0, 0, 15), "CrossingLine");
        crossing.type = 1;
        crossing.PointA = Add<Transform>("PointA", crossing.transform, new Vector3(-5, 0, 0));
        crossing.PointB = Add<Transform>("PointB", crossing.transform, new Vector3(5, 0, 0));

        // Seven points each for a boundary line at x = -7 (type 2) and a center line at x = 0
        // (type 3). They sit at z = -15 + 5i, so z runs -15, -10, ..., 15, and each point's PointA
        // is its own transform.
        for (int i = 0; i < 7; i++)
        {
            foreach (var (tag, x, type) in new[] { ("BoundLine1", -7f, 2), ("RoadCenterLine1", 0f, 3) })
            {
                var point = Add<LanePointProperty>(tag, null, new Vector3(x, 0, -15 + 5 * i), tag);
                point.index = i;
                point.type = type;
                point.PointA = point.transform;
            }
        }

        // A 200 by 200 floor, 1 thick, centered at y = -0.5, so its top is the ground plane y = 0.
        Add<BoxCollider>("Floor", null, new Vector3(0, -0.5f, 0), "floor").size = new Vector3(200, 1, 200);
    }

    static void BuildUi(Transform car, PrometeoCarController keyboard, VehicleControllerMotion motion, Transform apaPosition, Transform prefabs)
    {
        // Every UI piece below is parented to this canvas. The controls registered through Control
        // here are Settings, VehicleToggle, Reset and APA.
        var canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        new GameObject("EventSystem").AddComponent<EventSystem>();
        motion.textCarSpeed = Add<Text>("Speed", canvas);

        var ui = Add<SimuMap2DUI>("SimuMap2DUI", canvas);
        ui.buttonSwitchCar = Control<Button>("Settings", canvas);
        ui.gameObjectSetingPopup = new GameObject("SettingsPopup", typeof(RectTransform));
        ui.gameObjectSetingPopup.transform.SetParent(canvas, false);
        // The toggle is registered before its popup is deactivated, so "click VehicleToggle" still
        // finds it and flips it while the popup is hidden.
        ui.toggleSwitchVehicle = Control<Toggle>("VehicleToggle", ui.gameObjectSetingPopup.transform);
        ui.gameObjectSetingPopup.SetActive(false);
        ui.prometeoCarController = keyboard;
        ui.vehicleControllerMotion = motion;

        var reset = Add<ResetGame>("ResetGame", canvas);
        reset.car = car;
        reset.apaPosition = apaPosition;
        Control<Button>("Reset", canvas).onClick.AddListener(reset.ResetScene);
        Control<Button>("APA", canvas).onClick.AddListener(reset.LoadAPAMap);

        // Row prefab for the point list: 300 by 30, under the inactive Prefabs object, with
        // PointDataProperty pointing at its X, Y, Z and Type texts.
        var item = new GameObject("PointItem", typeof(RectTransform));
        item.transform.SetParent(prefabs, false);
        ((RectTransform)item.transform).sizeDelta = new Vector2(300, 30);
        var point = item.AddComponent<PointDataProperty>();
        Add<Text>("Label", item.transform);
        point.text_X = Add<Text>("X", item.transform);
        point.text_Y = Add<Text>("Y", item.transform);
        point.text_Z = Add<Text>("Z", item.transform);
        point.text_type = Add<Text>("Type", item.transform);

        var list = new GameObject("PointList", typeof(RectTransform));
        list.transform.SetParent(canvas, false);
        var scroll = list.AddComponent<ScrollRect>();
        scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
        scroll.content.SetParent(list.transform, false);
        // ScrollRect and InfiniteScroll share one Content RectTransform, and InfiniteScroll also
        // receives the row prefab.
        var infinite = list.AddComponent<InfiniteScroll>();
        infinite.content = scroll.content;
        infinite.itemPrefab = item;
    }
}
