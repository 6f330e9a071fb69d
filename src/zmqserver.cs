/*
 * Publishes simulation data over ZeroMQ from a background thread. One second after Start,
 * zmqserver calls init, which closes any previous ZMQS and starts a thread running WorkEvent. That
 * loop binds a publisher and, about every 10 ms, sends each protobuf message from the injected
 * IManagerData as two frames, a topic name and the bytes. Lane, traffic-light and APA data are
 * read under the manager's locks. Quitting the application stops the thread and cleans up NetMQ.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using Google.Protobuf;
using NetMQ;
using NetMQ.Sockets;
using Newtonsoft.Json;
using Simulation.Data;
using UnityEngine;

public class ZMQS
{
    private static ZMQS instance = null;
    private static readonly object obj = new object();
    /// <summary>
    /// This is an instance property, not a static one. The getter creates the shared instance
    /// lazily under the lock, while the setter assigns without locking.
    /// </summary>
    public ZMQS Instance
    {
        get
        {
            lock (obj)
            {
                if (instance == null)
                    instance = new ZMQS();
                return instance;
            }
        }
        set
        {
            instance = value;
        }
    }
    //线程初始化任务
    public Thread WorkerthreadS;
    /// <summary>
    /// Keeps ZMQS's own publish loop running; InitializeStart sets it to true.
    /// </summary>
    public bool _Run = false;

    public void WorkEvent()
    {
        // Makes AsyncIO use its managed .NET implementation before any socket is created.
        AsyncIO.ForceDotNet.Force();
        using (var publisher = new PublisherSocket())
        {
            publisher.Bind("tcp://*:5557");
            int i = 0;
            while (_Run)
            {

                // Sends topic frame "A" followed by an increasing counter as text, about once per
                // second.
                publisher.SendMoreFrame("A").SendFrame(i.ToString());
                i++;

                Thread.Sleep(1000);
            }
        }
    }

    public ZMQS()
    {
        if (WorkerthreadS != null)
        {
            WorkerthreadS.Interrupt();
            WorkerthreadS.Abort();
        }
    }

    ~ZMQS()
    {
    }

    //启动线程
    public void InitializeStart(Action workEvent)
    {
        // The thread runs whichever delegate the caller passes in, not necessarily this class's
        // WorkEvent.
        WorkerthreadS = new Thread(new ThreadStart(workEvent));
        this._Run = true;
        WorkerthreadS.Start();
        UnityEngine.Debug.Log("开启ZMQ发布数据线程");
    }

    //关闭线程
    public void CloseThread()
    {
        if (WorkerthreadS != null)
        {
            WorkerthreadS.Interrupt();
            WorkerthreadS.Abort();
            UnityEngine.Debug.Log("关闭ZMQ发布数据线程");
        }
    }
}

public class zmqserver : MonoBehaviour
{
    public ZMQS zMQS;
    private bool issend = true;
    private bool issend_always = false;
    private byte[] reqdata;
    private string topickey;

    private IManagerData _managerData;
    void Awake()
    {
        zMQS = new ZMQS();

    }
    void Start()
    {
        _managerData = DependencyInJector.Resolve<IManagerData>();
        this.InvokeRepeating("init", 1f, 0f);
    }

    //发布服务器初始化任务
    public void init()
    {
        // Closing first stops the old thread and cleans up NetMQ before a new publisher binds the
        // same port.
        CloseZMQServer();
        //并启动发布服务器接受线程
        zMQS = new ZMQS();
        zMQS.InitializeStart(WorkEvent);
    }

    //事件处理
    public void WorkEvent()
    {
        issend = true;
        issend_always = false;
        topickey = "";
        AsyncIO.ForceDotNet.Force();
        using (var publisher = new PublisherSocket())
        {
            publisher.Bind("tcp://*:5556");
            byte[] radardata = null;
            byte[] roadpointdata = null;
            byte[] vehicleinfodata = null;
            byte[] trafficdata = null;
            byte[] apadata = null;
            // Runs until the thread is aborted or an exception escapes, at which point the using
            // block disposes the publisher.
            while (true)
            {

                // Boundary data is already in bytes and is read outside any lock.
                roadpointdata = _managerData.roadbounddata;
                lock (_managerData._lockObjectLane)
                {
                    try
                    {
                        // A serialisation failure is logged and rethrown, which ends the
                        // publishing loop.
                        radardata = ConvertEventDataToBytes(_managerData.frameData);
                    }
                    catch (Exception ex)
                    {
                        Debug.Log(ex);
                        throw ex;
                    }
                    try
                    {
                        if (radardata != null)
                        {
                            publisher.SendMoreFrame("RoadLaneData").SendFrame(radardata);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                   
                    if (roadpointdata != null)
                    {
                        publisher.SendMoreFrame("RoadBoundData").SendFrame(roadpointdata);
                    }

                }

               // Vehicle info is serialised without taking a lock.
               vehicleinfodata = ConvertEventDataToBytes(_managerData.vehicleInfo);
                if (vehicleinfodata != null)
                {
                    publisher.SendMoreFrame("VehicleInfoData").SendFrame(vehicleinfodata);
                }

                lock (_managerData._locktrafficLightInfo)
                {
                    trafficdata = ConvertEventDataToBytes(_managerData.trafficLightInfo);
                    if (trafficdata != null)
                    {
                        publisher.SendMoreFrame("TrafficLightData").SendFrame(trafficdata);
                    }
                }
                lock (_managerData._lockObjectAPA)
                {
                    apadata = ConvertEventDataToBytes(_managerData.apaData);
                    if (apadata != null)
                    {
                        publisher.SendMoreFrame("APAData").SendFrame(apadata);
                    }
                }

                Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// Writes the protobuf message into a memory stream and returns its bytes. A message with only
    /// default fields gives a zero-length array, which is still sent.
    /// </summary>
    public byte[] ConvertEventDataToBytes(IMessage message)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            message.WriteTo(ms);
            return ms.ToArray();
        }
    }
    private void ZMQSendMoreData(string topic, byte[] datas)
    {
        issend_always = true;
        reqdata = datas;
        topickey = topic;
    }

    void OnApplicationQuit()
    {
        CloseZMQServer();
    }

    //关闭
    public void CloseZMQServer()
    {
        issend = false;
        if (zMQS != null)
        {
            zMQS.CloseThread();
            // Passing false tells NetMQ not to block waiting for pending messages during cleanup.
            NetMQConfig.Cleanup(false);
            // Clearing the reference makes later calls skip the shutdown.
            zMQS = null;
        }
    }

}
