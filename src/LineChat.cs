/*
 * Serializable holder of a list of Vector2 arrays; AddDatas appends the given array reference
 * itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LineChat
{
    public List<Vector2[]> datas = new List<Vector2[]>();

    public void AddDatas(Vector2[] data)
    {
        datas.Add(data);
    }
}
