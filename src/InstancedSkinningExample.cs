/*
 * Draws instanceCount copies of the mesh's first submesh in one indirect GPU call each frame, and
 * exposes the bones' world matrices to the material as the buffer "bones". Start sizes both
 * buffers and writes the draw arguments once. OnDestroy releases both buffers.
 */
using UnityEngine;

public class InstancedSkinningExample : MonoBehaviour
{
    public Mesh mesh;
    public Material material;
    public Animator animator;
    public Transform[] bones;

    private ComputeBuffer argsBuffer;
    private ComputeBuffer boneBuffer;
    private int boneCount;

    public int instanceCount = 100;

    private void Start()
    {
        boneCount = bones.Length;

        // Create compute buffer to store bone matrices
        boneBuffer = new ComputeBuffer(boneCount, sizeof(float) * 16);

        // Create compute buffer to store instance args
        argsBuffer = new ComputeBuffer(1, 5 * sizeof(uint), ComputeBufferType.IndirectArguments);
        // The arguments are index count per instance, instance count, start index, base vertex and
        // start instance; instanceCount is read only here.
        uint[] args = { mesh.GetIndexCount(0), (uint)instanceCount, 0, 0, 0 };
        argsBuffer.SetData(args);

        UpdateBoneBuffer();
    }

    private void UpdateBoneBuffer()
    {
        Matrix4x4[] boneMatrices = new Matrix4x4[boneCount];

        for (int i = 0; i < boneCount; i++)
        {
            boneMatrices[i] = bones[i].localToWorldMatrix;
        }

        boneBuffer.SetData(boneMatrices);
    }

    private void Update()
    {
        UpdateBoneBuffer();

        material.SetBuffer("bones", boneBuffer);
        Graphics.DrawMeshInstancedIndirect(mesh, 0, material, new Bounds(Vector3.zero, Vector3.one * 1000), argsBuffer);
    }

    private void OnDestroy()
    {
        argsBuffer.Release();
        boneBuffer.Release();
    }
}
