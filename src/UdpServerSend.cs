/*
 * Runs a UDP endpoint on port 9001 that answers each incoming datagram. A background thread blocks
 * on ReceiveFrom, records the sender, and tries to reply with four protobuf EventData messages:
 * frame data, road bound, traffic light info and APA data, read from a shared manager under its
 * locks. It then parses the received datagram as an EventData and stores a VehicleMotion payload
 * on the manager. The manager is resolved through DependencyInJector, and the thread and socket
 * are shut down on application quit.
 */
using Google.Protobuf;
using Simulation.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class UdpServerSend : MonoBehaviour
{
    private Socket socket_Send;
    private byte[] recvData = new byte[10 * 1024];
    private byte[] sendData = new byte[10 * 1024];
    /// <summary>
    /// clientEnd is passed by ref to ReceiveFrom, so it always holds the most recent sender, and
    /// every reply goes there.
    /// </summary>
    private EndPoint clientEnd;
    private IPEndPoint ipEnd;
    private int recvLen;

    private Thread Server_ReceiveThread;
    private IManagerData _managerData;

    void Start()
    {
        _managerData = DependencyInJector.Resolve<IManagerData>();
        InitSocket();
    }

    IEnumerator SendMulticastData()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.015f);
        }
    }

    void InitSocket()
    {
        // IPAddress.Any binds on every local IPv4 interface.
        ipEnd = new IPEndPoint(IPAddress.Any, 9001);
        socket_Send = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        //服务端需要绑定ip地址和端口号
        socket_Send.Bind(ipEnd);
        // ReceiveFrom needs an initial EndPoint of the matching address family; this one is
        // overwritten with the real sender on the first receive.
        IPEndPoint sender = new IPEndPoint(IPAddress.Any, 0);
        clientEnd = sender;

        //开启一个线程连接，必须的，否则主线程卡死
        print("Listening to client receiving data thread + socket connection ...");
        Server_ReceiveThread = new Thread(new ThreadStart(SocketReceive));
        Server_ReceiveThread.Start();
    }


    void SocketSend(string sendStr)
    {

        sendData = new byte[10 * 1024];
        //数据类型转换
        sendData = System.Text.Encoding.ASCII.GetBytes(sendStr);
        //发送给指定客户端
        socket_Send.SendTo(sendData, sendData.Length, SocketFlags.None, clientEnd);
    }

    void SocketSend(IMessage message)
    {
        //数据类型转换
        sendData = message.ToByteArray();
        //发送给指定客户端
        socket_Send.SendTo(sendData, 0, sendData.Length, SocketFlags.None, clientEnd);
    }

    void SocketSend(IMessage message, EndPoint endPoint)
    {
        //数据类型转换
        sendData = message.ToByteArray();
        //发送给指定客户端
        socket_Send.SendTo(sendData, 0, sendData.Length, SocketFlags.None, endPoint);
    }
    public byte[] ConvertEventDataToBytes(IMessage message)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            message.WriteTo(stream);
            return stream.ToArray();
        }
    }
    /// <summary>
    /// 服务器接收
    /// </summary>
    void SocketReceive()
    {
        IManagerData _managerData = DependencyInJector.Resolve<IManagerData>();
        recvData = new byte[1024];
        while (true)
        {
            //接收数据
            try
            {
                // On Windows an ICMP port-unreachable from an earlier send surfaces as
                // ConnectionReset on the next receive, so it is skipped and the loop waits again.
                recvLen = socket_Send.ReceiveFrom(recvData, ref clientEnd);
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
            {
                continue;
            }
            try
            {
                if (clientEnd != null)
                {
                    // Each lock guards the manager fields read inside it, so writers on other
                    // threads cannot change them mid-serialisation; the lane lock covers both
                    // frame data and road bound.
                    lock (_managerData._lockObjectLane)
                    {
                        var eventData = new Simulation.Data.EventData()
                        {
                            Type = "FrameData",
                            Payload = Google.Protobuf.ByteString.CopyFrom(ConvertEventDataToBytes(_managerData.frameData))
                        };
                        SocketSend(eventData);

                        var roadBoundEventData = new Simulation.Data.EventData()
                        {
                            Type = "FreeSpaceRoadBound",
                            Payload = Google.Protobuf.ByteString.CopyFrom(_managerData.roadbounddata)

                        };
                        SocketSend(roadBoundEventData);
                    }
                  
                    lock (_managerData._locktrafficLightInfo)
                    {
                        var trafficLightEventData = new Simulation.Data.EventData()
                        {
                            Type = "TrafficLightInfo",
                            Payload = _managerData.trafficLightInfo.ToByteString()
                        };
                        SocketSend(trafficLightEventData);
                    }

                    lock (_managerData._lockObjectAPA)
                    {
                        var apaEventData = new Simulation.Data.EventData()
                        {
                            Type = "APAData",
                            Payload = _managerData.apaData.ToByteString()
                        };
                        SocketSend(apaEventData);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while building or sending replies is logged, and the loop still goes
                // on to parse the received datagram.
                Debug.Log(e);
            } 

            try
            {
                // Only the first recvLen bytes are parsed, so leftover bytes from a longer earlier
                // datagram are ignored.
                var eventData = Simulation.Data.EventData.Parser.ParseFrom(recvData, 0, recvLen);
                if (eventData.Type.Equals("VehicleMotion"))
                {
                    // Other event types are ignored, and parse failures are swallowed so one bad
                    // datagram does not end the thread.
                    _managerData.vehicleMotion = Simulation.Data.VehicleMotion.Parser.ParseFrom(eventData.Payload);
                }
            }
            catch (Google.Protobuf.InvalidProtocolBufferException)
            {
            }     
            catch (Exception)
            {
            }
        }
    }

    void SocketQuit()
    {

        //关闭线程
        if (Server_ReceiveThread != null)
        {
            Server_ReceiveThread.Interrupt();
            Server_ReceiveThread.Abort();
        }
        //最后关闭socket
        if (socket_Send != null)
        {
            socket_Send.Dispose();
            socket_Send.Close();
        }
    }

    void OnApplicationQuit()
    {
        SocketQuit();
    }
}
