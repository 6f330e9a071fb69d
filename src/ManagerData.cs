/*
 * Holds the state shared through the IManagerData registration: network mode, the vehicle-control
 * switch, and frame, point cloud, vehicle, traffic light, motion and parking data. Every one of
 * these is created empty at construction except roadbounddata.
 */
using Simulation.Data;
using UnityEngine;

public class ManagerData : IManagerData
{
    /// <summary>
    /// LoadConfig reads 0 as the zmq mode, and the value stays 0 if the config file cannot be
    /// loaded.
    /// </summary>
    public int networkMode { get; set; } = 0;
    /// <summary>
    /// Null until some caller assigns it.
    /// </summary>
    public byte[] roadbounddata { get; set; }

    /// <summary>
    /// SimuMap2DUI's toggle sets this. VehicleControllerMotion applies vehicleMotion only while it
    /// is true.
    /// </summary>
    public bool isDataVehicleController { get; set; } = false;
    /// <summary>
    /// The lock objects are plain instances, and this class never locks on them itself. The private
    /// setter keeps this one from being replaced outside the class.
    /// </summary>
    public object _lockObjectLane { get; private set; } = new object();
    public FrameData frameData { get; set; } = new FrameData();
    /// <summary>
    /// 点云数据锁
    /// </summary>
    public object _lockPointCloudV3Data { get; private set; } = new object();
    /// <summary>
    /// 点云数据
    /// </summary>
    public PointCloudV3Data pointCloudV3Data { get; set; } = new PointCloudV3Data();
    /// <summary>
    /// 车辆基础自身数据
    /// </summary>
    public VehicleInfo vehicleInfo { get; set; } = new VehicleInfo();
    /// <summary>
    /// 红绿灯数据锁
    /// </summary>
    public object _locktrafficLightInfo { get; private set; } = new object();
    /// <summary>
    /// 红绿灯数据
    /// </summary>
    public TrafficLightInfo trafficLightInfo { get; set; } = new TrafficLightInfo();
    /// <summary>
    /// 车辆控制帧数据
    /// </summary>
    public VehicleMotion vehicleMotion { get; set; } = new VehicleMotion();
    /// <summary>
    /// 车位数据锁
    /// </summary>
    public object _lockObjectAPA { get; set; } = new object();
    /// <summary>
    /// 车位数据
    /// </summary>
    public APAData apaData { get; set; } = new APAData();
}
