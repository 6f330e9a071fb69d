/*
 * Walks the assigned lightObjects at startup and looks up each object's LightProperty component.
 */
using System.Collections.Generic;
using UnityEngine;

public class AllLightObJData : MonoBehaviour
{
    [SerializeField]
    public List<GameObject> lightObjects = new List<GameObject>();
    private void Start()
    {
        foreach (GameObject item in lightObjects)
        {
            LightProperty lightProperty;
            // TryGetComponent leaves lightProperty null when the object has none, which the check
            // below relies on.
            item.TryGetComponent<LightProperty>(out lightProperty);
            if(lightProperty!=null)
            {

            }
        }
    }
}
