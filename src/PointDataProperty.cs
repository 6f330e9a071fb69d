/*
 * Shows the x, y, z and type of one entry in ManageData's shared point list in four UI texts.
 * ShowUpdateData does nothing when the list is empty, but index must still lie within the list.
 */
using UnityEngine;
using UnityEngine.UI;

public class PointDataProperty : MonoBehaviour
{
    public Text text_X;
    public Text text_Y;
    public Text text_Z;
    public Text text_type;
    void Start()
    {
        
    }

    public void ShowUpdateData(int index)
    {
        if (Singleton<ManageData>.instance.pointDatas.Count>0)
        {
            text_X.text = string.Format("{0}", Singleton<ManageData>.instance.pointDatas[index].x);
            text_Y.text = string.Format("{0}", Singleton<ManageData>.instance.pointDatas[index].y);
            text_Z.text = string.Format("{0}", Singleton<ManageData>.instance.pointDatas[index].z);
            text_type.text = string.Format("{0}", Singleton<ManageData>.instance.pointDatas[index].type);
        }
    }
   
}
