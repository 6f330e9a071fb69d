/*
 * Reads crosswalk polygons from crosswalk.txt in StreamingAssets once in Start and logs each one's
 * ID, points and overlap IDs. It collects one point list per crosswalk in vector3s. Only after all
 * are parsed does it draw each polygon as its own copy of the template LineRenderer under
 * lineRenderParent.
 */
using System.Collections.Generic;
using System.IO;
using ApolloParser;
using UnityEngine;

public class ParserCrossWalkData : MonoBehaviour
{
    List<List<Vector3>> vector3s = new List<List<Vector3>>();
    public LineRenderer lineRenderer;
    private List<LineRenderer> lineRenderers = new List<LineRenderer>();
    public Transform lineRenderParent;

    void Awake()
    {
    }

    void Start()
    {
        string text = File.ReadAllText(Application.streamingAssetsPath + "/crosswalk.txt");
        
            ApolloParser.CrosswalkParser parser = new ApolloParser.CrosswalkParser();
            var crosswalks = parser.ParseMultiple(text, "crosswalk");

            foreach (var item in crosswalks)
            {
                Debug.Log("Crosswalk ID: " + item.Id.IdValue);
                Debug.Log("Points:");
                List<Vector3> points = new List<Vector3>();
                foreach (var point in item.Polygon.Points)
                {
                    Debug.Log($"X={point.X}, Y={point.Y}, Z={point.Z}");
                    // Map X and Y become Unity X and Z after subtracting fixed offsets, and height
                    // is flattened to 0; X=666010.5, Y=3523020 gives (10.5, 0, 20).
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
            // A polygon with no points still gets a renderer copy, with zero positions.
            GameObject go = Instantiate(lineRenderer.gameObject, lineRenderParent);
            go.GetComponent<LineRenderer>().positionCount = vector3s[i].Count;
            go.GetComponent<LineRenderer>().SetPositions(vector3s[i].ToArray());
        }
    }
}
