/*
 * Properties for network mode, road bound bytes, frame, point cloud, vehicle, traffic light,
 * motion and APA data, with four lock objects beside them. Only _lockObjectAPA is settable.
 */
using Simulation.Data;

public interface IManagerData
{
    int networkMode { get; set; }
    byte[] roadbounddata { get; set; }
    bool isDataVehicleController { get; set; }
    object _lockObjectLane { get; }
    FrameData frameData { get; set; }
    object _lockPointCloudV3Data { get; }
    PointCloudV3Data pointCloudV3Data { get; set; }
    VehicleInfo vehicleInfo { get; set; }
    object _locktrafficLightInfo { get; }
    TrafficLightInfo trafficLightInfo { get; set; }
    VehicleMotion vehicleMotion { get; set; }
    object _lockObjectAPA { get; set; }
    APAData apaData { get; set; }
}
