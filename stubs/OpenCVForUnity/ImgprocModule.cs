// Stand-in for the OpenCVForUnity asset: Imgproc, handed to OpenCvSharp.
using System.Collections.Generic;
using System.Linq;
using OpenCVForUnity.CoreModule;
using Cv = OpenCvSharp;

namespace OpenCVForUnity.ImgprocModule
{
    /// <summary>
    /// Forwards each Imgproc call to Cv2 on the wrapped Mats, casting the integer codes to
    /// OpenCvSharp enums. findContours clears the caller's list and refills it with new MatOfPoint
    /// wrappers.
    /// </summary>
    public static class Imgproc
    {
        public const int THRESH_BINARY = 0;
        public const int RETR_EXTERNAL = 0;
        public const int CHAIN_APPROX_SIMPLE = 2;
        public const int COLOR_BGR2GRAY = 6;
        public const int COLOR_RGBA2GRAY = 11;
        public const int COLOR_RGB2HSV = 41;

        public static double threshold(Mat src, Mat dst, double thresh, double maxval, int type)
        {
            return Cv.Cv2.Threshold(src.m, dst.m, thresh, maxval, (Cv.ThresholdTypes)type);
        }

        public static void findContours(Mat image, List<MatOfPoint> contours, Mat hierarchy, int mode, int method)
        {
            Cv.Cv2.FindContours(image.m, out Cv.Mat[] found, hierarchy.m, (Cv.RetrievalModes)mode, (Cv.ContourApproximationModes)method);
            contours.Clear();
            contours.AddRange(found.Select(c => new MatOfPoint(c)));
        }

        public static Moments moments(Mat array)
        {
            Cv.Moments mo = Cv.Cv2.Moments(array.m);
            return new Moments { m00 = mo.M00, m10 = mo.M10, m01 = mo.M01 };
        }

        public static void cvtColor(Mat src, Mat dst, int code) => Cv.Cv2.CvtColor(src.m, dst.m, (Cv.ColorConversionCodes)code);
        public static void Canny(Mat image, Mat edges, double threshold1, double threshold2) => Cv.Cv2.Canny(image.m, edges.m, threshold1, threshold2);
        public static void GaussianBlur(Mat src, Mat dst, Size ksize, double sigmaX) => Cv.Cv2.GaussianBlur(src.m, dst.m, ksize.ToCv(), sigmaX);
        public static void approxPolyDP(MatOfPoint2f curve, MatOfPoint2f approxCurve, double epsilon, bool closed) => Cv.Cv2.ApproxPolyDP(curve.m, approxCurve.m, epsilon, closed);
        public static double arcLength(MatOfPoint2f curve, bool closed) => Cv.Cv2.ArcLength(curve.m, closed);
        public static double contourArea(Mat contour) => Cv.Cv2.ContourArea(contour.m);
        public static RotatedRect minAreaRect(MatOfPoint2f points) => new RotatedRect(Cv.Cv2.MinAreaRect(points.m));
        public static void line(Mat img, Point pt1, Point pt2, Scalar color, int thickness) => Cv.Cv2.Line(img.m, pt1.ToCv(), pt2.ToCv(), color.ToCv(), thickness);

        public static void drawContours(Mat image, List<MatOfPoint> contours, int contourIdx, Scalar color, int thickness)
        {
            Cv.Cv2.DrawContours(image.m, contours.Select(c => c.m), contourIdx, color.ToCv(), thickness);
        }

        public static void fillPoly(Mat img, List<MatOfPoint> pts, Scalar color)
        {
            Cv.Cv2.FillPoly(img.m, pts.Select(c => c.toArray().Select(p => p.ToCv())), color.ToCv());
        }

        /// <summary>The segments as an N×1 Mat of four ints each (x1, y1, x2, y2).</summary>
        public static void HoughLinesP(Mat image, Mat lines, double rho, double theta, int threshold, double minLineLength, double maxLineGap)
        {
            Cv.LineSegmentPoint[] segments = Cv.Cv2.HoughLinesP(image.m, rho, theta, threshold, minLineLength, maxLineGap);
            lines.m = Mat.FromArray(segments.Select(s => new Cv.Vec4i(s.P1.X, s.P1.Y, s.P2.X, s.P2.Y)).ToArray());
        }
    }
}
