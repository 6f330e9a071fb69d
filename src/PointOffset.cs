using System.Collections.Generic;
using UnityEngine;

public class PointOffset : MonoBehaviour
{
    public Transform targetCar;
    public List<Transform> transforms = new List<Transform>();
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < transforms.Count; i++)
        {
            transforms[i].position = transforms[i].position - targetCar.position ;
        }
        targetCar.position = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {

    }


}
