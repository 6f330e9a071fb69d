/// <summary>
/// Three parking slot layouts: vertical, parallel and oblique.
/// </summary>
public enum ParkType
{
    Vertical, Parallel, Oblique
}
