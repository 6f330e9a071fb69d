using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class LoadConfig : MonoBehaviour
{
    private IManagerData _imangerData;
    public GameObject zmq;
    public GameObject udp;
    // Start is called before the first frame update
    void Start()
    {
        _imangerData = DependencyInJector.Resolve<IManagerData>();
        StartCoroutine(LoadIP(SwitchNetWork));
    }
    private void SwitchNetWork()
    {
        switch (_imangerData.networkMode)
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
    IEnumerator LoadIP(Action A)
    {
        // 设置请求URL
        string url = Application.streamingAssetsPath + "/" + "network";
        string result = "";
        // 发起web请求
        UnityWebRequest WWWrequest = UnityWebRequest.Get(url);
        yield return WWWrequest.SendWebRequest();

        // 加载完成
        if (WWWrequest.result == UnityWebRequest.Result.Success)
        {
            // 获取文本内容
            result = "{" + WWWrequest.downloadHandler.text + "}";
        }
        else
        {
            Debug.Log("load error");
        }
        if (!string.IsNullOrEmpty(result))
        {
            JObject jsonObject = JObject.Parse(result);
            _imangerData.networkMode = (int)jsonObject["network"];
        }
        WWWrequest.Dispose();
        A?.Invoke();
        yield return 0;
    }
}
