// Stand-in for the OpenCVForUnity asset: its core types, each handed to OpenCvSharp.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Cv = OpenCvSharp;

namespace OpenCVForUnity.CoreModule
{
    public static class CvType
    {
        public const int CV_8UC1 = 0;
        public const int CV_8UC3 = 16;
        public const int CV_8UC4 = 24;
    }

    public class Mat
    {
        internal Cv.Mat m;

        public Mat()
        {
            m = new Cv.Mat();
        }

        public Mat(int rows, int cols, int type)
        {
            m = new Cv.Mat(rows, cols, (Cv.MatType)type);
        }

        public Mat(Size size, int type, Scalar s)
        {
            m = new Cv.Mat(size.ToCv(), (Cv.MatType)type, s.ToCv());
        }

        internal Mat(Cv.Mat m)
        {
            this.m = m;
        }

        public static Mat zeros(Size size, int type) => new Mat(size, type, new Scalar(0));

        /// <summary>An empty array gives an empty Mat, as OpenCV's own empty results are.</summary>
        internal static Cv.Mat FromArray<T>(T[] a) where T : unmanaged => a.Length == 0 ? new Cv.Mat() : Cv.Mat.FromArray(a);

        public void create(int rows, int cols, int type) => m.Create(rows, cols, (Cv.MatType)type);
        public int rows() => m.Rows;
        public int cols() => m.Cols;
        public int channels() => m.Channels();
        public Size size() => new Size(m.Cols, m.Rows);
        public bool empty() => m.Empty();
        public void release() => m.Release();

        /// <summary>The channel values of one element, whatever the depth.</summary>
        public double[] get(int row, int col)
        {
            int channels = m.Channels();
            IntPtr p = m.Ptr(row, col);
            var values = new double[channels];
            int depth = m.Depth();
            for (int c = 0; c < channels; c++)
            {
                switch (depth)
                {
                    case Cv.MatType.CV_8U: values[c] = Marshal.ReadByte(p, c); break;
                    case Cv.MatType.CV_32S: values[c] = Marshal.ReadInt32(p, c * 4); break;
                    case Cv.MatType.CV_32F: values[c] = BitConverter.ToSingle(BitConverter.GetBytes(Marshal.ReadInt32(p, c * 4)), 0); break;
                    // Every depth other than 8U, 32S and 32F, including the 8-bit signed and
                    // 16-bit depths, is read here as an 8-byte double. OpenCV instead reads each
                    // element according to its own depth.
                    default: values[c] = BitConverter.Int64BitsToDouble(Marshal.ReadInt64(p, c * 8)); break;
                }
            }
            return values;
        }
    }

    public class MatOfPoint : Mat
    {
        public MatOfPoint(params Point[] a) : base(FromArray(a.Select(p => new Cv.Point((int)p.x, (int)p.y)).ToArray()))
        {
        }

        internal MatOfPoint(Cv.Mat m) : base(m)
        {
        }

        public Point[] toArray()
        {
            if (m.Empty())
            {
                return new Point[0];
            }
            m.GetArray(out Cv.Point[] points);
            return points.Select(p => new Point(p.X, p.Y)).ToArray();
        }
    }

    public class MatOfPoint2f : Mat
    {
        public MatOfPoint2f()
        {
        }

        public MatOfPoint2f(params Point[] a) : base(FromArray(a.Select(p => new Cv.Point2f((float)p.x, (float)p.y)).ToArray()))
        {
        }

        public Point[] toArray()
        {
            if (m.Empty())
            {
                return new Point[0];
            }
            m.GetArray(out Cv.Point2f[] points);
            return points.Select(p => new Point(p.X, p.Y)).ToArray();
        }
    }

    public class Point
    {
        public double x;
        public double y;

        public Point()
        {
        }

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Point operator +(Point a, Point b) => new Point(a.x + b.x, a.y + b.y);
        public static Point operator /(Point a, double d) => new Point(a.x / d, a.y / d);

        internal Cv.Point ToCv() => new Cv.Point((int)Math.Round(x), (int)Math.Round(y));
    }

    public class Scalar
    {
        public double[] val = new double[4];

        public Scalar(double v0)
        {
            val[0] = v0;
        }

        public Scalar(double v0, double v1, double v2)
        {
            val[0] = v0;
            val[1] = v1;
            val[2] = v2;
        }

        internal Cv.Scalar ToCv() => new Cv.Scalar(val[0], val[1], val[2], val[3]);
    }

    public class Size
    {
        public double width;
        public double height;

        public Size(double width, double height)
        {
            this.width = width;
            this.height = height;
        }

        internal Cv.Size ToCv() => new Cv.Size((int)width, (int)height);
    }

    public class RotatedRect
    {
        internal Cv.RotatedRect r;

        internal RotatedRect(Cv.RotatedRect r)
        {
            this.r = r;
        }

        /// <summary>Fills the four corners: bottom left, top left, top right, bottom right.</summary>
        public void points(Point[] pt)
        {
            Cv.Point2f[] corners = r.Points();
            for (int i = 0; i < 4; i++)
            {
                pt[i] = new Point(corners[i].X, corners[i].Y);
            }
        }
    }

    public class Moments
    {
        public double m00;
        public double m10;
        public double m01;
    }

    public static class Core
    {
        public static void inRange(Mat src, Scalar lowerb, Scalar upperb, Mat dst) => Cv.Cv2.InRange(src.m, lowerb.ToCv(), upperb.ToCv(), dst.m);
        public static void bitwise_and(Mat src1, Mat src2, Mat dst) => Cv.Cv2.BitwiseAnd(src1.m, src2.m, dst.m);
        public static void flip(Mat src, Mat dst, int flipCode) => Cv.Cv2.Flip(src.m, dst.m, (Cv.FlipMode)flipCode);
    }
}
