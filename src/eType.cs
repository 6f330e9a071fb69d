/// <summary>
/// Eight object categories, CAR through TREE, numbered 0 to 7.
/// </summary>
public enum eType
{
    CAR, BUILD, POLE, CONE, FLOOR, GUARD, PROP, TREE
}
