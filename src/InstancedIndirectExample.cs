/*
 * Draws a point cloud with indirect GPU instancing. A worker thread copies the shared
 * ManageData.pointDatas list into position and color arrays, and a coroutine uploads those arrays
 * to compute buffers every 0.02 s and issues the draw. When the worker sees more points than the
 * arrays hold, it raises instanceCount and sets isUpdate. Update on the main thread then rebuilds
 * the arrays and buffers through UpdateBuffers, which clears isUpdate so filling resumes. Slots
 * beyond the current point count are hidden by zeroing their position and alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Cryptography;
using Google.Protobuf;

/// <summary>
/// Holds a display color and an integer type code for a point.
/// </summary>
internal class PointCloudInfo
{
    /// <summary>
    /// 材质颜色
    /// </summary>
    public Color pointcolor { get; set; }

    /// <summary>
    /// 类型
    /// </summary>
    public int type { get; set; }

}

public class InstancedIndirectExample : MonoBehaviour
{
    [Header("point cloud caches")]
    public int instanceCount = 2048;

    public Mesh instanceMesh;
    public Material instanceMaterial;

    private bool isUpdate = false;

    /// <summary>
    /// Instance count the buffers were last built for; Update rebuilds whenever instanceCount
    /// differs from it.
    /// </summary>
    int cachedInstanceCount = -1;
    ComputeBuffer positionBuffer;
    ComputeBuffer argsBuffer;
    ComputeBuffer colorBuffer;
    private uint numIndices;

    /// <summary>
    /// Indirect draw arguments: index count per instance, instance count, then start index, base
    /// vertex and start instance, which stay zero.
    /// </summary>
    uint[] args = new uint[5] { 0, 0, 0, 0, 0 };
    public List<Vector4> AllColors = new List<Vector4>();
    Vector4[] positions;
    Vector4[] colors;

    [Header("色值")]
    public List<Color> allcolors = new List<Color>();

    public Thread WorkerthreadC;

    /// <summary>
    /// Point count read on the worker's latest pass.
    /// </summary>
    private int pointlen;

    /// <summary>
    /// Highest point count seen so far, marking the upper end of the range Hidepoints blanks.
    /// </summary>
    private int temppointlen;

    [Header("色卡")]
    public Gradient coloring_D;

    Color c; 

    Vector4 colorvector4;

    void Awake()
    {
        Application.targetFrameRate = 45;
    }

    void Start()
    {
        // Created once, before UpdateBuffers writes into it; its five entries never change size,
        // so resizing only rewrites its contents.
        argsBuffer = new ComputeBuffer(args.Length, sizeof(uint), ComputeBufferType.IndirectArguments);
        UpdateBuffers();
        StartCoroutine(DrawPointClouds());
        WorkerthreadC = new Thread(GetPointsData);
        WorkerthreadC.Start();

        Debug.Log("开启点云显示");
    }

    void Update()
    {
        // Update starting position buffer
        if (cachedInstanceCount != instanceCount)
            UpdateBuffers();
    }

    IEnumerator DrawPointClouds()
    {
        yield return new WaitForSeconds(1f);
        while (true)
        {
            // The whole arrays are uploaded each tick with whatever the worker has written so far.
            // Rebinding picks up new buffers after UpdateBuffers replaces them.
            yield return new WaitForSeconds(0.02f);

            positionBuffer.SetData(positions);
            colorBuffer.SetData(colors);
            instanceMaterial.SetBuffer("positionBuffer", positionBuffer);
            instanceMaterial.SetBuffer("colorBuffer", colorBuffer);

            // A 1000-unit box at the origin serves as the culling bounds. The instance count comes
            // from argsBuffer, shadows are off and drawing is on layer 6.
            Graphics.DrawMeshInstancedIndirect(instanceMesh, 0, instanceMaterial, new Bounds(Vector3.zero, new Vector3(1000.0f, 1000.0f, 1000.0f)), argsBuffer, 0, null, ShadowCastingMode.Off, false, 6, null, LightProbeUsage.BlendProbes);
        }
    }


    /// <summary>
    /// 异步获取点云数据
    /// </summary>
    private void GetPointsData()
    {
        List<PointData> temppointData = new List<PointData>();
        while (true)
        {
            Thread.Sleep(1);
            // 获取他数据
            if (Singleton<ManageData>.instance.pointDatas != null)
            {
                // Takes the list reference, so it reads the same list that Radar4D clears and
                // refills.
                temppointData = Singleton<ManageData>.instance.pointDatas;
                pointlen = temppointData.Count;


                //写自己的————更改显存写入子线程无法更改的运行
                if (pointlen > positions.Length)
                {
                    isUpdate = true;
                    instanceCount = pointlen;
                }

                if (!isUpdate)
                {
                    // On growth, records the new high-water mark. Otherwise it blanks every slot
                    // from pointlen up to that mark: after 500 points and then 300, slots 300..499
                    // are hidden.
                    if (temppointlen < pointlen)
                    {
                        temppointlen = pointlen;
                    }
                    else
                    {
                        //去除渲染
                        Hidepoints(pointlen);
                    }

                    if (pointlen > 0)
                    {
                        for (int i = 0; i < pointlen; i++)
                        {
                            try
                            {
                                // The w component is 0.1 for every position.
                                positions[i] = new Vector4(temppointData[i].x, temppointData[i].y, temppointData[i].z, 0.1f);
                                // Type codes 0 through 7 each pick a fixed color; any other type
                                // leaves the slot's previous color in place.
                                switch (temppointData[i].type)
                                {
                                    case 0://车

                                        colors[i] = new Vector4(1f, 0f, 0, 1f);

                                        break;
                                    case 1://建筑

                                        colors[i] = new Vector4(161f / 255f, 1f, 0, 1f);

                                        break;
                                    case 2://灯

                                        colors[i] = new Vector4(0f, 168f / 255f, 0, 1f);
                                        break;
                                    case 3:

                                        colors[i] = new Vector4(1f, 124f / 255f, 0, 1f);
                                        break;
                                    case 4:

                                        colors[i] = new Vector4(0f, 198f / 255f, 22f / 255f, 1f);
                                        break;
                                    case 5:

                                        colors[i] = new Vector4(54f / 255f, 94f / 255f, 222f / 255f, 1f);
                                        break;
                                    case 6:

                                        colors[i] = new Vector4(100f / 255f, 94f / 255f, 150f / 255f, 1f);
                                        break;
                                    case 7:

                                        colors[i] = new Vector4(78f / 255f, 124f / 255f, 202f / 255f, 1f);
                                        break;
                                }
                            }
                            catch (Exception)
                            {
                                // An exception while reading one point skips that point and moves
                                // on to the next.
                                continue;
                            }

                        }
                    }
                    else
                    {
                        // With no points, every slot up to the high-water mark is hidden.
                        Hidepoints(0);
                    }
                }
            }
        }
    }

    void UpdateBuffers()
    {
        // Floors instanceCount at 1 so the buffers and arrays are never empty.
        if (instanceCount < 1)
        {
            instanceCount = 1;
        }

        // Positions
        if (positionBuffer != null) positionBuffer.Release();
        if (colorBuffer != null) colorBuffer.Release();

        // 16 bytes per element matches one Vector4 of four floats.
        positionBuffer = new ComputeBuffer(instanceCount, 16);
        colorBuffer = new ComputeBuffer(instanceCount, 16);
        positions = new Vector4[instanceCount];
        colors = new Vector4[instanceCount];

        positionBuffer.SetData(positions);
        colorBuffer.SetData(colors);
        instanceMaterial.SetBuffer("positionBuffer", positionBuffer);
        instanceMaterial.SetBuffer("colorBuffer", colorBuffer);

        // Indirect args
        numIndices = (instanceMesh != null) ? instanceMesh.GetIndexCount(0) : 0;
        args[0] = numIndices;
        args[1] = (uint)instanceCount;
        argsBuffer.SetData(args);

        cachedInstanceCount = positions.Length;

        // Clearing the flag lets the worker thread resume filling the newly sized arrays.
        isUpdate = false;
    }

    void OnDisable()
    {
        if (positionBuffer != null)
            positionBuffer.Release();
        positionBuffer = null;

        if (colorBuffer != null)
            colorBuffer.Release();
        colorBuffer = null;

        if (argsBuffer != null)
            argsBuffer.Release();
        argsBuffer = null;
    }

    /// <summary>
    /// 隐藏遮挡不用的点
    /// </summary>
    /// <param name="index">索引</param>
    private void Hidepoints(int index)
    {
        for (int i = index; i < temppointlen; i++)
        {
            //去除渲染
            positions[i] = new Vector4(0, 0, 0, 0);
            // Hidden points get zero position and zero alpha.
            colors[i] = new Vector4(21f / 255f, 27f / 255f, 48f / 255f, 0);
        }
    }


    private void OnApplicationQuit()
    {
        CloseThread_singlePoint();
    }

    private void OnDestroy()
    {
        CloseThread_singlePoint();
    }

    /// <summary>
    /// Interrupts and then aborts the worker thread. It is reached from both OnApplicationQuit and
    /// OnDestroy.
    /// </summary>
    public void CloseThread_singlePoint()
    {
        if (WorkerthreadC != null)
        {
            WorkerthreadC.Interrupt();
            WorkerthreadC.Abort();
        }

    }
}
