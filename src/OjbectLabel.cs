/// <summary>
/// An enum with a single member, OBJECTLABEL_POINT.
/// </summary>
public enum OjbectLabel
{
    OBJECTLABEL_POINT
}
