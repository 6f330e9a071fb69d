/*
 * Computes a pure-pursuit front-wheel steering angle every frame and logs the intermediate values.
 * Update gets the wheelbase and the axle midpoints from the four wheel transforms. It passes the
 * target and the midpoints to CalculateAngle and applies the pure-pursuit formula. All results are
 * left in public fields.
 */
using UnityEngine;
using System;

public class PurePersuit : MonoBehaviour
{
    [Header("ǰ��-����")]
    public Transform right_wheelF;
    public Transform right_wheelR;
    public Transform left_wheelF;
    public Transform left_wheelR;

    [Header("���")]
    public float L;
    [Header("Ld�����ᵽĿ�����룩")]
    public float Ld;
    [Header("Ŀ�����")]
    public Transform targetPoint;

    [Header("����ʾĿǰ������̬��Ŀ��·��ļн�")]
    public float a;

    [Header("���ǰ��ת��")]
    public double angle;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        L = Vector3.Distance(right_wheelF.position, right_wheelR.position);

        Vector3 midF = (right_wheelF.position + left_wheelF.position) / 2;
        Debug.Log(midF);
        Vector3 midR = (right_wheelR.position + left_wheelR.position) / 2;
        Ld = Vector3.Distance(targetPoint.position, midR);
        // This is the angle between the target-to-rear-axle vector and the rear-to-front heading,
        // so it equals 180° minus the look-ahead angle. The sine is the same either way. Acos
        // keeps it in 0..180, so it has no left/right sign.
        a = CalculateAngle(targetPoint.position, midR, midF);
        Debug.Log("������Ŀ��Ƕȣ�" + a.ToString());

        // Example: L=2.5, Ld=10 and a=30 give tan = 2·2.5·0.5/10 = 0.25, so angle is about 14.0°.
        double tan0 = 2 * L * Math.Sin(a * Math.PI / 180.0) / Ld;
        angle = Math.Atan(tan0) * (180.0 / Math.PI);
        Debug.Log("angle:" + angle.ToString());
    }

    private static float CalculateAngle(Vector3 vectorA, Vector3 vectorB, Vector3 vectorC)
    {
        Vector3 vectorBA = vectorB - vectorA;
        Vector3 vectorCB = vectorC - vectorB;
        float dotProduct = Vector3.Dot(vectorBA, vectorCB);
        float magnitudeBA = vectorBA.magnitude;
        float magnitudeCB = vectorCB.magnitude;
        return Mathf.Acos(dotProduct / (magnitudeBA * magnitudeCB)) * Mathf.Rad2Deg;
    }
}
