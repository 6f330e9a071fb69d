/*
 * Records and logs the world position of each assigned transform once at startup, in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class GetPostions : MonoBehaviour
{
    public List<Transform> transforms = new List<Transform>();
    private List<Vector3> vector3s = new List<Vector3>();
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < transforms.Count; i++)
        {
            
            vector3s.Add(transforms[i].position);
            Debug.Log(transforms[i].position);
        }
    }
}
