/*
 * Stores a lane point's index, type, group and two linked Transforms.
 */
using UnityEngine;

public class LanePointProperty : MonoBehaviour
{
    public int index;
    public int type;
    public int group;

    public Transform PointA;
    public Transform PointB;
    void Start()
    {
    }
}
