/*
 * A constant-velocity Kalman filter over a 2-D position, with state [x, y, vx, vy]. The
 * constructor builds the transition, covariance, noise and measurement matrices. Each Update call
 * runs one predict step and one correct step with a new position measurement and returns the
 * filtered position. The step length is built into A, so each Update stands for one deltaTime
 * interval. The private helpers add, subtract, multiply, transpose and apply matrices element by
 * element, while Matrix4x4 supplies storage and the inverse.
 */
using UnityEngine;
public class KalmanFilter
{
    private Vector4 state;
    private Matrix4x4 A;
    private Matrix4x4 P;
    private Matrix4x4 Q;
    private Matrix4x4 H;
    private Matrix4x4 R;

    public KalmanFilter(Vector2 initialPosition, float deltaTime)
    {
        // 初始化状态向量 [x, y, vx, vy]
        state = new Vector4(initialPosition.x, initialPosition.y, 0, 0);

        // 状态转移矩阵
        A = Matrix4x4.identity;
        // Makes prediction add velocity times deltaTime to position: with deltaTime 0.1 and vx 2,
        // x grows by 0.2 per step.
        A[0, 2] = deltaTime;
        A[1, 3] = deltaTime;

        // 初始化协方差矩阵
        P = CreateMatrixWithScalar(1000f);

        // 过程噪声协方差矩阵
        Q = CreateMatrixWithScalar(0.01f);

        // 测量矩阵
        H = Matrix4x4.identity;
        // Zeroing the velocity rows means only x and y are compared with the measurement; velocity
        // is inferred from successive positions.
        H[2, 2] = 0; // 不直接估计速度
        H[3, 3] = 0; // 不直接估计速度

        // 测量噪声协方差矩阵
        R = CreateMatrixWithScalar(10f);
    }

    public Vector2 Update(Vector2 measurement)
    {
        // 预测步骤
        state = A * state;
        P = MatrixAdd(MatrixMultiply(MatrixMultiply(A, P), MatrixTranspose(A)), Q);

        // 卡尔曼增益计算
        Matrix4x4 temp = MatrixAdd(MatrixMultiply(H, MatrixMultiply(P, MatrixTranspose(H))), R);
        Matrix4x4 K = MatrixMultiply(MatrixMultiply(P, MatrixTranspose(H)), MatrixInverse(temp));

        // 调试信息: 打印预测状态
        Debug.Log("Predicted State: " + state.ToString());

        // 更新步骤
        Debug.Log("Measurement: " + measurement.ToString());
        Vector4 measurementVector = new Vector4(measurement.x, measurement.y, 0, 0); // 将 Vector2 转换为 Vector4
        // The measurement's z and w are 0, and so are those of H times state, so only the position
        // residual drives the correction to all four state values.
        state += MatrixVectorMultiply(K, measurementVector - MatrixVectorMultiply(H, state));

        // 调试信息: 打印更新后的状态
        Debug.Log("Updated State: " + state.ToString());

        // 更新协方差矩阵
        Matrix4x4 I = Matrix4x4.identity;
        // (I - K H) P shrinks the uncertainty after each measurement; with P starting at 1000
        // against R at 10, early updates follow the measurements closely.
        P = MatrixMultiply(MatrixSubtract(I, MatrixMultiply(K, H)), P);

        // 返回滤波后的位置
        return new Vector2(state.x, state.y);
    }

    /// <summary>
    /// Diagonal matrix with scalar on the diagonal and zeros elsewhere; Matrix4x4 is indexed [row,
    /// column].
    /// </summary>
    private Matrix4x4 CreateMatrixWithScalar(float scalar)
    {
        Matrix4x4 m = new Matrix4x4();
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                m[i, j] = i == j ? scalar : 0;
            }
        }
        return m;
    }

    private Matrix4x4 MatrixAdd(Matrix4x4 a, Matrix4x4 b)
    {
        Matrix4x4 m = new Matrix4x4();
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                m[i, j] = a[i, j] + b[i, j];
            }
        }
        return m;
    }

    private Matrix4x4 MatrixSubtract(Matrix4x4 a, Matrix4x4 b)
    {
        Matrix4x4 m = new Matrix4x4();
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                m[i, j] = a[i, j] - b[i, j];
            }
        }
        return m;
    }

    private Matrix4x4 MatrixMultiply(Matrix4x4 a, Matrix4x4 b)
    {
        Matrix4x4 m = new Matrix4x4();
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                // Entry (i, j) is row i of a dotted with column j of b.
                m[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            }
        }
        return m;
    }

    private Vector4 MatrixVectorMultiply(Matrix4x4 m, Vector4 v)
    {
        return new Vector4(
            m[0, 0] * v.x + m[0, 1] * v.y + m[0, 2] * v.z + m[0, 3] * v.w,
            m[1, 0] * v.x + m[1, 1] * v.y + m[1, 2] * v.z + m[1, 3] * v.w,
            m[2, 0] * v.x + m[2, 1] * v.y + m[2, 2] * v.z + m[2, 3] * v.w,
            m[3, 0] * v.x + m[3, 1] * v.y + m[3, 2] * v.z + m[3, 3] * v.w
        );
    }

    private Matrix4x4 MatrixTranspose(Matrix4x4 m)
    {
        Matrix4x4 t = new Matrix4x4();
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                t[i, j] = m[j, i];
            }
        }
        return t;
    }

    private Matrix4x4 MatrixInverse(Matrix4x4 m)
    {
        return m.inverse;
    }
}
