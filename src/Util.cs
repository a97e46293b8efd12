using System;
using System.Drawing;

namespace CydaZo
{
    /// <summary>
    /// Math and unit helpers. The model is SI (m, kN/m3, radians); EngUnits picks inches (true)
    /// or millimetres (false) for stack codes and drawings.
    /// </summary>
    public static class Util
    {
        public const double PIDiv2 = Math.PI / 2.0;

        public static bool EngUnits { get; set; } = true;

        public static double Pi()
        {
            return Math.PI;
        }

        public static double Square(double x)
        {
            return x * x;
        }

        public static double Radians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double Degrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        /// <summary>
        /// Feet to metres.
        /// </summary>
        public static double ft_mt(double feet)
        {
            return feet * 0.3048;
        }

        /// <summary>
        /// Pounds per cubic foot to kN/m3 (1 pcf = 0.157087 kN/m3).
        /// </summary>
        public static double pcf_kNm3(double pcf)
        {
            return pcf * 4.4482216152605 / Math.Pow(0.3048, 3) / 1000.0;
        }

        /// <summary>
        /// Model length (m) to stack/drawing units: inches, or millimetres when not EngUnits.
        /// </summary>
        public static double ConvertUnits_ft_in(double metres)
        {
            return EngUnits ? metres / 0.0254 : metres * 1000.0;
        }

        /// <summary>
        /// Stack/drawing units back to a model length (m); the inverse of ConvertUnits_ft_in.
        /// </summary>
        public static double ConvertUnits_in_ft(double value)
        {
            return EngUnits ? value * 0.0254 : value / 1000.0;
        }

        /// <summary>
        /// Centroid of the triangle a, b, c: the mean of its corners. The angles at the corners
        /// (alpha at a, beta at b, gamma at c) add up to pi and do not change it.
        /// </summary>
        public static PointF FindCentroid(PointF a, PointF b, PointF c, double alpha, double beta, double gamma)
        {
            return new PointF((a.X + b.X + c.X) / 3f, (a.Y + b.Y + c.Y) / 3f);
        }

        /// <summary>
        /// Where a line rising at angle from x0 at the base (height below the grade at the top of
        /// the wall) meets the ground: level to SlopeToe, along the slope to SlopeOff, level after.
        /// </summary>
        private static PointF GroundIntercept(WallStructure wallStructure, double x0, double height, double angle)
        {
            GeometryPoints pts = wallStructure.GeoPts;
            double tanA = Math.Tan(angle);
            double tanS = Math.Tan(wallStructure.Geometry.SlopeAngle);
            double rise = pts.SlopeOff.Y - pts.SlopeToe.Y;
            double x = x0 + height / tanA;
            if (x <= pts.SlopeToe.X)
                return new PointF((float)x, pts.SlopeToe.Y);
            x = x0 + (height + rise) / tanA;
            if (x >= pts.SlopeOff.X)
                return new PointF((float)x, pts.SlopeOff.Y);
            x = (height - (pts.SlopeToe.X - x0) * tanS) / (tanA - tanS) + x0;
            return new PointF((float)x, (float)(pts.SlopeToe.Y + (x - pts.SlopeToe.X) * tanS));
        }

        /// <summary>
        /// Where the failure plane at rho from the bottom back of the wall reaches the ground.
        /// </summary>
        public static PointF FindSlopeIntercept(WallStructure wallStructure, double height, double rho)
        {
            return GroundIntercept(wallStructure, wallStructure.GeoPts.BottomBack.X, height, rho);
        }

        /// <summary>
        /// Where the edge of the crushed stone zone, at angle from CrushedStoneOffset behind the
        /// bottom back, reaches the ground.
        /// </summary>
        public static PointF FindGravelSlopeIntercept(WallStructure wallStructure, double height, double angle)
        {
            double x0 = wallStructure.GeoPts.BottomBack.X + wallStructure.InternalSoil.CrushedStoneOffset;
            return GroundIntercept(wallStructure, x0, height, angle);
        }
    }
}
