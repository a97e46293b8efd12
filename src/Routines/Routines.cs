using System;
using System.Collections.Generic;
using System.Drawing;

namespace CydaZo.Routines
{
    /// <summary>
    /// Shared helpers of the design classes: tolerant comparisons, which result and pressure
    /// objects to use, block and soil weights (buoyant below the water at the back) and centres
    /// of gravity. Centres are measured from the toe of the base row and turned by the wall tilt.
    /// </summary>
    public static class Routines
    {
        #region Comparisons within GlobalVar.Tolerance
        public static bool EQ(double a, double b)
        {
            return Math.Abs(a - b) < GlobalVar.Tolerance;
        }

        public static bool GT(double a, double b)
        {
            return a - b >= GlobalVar.Tolerance;
        }

        public static bool LT(double a, double b)
        {
            return b - a >= GlobalVar.Tolerance;
        }

        public static bool GTE(double a, double b)
        {
            return !LT(a, b);
        }

        public static bool LTE(double a, double b)
        {
            return !GT(a, b);
        }
        #endregion

        #region Names and methods
        public static bool CheckName(string name, string value)
        {
            return name == value;
        }

        /// <summary>
        /// True when the last length characters of name are value.
        /// </summary>
        public static bool CheckName(string name, int length, string value)
        {
            return name != null && name.Length >= length && name.Substring(name.Length - length) == value;
        }

        /// <summary>
        /// True when the length characters of name from start are value.
        /// </summary>
        public static bool CheckName(string name, int start, int length, string value)
        {
            return name != null && name.Length >= start + length && name.Substring(start, length) == value;
        }

        public static bool ReturnValueBaskets()
        {
            return CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS");
        }

        public static bool ReturnValueGeoWeb()
        {
            return CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 6, "GEOWEB");
        }

        public static bool IsAASHTOMethod(Section section)
        {
            return (section.DesignMethod & TDesignMethod.gsAASHTO) > 0;
        }

        /// <summary>
        /// Index of the layer whose depth below the top is designHt, or -1.
        /// </summary>
        public static int FindReinforcingIndex(WallStructure wallStructure, double designHt, List<Reinforcing> reinforcing)
        {
            return reinforcing.FindIndex(r => EQ(wallStructure.Geometry.Ht - r.Origin.Y, designHt));
        }
        #endregion

        #region Rows and blocks
        /// <summary>
        /// Index of the bottom course.
        /// </summary>
        public static int GetBaseIndex(WallStructure wallStructure)
        {
            return wallStructure.WallRows.Count - 1;
        }

        /// <summary>
        /// Index of the lowest course that lies within the design height (for a check of the top
        /// of a wall whose rows reach further down).
        /// </summary>
        public static int GetWallBlockCount(WallStructure wallStructure)
        {
            double bottom = wallStructure.Geometry.Ht - wallStructure.Geometry.DesignHt;
            return wallStructure.WallRows.FindLastIndex(r => GTE(r.BlockOrigin.Y, bottom));
        }

        /// <summary>
        /// Height of the face unit the layout is built from.
        /// </summary>
        public static double GetBlockHeight()
        {
            return GlobalVar.FaceBlocks[0].Height_M;
        }

        /// <summary>
        /// Depth (front to back) of the face unit the layout is built from.
        /// </summary>
        public static double GetBlockDepth()
        {
            return GlobalVar.FaceBlocks[0].Depth_M;
        }

        /// <summary>
        /// True when the section is marked multi-depth or a course of the wall is a multi-depth unit.
        /// </summary>
        public static bool GetBlockMultiDepth(Section section, WallStructure wallStructure)
        {
            return section.MultiDepth || wallStructure.WallRows.Exists(r => r.Blocks.Count > 0 && r.Blocks[0].MultiDepth);
        }

        /// <summary>
        /// True when the vendor's units are of the Gravix system.
        /// </summary>
        public static bool GravixUnit(WallStructure wallStructure)
        {
            return GlobalVar.BlockVendor != null && GlobalVar.BlockVendor.BlockType != null
                && GlobalVar.BlockVendor.BlockType._BlockType == TBlockSystemName.Gravix.ToString();
        }

        /// <summary>
        /// Drop of the grade below the top of a Gravix wall: the unexposed part of the top unit.
        /// </summary>
        public static double TopOffset(WallStructure wallStructure)
        {
            if (!GravixUnit(wallStructure))
                return 0;
            BlockRec top = wallStructure.WallRows[0].Blocks[0];
            return top.TopExpose > 0 ? top.Height_M - top.TopExpose : 0;
        }
        #endregion

        #region Results and earth pressure objects
        /// <summary>
        /// The leveling pad is part of the calculation while GlobalVar.Calc_Levelpd is set on a
        /// wall with a concrete pad.
        /// </summary>
        public static bool GetCalcLevelingPad(WallStructure wallStructure)
        {
            return GlobalVar.Calc_Levelpd && wallStructure.LevelingPad == LevelingPdTypes.lpConcrete;
        }

        public static EarthPressure GetEarthPressureExternal(WallStructure wallStructure)
        {
            return GetCalcLevelingPad(wallStructure) ? wallStructure.ExternalEP_lvlpad : wallStructure.ExternalEP;
        }

        public static EarthPressure GetEarthPressureInternal(WallStructure wallStructure)
        {
            return wallStructure.InternalEP;
        }

        public static Results GetResultsData(WallStructure wallStructure)
        {
            return GetCalcLevelingPad(wallStructure) ? wallStructure.ResultData_LvlPd : wallStructure.ResultData;
        }
        #endregion

        #region Heights and slopes
        /// <summary>
        /// Water is above the base when it is on and its elevation at the back is above 0.
        /// </summary>
        public static bool CheckForWaterAboveBase(WallStructure wallStructure)
        {
            return wallStructure.Geometry.Water && wallStructure.GeoPts.W_ElevBack.Y > 0;
        }

        /// <summary>
        /// Rise of the ground above the toe of the slope at x: 0 before SlopeToe, the full rise past
        /// SlopeOff.
        /// </summary>
        private static double GroundRise(WallStructure wallStructure, double x)
        {
            GeometryPoints pts = wallStructure.GeoPts;
            if (x <= pts.SlopeToe.X)
                return 0;
            if (x >= pts.SlopeOff.X)
                return pts.SlopeOff.Y - pts.SlopeToe.Y;
            return (x - pts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);
        }

        /// <summary>
        /// Height of soil on the external back plane: DesignHt plus the ground rise where the
        /// plane meets grade. The plane rises from the heel (bottom back, or the reinforcement end),
        /// vertically for a vertical interface, otherwise along the batter.
        /// </summary>
        public static double GetBackHeight(WallStructure wallStructure, bool vertInterface)
        {
            Geometry geom = wallStructure.Geometry;
            if (GlobalVar.CheckTopOfWall)
                return geom.DesignHt;
            double x = GlobalVar.Gravity ? wallStructure.GeoPts.BottomBack.X : wallStructure.GeoPts.CalcReinEndBottom.X;
            if (!vertInterface)
                x += geom.DesignHt * Math.Tan(geom.Batter);
            return geom.DesignHt + GroundRise(wallStructure, x);
        }

        /// <summary>
        /// Height of the back plane bounding the soil wedge: the back height on a vertical
        /// interface, otherwise the design height along the face angle.
        /// </summary>
        public static double GetEffectiveHeight(WallStructure wallStructure, bool vertInterface)
        {
            return vertInterface ? GetBackHeight(wallStructure, true) : wallStructure.Geometry.DesignHt;
        }

        /// <summary>
        /// Equivalent backslope over 2 x height from the back plane (heel on a vertical interface,
        /// else the grade top): atan(ground rise / 2H). Stored as the internal or external
        /// equivalent slope angle and returned.
        /// </summary>
        public static double GetEquivalentSlope(WallStructure wallStructure, double height, bool internalZone, bool vertInterface)
        {
            GeometryPoints pts = wallStructure.GeoPts;
            double x0 = internalZone || !vertInterface ? pts.GradeTop.X : (GlobalVar.Gravity ? pts.BottomBack.X : pts.CalcReinEndBottom.X);
            double d = 2.0 * height;
            double angle = d > 0 ? Math.Atan((GroundRise(wallStructure, x0 + d) - GroundRise(wallStructure, x0)) / d) : wallStructure.Geometry.SlopeAngle;
            if (internalZone)
                wallStructure.Geometry.InternalEquivalentSlopeAngle = angle;
            else
                wallStructure.Geometry.ExternalEquivalentSlopeAngle = angle;
            return angle;
        }

        /// <summary>
        /// Ratio of the wedge weight with the part below the water at its buoyant unit weight
        /// (gammaSat - GammaWater) to its dry weight (area x gamma); 1 without water.
        /// </summary>
        public static double CalcRuRatio(WallStructure wallStructure, double area, double rho, double gamma, double gammaSat, bool vertInterface)
        {
            Geometry geom = wallStructure.Geometry;
            double hw = wallStructure.GeoPts.W_ElevBack.Y - (geom.Ht - geom.DesignHt);
            if (!geom.Water || hw <= 0 || area <= 0 || gamma <= 0)
                return 1.0;
            hw = Math.Min(hw, geom.DesignHt);
            double back = vertInterface ? 0 : geom.Batter;
            double submerged = Math.Min(area, 0.5 * hw * hw * Math.Max(0, 1 / Math.Tan(rho) - Math.Tan(back)));
            return (gamma * (area - submerged) + (gammaSat - GlobalVar.GammaWater) * submerged) / (gamma * area);
        }
        #endregion

        #region Cohesion
        /// <summary>
        /// Takes the cohesion force off the thrusts in proportion to their size; the total
        /// (sum - fPaC, not below 0) is kept and the cohesion returned is 0.
        /// </summary>
        private static double[] Distribute(double fPaC, params double[] forces)
        {
            double sum = 0;
            foreach (double f in forces)
                sum += f;
            double k = sum > 0 ? Math.Max(0, sum - fPaC) / sum : 0;
            for (int i = 0; i < forces.Length; i++)
                forces[i] *= k;
            return forces;
        }

        public static Tuple<double, double, double, double, double, double> DistributeFPaC(double fPa, double fPqLL, double fPqLL2,
            double fPqDL, double fPqDL2, double fPaC, double designHt)
        {
            double[] f = Distribute(fPaC, fPa, fPqLL, fPqLL2, fPqDL, fPqDL2);
            return Tuple.Create(f[0], f[1], f[2], f[3], f[4], 0.0);
        }

        /// <summary>
        /// As DistributeFPaC with the earth thrust split at the water level (fPaw1..3).
        /// </summary>
        public static Tuple<double, double, double, double, double, double, double> DistributeFPaCWater(double fPaw1, double fPaw2,
            double fPaw3, double fPqLL, double fPqLL2, double fPqDL, double fPqDL2, double fPaC, double waterDepth, double designHt)
        {
            double[] f = Distribute(fPaC, fPaw1, fPaw2, fPaw3, fPqLL, fPqLL2, fPqDL, fPqDL2);
            return Tuple.Create(f[0], f[1], f[2], f[3], f[4], f[5], f[6]);
        }
        #endregion

        #region Buoyant weights
        /// <summary>
        /// Unit weight of a layer from bottom to bottom + height: gamma above the water at the
        /// back, gammaSub below it, mixed by the submerged share.
        /// </summary>
        private static double Submerged(WallStructure wallStructure, double gamma, double gammaSub, double bottom, double height)
        {
            if (!wallStructure.Geometry.Water || height <= 0)
                return gamma;
            double f = Math.Max(0, Math.Min(1, (wallStructure.GeoPts.W_ElevBack.Y - bottom) / height));
            return (1 - f) * gamma + f * gammaSub;
        }

        /// <summary>
        /// Concrete density for units designed by unit mass, else the row's unit weight, less
        /// GammaWater below the water.
        /// </summary>
        public static double GetBlockBouyantWeight(WallStructure wallStructure, Row row)
        {
            double gamma = row.DesignedByUnitMass ? row.Concrete_Density : row.Density_M;
            return Submerged(wallStructure, gamma, gamma - GlobalVar.GammaWater, row.BlockOrigin.Y, row.Height_M);
        }

        public static double GetGravelBouyantWeight(WallStructure wallStructure, Row row)
        {
            return Submerged(wallStructure, row.Granular_M, row.Granular_M - GlobalVar.GammaWater, row.BlockOrigin.Y, row.Height_M);
        }

        /// <summary>
        /// Soil behind the units: the select fill when used, else the retained soil.
        /// </summary>
        private static Soils WedgeSoil(WallStructure wallStructure)
        {
            return wallStructure.SelectFill ? wallStructure.InternalSoil : wallStructure.ExternalSoil;
        }

        /// <summary>
        /// The block's density above the water, gammaSat - GammaWater below it; soil block i lies
        /// behind row i.
        /// </summary>
        public static double GetSoilBouyantWeight(WallStructure wallStructure, SoilBlock soilBlock)
        {
            int i = wallStructure.SoilBlocks.IndexOf(soilBlock);
            if (i < 0)
                i = wallStructure.SoilBlocksLvlpad.IndexOf(soilBlock);
            double sub = WedgeSoil(wallStructure).GammaSat - GlobalVar.GammaWater;
            return Submerged(wallStructure, soilBlock.Density, sub, wallStructure.WallRows[i].BlockOrigin.Y, soilBlock.Height);
        }

        /// <summary>
        /// Pad material and unit weight: concrete (150 pcf) or the leveling pad soil, buoyant
        /// where the water reaches the pad under the bottom course.
        /// </summary>
        public static Tuple<string, double> GetLevelingPadBouyantWeight(WallStructure wallStructure, List<Row> rows)
        {
            double t = wallStructure.Geometry.LpThickness;
            double bottom = rows[rows.Count - 1].BlockOrigin.Y - t;
            if (wallStructure.LevelingPad == LevelingPdTypes.lpConcrete)
            {
                double gc = Util.pcf_kNm3(150.0);
                return Tuple.Create("Concrete", Submerged(wallStructure, gc, gc - GlobalVar.GammaWater, bottom, t));
            }
            Soils pad = wallStructure.LevelingPadSoil;
            return Tuple.Create("Gravel", Submerged(wallStructure, pad.Gamma, pad.GammaSat - GlobalVar.GammaWater, bottom, t));
        }
        #endregion

        #region Soil blocks and centres of gravity
        /// <summary>
        /// Builds one soil block behind each course above the base: the soil between the back of
        /// the course and the back plane, which rises from the heel to the back top of the top
        /// face course (vertically on a vertical interface). Widths below 0 are taken as 0.
        /// </summary>
        public static void AddSoilBlocks(Section section, WallStructure wallStructure)
        {
            List<Row> rows = wallStructure.WallRows;
            wallStructure.SoilBlocks = new List<SoilBlock>();
            int b = GetBaseIndex(wallStructure);
            if (b < 1)
                return;
            double hx = rows[b].BlockOrigin.X + rows[b].Length;
            double hy = rows[b].BlockOrigin.Y;
            int k = rows[0].Blocks.Count > 0 && rows[0].Blocks[0].Blktype.StartsWith("C") ? 1 : 0;
            double tx = rows[k].BlockOrigin.X + rows[k].Length;
            double ty = rows[k].BlockOrigin.Y + rows[k].Height_M;
            double slope = section.VertInterface || ty <= hy ? 0 : (tx - hx) / (ty - hy);
            for (int i = 0; i < b; i++)
            {
                Row row = rows[i];
                double back = row.BlockOrigin.X + row.Length;
                double wb = Math.Max(0, hx + (row.BlockOrigin.Y - hy) * slope - back);
                double wt = Math.Max(0, hx + (row.BlockOrigin.Y + row.Height_M - hy) * slope - back);
                SoilBlock sb = new SoilBlock();
                sb.BottomWidth = wb;
                sb.Height = row.Height_M;
                sb.Area = 0.5 * (wb + wt) * row.Height_M;
                sb.Density = WedgeSoil(wallStructure).Gamma;
                wallStructure.SoilBlocks.Add(sb);
            }
        }

        /// <summary>
        /// Point (x, y) relative to the toe of row baseIdx, turned back by Geometry.Tilt about it.
        /// </summary>
        private static Tuple<double, double> Tilted(WallStructure wallStructure, int baseIdx, double x, double y)
        {
            PointF toe = wallStructure.WallRows[baseIdx].BlockOrigin;
            double t = wallStructure.Geometry.Tilt;
            double dx = x - toe.X, dy = y - toe.Y;
            return Tuple.Create(dx * Math.Cos(t) + dy * Math.Sin(t), dy * Math.Cos(t) - dx * Math.Sin(t));
        }

        /// <summary>
        /// Centre of row x: its concrete centre for units designed by unit mass, else
        /// (CenterOfGravity_M, half height).
        /// </summary>
        public static Tuple<double, double> GetBlockCGDueToTilt(int x, int baseIdx, WallStructure wallStructure)
        {
            Row row = wallStructure.WallRows[x];
            bool unitMass = row.Blocks.Count > 0 && row.Blocks[0].DesignedByUnitMass;
            double cx = unitMass ? row.Concrete_CG.X : row.CenterOfGravity_M;
            double cy = unitMass ? row.Concrete_CG.Y : row.Height_M / 2.0;
            return Tilted(wallStructure, baseIdx, row.BlockOrigin.X + cx, row.BlockOrigin.Y + cy);
        }

        /// <summary>
        /// Centre of the granular fill of row x, taken at the middle of the row.
        /// </summary>
        public static Tuple<double, double> GetSoilCGDueToTilt(int x, int baseIdx, WallStructure wallStructure)
        {
            Row row = wallStructure.WallRows[x];
            return Tilted(wallStructure, baseIdx, row.BlockOrigin.X + row.Length / 2.0, row.BlockOrigin.Y + row.Height_M / 2.0);
        }

        /// <summary>
        /// Centroid of soil block x, a trapezoid against the back of row x with its bottom width,
        /// height and area (top width = 2 x area / height - bottom width).
        /// </summary>
        public static Tuple<double, double> GetSoilWedgeCGDueToTilt(int x, int baseIdx, WallStructure wallStructure)
        {
            SoilBlock sb = (GetCalcLevelingPad(wallStructure) ? wallStructure.SoilBlocksLvlpad : wallStructure.SoilBlocks)[x];
            Row row = wallStructure.WallRows[x];
            double b = sb.BottomWidth, h = sb.Height;
            double t = h > 0 ? Math.Max(0, 2 * sb.Area / h - b) : 0;
            double cx = 0, cy = h / 2.0;
            if (b + t > 0)
            {
                cx = (b * b + b * t + t * t) / (3 * (b + t));
                cy = h * (b + 2 * t) / (3 * (b + t));
            }
            return Tilted(wallStructure, baseIdx, row.BlockOrigin.X + row.Length + cx, row.BlockOrigin.Y + cy);
        }
        #endregion

        #region Reinforced design
        /// <summary>
        /// Index in GlobalVar.AllBlocksAvailable of the vendor's unit of that name, or -1.
        /// </summary>
        public static int FindBlock(string vendor, string longName)
        {
            return GlobalVar.AllBlocksAvailable.FindIndex(b => b.Vendor != null && b.Vendor.CompanyName == vendor && b.LongName == longName);
        }

        /// <summary>
        /// Unit weight of the face unit the layout is built from.
        /// </summary>
        public static double GetBlockDensity()
        {
            return GlobalVar.FaceBlocks[0].Concrete_Density;
        }

        /// <summary>
        /// The base course is at least Preferences.MinLh times the wall height long.
        /// </summary>
        public static bool CheckBaseToHeight(WallStructure wallStructure)
        {
            return GTE(wallStructure.WallRows[GetBaseIndex(wallStructure)].Length, GlobalVar.Preferences.MinLh * wallStructure.Geometry.Ht);
        }

        /// <summary>
        /// Gives the grid its connection and shear records from the catalogue (GlobalVar.AllConnections
        /// and AllShear), found by the grid's name.
        /// </summary>
        public static void UpdateReinforcing(Reinforcing reinforcing)
        {
            reinforcing.ConnRec = GlobalVar.AllConnections?.Find(c => c.Grid == reinforcing.Name);
            reinforcing.ShearRec = GlobalVar.AllShear?.Find(c => c.Grid == reinforcing.Name);
        }

        /// <summary>
        /// The courses above the top grid layer stand as a gravity wall. While the section's
        /// reinforced design finds that part unstable, a copy of the top layer goes in a course
        /// above it, keeping at least the top course above. The layers below keep their places, so
        /// no gap widens past the spacing limit and no layer takes a larger share of the load.
        /// </summary>
        public static void CheckTopOfWall(Section section, WallStructure wallStructure)
        {
            ReinforcedDesign design = section.Design as ReinforcedDesign;
            if (design == null || wallStructure.Reinforcing.Count == 0)
                return;
            GlobalVar.CheckTopOfWall = true;
            wallStructure.TopDesignCheck = true;
            Reinforcing top = wallStructure.Reinforcing[0];
            while (!design.CalcStabilityOfTopOfWall())
            {
                int above = wallStructure.WallRows.FindLastIndex(r => GT(r.BlockOrigin.Y, top.Origin.Y));
                if (above < 1)
                    break;
                float y = wallStructure.WallRows[above].BlockOrigin.Y;
                top = new Reinforcing(top) { Origin = new PointF((float)(y * Math.Tan(wallStructure.Geometry.Batter)), y) };
                wallStructure.Reinforcing.Insert(0, top);
            }
            wallStructure.TopDesignCheck = false;
            GlobalVar.CheckTopOfWall = false;
        }
        #endregion

        #region Block systems
        /// <summary>
        /// Position of the named vendor in GlobalVar.AllVendors; -1 when it is not there.
        /// </summary>
        public static int FindVendor(string companyName)
        {
            return GlobalVar.AllVendors.FindIndex(v => v.CompanyName == companyName);
        }

        /// <summary>
        /// New courses with the same values (their units are shared).
        /// </summary>
        public static List<Row> CopyRows(List<Row> rows)
        {
            return rows.ConvertAll(row => new Row(row));
        }

        /// <summary>
        /// A no-fines unit is laid only in a no-fines design, and no deeper than the no-fines
        /// length (stack units) when that is given.
        /// </summary>
        public static bool UseNoFinesBlock(WallBlocks block)
        {
            return GlobalVar.NoFines && (GlobalVar.NoFinesLength <= 0 || Util.ConvertUnits_ft_in(block.Depth_M) <= GlobalVar.NoFinesLength);
        }
        #endregion
    }
}
