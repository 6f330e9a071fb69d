/*
 * Component that stores a serialized LightStatus value on its GameObject.
 */
using System;
using UnityEngine;
[Serializable]
public class LightProperty : MonoBehaviour
{
    public LightStatus status;
    
    void Start() 
    {
        
    }
}
