using UnityEngine;

public class GridMap : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        for (int i = 0; i < 1000; i++)
        {
            for (int j = 0; j < 1000; j++)
            {
                Gizmos.DrawCube(new Vector3(i, 0, j),new Vector3(1,1,1));
            }
        }
    }
}
