using System;
using System.Drawing;

namespace CydaZo
{
    /// <summary>
    /// One trial wedge of the trial-wedge search: the soil between the back plane and a failure
    /// plane at the trial angle, both from the heel up to the ground. The constructor leaves the
    /// wedge's results on the EarthPressure it is given (FPa, FKa, FPaC, the surcharge thrusts,
    /// Weight and, with seismic on, FPae and FKae), where the search reads them.
    /// </summary>
    public class TrialWedge
    {
        private readonly PointF toe;

        private readonly PointF off;

        /// <summary>
        /// The heel takes its X from heel and sits H below the slope toe level, H being DesignHt
        /// (internal) or DesignHtExt (external), the frame FindSlopeIntercept uses. The back rises
        /// at ep.FFaceAngle from vertical, leaning into the fill when positive. Thrust from the
        /// force polygon: P = W sin(angle - phi) / cos(angle - phi - delta + face angle).
        /// </summary>
        public TrialWedge(EarthPressure ep, Section section, PointF heel, double angle, int index, bool external, bool gravity)
        {
            WallStructure ws = ep.WallStructure;
            Geometry geom = ws.Geometry;
            toe = ws.GeoPts.SlopeToe;
            off = ws.GeoPts.SlopeOff;
            double h = external ? geom.DesignHtExt : geom.DesignHt;
            double ax = heel.X;
            double ay = toe.Y - h;
            PointF b = Surface(ax, ay, Math.PI / 2.0 - ep.FFaceAngle);
            PointF c = Surface(ax, ay, angle);

            // Wedge area by the shoelace rule over heel, plane exit, ground breaks, back top.
            double area = (ax * c.Y - c.X * ay) + (b.X * ay - ax * b.Y);
            PointF last = c;
            foreach (PointF p in new[] { off, toe })
            {
                if (p.X > b.X && p.X < last.X)
                {
                    area += last.X * p.Y - p.X * last.Y;
                    last = p;
                }
            }
            area = 0.5 * (area + last.X * b.Y - b.X * last.Y);

            double denom = Math.Cos(angle - ep.FPhi - ep.FDelta + ep.FFaceAngle);
            double k = Math.Sin(angle - ep.FPhi) / denom;
            ep.Weight = ep.FGamma * area;
            ep.FPa = ep.Weight * k;
            ep.FKa = 2.0 * ep.FPa / (ep.FGamma * h * h);
            if (!(ep.FKa > 0))
            {
                ep.FKa = 0.001;
            }
            ep.FPaC = ep.FCoh * Math.Sqrt(ep.FKa) * h;

            // Strip loads on the wedge top add to its weight; a Boussinesq live load is computed
            // apart from the wedge.
            ep.FPqLL = geom.LiveLoadBoussinesq ? 0 : Strip(geom.LiveLoad, ws.GeoPts.LLOffset.X, ws.GeoPts.LLWidth.X, b, c) * k;
            ep.FPqLL2 = geom.LiveLoad2Boussinesq ? 0 : Strip(geom.LiveLoad2, ws.GeoPts.LL2Offset.X, ws.GeoPts.LL2Width.X, b, c) * k;
            ep.FPqDL = Strip(geom.DeadLoad, ws.GeoPts.DLOffset.X, ws.GeoPts.DLWidth.X, b, c) * k;
            ep.FPqDL2 = Strip(geom.DeadLoad2, ws.GeoPts.DL2Offset.X, ws.GeoPts.DL2Width.X, b, c) * k;
            // As in CalcPa, the uniform surcharge counts only without live loads.
            ep.FPaSUniform = geom.LiveLoad == 0 && geom.LiveLoad2 == 0 ? Strip(geom.UniformLoad, b.X, c.X, b, c) * k : 0;

            if (ws.Seismic.SeismicOn)
            {
                // Mononobe-Okabe wedge: inertia kh W toward the wall, weight reduced by (1 - kv).
                double kh = external ? ws.Seismic.fKhext : ws.Seismic.fKhint;
                double kv = external ? ws.Seismic.fKvext : ws.Seismic.fKvint;
                ep.FPae = ep.Weight * ((1.0 - kv) * Math.Sin(angle - ep.FPhi) + kh * Math.Cos(angle - ep.FPhi)) / denom;
                ep.FKae = 2.0 * ep.FPae / (ep.FGamma * h * h);
            }
        }

        /// <summary>
        /// Point where a ray from (x, y) at angle a from horizontal meets the ground: level at the
        /// toe elevation before SlopeToe, straight from SlopeToe to SlopeOff, level beyond.
        /// </summary>
        private PointF Surface(double x, double y, double a)
        {
            double m = off.X > toe.X ? (off.Y - toe.Y) / (off.X - toe.X) : 0;
            double[,] pieces =
            {
                { double.NegativeInfinity, toe.X, toe.X, toe.Y, 0 },
                { toe.X, off.X, toe.X, toe.Y, m },
                { Math.Max(toe.X, off.X), double.PositiveInfinity, off.X, off.Y, 0 }
            };
            double best = double.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                double den = Math.Sin(a) - pieces[i, 4] * Math.Cos(a);
                double t = (pieces[i, 3] + pieces[i, 4] * (x - pieces[i, 2]) - y) / den;
                double px = x + t * Math.Cos(a);
                if (den > 0 && t >= 0 && t < best && px >= pieces[i, 0] - 1e-9 && px <= pieces[i, 1] + 1e-9)
                {
                    best = t;
                }
            }
            return new PointF((float)(x + best * Math.Cos(a)), (float)(y + best * Math.Sin(a)));
        }

        /// <summary>
        /// Vertical force of a strip load q from x0 to x1 over the part of the wedge top between
        /// the back top b and the plane exit c.
        /// </summary>
        private static double Strip(double q, double x0, double x1, PointF b, PointF c)
        {
            return q * Math.Max(0.0, Math.Min(x1, c.X) - Math.Max(x0, b.X));
        }
    }//End TrialWedge
}
