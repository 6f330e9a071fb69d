/*
 * At startup, passes the local positions of each adjacent pair of UI images, in list order, to
 * LineChat as two-point data, so n images give n - 1 segments.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetLineChat : MonoBehaviour
{
    public List<Image> rawImages = new List<Image>();

    public LineChat LineChat = new LineChat();

    private void Start()
    {
        for (int i = 0; i < rawImages.Count - 1; i++)
        {
            Vector2[] datas = new Vector2[2];
            datas[0] = rawImages[i].rectTransform.localPosition;
            datas[1] = rawImages[i + 1].rectTransform.localPosition;
            this.LineChat.AddDatas(datas);
        }
    }

    void Update()
    {
    }
}
