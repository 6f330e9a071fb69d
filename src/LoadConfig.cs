/*
 * Reads the streaming-assets file named network, wraps its text into a JSON object and stores its
 * network field in the shared data, then activates one of two transport objects. The coroutine
 * calls SwitchNetWork at the end whatever the outcome. On a failed request, the mode keeps its
 * current value, which is 0 in a fresh ManagerData.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LoadConfig : MonoBehaviour
{
    private IManagerData _managerData;
    public GameObject zmq;
    public GameObject udp;
    // Start is called before the first frame update
    void Start()
    {
        _managerData = DependencyInJector.Resolve<IManagerData>();
        StartCoroutine(LoadIP(SwitchNetWork));
    }
    private void SwitchNetWork()
    {
        // Only mode 1 selects the udp object; 0 and any other value select zmq.
        switch (_managerData.networkMode)
        {
            case 0:
                zmq.SetActive(true);
                udp.SetActive(false);
                break;
            case 1:
                udp.SetActive(true);
                zmq.SetActive(false);
                break;
            default:
                zmq.SetActive(true);
                udp.SetActive(false);
                break;
        }
    }
    IEnumerator LoadIP(Action onLoaded)
    {
        // 设置请求URL
        string url = Application.streamingAssetsPath + "/" + "network";
        string result = "";
        // 发起web请求
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        // 加载完成
        if (request.result == UnityWebRequest.Result.Success)
        {
            // 获取文本内容
            result = "{" + request.downloadHandler.text + "}";
        }
        else
        {
            Debug.Log("load error");
        }
        if (!string.IsNullOrEmpty(result))
        {
            // The braces are added because the file holds bare members. Text such as "network":1
            // becomes {"network":1}, which parses and sets networkMode to 1.
            JObject jsonObject = JObject.Parse(result);
            _managerData.networkMode = (int)jsonObject["network"];
        }
        request.Dispose();
        // The callback runs after a failure too, so one of the two objects is always switched on.
        onLoaded?.Invoke();
        yield return 0;
    }
}
