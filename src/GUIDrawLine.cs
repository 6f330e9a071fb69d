/*
 * Records a mouse stroke while the button is held and draws it in screen space. OnGUI starts a
 * stroke on mouse down, samples cursor positions on drag and clears everything on mouse up.
 * OnRenderObject draws posList as GL line segments only while a stroke is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIDrawLine : MonoBehaviour
{
    private List<Vector3> posList = new List<Vector3>();
    private float interval = 0.1f; //绘制间距
    private bool beginDraw = false;
    private Vector3 curPos;
    public Material lineMaterial;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnGUI()
    {
        Event e = Event.current;
        if (e.type == EventType.MouseDown)
        {
            beginDraw = true;
           
        }
        
        if (e.type == EventType.MouseDrag)
        {
            // interval is compared against pixel distance. After ClearLines curPos is the origin,
            // so the first sample of a stroke is measured from there.
            if (Vector3.Distance(curPos, Input.mousePosition) > interval)
            {
                curPos = Input.mousePosition;
                // Dividing by the screen size maps pixels into the 0–1 space set by GL.LoadOrtho,
                // whose origin is bottom-left like Input.mousePosition.
                posList.Add(new Vector3(curPos.x / Screen.width, curPos.y / Screen.height, 0));
            }
        }

        if (e.type == EventType.MouseUp)
        {
            beginDraw = false;
            ClearLines();
        }
    }

    private void ClearLines()
    {
        beginDraw = false;
        posList.Clear();
        curPos = Vector3.zero;
    }

    private void OnRenderObject()
    {
        DrawLine();
    }

    private void DrawLine()
    {
        if (!beginDraw)
            return;
        GL.PushMatrix();
        GL.LoadOrtho();
        lineMaterial.SetPass(0);
        // GL.LINES takes vertex pairs, so each neighbouring pair of samples is sent as its own
        // segment.
        GL.Begin(GL.LINES);
        for (int i = 0; i < posList.Count - 1; i++)
        {
            var tempPos = posList[i];
            GL.Vertex3(tempPos.x, tempPos.y, tempPos.z);
            GL.Vertex3(posList[i + 1].x, posList[i + 1].y, posList[i + 1].z);
        }
        GL.End();
        GL.PopMatrix();
    }
}
