/*
 * Measures a vehicle's box in metres: the collider's local size is multiplied by the lossy scale,
 * and each axis is rotated and measured. ShowData writes these sizes and the car type into one
 * reused TrackBox and returns that same instance.
 */
using UnityEngine;
using Simulation.Data;

public class CarProperty : MonoBehaviour
{
    public BoxCollider boxCollider;
    public CarType carType;
    private Bounds bounds;


    public TrackBox trackBox = new TrackBox();
    void Start()
    {
    }

    public TrackBox ShowData()//单位m
    {
        //需要将物体的大小纳入计量范围内。
        //相当于先计算出相对于父物体的尺寸
        Vector3 size = boxCollider.size;
        Vector3 lossyScale = transform.lossyScale;
        Vector3 modelSize = new Vector3(size.x * lossyScale.x, size.y * lossyScale.y, size.z * lossyScale.z);
        Matrix4x4 matrix4X4 = Matrix4x4.Rotate(transform.rotation);//得到旋转矩阵
        // Rotating a vector keeps its length, so each magnitude is the absolute scaled size. For
        // example, size.x 2 with lossyScale.x -1.5 gives a width of 3; z becomes Length, x Width
        // and y Height.
        Vector3 v1 = matrix4X4.MultiplyVector(new Vector3(modelSize.x, 0, 0));//相对x轴的向量
        Vector3 v2 = matrix4X4.MultiplyVector(new Vector3(0, modelSize.y, 0));//相对y轴的向量
        Vector3 v3 = matrix4X4.MultiplyVector(new Vector3(0, 0, modelSize.z));//相对z轴的向量
        float x = v1.magnitude;//物体的真正表面大小x（考虑到父物体变换后的大小）
        float y = v2.magnitude;//物体的真正表面大小y
        float z = v3.magnitude;//物体的真正表面大小z

        trackBox.Length = z;
        trackBox.Width = x;
        trackBox.Height = y;
        trackBox.Type = (int)carType;

        return trackBox;
    }
}

public enum CarType
{
    none=0,
    car, bike, motor, rider, bus, truck, tricycle
}
