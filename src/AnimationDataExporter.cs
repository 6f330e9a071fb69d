/*
 * Bakes an Animator clip into per-frame bone matrices in Start. Each Update then uploads the next
 * frame's matrices to a GPU buffer and draws instances of the mesh indirectly. Start must run
 * first, because Update uses the baked table and both buffers that Start creates.
 */
using UnityEngine;

public class AnimationDataExporter : MonoBehaviour
{
    public Animator animator;
    public SkinnedMeshRenderer skinnedMeshRenderer;
    public Transform[] bones;
    public int frameCount = 60;
    public BoneTransform[][] animationData;

    public Mesh mesh; // 要实例化的网格
    public Material material; // 用于实例化的材质
    public int instanceCount = 100;
    private ComputeBuffer argsBuffer;
    private ComputeBuffer boneBuffer;

    private int boneCount;
    private int currentFrame = 0;

    void Start()
    {
        // 初始化骨骼数据
        animationData = new BoneTransform[frameCount][];
        for (int i = 0; i < frameCount; i++)
        {
            animationData[i] = new BoneTransform[bones.Length];
        }

        // 采样动画
        for (int frame = 0; frame < frameCount; frame++)
        {
            // Sampling at frame/frameCount spreads frames evenly (with 60 frames, frame 30 plays
            // at 0.5), and Update(0) applies that pose at once so the bones read below match it.
            animator.Play("Take 001", 0, (float)frame / frameCount);
            animator.Update(0);

            for (int boneIndex = 0; boneIndex < bones.Length; boneIndex++)
            {
                animationData[frame][boneIndex] = new BoneTransform
                {
                    boneMatrix = bones[boneIndex].localToWorldMatrix
                };
            }
        }

        // 初始化 GPU 缓冲区
        boneCount = bones.Length;
        // Stride 64 bytes is one Matrix4x4 of sixteen floats.
        boneBuffer = new ComputeBuffer(boneCount, 64);
        argsBuffer = new ComputeBuffer(1, 20, ComputeBufferType.IndirectArguments);

        // 设置实例化参数
        uint[] args = new uint[5];
        // Indirect draw arguments are the index count of submesh 0 and the instance count, then
        // start index, base vertex and start instance, all zero.
        args[0] = mesh.GetIndexCount(0);
        args[1] = (uint)instanceCount;
        args[2] = 0;
        args[3] = 0;
        args[4] = 0;
        argsBuffer.SetData(args);

        UpdateBoneBuffer(currentFrame);
    }

    void UpdateBoneBuffer(int frame)
    {
        Matrix4x4[] boneMatrices = new Matrix4x4[boneCount];
        for (int i = 0; i < boneCount; i++)
        {
            boneMatrices[i] = animationData[frame][i].boneMatrix;
        }
        boneBuffer.SetData(boneMatrices);
    }

    void Update()
    {
        // 更新帧
        currentFrame = (currentFrame + 1) % frameCount;
        UpdateBoneBuffer(currentFrame);

        // 传递骨骼数据到 Shader
        material.SetBuffer("bones", boneBuffer);

        // 绘制实例化的网格
        Graphics.DrawMeshInstancedIndirect(mesh, 0, material, new Bounds(Vector3.zero, Vector3.one * 1000), argsBuffer);
    }

    void OnDestroy()
    {
        argsBuffer.Release();
        boneBuffer.Release();
    }
}
