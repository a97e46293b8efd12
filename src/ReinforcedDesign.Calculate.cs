using System;
using System.Collections.Generic;
using R = CydaZo.Routines.Routines;

namespace CydaZo
{
    /// <summary>
    /// The steps every reinforced method class supplies, and the checks and results they share.
    /// Layers are Section.WallStructure.Reinforcing, [0] the top one; forces are per metre of wall.
    /// </summary>
    public abstract partial class ReinforcedDesign
    {
        /// <summary>
        /// Upper and lower edge of the tributary band of the layer being tested (m from the base).
        /// </summary>
        public double Upper, Lower;
        /// <summary>
        /// Height of the lowest layer in courses, while the layout decides on one more layer.
        /// </summary>
        public double TmpHt;
        public Reinforcing IntermGrid;

        /// <summary>
        /// Leaves the program in reinforced mode (GlobalVar.Gravity false), which the earth
        /// pressures and weights follow; the section keeps the design for its checks.
        /// </summary>
        public ReinforcedDesign(Section section)
            : base(section)
        {
            GlobalVar.Gravity = false;
            section.Design = this;
        }

        public abstract override bool Calculate(TCalcMode calcMode, List<Reinforcing> reinforcing);

        /// <summary>
        /// Geometry, earth forces, weights, forces and moments of the reinforced mass of the given
        /// length with its base at height (m).
        /// </summary>
        public abstract void CalcReactions(double height, double length);
        public abstract void CalcEarthForces(double localHt);
        public abstract void CalcGridPressure(double height, bool seismic, Reinforcing reinforcing);
        public abstract double CalcGridPressure(double height, bool seismic);
        public abstract double GetConnection(double normal);
        public abstract void CalcPullout(WallStructure wallStructure);
        public abstract double SetGridPastFp(int idx);
        public abstract double GetNormal(int index);
        public abstract double GetShear(int i);
        public abstract void GetDrivingForces(double depth, double lngth);
        public abstract void SetSlidingLength();
        public abstract bool SetOverturningLength();
        public abstract void SetSeismicSlidingLength();
        public abstract void LengthenReinforcing(double increment);
        public abstract bool CalcStabilityOfTopOfWall();

        /// <summary>
        /// Static sliding along each layer: the soil on the layer, a share Rc on the grid (Cd) and
        /// the rest soil on soil, plus the shear of the facing, against the thrust on the wall
        /// above the layer. A new calculation lengthens a layer until it meets IFoS.SlidingRein,
        /// at most to 4 Ht. False when a layer falls short.
        /// </summary>
        public virtual bool CalcSlidingRein()
        {
            WallStructure ws = WallStructure;
            double designHt = ws.Geometry.DesignHt;
            bool ok = true;
            for (int i = ws.Reinforcing.Count - 1; i >= 0; i--)
            {
                Reinforcing layer = ws.Reinforcing[i];
                double ratio = SlidingReinRatio(i);
                while (ws.CalcMode == TCalcMode.cmNewCalc && ratio < ws.IFoS.SlidingRein
                    && layer.Lngth + ws.Geometry.Increment <= 4 * ws.Geometry.Ht)
                {
                    layer.Lngth += ws.Geometry.Increment;
                    ratio = SlidingReinRatio(i);
                }
                layer.OFoS.SlidingRein = ratio;
                ok &= ratio >= ws.IFoS.SlidingRein;
            }
            ws.Geometry.DesignHt = designHt;
            return ok;
        }

        private double SlidingReinRatio(int i)
        {
            WallStructure ws = WallStructure;
            Reinforcing layer = ws.Reinforcing[i];
            ws.Geometry.DesignHt = ws.Geometry.Ht - layer.Origin.Y;
            CalcReactions(layer.Origin.Y, layer.Lngth);
            double resist = (layer.Rc * layer.Cd + 1 - layer.Rc) * GetNormal(i) * Math.Tan(ws.InternalSoil.Phi);
            if (!GlobalVar.Preferences.ExcludeFaceShear)
                resist += GetShear(i);
            EarthPressure ep = ws.ExternalEP;
            double drive = (ep.FPa + ep.FPqLL + ep.FPqLL2 + ep.FPqDL + ep.FPaSUniform - ep.FPaC) * Math.Cos(ep.ResultAngle);
            layer.FDriving = drive;
            layer.FRresisting = resist;
            return drive > 0 ? resist / drive : 1000;
        }

        /// <summary>
        /// Shear capacity of the base course on the leveling pad under the weight of the units.
        /// </summary>
        public double GetBaseShear()
        {
            return WallStructure.GetBaseShear(WallStructure.ResultData.Vert[1]);
        }

        /// <summary>
        /// Shear capacity of the facing at each layer (FaceShear), from the grid's shear record.
        /// </summary>
        public void CalcShear()
        {
            for (int i = 0; i < WallStructure.Reinforcing.Count; i++)
                WallStructure.Reinforcing[i].FaceShear = GetShear(i);
        }

        /// <summary>
        /// Seismic tension of each layer: the inertia of the reinforced mass (FP_ir) shared by the
        /// layers in proportion to their bands (Srs_tn), added to the static tension (Tult_tn).
        /// </summary>
        public void CalcSeismicTension()
        {
            double inertia = WallStructure.ExternalEP.FP_ir;
            foreach (Reinforcing layer in WallStructure.Reinforcing)
            {
                layer.Srs_tn = inertia * layer.VertSection / WallStructure.Geometry.Ht / layer.Rc;
                layer.Tult_tn = layer.Tmax + layer.Srs_tn;
            }
        }

        /// <summary>
        /// True when the layer lies on a course joint.
        /// </summary>
        public bool CheckIfOnBlockLayout(WallStructure wallStructure, Reinforcing reinforcing)
        {
            return wallStructure.WallRows.Exists(row => R.EQ(row.BlockOrigin.Y, reinforcing.Origin.Y));
        }

        /// <summary>
        /// Weight of the facing above layer idx over the given width (kN/m).
        /// </summary>
        public double GetResistForce(int idx, double width)
        {
            return R.GetBlockDensity() * (WallStructure.Geometry.Ht - WallStructure.Reinforcing[idx].Origin.Y) * width;
        }

        /// <summary>
        /// Pullout of an intermediate layer off the courses is also limited by its embedment in
        /// front of the failure plane (LocalPullout).
        /// </summary>
        public void CalcFrontPullout(WallStructure wallStructure, int i)
        {
            Reinforcing layer = wallStructure.Reinforcing[i];
            layer.LocalPullout = 2 * GetintermediateConfinementInFront(wallStructure, i) * Math.Tan(wallStructure.InternalSoil.Phi) * 0.67
                * layer.Alpha * wallStructure.Factors.RfPo[0];
            layer.Pullout = Math.Min(layer.Pullout, layer.LocalPullout);
        }

        /// <summary>
        /// The part of a moment about the centre of the base that turns the wall back (negative)
        /// and the part that turns it out (positive); their sum is the moment.
        /// </summary>
        protected static double ResistingMoment(double moment)
        {
            return Math.Min(moment, 0);
        }

        protected static double DrivingMoment(double moment)
        {
            return Math.Max(moment, 0);
        }

        /// <summary>
        /// Each layer's factors (tension Ltds / Tmax in OFoS.Uncertainty, pullout Pullout / Tmax_po,
        /// connection in OFoS.ConnPeak: capacity / Tmax, or Conn / Tmax for the LRFD methods) and
        /// their minimums, with the sliding minimums and the total pullout, on Section.WallStructure.
        /// </summary>
        public override void FinishLayout()
        {
            WallStructure ws = Section.WallStructure;
            ws.OFoS.Uncertainty = ws.OFoS.Pullout = ws.OFoS.ConnPeak = ws.OFoS.SlidingRein = 1000;
            ws.seisOFoS.SlidingRein = ws.seisOFoS.SlidingReinPae = ws.seisOFoS.SlidingReinPir = 1000;
            // The base shear counts once in the total pullout, not once a layer.
            ws.TotalPullout = ws.TotalPulloutS = GlobalVar.Preferences.BlockShearInTotalPullout ? ws.GetBaseShear(ws.ResultData.Vert[1]) : 0;
            foreach (Reinforcing layer in ws.Reinforcing)
            {
                layer.OFoS.Uncertainty = layer.Ltds / layer.Tmax;
                layer.OFoS.Pullout = layer.Pullout / layer.Tmax_po;
                layer.OFoS.ConnPeak = layer.Conn / layer.Tmax * (Section.DesignType == TDesign.LRFD ? 1 : ws.IFoS.ConnPeak);
                ws.OFoS.Uncertainty = Math.Min(ws.OFoS.Uncertainty, layer.OFoS.Uncertainty);
                ws.OFoS.Pullout = Math.Min(ws.OFoS.Pullout, layer.OFoS.Pullout);
                ws.OFoS.ConnPeak = Math.Min(ws.OFoS.ConnPeak, layer.OFoS.ConnPeak);
                if (!layer.Intermediate)
                    ws.OFoS.SlidingRein = Math.Min(ws.OFoS.SlidingRein, layer.OFoS.SlidingRein);
                if (ws.Seismic.SeismicOn)
                {
                    ws.seisOFoS.SlidingRein = Math.Min(ws.seisOFoS.SlidingRein, layer.SeisOFoS.SlidingRein);
                    ws.seisOFoS.SlidingReinPae = Math.Min(ws.seisOFoS.SlidingReinPae, layer.SeisOFoS.SlidingReinPae);
                    ws.seisOFoS.SlidingReinPir = Math.Min(ws.seisOFoS.SlidingReinPir, layer.SeisOFoS.SlidingReinPir);
                }
                ws.TotalPullout += layer.Pullout;
                ws.TotalPulloutS += layer.SPullout;
            }
        }//End FinishLayout
    }
}
