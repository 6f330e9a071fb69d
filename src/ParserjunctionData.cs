/*
 * Reads junction outlines from junction.txt in StreamingAssets once in Start and logs each
 * junction's ID, points and overlap IDs. Every outline is drawn as a copy of the template
 * LineRenderer under lineRenderParent.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ParserjunctionData : MonoBehaviour
{
    List<List<Vector3>> vector3s = new List<List<Vector3>>();
    public LineRenderer lineRenderer;
    public Transform lineRenderParent;

    void Awake()
    {
    }

    void Start()
    {
        string text = File.ReadAllText(Application.streamingAssetsPath + "/junction.txt");
        
            ApolloParser.CrosswalkParser parser = new ApolloParser.CrosswalkParser();
            // Only the block name differs from the crosswalk load; the same parser type reads the
            // junction text.
            var junctions = parser.ParseMultiple(text, "junction");

            foreach (var item in junctions)
            {
                Debug.Log("junction ID: " + item.Id.IdValue);
                Debug.Log("Points:");
                List<Vector3> points = new List<Vector3>();
                foreach (var point in item.Polygon.Points)
                {
                    Debug.Log($"X={point.X}, Y={point.Y}, Z={point.Z}");
                    // These are the same fixed offsets as the crosswalk load, so both outline sets
                    // share one space, with map Y going to Unity Z and height set to 0.
                    points.Add(new Vector3((float)(point.X - 666000), 0, (float)(point.Y - 3523000)));
                }

                vector3s.Add(points);

                 Debug.Log("Overlap IDs:");
                foreach (var overlapId in item.OverlapIds)
                {
                    Debug.Log(overlapId.IdValue);
                }
            }
        
for (int i = 0; i < vector3s.Count; i++)
        {
            GameObject go = Instantiate(lineRenderer.gameObject, lineRenderParent);
            go.GetComponent<LineRenderer>().positionCount = vector3s[i].Count;
            go.GetComponent<LineRenderer>().SetPositions(vector3s[i].ToArray());
        }
    }
}
