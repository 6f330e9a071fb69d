/*
 * Logs the order of Start, Update, LateUpdate and a coroutine within each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CorTest2 : MonoBehaviour
{
    int i = 0;

    void Start()
    {
        Debug.Log("start 1");
        // The coroutine runs to its first yield immediately, so its first log comes between the
        // two Start logs.
        StartCoroutine(Test());

        Debug.Log("start 2");
    }

    // Update is called once per frame
    void Update()
    {
        Debug.Log("第" + (++i) + "帧开始");
    }

    void LateUpdate()
    {
        Debug.Log("第" + i + "帧结束");
    }

    IEnumerator Test()
    {
        while (true)
        {
            Debug.Log("协程1第一次");
            yield return null; //通过yield的方式返回主函数
            Debug.Log("协程1第二次");
        }
    }
}
