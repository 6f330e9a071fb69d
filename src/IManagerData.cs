using Simulation.Data;

public interface IManagerData
{
    int networkMode { get; set; }
    byte[] roadbounddata { get; set; }
    bool isDataVehicleController { get; set; }
    object _lookObjectLane { get; }
    FrameData frameData { get; set; }
    object _lookPointCloudV3Data { get; }
    PointCloudV3Data pointCloudV3Data { get; set; }
    VehicleInfo vehicleInfo { get; set; }
    object _looktrafficLightInfo { get; }
    TrafficLightInfo trafficLightInfo { get; set; }
    VehicleMotion vehicleMotion { get; set; }
    object _lookObjectAPA { get; set; }
    APAData apaData { get; set; }
}
