/// <summary>
/// Three traffic light states; BuildRoad sets its lamppost to Red.
/// </summary>
public enum LightStatus
{
    Red, Yellow, Green
}
