/*
 * Shared data store reached through Singleton<ManageData>.instance. Radar4D clears and refills
 * pointDatas each scan and clears tempAllTrackBoxs, while InstancedIndirectExample reads
 * pointDatas from a worker thread.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using NetMQ;
using NetMQ.Sockets;
using System.Net.Sockets;
using UnityEngine;
using Newtonsoft.Json;
using Google.Protobuf;
using System.Diagnostics;
using System.Security.Cryptography;
using Simulation.Data;
using Debug = UnityEngine.Debug;

/// <summary>
/// 数据管理
/// </summary>
public class ManageData : Singleton<ManageData>
{


    public FrameData radarData { get; set; }

    /// <summary>
    /// 点云数据
    /// </summary>
    public List<Vector4> vector3s { get; set; } = new List<Vector4>();

    /// <summary>
    /// 解编码的点云数据
    /// </summary>
    public List<PointData> pointDatas { get; set; } = new List<PointData>();

    /// <summary>
    /// Keyed by string; Radar4D logs each entry as JSON when K is pressed.
    /// </summary>
    public Dictionary<string, TrackBox> tempAllTrackBoxs { get; set; } = new Dictionary<string, TrackBox>();
}
