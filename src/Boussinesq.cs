using System;

namespace CydaZo
{
    /// <summary>
    /// Lateral thrust of a live-load strip on the wall back by Boussinesq theory, doubled for a
    /// wall that does not yield: sigma_h = (2q/pi)(beta - sin(beta) cos(beta + 2 alpha)). Its
    /// integral over the height H is P = (2q/pi) H (atan(x2/H) - atan(x1/H)), with x1 and x2 the
    /// distances from the back to the near and far edges of the strip. The result replaces FPqLL
    /// or FPqLL2 of the EarthPressure given, as a horizontal force.
    /// </summary>
    public class Boussinesq
    {
        private readonly EarthPressure ep;

        private readonly double backX;

        private readonly double height;

        /// <summary>
        /// The back is where the wall back (the reinforced zone's back for an external reinforced
        /// zone) meets the top; the height is DesignHt internally and DesignHtExt externally.
        /// </summary>
        public Boussinesq(EarthPressure ep, Section section, bool zoneInternal, bool gravity)
        {
            this.ep = ep;
            WallStructure ws = ep.WallStructure;
            height = zoneInternal ? ws.Geometry.DesignHt : ws.Geometry.DesignHtExt;
            double heelX = !zoneInternal && !gravity ? ws.GeoPts.CalcReinEndBottom.X : ws.GeoPts.BottomBack.X;
            backX = heelX + height * Math.Tan(ep.FFaceAngle);
        }

        public void CalcBoussinesqLL1()
        {
            GeometryPoints pts = ep.WallStructure.GeoPts;
            ep.FPqLL = StripThrust(ep.WallStructure.Geometry.LiveLoad, pts.LLOffset.X, pts.LLWidth.X);
        }

        public void CalcBoussinesqLL2()
        {
            GeometryPoints pts = ep.WallStructure.GeoPts;
            ep.FPqLL2 = StripThrust(ep.WallStructure.Geometry.LiveLoad2, pts.LL2Offset.X, pts.LL2Width.X);
        }

        /// <summary>
        /// Thrust of a strip q from x0 to x1; the part in front of the back adds nothing.
        /// </summary>
        private double StripThrust(double q, double x0, double x1)
        {
            double near = Math.Max(0.0, x0 - backX);
            double far = Math.Max(near, x1 - backX);
            return 2.0 * q / Math.PI * height * (Math.Atan2(far, height) - Math.Atan2(near, height));
        }
    }//End Boussinesq
}
