using UnityEngine;

public class cameraT : MonoBehaviour
{
    public Camera TCamera;
    // Start is called before the first frame update
    void Start()
    {
        TCamera.aspect = 0.5f;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
