/// <summary>
/// Plain record of one point's coordinates, time and integer type.
/// </summary>
public class PointData
{
    public float x;
    public float y;
    public float z;
    public float time;
    public int type;
}
