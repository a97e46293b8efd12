using System;
using System.Drawing;
using R = CydaZo.Routines.Routines;

namespace CydaZo
{
    public partial class GravityDesign
    {
        /// <summary>
        /// Slots of the thrusts on the back plane: soil (9, a triangle, at a third of the height),
        /// the surcharges and the dynamic increment (at half the height).
        /// </summary>
        private static readonly int[] ThrustSlots = { 9, 10, 11, 16, 19, 25, 30 };
        private static readonly int[] WallSlots = { 0, 1, 2, 7, 8, 12, 26, 28, 29 };

        /// <summary>
        /// Checks the partial wall WallStructureRef at its design height: sliding, overturning and
        /// eccentricity at every course, bearing at the base of the wall. Every check runs so that
        /// all computed factors are written; false when any fails.
        /// </summary>
        public override bool Calculate(TCalcMode calcMode)
        {
            CalcInitialize(Section, WallStructureRef);
            WallStructure ws = WallStructureRef;
            bool seismic = ws.Seismic.SeismicOn;
            CalcGeometry(ws.Geometry.DesignHt);
            R.AddSoilBlocks(Section, ws);
            CalcEarthForces(ws);
            CalcWeights();
            if (seismic)
                R.GetEarthPressureExternal(ws).CalcSeismicPa();
            CalcVerticals();
            CalcHorizontals();
            CalcCenterOfMassBlock();
            CalcCenterOfMassSoilWedge();
            CalcCenterOfMassSoil();
            CalcLengths();
            CalcLengthsCenter();
            CalcMoments();
            CalcMomentsCenter();
            SumForces();
            SumMoments();
            SumMomentsCenter();
            bool sliding = CalcSliding();
            bool overturning = CalcOverturning();
            bool eccentricity = CalcEccentricity();
            bool bearing = !AtWallBase || CalcBearing(ws.WallRows[R.GetBaseIndex(ws)].Length);
            return sliding && overturning && eccentricity && bearing;
        }

        /// <summary>
        /// Sets the design height and lays out the geometry points, the face angle of the back
        /// plane and the height the external pressure acts over (heel to grade).
        /// </summary>
        public override void CalcGeometry(double designHt)
        {
            WallStructure ws = WallStructureRef;
            ws.Geometry.DesignHt = designHt;
            CalcGeometry(0, BaseRow(ws).Length);
            EarthPressure ep = R.GetEarthPressureExternal(ws);
            ep.FFaceAngle = SetFaceAngle("External", R.GetCalcLevelingPad(ws));
            ws.ExternalEP.FFaceAngle = ep.FFaceAngle;
            ws.Geometry.DesignHtExt = designHt + ws.GeoPts.BottomFront.Y - ws.GeoPts.BottomBack.Y;
            ep.FLocalHeight = ws.Geometry.DesignHtExt;
        }

        #region Lever arms (from the toe of the partial wall)

        /// <summary>
        /// Arms of the loads the wall carries: infill, units and soil on the steps at their centres
        /// of mass (measured from the toe by the CalcCenterOfMass methods), the strip loads on the
        /// top, and the wall inertia (12) at the centre of the units.
        /// </summary>
        private void CalcInternalLengthsGravity(Results rd, WallStructure ws, int zeropt)
        {
            PointF toe = ws.WallRows[zeropt].BlockOrigin;
            rd.LenX[0] = ws.CenterOfMassSoil.X;
            rd.LenY[0] = ws.CenterOfMassSoil.Y;
            rd.LenX[1] = ws.CenterOfMassBlocks.X;
            rd.LenY[1] = ws.CenterOfMassBlocks.Y;
            rd.LenX[2] = ws.CenterOfMassSoilWedge.X;
            rd.LenY[2] = ws.CenterOfMassSoilWedge.Y;
            rd.LenX[12] = rd.LenX[1];
            rd.LenY[12] = rd.LenY[1];
            foreach (var load in WallTopLoads(ws))
            {
                rd.LenX[load.Slot] = load.Mid - toe.X;
                rd.LenY[load.Slot] = ws.GeoPts.GradeTop.Y - toe.Y;
            }
        }

        private void CalcLengthsForExternalForces(Results rd, WallStructure ws, int zeropt)
        {
            ThrustArms(rd, ws, ws.WallRows[zeropt].BlockOrigin, ws.GeoPts.BottomBack.X, ws.GeoPts.BottomBack.Y);
        }

        /// <summary>
        /// Forces taken to the base of a concrete pad: moments about the front of the pad.
        /// </summary>
        private void CalcLengthsToBaseOfConcretePad(Results rd, WallStructure ws)
        {
            GeometryPoints p = ws.GeoPts;
            foreach (int i in WallSlots)
            {
                rd.LenX[i] += p.BottomFront.X - p.BottomFrontLvlPd.X;
                rd.LenY[i] += p.BottomFront.Y - p.BottomFrontLvlPd.Y;
            }
            ThrustArms(rd, ws, p.BottomFrontLvlPd, p.BottomBackLvlPd.X, p.BottomBackLvlPd.Y);
        }

        /// <summary>
        /// Pressure over a design height that reaches below the units, moments about the toe of
        /// the units on top of the pad.
        /// </summary>
        private void CalcExternalLengthsToTopOfLevelingPad(Results rd, WallStructure ws, int zeropt)
        {
            double below = ws.Geometry.DesignHt - ws.Geometry.Ht;
            ThrustArms(rd, ws, ws.WallRows[zeropt].BlockOrigin, ws.GeoPts.BottomBack.X, ws.GeoPts.BottomBack.Y - below);
        }

        /// <summary>
        /// The soil thrust split at the water table acts at CalcEquivalentHt; the net water thrust
        /// (22) of the back (FPwd) and front (FPwr) triangles at their resultant.
        /// </summary>
        private void CalcLengthsWithWater(Results rd, WallStructure ws, int zeropt)
        {
            PointF toe = ws.WallRows[zeropt].BlockOrigin;
            EarthPressure ep = R.GetEarthPressureExternal(ws);
            if (R.CheckForWaterAboveBase(ws))
            {
                double ht = CalcEquivalentHt();
                rd.LenX[9] = ws.GeoPts.BottomBack.X + ht * Math.Tan(ep.FFaceAngle) - toe.X;
                rd.LenY[9] = ws.GeoPts.BottomBack.Y + ht - toe.Y;
            }
            double baseY = ws.Geometry.Ht - ws.Geometry.DesignHt;
            double back = Math.Max(ws.GeoPts.W_ElevBack.Y - baseY, 0);
            double front = Math.Max(ws.GeoPts.W_ElevFront.Y - baseY, 0);
            double net = ep.FPwd + ep.FPwr;
            rd.LenX[22] = 0;
            rd.LenY[22] = net != 0 ? (ep.FPwd * back + ep.FPwr * front) / 3 / net : 0;
        }

        /// <summary>
        /// Arms of the thrusts on the back plane that rises from (heelX, heelY) at the face angle
        /// over DesignHtExt; the horizontal load (27) acts at its top.
        /// </summary>
        private void ThrustArms(Results rd, WallStructure ws, PointF toe, double heelX, double heelY)
        {
            double ht = ws.Geometry.DesignHtExt;
            double tan = Math.Tan(R.GetEarthPressureExternal(ws).FFaceAngle);
            foreach (int i in ThrustSlots)
            {
                double y = i == 9 ? ht / 3 : ht / 2;
                rd.LenX[i] = heelX + y * tan - toe.X;
                rd.LenY[i] = heelY + y - toe.Y;
            }
            rd.LenX[27] = 0;
            rd.LenY[27] = heelY + ht - toe.Y;
        }

        #endregion
    }
}
