using UnityEngine;

/// <summary>
/// Holds one bone's matrix as a public field, and nothing else.
/// </summary>
public class BoneTransform
{
    public Matrix4x4 boneMatrix;
}
