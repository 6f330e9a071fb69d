/*
 * Exercises the rendering, UI and map-parsing scripts: instanced point and skinned draws are
 * checked through the recorded draws in Drawn.instanced and the buffers bound to each material,
 * the UI scripts through their children, texts and toggles, and the parsers through the line
 * renderers they create and the lines they log.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiTests : SceneTest
{
    /// <summary>
    /// Only the index count matters to these tests: 36 indices come back as the first draw
    /// argument.
    /// </summary>
    static Mesh Cube() => new Mesh { triangles = new int[36] };

    [Fact]
    public void InstancedIndirectExampleDrawsThePointCloudInTypeColours()
    {
        Singleton<ManageData>.instance.pointDatas = new System.Collections.Generic.List<PointData>
        {
            new PointData { x = 1, y = 2, z = 3, type = 0 },
            new PointData { x = 4, y = 5, z = 6, type = 2 },
        };
        var cloud = Make<InstancedIndirectExample>();
        cloud.instanceMesh = Cube();
        cloud.instanceMaterial = new Material(Shader.Find("Instanced/Points"));
        // Just under a second of frames must produce no draw yet.
        SceneRunner.StepSeconds(0.95f);
        Assert.Empty(Drawn.instanced);
        var positions = new Vector4[2];
        var colors = new Vector4[2];
        // Polls up to 100 times, sleeping 10 ms and stepping 0.05 s each time, until the second
        // position holds data.
        for (int i = 0; i < 100 && positions[1].x == 0; i++)
        {
            Thread.Sleep(10);
            SceneRunner.StepSeconds(0.05f);
            cloud.instanceMaterial.GetBuffer("positionBuffer").GetData(positions);
        }
        cloud.instanceMaterial.GetBuffer("colorBuffer").GetData(colors);
        Assert.NotEmpty(Drawn.instanced);
        Assert.All(Drawn.instanced, d => Assert.Same(cloud.instanceMesh, d.mesh));
        // Strings are compared, so only the formatted digits must match; the position's w is 0.1.
        Assert.Equal(new Vector4(4, 5, 6, 0.1f).ToString(), positions[1].ToString());
        // Type 0 is drawn red and type 2 a green of 168/255.
        Assert.Equal(new Vector4(1, 0, 0, 1).ToString(), colors[0].ToString());
        Assert.Equal(new Vector4(0, 168f / 255, 0, 1).ToString(), colors[1].ToString());
        // Index count 36 and an instance count of 2048 even though only two points are loaded.
        Assert.Equal(new uint[] { 36, 2048, 0, 0, 0 }, Args());
        // Taken before Destroy; the worker must end within 2 s of the next frame.
        Thread worker = cloud.WorkerthreadC;
        UnityEngine.Object.Destroy(cloud.gameObject);
        SceneRunner.Step(1);
        Assert.True(worker.Join(2000));
    }

    static Transform[] Bones() => new[] { Point(1, 2, 3, "hip"), Point(1, 3, 3, "spine") };

    /// <summary>
    /// Reads the five draw arguments of the first recorded draw.
    /// </summary>
    static uint[] Args()
    {
        var args = new uint[5];
        Drawn.instanced[0].args.GetData(args);
        return args;
    }

    /// <summary>One draw a frame with the bones' matrices and the mesh's index count; both buffers released on destroy.</summary>
    static void AssertSkinnedDraws(Component script, Material material, Transform[] bones, int frames)
    {
        Assert.Equal(frames, Drawn.instanced.Count);
        var matrices = new Matrix4x4[bones.Length];
        material.GetBuffer("bones").GetData(matrices);
        // Each bone matrix must carry its bone's position as its translation.
        Assert.Equal(bones.Select(b => b.position), matrices.Select(m => m.MultiplyPoint3x4(Vector3.zero)));
        Assert.Equal(new uint[] { 36, 100, 0, 0, 0 }, Args());
        UnityEngine.Object.Destroy(script.gameObject);
        SceneRunner.Step(1);
        Assert.False(Drawn.instanced[0].args.IsValid());
        Assert.False(material.GetBuffer("bones").IsValid());
    }

    [Fact]
    public void InstancedSkinningExampleDrawsOncePerFrameWithItsBones()
    {
        var skin = Make<InstancedSkinningExample>();
        skin.mesh = Cube();
        skin.material = new Material(Shader.Find("Instanced/Skinned"));
        skin.bones = Bones();
        SceneRunner.Step(3);
        AssertSkinnedDraws(skin, skin.material, skin.bones, 3);
    }

    [Fact]
    public void AnimationDataExporterStepsThroughItsBakedFrames()
    {
        var exporter = Make<AnimationDataExporter>();
        exporter.animator = exporter.gameObject.AddComponent<Animator>();
        exporter.mesh = Cube();
        exporter.material = new Material(Shader.Find("Instanced/Skinned"));
        exporter.bones = Bones();
        exporter.frameCount = 3;
        SceneRunner.Step(4);
        Assert.Equal(3, exporter.animationData.Length);
        Assert.Equal("Take 001", exporter.animator.state);
        Assert.Equal(2f / 3, exporter.animator.normalizedTime);
        // The private frame counter is read by reflection; after four frames over a three-frame
        // bake it must be 1.
        Assert.Equal(1, (int)typeof(AnimationDataExporter).GetField("currentFrame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(exporter));
        AssertSkinnedDraws(exporter, exporter.material, exporter.bones, 4);
    }

    [Fact]
    public void InfiniteScrollRecyclesItsItemsAndShowsTheirPoints()
    {
        // Twelve points with x 0, 10, …, 110, so the item for index i shows x 10·i.
        Singleton<ManageData>.instance.pointDatas = Enumerable.Range(0, 12).Select(i => new PointData { x = i * 10, type = 1 }).ToList();
        Screen.height = 300;
        var list = new GameObject("list", typeof(RectTransform));
        var scroll = list.AddComponent<ScrollRect>();
        var content = new GameObject("content", typeof(RectTransform)).GetComponent<RectTransform>();
        content.SetParent(list.transform, false);
        scroll.content = content;
        var item = new GameObject("item", typeof(RectTransform));
        ((RectTransform)item.transform).sizeDelta = new Vector2(200, 50);
        var point = item.AddComponent<PointDataProperty>();
        // label is made first so GetComponentInChildren<Text> on an item returns it.
        var texts = new[] { "label", "x", "y", "z", "type" }.Select(n => Make<Text>(n, item.transform)).ToArray();
        point.text_X = texts[1];
        point.text_Y = texts[2];
        point.text_Z = texts[3];
        point.text_type = texts[4];
        var infinite = list.AddComponent<InfiniteScroll>();
        infinite.content = content;
        infinite.itemPrefab = item;
        SceneRunner.Step(1);
        Func<string[]> names = () => content.Cast<Transform>().Select(t => t.name).ToArray();
        // Ten items are kept, named after the data index they show; item 3 sits 3 × 50 below the
        // top.
        Assert.Equal(Enumerable.Range(0, 10).Select(i => i.ToString()), names());
        Assert.Equal(new Vector3(0, -150, 0), content.GetChild(3).localPosition);
        Assert.Equal("3", content.GetChild(3).GetComponentInChildren<Text>().text);
        Assert.Equal("30", content.GetChild(3).GetComponent<PointDataProperty>().text_X.text);

        // Dragging up 250 pixels scrolls forward one item: the first is recycled so indices 1 to
        // 10 remain and the content sits at 150.
        infinite.OnBeginDrag(new PointerEventData(null) { position = new Vector2(0, 100) });
        infinite.OnDrag(new PointerEventData(null) { position = new Vector2(0, 350) });
        SceneRunner.Step(1);
        Assert.Equal(Enumerable.Range(1, 10).Select(i => i.ToString()), names());
        Assert.Equal("10", content.GetChild(9).GetComponentInChildren<Text>().text);
        Assert.Equal(150, content.localPosition.y);

        // Dragging down 170 pixels must bring item 0 back and leave the content at 50.
        infinite.OnBeginDrag(new PointerEventData(null) { position = new Vector2(0, 200) });
        infinite.OnDrag(new PointerEventData(null) { position = new Vector2(0, 30) });
        SceneRunner.Step(1);
        Assert.Equal(Enumerable.Range(0, 10).Select(i => i.ToString()), names());
        Assert.Equal(50, content.localPosition.y);
    }

    [Fact]
    public void SetLineChatHandsOnEachPairOfImages()
    {
        var chat = Make<SetLineChat>();
        for (int i = 0; i < 3; i++)
        {
            var image = new GameObject("image" + i, typeof(RectTransform)).AddComponent<Image>();
            image.rectTransform.localPosition = new Vector3(i * 10, i * i, 0);
            chat.rawImages.Add(image);
        }
        SceneRunner.Step(1);
        // Three images give two pairs, (0, 1) and (1, 2), so the middle position appears twice.
        Assert.Equal(new[] { new Vector2(0, 0), new Vector2(10, 1), new Vector2(10, 1), new Vector2(20, 4) }, chat.LineChat.datas.SelectMany(d => d));
    }

    [Fact]
    public void SimuMap2DUIShowsTheSettingsAndSwitchesTheController()
    {
        Make<InitManagerData>();
        var ui = Make<SimuMap2DUI>();
        ui.buttonSwitchCar = Make<Button>();
        ui.gameObjectSetingPopup = new GameObject("popup");
        ui.gameObjectSetingPopup.SetActive(false);
        ui.toggleSwitchVehicle = Make<Toggle>();
        var car = new GameObject("car");
        ui.prometeoCarController = car.AddComponent<PrometeoCarController>();
        ui.vehicleControllerMotion = car.AddComponent<VehicleControllerMotion>();
        ui.vehicleControllerMotion.enabled = false;
        SceneRunner.Step(1);
        // Each click flips the settings popup.
        ui.buttonSwitchCar.onClick.Invoke();
        Assert.True(ui.gameObjectSetingPopup.activeSelf);
        ui.buttonSwitchCar.onClick.Invoke();
        Assert.False(ui.gameObjectSetingPopup.activeSelf);
        // Setting isOn raises the toggle's value-changed event at once, so the checks can follow
        // directly; on sets the data flag and hands control from the Prometeo controller to the
        // motion controller, off reverses both.
        ui.toggleSwitchVehicle.isOn = true;
        Assert.True(DependencyInJector.Resolve<IManagerData>().isDataVehicleController);
        Assert.False(ui.prometeoCarController.enabled);
        Assert.True(ui.vehicleControllerMotion.enabled);
        ui.toggleSwitchVehicle.isOn = false;
        Assert.False(DependencyInJector.Resolve<IManagerData>().isDataVehicleController);
        Assert.True(ui.prometeoCarController.enabled);
        Assert.False(ui.vehicleControllerMotion.enabled);
    }

    [Fact]
    public void ParsersDrawTheShippedCrosswalksAndJunction()
    {
        var crosswalks = Make<ParserCrossWalkData>();
        crosswalks.lineRenderer = Make<LineRenderer>("template");
        crosswalks.lineRenderParent = new GameObject("crosswalks").transform;
        var junctions = Make<ParserjunctionData>();
        junctions.lineRenderer = crosswalks.lineRenderer;
        junctions.lineRenderParent = new GameObject("junctions").transform;
        SceneRunner.Step(1);
        // Two crosswalks and one four-point junction are expected from the shipped data files.
        Assert.Equal(2, crosswalks.lineRenderParent.childCount);
        Assert.Equal(new[] { new Vector3(10.5f, 0, 20), new Vector3(18.5f, 0, 20), new Vector3(18.5f, 0, 24), new Vector3(10.5f, 0, 24) },
            Positions(crosswalks.lineRenderParent.GetChild(0).GetComponent<LineRenderer>()));
        Assert.Equal(4, junctions.lineRenderParent.GetChild(0).GetComponent<LineRenderer>().positionCount);
        Assert.Equal(1, junctions.lineRenderParent.childCount);
        Assert.Contains("Crosswalk ID: crosswalk_2", logs);
        Assert.Contains("overlap_crosswalk_1_lane_2", logs);
        Assert.Contains("junction ID: junction_1", logs);
    }

    [Fact]
    public void ParserReadsOnlyTheNamedBlocksAndSkipsOtherFields()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        // The file mixes a header whose string holds braces, a comment, an unrelated lane block,
        // an escaped quote in the id, points with fields in any order and unknown fields, all of
        // which must be skipped or read correctly.
        File.WriteAllText(Path.Combine(dir, "crosswalk.txt"),
            "header { version: \"1\" date: \"x { y }\" }\n# a comment\nlane { id { id: \"l\" } }\n" +
            "crosswalk {\n  id { id: \"c\\\"1\" }\n  polygon { point { x: 666001 y: 3523002 z: 5 } unknown: 3 point { z: 1 y: 3523004.5 x: 666003 } }\n  overlap_id { id: \"o\" }\n  extra { a: 1 }\n}\n");
        string old = Application.streamingAssetsPath;
        // Points the parser at the temp folder; the old path is restored in finally.
        Application.streamingAssetsPath = dir;
        try
        {
            var crosswalks = Make<ParserCrossWalkData>();
            crosswalks.lineRenderer = Make<LineRenderer>("template");
            crosswalks.lineRenderParent = new GameObject("crosswalks").transform;
            SceneRunner.Step(1);
            Assert.Equal(1, crosswalks.lineRenderParent.childCount);
            // The file's y becomes the Unity z and its z is dropped: x 666001, y 3523002 must come
            // out as (1, 0, 2).
            Assert.Equal(new[] { new Vector3(1, 0, 2), new Vector3(3, 0, 4.5f) }, Positions(crosswalks.lineRenderParent.GetChild(0).GetComponent<LineRenderer>()));
            // The escaped quote is kept in the id, and the overlap id is logged bare.
            Assert.Contains("Crosswalk ID: c\"1", logs);
            Assert.Contains("o", logs);
        }
        finally
        {
            Application.streamingAssetsPath = old;
            Directory.Delete(dir, true);
        }
    }
}
