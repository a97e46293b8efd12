using System;
using System.Collections.Generic;
using System.Drawing;
using R = CydaZo.Routines.Routines;

namespace CydaZo
{
    /// <summary>
    /// A design that checks a wall course by course: the partial walls of the layout, the geometry
    /// points, weights, moments and the sliding, overturning, eccentricity and bearing checks.
    /// Lever arms are measured from the toe of the partial wall (the front of its base row), the
    /// geometry points from the front of the bottom row of the whole wall.
    /// </summary>
    public abstract class WallDesign : Design
    {
        public Reinforcing FifthGrid;
        public double WMaxSpacing;
        public double TopSpacing;

        /// <summary>
        /// Result slots by load: dead weights and the vertical parts of dead thrusts, live loads
        /// and their vertical parts, static and seismic horizontal forces.
        /// </summary>
        protected static readonly int[] DeadVert = { 0, 1, 2, 3, 4, 5, 6, 8, 9, 11, 21, 29, 30 };
        protected static readonly int[] LiveVert = { 7, 10, 19, 25, 26, 28 };
        protected static readonly int[] StaticHoriz = { 9, 10, 11, 19, 22, 25, 27, 30 };
        protected static readonly int[] LiveHoriz = { 10, 19, 25 };
        protected static readonly int[] SeismicHoriz = { 12, 13, 14, 15, 16, 17 };

        protected WallDesign()
        {
        }

        protected WallDesign(Section section)
            : base(section)
        {
        }

        #region Layout

        /// <summary>
        /// Rechecks the laid-out wall: each partial wall at its own design height, then the results
        /// go to the section's wall.
        /// </summary>
        public virtual void Layout(TCalcMode calc)
        {
            if (calc == TCalcMode.cmReCalc || Section.WallStructures.Count == 0)
                ReBuildWall(Section.WallStructure);
            for (int i = 0; i < Section.WallStructures.Count; i++)
            {
                WallStructureRef = Section.WallStructures[i];
                WallStructureRef.Geometry.DesignHt = WallStructureRef.Geometry.Ht - WallStructureRef.WallRows[i].BlockOrigin.Y;
                Calculate(calc);
            }
            FinishLayout();
        }

        /// <summary>
        /// Rebuilds the partial walls from a laid-out wall: partial j holds rows 0..j. Without a wall
        /// the section's wall is taken back from the last partial wall.
        /// </summary>
        public virtual void ReBuildWall(WallStructure wallStructure)
        {
            List<WallStructure> parts = Section.WallStructures;
            if (wallStructure == null)
            {
                if (parts.Count > 0)
                    Section.WallStructure = parts[parts.Count - 1];
                return;
            }
            parts.Clear();
            for (int j = 0; j < wallStructure.WallRows.Count; j++)
            {
                WallStructure part = new WallStructure(wallStructure, Section.DesignMethod);
                part.WallRows.RemoveRange(j + 1, part.WallRows.Count - j - 1);
                part.Geometry.DesignHt = part.Geometry.Ht - part.WallRows[j].BlockOrigin.Y;
                parts.Add(part);
            }
        }

        /// <summary>
        /// Makes partial wall k (already holding rows 0..k) a copy of partial k-1 with its own row k,
        /// and lays out its geometry. j, the retry count of the caller, is not used here.
        /// </summary>
        public virtual void CopyWallStructures(int k, int j)
        {
            List<WallStructure> parts = Section.WallStructures;
            if (k < 1 || k >= parts.Count)
                return;
            parts[k].Copy(parts[k - 1]);
            WallStructureRef = parts[k];
            WallStructureRef.Geometry.DesignHt = WallStructureRef.Geometry.Ht - WallStructureRef.WallRows[k].BlockOrigin.Y;
            CalcGeometry(WallStructureRef.Geometry.DesignHt);
        }

        public virtual void CopySoilBlocks()
        {
            WallStructure last = LastPart();
            if (last != null)
                Section.WallStructure.SoilBlocks = CopySoil(last.SoilBlocks);
        }

        public virtual void CopySoilBlocksLevelingPad()
        {
            WallStructure last = LastPart();
            if (last != null)
                Section.WallStructure.SoilBlocksLvlpad = CopySoil(last.SoilBlocksLvlpad);
        }

        /// <summary>
        /// Carries the results of the last partial wall, the whole wall, to the section's wall.
        /// </summary>
        public virtual void FinishLayout()
        {
            WallStructure last = LastPart();
            WallStructure ws = Section.WallStructure;
            if (last == null || ws == last)
                return;
            ws.OFoS.Copy(last.OFoS);
            ws.seisOFoS.Copy(last.seisOFoS);
            ws.Seismic.Copy(last.Seismic);
            ws.ExternalEP.Copy(last.ExternalEP);
            ws.ExternalEP_lvlpad.Copy(last.ExternalEP_lvlpad);
            ws.GeoPts.Copy(last.GeoPts);
            ws.ResultData = last.ResultData;
            ws.ResultData_LvlPd = last.ResultData_LvlPd;
            ws.CenterOfMass = last.CenterOfMass;
            ws.CenterOfMassBlocks = last.CenterOfMassBlocks;
            ws.CenterOfMassSoil = last.CenterOfMassSoil;
            ws.CenterOfMassSoilWedge = last.CenterOfMassSoilWedge;
            ws.HingeHeight = last.HingeHeight;
            ws.Geometry.DesignHt = last.Geometry.DesignHt;
            ws.Geometry.DesignHtExt = last.Geometry.DesignHtExt;
        }

        private WallStructure LastPart()
        {
            List<WallStructure> parts = Section.WallStructures;
            return parts.Count > 0 ? parts[parts.Count - 1] : null;
        }

        private static List<SoilBlock> CopySoil(List<SoilBlock> source)
        {
            List<SoilBlock> copy = new List<SoilBlock>();
            if (source != null)
                foreach (SoilBlock block in source)
                    copy.Add(new SoilBlock(block));
            return copy;
        }

        #endregion

        #region Geometry and weights

        /// <summary>
        /// Lays out the geometry points of WallStructureRef: base, back of the wall at grade, the
        /// backslope, the strip loads (offsets from the face at the top, P_Origin), the water table
        /// (Geometry.ElevFront; -1 without water) and the leveling pad.
        /// localHt and length serve the reinforced override.
        /// </summary>
        public virtual void CalcGeometry(double localHt, double length)
        {
            WallStructure ws = WallStructureRef;
            GeometryPoints p = ws.GeoPts;
            Geometry g = ws.Geometry;
            Row bottom = BaseRow(ws);
            Row top = ws.WallRows[0];
            // A cap is left out of the back line, as in SetFaceAngle.
            Row back = ws.WallRows.Count > 1 && top.Blocks[0].Blktype.StartsWith("C") ? ws.WallRows[1] : top;
            double cosT = Math.Cos(g.Tilt);
            // The check of the top of the wall takes the course at the top layer as the base, at
            // the origin, with the grade at the design height.
            PointF o = ws.TopDesignCheck ? bottom.BlockOrigin : PointF.Empty;
            double ht = g.Ht - o.Y;

            p.BottomFront = Pt(bottom.BlockOrigin.X - o.X, bottom.BlockOrigin.Y - o.Y);
            p.BottomBack = Pt(p.BottomFront.X + bottom.Length * cosT,
                p.BottomFront.Y - bottom.Length * Math.Sin(g.Tilt));
            p.P_Origin = Pt(top.BlockOrigin.X - o.X, ht);
            p.GradeTop = Pt(back.BlockOrigin.X - o.X + back.Length * cosT, ht);
            p.SlopeToe = Pt(p.GradeTop.X + g.SlopeToeOffset, ht);
            p.SlopeOff = Pt(p.SlopeToe.X + g.SlopeLength, ht + g.SlopeLength * Math.Tan(g.SlopeAngle));

            double face = p.P_Origin.X;
            p.LLOffset = Surface(p, g, face + g.LiveOffset);
            p.LLWidth = Surface(p, g, face + g.LiveOffset + g.LiveWidth);
            p.LL2Offset = Surface(p, g, face + g.LiveLoad2Offset);
            p.LL2Width = Surface(p, g, face + g.LiveLoad2Offset + g.LiveLoad2Width);
            p.DLOffset = Surface(p, g, face + g.DeadOffset);
            p.DLWidth = Surface(p, g, face + g.DeadOffset + g.DeadWidth);
            p.DL2Offset = Surface(p, g, face + g.Dead2Offset);
            p.DL2Width = Surface(p, g, face + g.Dead2Offset + g.Dead2Width);

            double water = g.Water ? g.ElevFront - o.Y : -1;
            p.W_ElevFront = Pt(p.BottomFront.X, water);
            p.W_ElevBack = Pt(p.BottomBack.X, water);
            p.W_ElevMSEBack = p.W_ElevBack;

            p.BottomFrontLvlPd = Pt(p.BottomFront.X - g.LpWidthFront, p.BottomFront.Y - g.LpThickness);
            p.BottomBackLvlPd = Pt(p.BottomBack.X + g.LpWidthRear, p.BottomBack.Y - g.LpThickness);
        }

        /// <summary>
        /// The course the wall stands on: the base course, or under TopDesignCheck the course at
        /// the top layer.
        /// </summary>
        protected static Row BaseRow(WallStructure ws)
        {
            return ws.WallRows[ws.TopDesignCheck ? R.GetWallBlockCount(ws) : R.GetBaseIndex(ws)];
        }

        protected static PointF Pt(double x, double y)
        {
            return new PointF((float)x, (float)y);
        }

        /// <summary>
        /// The point of the ground surface behind the wall at x: level to SlopeToe, then the
        /// backslope, level again past SlopeOff.
        /// </summary>
        protected static PointF Surface(GeometryPoints p, Geometry g, double x)
        {
            if (x <= p.SlopeToe.X)
                return Pt(x, p.SlopeToe.Y);
            if (x >= p.SlopeOff.X)
                return Pt(x, p.SlopeOff.Y);
            return Pt(x, p.SlopeToe.Y + (x - p.SlopeToe.X) * Math.Tan(g.SlopeAngle));
        }

        /// <summary>
        /// Angle of the line from the top of the wall to the ground 2 H behind it (the equivalent
        /// slope of a broken backslope); the internal zone measures from the face.
        /// </summary>
        public virtual double CalcEquivalentSlopeAngle(WallStructure wallStructure, bool internalZone)
        {
            GeometryPoints p = wallStructure.GeoPts;
            double run = 2 * wallStructure.Geometry.DesignHt;
            if (run <= 0)
                return wallStructure.Geometry.SlopeAngle;
            double x = (internalZone ? p.P_Origin.X : p.GradeTop.X) + run;
            return Math.Atan((Surface(p, wallStructure.Geometry, x).Y - p.GradeTop.Y) / run);
        }

        public abstract void CalcEarthForces(WallStructure wallStructure);

        /// <summary>
        /// Weights: [0] unit infill, [1] units, [2] soil on the steps behind the units, and the strip
        /// loads on the top of the wall ([7] live, [8] dead, [26] uniform, [28] live 2, [29] dead 2).
        /// Under water the buoyant unit weights apply.
        /// </summary>
        public virtual void CalcWeights()
        {
            WallStructure ws = WallStructureRef;
            Results rd = R.GetResultsData(ws);
            int rows = ws.TopDesignCheck ? R.GetWallBlockCount(ws) : R.GetBaseIndex(ws);
            bool water = ws.Geometry.Water;
            double infill = 0, units = 0, steps = 0;
            for (int x = 0; x <= rows; x++)
            {
                Row row = ws.WallRows[x];
                if (row.Blocks[0].DesignedByUnitMass)
                {
                    double gamma = water ? R.GetBlockBouyantWeight(ws, row) : row.Blocks[0].Concrete_Density;
                    units += row.Blocks[0].Concrete_Vol * gamma;
                }
                else
                    units += row.Height_M * row.Length * R.GetBlockBouyantWeight(ws, row);
                infill += row.Granular_V * (water ? R.GetGravelBouyantWeight(ws, row) : row.Granular_M);
            }
            List<SoilBlock> soil = R.GetCalcLevelingPad(ws) ? ws.SoilBlocksLvlpad : ws.SoilBlocks;
            for (int x = 0; x < rows && x < soil.Count; x++)
                steps += soil[x].Area * R.GetSoilBouyantWeight(ws, soil[x]);
            rd.Weight[0] = infill;
            rd.Weight[1] = units;
            rd.Weight[2] = steps;
            foreach (var load in WallTopLoads(ws))
                rd.Weight[load.Slot] = load.Load * load.Width;
        }

        /// <summary>
        /// Strip loads on the top of the wall with the width and centre X of the part that lies
        /// between the face and the heel. They bear on the wall only with a vertical interface.
        /// </summary>
        protected IEnumerable<(int Slot, double Load, double Width, double Mid)> WallTopLoads(WallStructure ws)
        {
            GeometryPoints p = ws.GeoPts;
            Geometry g = ws.Geometry;
            yield return Strip(7, g.LiveLoad, p.LLOffset.X, p.LLWidth.X, p);
            yield return Strip(8, g.DeadLoad, p.DLOffset.X, p.DLWidth.X, p);
            yield return Strip(26, g.UniformLoad, p.P_Origin.X, p.BottomBack.X, p);
            yield return Strip(28, g.LiveLoad2, p.LL2Offset.X, p.LL2Width.X, p);
            yield return Strip(29, g.DeadLoad2, p.DL2Offset.X, p.DL2Width.X, p);
        }

        private (int, double, double, double) Strip(int slot, double load, double start, double end, GeometryPoints p)
        {
            double s = Math.Max(start, p.P_Origin.X);
            double e = Section.VertInterface ? Math.Min(end, p.BottomBack.X) : s;
            return e > s ? (slot, load, e - s, (s + e) / 2) : (slot, load, 0.0, s);
        }

        #endregion

        #region Moments and sums

        /// <summary>
        /// Base width the centre arms and the eccentricity use: the leveling pad when the forces
        /// are taken to its base, otherwise the base row.
        /// </summary>
        protected double BaseWidth(WallStructure ws)
        {
            GeometryPoints p = ws.GeoPts;
            if (!R.GTE(ws.Geometry.Ht, ws.Geometry.DesignHt) && !ws.TopDesignCheck && R.GetCalcLevelingPad(ws))
                return p.BottomBackLvlPd.X - p.BottomFrontLvlPd.X;
            return p.BottomBack.X - p.BottomFront.X;
        }

        /// <summary>
        /// True when the partial wall stands on the base of the wall, not on a course below it.
        /// </summary>
        protected bool AtWallBase
        {
            get { return !WallStructureRef.TopDesignCheck && WallStructureRef.GeoPts.BottomFront.Y < 0.1; }
        }

        protected static double Sum(double[] values, int[] slots)
        {
            double sum = 0;
            foreach (int i in slots)
                sum += values[i];
            return sum;
        }

        private static int SlotCount(params double[][] arrays)
        {
            int n = int.MaxValue;
            foreach (double[] a in arrays)
                n = Math.Min(n, a.Length);
            return n;
        }

        /// <summary>
        /// Arms from the centre of the base: LenXC = LenX - B / 2 (positive behind the centre).
        /// </summary>
        public virtual void CalcLengthsCenter()
        {
            Results rd = R.GetResultsData(WallStructureRef);
            double half = BaseWidth(WallStructureRef) / 2;
            for (int i = 0; i < SlotCount(rd.LenX, rd.LenY, rd.LenXC, rd.LenYC); i++)
            {
                rd.LenXC[i] = rd.LenX[i] - half;
                rd.LenYC[i] = rd.LenY[i];
            }
        }

        /// <summary>
        /// Moments about the toe, MomY = Vert * LenX and MomX = Horiz * LenY, and their sums: SumMr
        /// of every vertical load, SumMo of the horizontal ones, and the seismic sums.
        /// </summary>
        public virtual void CalcMoments()
        {
            Results rd = R.GetResultsData(WallStructureRef);
            Moments(rd, rd.LenX, rd.LenY, rd.MomX, rd.MomY);
            rd.SumMr = Sum(rd.MomY, DeadVert) + Sum(rd.MomY, LiveVert);
            rd.SumMo = Sum(rd.MomX, StaticHoriz);
            rd.SumMrS = SeismicResisting(rd.MomY);
            rd.SumMoS = SeismicDriving(rd.MomX);
        }

        public virtual void CalcMomentsCenter()
        {
            Results rd = R.GetResultsData(WallStructureRef);
            Moments(rd, rd.LenXC, rd.LenYC, rd.MomXC, rd.MomYC);
            rd.SumMrC = Sum(rd.MomYC, DeadVert) + Sum(rd.MomYC, LiveVert);
            rd.SumMoC = Sum(rd.MomXC, StaticHoriz);
            rd.SumMrSC = SeismicResisting(rd.MomYC);
            rd.SumMoSC = SeismicDriving(rd.MomXC);
        }

        private static void Moments(Results rd, double[] lenX, double[] lenY, double[] momX, double[] momY)
        {
            for (int i = 0; i < SlotCount(rd.Vert, rd.Horiz, lenX, lenY, momX, momY); i++)
            {
                momY[i] = rd.Vert[i] * lenX[i];
                momX[i] = rd.Horiz[i] * lenY[i];
            }
        }

        /// <summary>
        /// Seismic case: dead loads only, scaled by (1 - kv), plus the vertical part of the dynamic
        /// thrust (slot 16). Zero when seismic is off.
        /// </summary>
        private double SeismicResisting(double[] values)
        {
            Seismic s = WallStructureRef.Seismic;
            return s.SeismicOn ? Sum(values, DeadVert) * (1 - s.fKvext) + values[16] : 0;
        }

        /// <summary>
        /// Seismic case: the static horizontal forces without the live-load thrusts, plus the
        /// inertia and dynamic thrust slots 12 to 17. Zero when seismic is off.
        /// </summary>
        private double SeismicDriving(double[] values)
        {
            return WallStructureRef.Seismic.SeismicOn
                ? Sum(values, StaticHoriz) - Sum(values, LiveHoriz) + Sum(values, SeismicHoriz)
                : 0;
        }

        /// <summary>
        /// SumV of every vertical load (bearing, eccentricity), SumH of the static horizontal ones,
        /// the seismic sums, and the driving totals, floored at 0.1 so the ratios never divide by
        /// zero.
        /// </summary>
        public virtual void SumForces()
        {
            Results rd = R.GetResultsData(WallStructureRef);
            rd.SumV = Sum(rd.Vert, DeadVert) + Sum(rd.Vert, LiveVert);
            rd.SumH = Sum(rd.Horiz, StaticHoriz);
            rd.SumVs = SeismicResisting(rd.Vert);
            rd.SumHs = SeismicDriving(rd.Horiz);
            rd.SumForcesDr = Math.Max(rd.SumH, 0.1);
            rd.SumForcesDrS = Math.Max(rd.SumHs, 0.1);
        }

        /// <summary>
        /// Overturning sums about the toe: resisting moments of the dead loads only (live loads are
        /// not relied on), driving moments of the horizontal forces.
        /// </summary>
        public virtual void SumMoments()
        {
            Results rd = R.GetResultsData(WallStructureRef);
            rd.SumMomRe = Sum(rd.MomY, DeadVert);
            rd.SumMomDr = Sum(rd.MomX, StaticHoriz);
            rd.SumMomReS = SeismicResisting(rd.MomY);
            rd.SumMomDrS = SeismicDriving(rd.MomX);
        }

        /// <summary>
        /// Moments about the centre of the base of every vertical load (SumMomReC) and of the
        /// horizontal forces (SumMomDrC); their difference over SumV is the eccentricity.
        /// </summary>
        public virtual void SumMomentsCenter()
        {
            Results rd = R.GetResultsData(WallStructureRef);
            rd.SumMomReC = rd.SumMrC;
            rd.SumMomDrC = rd.SumMoC;
            rd.SumMomReSC = rd.SumMrSC;
            rd.SumMomDrSC = rd.SumMoSC;
        }

        #endregion

        #region Checks

        /// <summary>
        /// Sliding: shear capacity of the interface under the partial wall (unit on unit above the
        /// base, unit on leveling pad at the base, and the foundation soil when
        /// Preferences.SlidingOnFoundation) plus passive resistance, over the driving force.
        /// </summary>
        public virtual bool CalcSliding()
        {
            WallStructure ws = WallStructureRef;
            Results rd = R.GetResultsData(ws);
            double passive = rd.Horiz[24];
            bool ok = SlidingRatio(ws.OFoS, ws.IFoS.Sliding, Sum(rd.Vert, DeadVert), rd.SumForcesDr, passive);
            if (ws.Seismic.SeismicOn)
                ok &= SlidingRatio(ws.seisOFoS, ws.seisIFoS.Sliding, rd.SumVs, rd.SumForcesDrS, passive);
            return ok;
        }

        private bool SlidingRatio(FactorsOfSafety fos, double required, double normal, double driving, double passive)
        {
            WallStructure ws = WallStructureRef;
            Row bottom = ws.WallRows[R.GetBaseIndex(ws)];
            double shear;
            if (!AtWallBase)
                shear = normal * Math.Tan(bottom.Slope) + bottom.Intercept_M;
            else
                shear = normal > 0 ? ws.GetBaseShear(normal) : 0;
            fos.SlidingBase = (shear + passive) / driving;
            fos.SlidingFndn = fos.SlidingBase;
            if (AtWallBase && GlobalVar.Preferences.SlidingOnFoundation)
            {
                Soils soil = ws.FoundationSoil;
                fos.SlidingFndn = (normal * Math.Tan(soil.Phi) + soil.Coh * BaseWidth(ws) + passive) / driving;
            }
            fos.Sliding = Math.Min(fos.SlidingBase, fos.SlidingFndn);
            return fos.Sliding >= required;
        }

        /// <summary>
        /// Overturning about the toe: SumMomRe / SumMomDr, required Gr_Overturning at the base of
        /// the wall and Gr_Overturning_Internal above it.
        /// </summary>
        public virtual bool CalcOverturning()
        {
            WallStructure ws = WallStructureRef;
            Results rd = R.GetResultsData(ws);
            ws.OFoS.Gr_Overturning = ws.OFoS.Overturning = rd.SumMomRe / rd.SumMomDr;
            bool ok = ws.OFoS.Gr_Overturning >= Required(ws.IFoS);
            if (ws.Seismic.SeismicOn)
            {
                ws.seisOFoS.Gr_Overturning = ws.seisOFoS.Overturning = rd.SumMomReS / rd.SumMomDrS;
                ok &= ws.seisOFoS.Gr_Overturning >= Required(ws.seisIFoS);
            }
            return ok;
        }

        private double Required(FactorsOfSafety ifos)
        {
            return AtWallBase ? ifos.Gr_Overturning : ifos.Gr_Overturning_Internal;
        }

        /// <summary>
        /// Eccentricity of the resultant from the centre of the base, as a share of the base width
        /// (e / B), against the allowed share in IFoS.Eccentricity.
        /// </summary>
        public virtual bool CalcEccentricity()
        {
            WallStructure ws = WallStructureRef;
            Results rd = R.GetResultsData(ws);
            double width = BaseWidth(ws);
            ws.OFoS.Eccentricity = Math.Abs(rd.SumMomDrC - rd.SumMomReC) / rd.SumV / width;
            bool ok = ws.OFoS.Eccentricity <= ws.IFoS.Eccentricity;
            if (ws.Seismic.SeismicOn)
            {
                ws.seisOFoS.Eccentricity = Math.Abs(rd.SumMomDrSC - rd.SumMomReSC) / rd.SumVs / width;
                ok &= ws.seisOFoS.Eccentricity <= ws.seisIFoS.Eccentricity;
            }
            return ok;
        }

        /// <summary>
        /// Bearing on the foundation soil over the effective width B' = B - 2e: capacity
        /// c Ncm + D gamma Nqm Cwq + 0.5 gamma B' Ngm Cwg over the applied N / B'. A gravel pad
        /// widens the base by its thickness.
        /// </summary>
        public virtual bool CalcBearing(double baseLength)
        {
            WallStructure ws = WallStructureRef;
            Results rd = R.GetResultsData(ws);
            double width = baseLength;
            if (GlobalVar.Gravity && ws.LevelingPad == LevelingPdTypes.lpGravel)
                width += ws.Geometry.LpThickness;
            double phi = ws.FoundationSoil.Phi;
            if (phi <= 0)
            {
                rd.Nc = 5.7;
                rd.Nq = 1;
                rd.Ng = 0;
            }
            else
            {
                rd.Nq = Math.Exp(Math.PI * Math.Tan(phi)) * Util.Square(Math.Tan(Math.PI / 4 + phi / 2));
                rd.Nc = (rd.Nq - 1) / Math.Tan(phi);
                rd.Ng = 2 * (rd.Nq + 1) * Math.Tan(phi);
            }
            rd.Ncm = rd.Nc;
            rd.Nqm = rd.Nq;
            rd.Ngm = rd.Ng;
            ws.OFoS.Bearing = BearingRatio(rd.SumV, rd.SumMomDrC - rd.SumMomReC, width);
            bool ok = ws.OFoS.Bearing >= ws.IFoS.Bearing;
            if (ws.Seismic.SeismicOn)
            {
                ws.seisOFoS.Bearing = BearingRatio(rd.SumVs, rd.SumMomDrSC - rd.SumMomReSC, width);
                ok &= ws.seisOFoS.Bearing >= ws.seisIFoS.Bearing;
            }
            return ok;
        }

        private double BearingRatio(double normal, double moment, double width)
        {
            WallStructure ws = WallStructureRef;
            Results rd = R.GetResultsData(ws);
            double effective = width - 2 * Math.Abs(moment / normal);
            if (effective <= 0)
                return 0;
            double depth = ws.Geometry.Embed;
            WaterCorrectionFactor(depth, effective);
            Soils soil = ws.FoundationSoil;
            double capacity = soil.Coh * rd.Ncm + depth * soil.Gamma * rd.Nqm * rd.Cwq
                + 0.5 * soil.Gamma * effective * rd.Ngm * rd.Cwg;
            return capacity / (normal / effective);
        }

        /// <summary>
        /// Water correction of the bearing capacity (Cwq, Cwg) for the water table in front of the
        /// wall at depth Dw below the ground: Cwq goes from 0.5 at Dw = 0 to 1 at Dw = D, Cwg from
        /// 0.5 at Dw = D to 1 at Dw = 1.5 B + D.
        /// </summary>
        public void WaterCorrectionFactor(double depthEmbedment, double baseWidth)
        {
            WallStructure ws = WallStructureRef;
            Results rd = R.GetResultsData(ws);
            rd.Cwq = 1;
            rd.Cwg = 1;
            if (!ws.Geometry.Water)
                return;
            double dw = depthEmbedment - ws.GeoPts.W_ElevFront.Y;
            if (dw < depthEmbedment)
                rd.Cwq = dw <= 0 ? 0.5 : 0.5 + 0.5 * dw / depthEmbedment;
            if (dw < depthEmbedment + 1.5 * baseWidth)
                rd.Cwg = dw <= depthEmbedment ? 0.5 : 0.5 + 0.5 * (dw - depthEmbedment) / (1.5 * baseWidth);
        }

        /// <summary>
        /// Height up to which the facing acts as one body: 2 (Wu - Gu) / tan(batter) with the unit
        /// centre of gravity Gu at half the unit depth Wu, at most the wall height.
        /// </summary>
        public virtual double GetHingeHeight(double blockHeight, double blockDepth)
        {
            WallStructure ws = WallStructureRef;
            double batter = ws.Geometry.Batter + ws.Geometry.Tilt;
            double hinge = batter > 0 ? Math.Min(blockDepth / Math.Tan(batter), ws.Geometry.Ht) : ws.Geometry.Ht;
            ws.HingeHeight = hinge;
            return hinge;
        }

        public virtual double GetMechanicalHt()
        {
            return WallStructureRef.GetMechanicalHt();
        }

        #endregion
    }
}
