/*
 * Lays out a segmental gravity wall from the top row down under the simplified stiffness method,
 * checking each partial wall for sliding and eccentricity as it grows. Layout starts a new design
 * by counting rows and placing the top row with CalcFirstRow, then CalcNextRows adds one row per
 * step. Each step appends a WallStructureSStiffness that holds every row from the top down to the
 * new one, and NewCalcMethod swaps or adds units on that row until Calculate passes or its
 * attempts run out. A recalculation reruns Calculate over the existing partial walls instead. Many
 * methods reassign WallStructureStiffness, and Calculate always acts on whichever partial wall was
 * set last, so the order of these calls matters.
 */
using CydaZo.Routines;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CydaZo
{
    /// <summary>
    /// Class <c>GravitySimplifiedStiffness</c> 
    /// Simplified Stiffness Gravity Wall.
    /// This is various modules calculation used to set the various block to create the gravity wall. It will call the other modules to resolve the different equations to find the factor of safety that are required and adjust and find a solutuon.
    /// </summary>        
    public class GravitySimplifiedStiffness : GravityLrfd2020Design
    {
        /// <summary>
        /// Section under design. Its WallStructuresStiffness list holds the partial walls, and
        /// entry k carries rows 0 to k counted from the top, so the newest row of entry k is
        /// WallBlocks[k].
        /// </summary>
        private SectionSimplifiedStiffness SectionStiffness;
        /// <summary>
        /// Partial wall that Calculate currently checks. CalcFirstRow, CopyWallStructures and
        /// Layout point it at different entries of the section's list as the design moves down.
        /// </summary>
        private WallStructureSStiffness WallStructureStiffness;

        // constructor
        public GravitySimplifiedStiffness(SectionSimplifiedStiffness sectionStiffness) : base(sectionStiffness)
        {
            // The method tag is written onto the section after the base constructor has already
            // run with it.
            sectionStiffness.DesignMethod = TDesignMethod.SIMPLIFIED_STIFFNESS;
            SectionStiffness = sectionStiffness;
            // The working wall starts as the section's main wall. CalcFirstRow later points it at
            // the first partial wall.
            WallStructureStiffness = SectionStiffness.WallStructureStiffness;
        }


        /// <summary>
        /// Rebinds both fields to the objects passed in, so the steps that follow in Calculate work
        /// on them. It also zeroes the two rho values on the internal earth-pressure object at the
        /// start of every calculation, so nothing from an earlier pass carries over.
        /// </summary>
        public void CalcInitialize(SectionSimplifiedStiffness sectionStiffness, WallStructureSStiffness wallStructureStiffness)
        {
            // Base initialisation runs before the fields are rebound and the rho values are
            // cleared.
            base.CalcInitialize(sectionStiffness, wallStructureStiffness);
            SectionStiffness = sectionStiffness;
            WallStructureStiffness = wallStructureStiffness;
            WallStructureStiffness.InternalSStiffnessEp.FRho = 0d;
            WallStructureStiffness.InternalSStiffnessEp.FRho_S = 0d;

            // Seismic setup runs only when the wall's seismic flag is on. Otherwise the seismic
            // state is left as it was.
            if (WallStructureStiffness.Seismic.SeismicOn)
                SetupSeismic();
        }

        /// <summary>
        /// Rebuilds the section's partial-wall list from one complete wall. For a wall of n rows it
        /// creates n entries, and entry j holds new Row copies of rows 0 to j. For example, a
        /// three-row wall gives partial walls of one, two and three rows.
        /// </summary>
        public void ReBuildWall(WallStructureSStiffness wallStructureStiffness)
        {
            
            // Clearing first ensures the list ends up with exactly one entry per row of the source
            // wall.
            SectionStiffness.WallStructuresStiffness.Clear();
            for (int j = 0; j < wallStructureStiffness.WallBlocks.Count; j++)
            {
                WallStructureSStiffness wallElement = new WallStructureSStiffness(SectionStiffness);
                wallElement.Geometry.Copy(wallStructureStiffness.Geometry);
                // The bound i <= j includes row j itself, so entry j ends with the row whose
                // origin sets its design height.
                for (int i = 0; i <= j; i++)
                {
                    wallElement.WallBlocks.Add(new Row(wallStructureStiffness.WallBlocks[i]));
                }
                // Design height is the distance from the top of the wall down to the origin of row
                // j's first block. For example, Ht 2.0 with an origin Y of 0.6 gives a DesignHt of
                // 1.4.
                wallElement.Geometry.DesignHt = wallElement.Geometry.Ht - wallStructureStiffness.WallBlocks[j].Blocks[0].BlockOrigin.Y;
                // Unlike Geometry, which goes through Copy, the pad type, soils, vendor, factors
                // and seismic settings are assigned directly from the source wall.
                wallElement.LevelingPad = wallStructureStiffness.LevelingPad;
                wallElement.SelectFill = wallStructureStiffness.SelectFill;
                wallElement.CrushStoneOverBlock = wallStructureStiffness.CrushStoneOverBlock;
                wallElement.BlkVendor = wallStructureStiffness.BlkVendor;
                wallElement.InternalSoil = wallStructureStiffness.InternalSoil;
                wallElement.ExternalSoil = wallStructureStiffness.ExternalSoil;
                wallElement.FoundationSoil= wallStructureStiffness.FoundationSoil;
                wallElement.LevelingPadSoil = wallStructureStiffness.LevelingPadSoil;
                wallElement.InFillSoil = wallStructureStiffness.InFillSoil;
                wallElement.DrainZoneSoil = wallStructureStiffness.DrainZoneSoil;
                wallElement.IFoS = wallStructureStiffness.IFoS;
                wallElement.seisIFoS = wallStructureStiffness.seisIFoS;
                wallElement.Factors = wallStructureStiffness.Factors;
                wallElement.Seismic = wallStructureStiffness.Seismic;
                SectionStiffness.WallStructuresStiffness.Add(wallElement);
            }
        }
        /// <summary>
        /// Runs the stability sequence on the working partial wall: geometry, soil blocks, earth
        /// forces, weights, verticals and horizontals, then centres of mass, lengths, moments and
        /// their sums, and finally sliding and eccentricity. Only the full-height wall also goes
        /// through the leveling-pad checks. The result is true only when sliding, sliding at the
        /// leveling pad and both eccentricity checks pass. The bearing result is kept in
        /// levelingpdugwt but does not enter the returned value.
        /// </summary>
        public override bool Calculate(TCalcMode calcMode)
        {
            // The sliding and eccentricity flags are overwritten by the main checks below.
            bool calculate = true;
            bool sliding = false;
            // Both pad flags default to true. A partial wall that skips the leveling-pad branch
            // therefore passes on them and is judged only by its own sliding and eccentricity.
            bool slidingatlevelingpad = true;
            bool eccentricity = false;
            bool eccentricityatlvlpad = true;
            bool levelingpdugwt = false;

            // The global pad flag stays false during the main checks. It is raised only inside the
            // leveling-pad branch and lowered again before that branch ends.
            GlobalVar.Calc_Levelpd = false;
            CalcInitialize(SectionStiffness, WallStructureStiffness);
            // Geometry is built for DesignHt, which is the height of this partial wall rather than
            // the full wall height Ht.
            CalcGeometry(WallStructureStiffness.Geometry.DesignHt);
            CydaZo.Routines.Routines.AddSoilBlocks((Section)SectionStiffness, (WallStructure)WallStructureStiffness);
            CalcEarthForces();
            CalcWeights();
            if (WallStructureStiffness.Seismic.SeismicOn)
            {
                // With seismic loading on, the seismic active pressure is computed after the
                // weights and before the vertical and horizontal sums.
                WallStructureStiffness.ExternalEP.CalcSeismicPa();
            }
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
            sliding = CalcSliding();
            eccentricity = CalcEccentricity();

            // The pad branch runs only for a wall with rows whose design height, rounded to two
            // decimals, reaches Ht according to GTE, and only while CheckTopOfWall is off. The
            // rounding makes a DesignHt of 2.996 compare as 3.00 against an Ht of 3.0.
            if (WallStructureStiffness.WallBlocks.Count > 0 && Routines.Routines.GTE(Math.Round(WallStructureStiffness.Geometry.DesignHt, 2), WallStructureStiffness.Geometry.Ht) && !GlobalVar.CheckTopOfWall)
            {
                GlobalVar.Calc_Levelpd = true;
                // Length of the last row, which is the lowest because rows are appended downward.
                // This is the value CalcBearing receives.
                double bkHeight = (double)WallStructureStiffness.WallBlocks[WallStructureStiffness.WallBlocks.Count - 1].Length;
                // Gravel pad: earth pressures and eccentricity are recomputed, then bearing is
                // checked. Sliding at the base block replaces the earlier CalcSliding result, and
                // sliding at the bottom of the pad is checked only when the SlidingOnFoundation
                // preference is set.
                if (WallStructureStiffness.LevelingPad == LevelingPdTypes.lpGravel)
                {
                    SetEarthPressures();
                    eccentricity = CalcEccentricity();
                    levelingpdugwt = CalcBearing(bkHeight);
                    sliding = CalcSlidingAtBaseBlock();

                    if (GlobalVar.Preferences.SlidingOnFoundation)
                    {
                        slidingatlevelingpad = CalcSlidingAtBaseOfLevelingPad();
                    }
                }
                else if (WallStructureStiffness.LevelingPad == LevelingPdTypes.lpConcrete)
                {
                    // For a concrete pad at least LvlPadLimit thick, the pad's bottom corners are
                    // placed under the wall. The back corner is moved out by the rear width plus
                    // the horizontal projection of the row length, and dropped by the tilt across
                    // the whole width. For example, with Tilt 0 the back corner X is BottomFront.X
                    // + LpWidthRear + bkHeight, and Y is -LpThickness.
                    if (WallStructureStiffness.Geometry.LpThickness >= GlobalVar.Preferences.LvlPadLimit)
                    {
                        // For a concrete pad, the row length is re-read from the last row of the
                        // last partial wall in the section's list rather than from the working
                        // wall.
                        bkHeight = SectionStiffness.WallStructuresStiffness[SectionStiffness.WallStructuresStiffness.Count - 1].WallBlocks[SectionStiffness.WallStructuresStiffness[SectionStiffness.WallStructuresStiffness.Count - 1].WallBlocks.Count - 1].Length;
                        WallStructureStiffness.GeoPts.BottomFrontLvlPd.Y = (float)-WallStructureStiffness.Geometry.LpThickness;
                        WallStructureStiffness.GeoPts.BottomBackLvlPd.X = (float)(WallStructureStiffness.GeoPts.BottomFront.X + WallStructureStiffness.Geometry.LpWidthRear + Math.Cos(WallStructureStiffness.Geometry.Tilt) * bkHeight);
                        WallStructureStiffness.GeoPts.BottomBackLvlPd.Y = (float)(WallStructureStiffness.GeoPts.BottomFrontLvlPd.Y - Math.Sin(WallStructureStiffness.Geometry.Tilt) * (bkHeight + WallStructureStiffness.Geometry.LpWidthFront + WallStructureStiffness.Geometry.LpWidthRear));

                        // A thick pad gets its face angle on the pad's earth-pressure object,
                        // while a thin pad sets it on the main ExternalEP.
                        WallStructureStiffness.ExternalEP_lvlpad.FFaceAngle = SetFaceAngle("External", true);
                    }
                    else
                    {
                        bkHeight = SectionStiffness.WallStructuresStiffness[SectionStiffness.WallStructuresStiffness.Count - 1].WallBlocks[SectionStiffness.WallStructuresStiffness[SectionStiffness.WallStructuresStiffness.Count - 1].WallBlocks.Count - 1].Length;
                        WallStructureStiffness.ExternalEP.FFaceAngle = SetFaceAngle("External", true);
                    }
                    // With ForcesToBaseOfConcretePad set, forces are resolved at the bottom of the
                    // pad. The corner geometry is repeated, and the local height and DesignHt are
                    // both raised by the pad thickness, so Ht 3.0 with LpThickness 0.15 gives
                    // 3.15. Later in this method DesignHt is not set back.
                    if (GlobalVar.Preferences.ForcesToBaseOfConcretePad)
                    {
                        WallStructureStiffness.GeoPts.BottomFrontLvlPd.Y = (float)-WallStructureStiffness.Geometry.LpThickness;
                        WallStructureStiffness.GeoPts.BottomBackLvlPd.X = (float)(WallStructureStiffness.GeoPts.BottomFront.X + WallStructureStiffness.Geometry.LpWidthRear + Math.Cos(WallStructureStiffness.Geometry.Tilt) * bkHeight);
                        WallStructureStiffness.GeoPts.BottomBackLvlPd.Y = (float)(WallStructureStiffness.GeoPts.BottomFrontLvlPd.Y - Math.Sin(WallStructureStiffness.Geometry.Tilt) * (bkHeight + WallStructureStiffness.Geometry.LpWidthFront + WallStructureStiffness.Geometry.LpWidthRear));

                        WallStructureStiffness.ExternalEP_lvlpad.FFaceAngle = SetFaceAngle("External", true);
                        WallStructureStiffness.ExternalEP_lvlpad.FLocalHeight = WallStructureStiffness.Geometry.Ht + WallStructureStiffness.Geometry.LpThickness;
                        WallStructureStiffness.Geometry.DesignHt = WallStructureStiffness.Geometry.Ht + WallStructureStiffness.Geometry.LpThickness;
                        SetEarthPressuresAtLevelingPad();
                        slidingatlevelingpad = CalcSlidingAtBaseOfLevelingPad();
                        eccentricityatlvlpad = CalEccentricityAtLevelingPad();
                        levelingpdugwt = CalcBearing(bkHeight);
                    }
                    else
                    {
                        // Otherwise forces are taken at the top of the pad: the local height is
                        // the wall height, and the ordinary earth pressures feed the pad
                        // eccentricity, sliding and bearing checks.
                        WallStructureStiffness.ExternalEP.FLocalHeight = WallStructureStiffness.Geometry.Ht;
                        SetEarthPressures();
                        eccentricityatlvlpad = CalEccentricityAtLevelingPad();
                        slidingatlevelingpad = CalcSlidingAtBaseOfLevelingPad();
                        levelingpdugwt = CalcBearing(bkHeight);
                    }
                }
                // After the pad flag is cleared, earth pressures are computed once more without
                // it, after all the pad checks have run.
                GlobalVar.Calc_Levelpd = false;
                SetEarthPressures();
            }
            // The result starts from the sliding flag, and any failing pad check turns it false.
            // For example, sliding true, pad sliding true, eccentricity true and pad eccentricity
            // false return false.
            calculate = sliding;

            if (calculate && !slidingatlevelingpad)
                calculate = false;
            if (calculate && (!eccentricity || !eccentricityatlvlpad))
                calculate = false;
            return calculate;
        }
        /// <summary>
        /// Builds the top row of the wall, using a cap unit when cap blocks exist and a face unit
        /// otherwise. It places the row at elevation pty and appends it to the working wall. It
        /// then makes a first partial wall from that wall, makes it current and runs Calculate on
        /// it without using the result.
        /// </summary>
        public override void CalcFirstRow(double totalCount, int capUnit, double blkHt, bool useCap, double pty)
        {

            // The row template is taken from index capUnit of CapBlocks or FaceBlocks, so capUnit
            // must be a valid index in whichever list is used.
            Row row = null;
            if (GlobalVar.CapBlocks.Count > 0)
            {
                row = new Row(GlobalVar.CapBlocks[capUnit]);
            }
            else
            {
                row = new Row(GlobalVar.FaceBlocks[capUnit]);
            }
            // A fresh block list replaces whatever the template carried, so the row holds only the
            // block added next.
            row.Blocks = new List<BlockRec>();
            // For these two vendors the first cap block is used when useCap is set, and the first
            // face block otherwise.
            if (GlobalVar.BlockVendor.CompanyName == "UltraBlock" || GlobalVar.BlockVendor.CompanyName == "TerraBlock")
            {
                if (useCap)
                {
                    if (GlobalVar.CapBlocks.Count > 0)
                    {
                        if (WallStructureStiffness.Geometry.Ht - (totalCount * blkHt + GlobalVar.CapBlocks[0].Height_M) < (GlobalVar.CapBlocks[0].Height_M / 2))
                        {
                            row.Blocks.Add(new WallBlocks(GlobalVar.CapBlocks[0]));
                        }
                        else
                        {
                            row.Blocks.Add(new WallBlocks(GlobalVar.CapBlocks[0]));
                        }
                    }
                    else
                    {
                        row.Blocks.Add(new WallBlocks(GlobalVar.CapBlocks[0]));
                    }
                }
                else
                {
                    row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                }
            }
            else
            {
                // Other vendors ignore useCap. They take cap block capUnit when any caps exist,
                // else the first face block.
                if (GlobalVar.CapBlocks.Count > 0)
                {
                    row.Blocks.Add(new WallBlocks(GlobalVar.CapBlocks[capUnit]));
                }
                else
                {
                    row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                }
            }
            // Two origins are computed from pty: one straight vertical and one that applies the
            // wall Tilt. The row's Origin follows the tilted one.
            row.Blocks[0].BlockOriginVertical = Routines.Routines.GetNewPositionVertical(WallStructureStiffness, pty);
            row.Blocks[0].BlockOrigin = Routines.Routines.GetNewPositionVertical(WallStructureStiffness, pty, WallStructureStiffness.Geometry.Tilt);
            row.Origin = row.Blocks[0].BlockOrigin;
            row.Slope = row.Blocks[0].Slope;
            row.Intercept_M = row.Blocks[0].Intercept_M;
            row.StoneSlope = row.Blocks[0].StoneSlope;
            row.StoneIntercept_M = row.Blocks[0].StoneIntercept_M;
            // DesignedByUnitMass decides which density property the row copies from its block.
            if (row.Blocks[0].DesignedByUnitMass)
            {
                row.Concrete_Density = row.Blocks[0].Concrete_Density;
            }
            else
            {
                row.Density_M = row.Blocks[0].Density_M;
            }
            row.Granular_M = row.Blocks[0].Granular_M;
            // The row goes onto the working wall before that wall seeds the new partial wall.
            WallStructureStiffness.WallBlocks.Add(row);
            SectionStiffness.WallStructuresStiffness.Add(new WallStructureSStiffness(SectionStiffness, WallStructureStiffness, WallStructureStiffness.Geometry));
            // This assumes the section's list was empty on entry, so that index 0 is the partial
            // wall just added.
            WallStructureStiffness = SectionStiffness.WallStructuresStiffness[0];
            // The vendor record is looked up in AllVendors by the current vendor's company name.
            WallStructureStiffness.WallBlocks[0].Blocks[0].Vendor = GlobalVar.AllVendors[CydaZo.Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
            WallStructureStiffness.WallBlocks[0].Origin = row.Blocks[0].BlockOrigin;
            WallStructureStiffness.WallBlocks[0].CopyBlock(row.Blocks[0]);
            // The one-row wall's design height is the depth from the top to this row's origin. For
            // example, Ht 2.4 with an origin Y of 2.2 gives 0.2.
            WallStructureStiffness.Geometry.DesignHt = WallStructureStiffness.Geometry.Ht - row.Origin.Y;
            Calculate(TCalcMode.cmNewCalc);
        }

        /// <summary>
        /// Adds rows below the top row. For each k from 1, it creates partial wall k from wall
        /// k-1's geometry and rows, builds the new row under the previous one, and applies the
        /// vendor's minimum length-to-height rule. It then makes wall k current with
        /// CopyWallStructures and lets NewCalcMethod adjust the row until the checks pass. The
        /// variable pty carries the elevation downward, one block height per row.
        /// </summary>
        public override void CalcNextRows(double totalCount, double blkHt, double pty)
        {
            int foundIndex = 0;
            double rowCount = totalCount;
            // With no cap blocks the top row was already a face row, so one fewer row is added
            // here. For example, a totalCount of 6 adds 5 rows.
            if (GlobalVar.CapBlocks.Count == 0)
            {
                rowCount = rowCount - 1;
            }
            for (int k = 1; k <= rowCount; k++)
            {
                int i = 0;
                // The new wall takes wall k-1's geometry through the constructor. A new list is
                // then built holding the same Row entries as wall k-1, and the row for k is added
                // to it.
                SectionStiffness.WallStructuresStiffness.Add(new WallStructureSStiffness(SectionStiffness, WallStructureStiffness, SectionStiffness.WallStructuresStiffness[k - 1].Geometry));
                SectionStiffness.WallStructuresStiffness[k].WallBlocks = new List<Row>(SectionStiffness.WallStructuresStiffness[k - 1].WallBlocks);
                Row row = new Row(GlobalVar.FaceBlocks[0]);
                row.Blocks = new List<BlockRec>();
                // The second row's block set is chosen by vendor. Every later row starts as a copy
                // of the row above it.
                if (k == 1)
                {
                    if (Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName, 0, 12, "GravityStone"))
                    {
                        row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                    }
                    else if (Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName, 0, 22, "GravityStone Tradition"))
                    {
                        // For the Tradition vendor name, when no Core block is available, the row
                        // becomes a face unit followed by a trunk unit and an anchor unit if those
                        // lists are non-empty.
                        if (Routines.Routines.FindBlock(GlobalVar.BlockVendor.CompanyName, "Core", GlobalVar.BlocksAvailable) > 0)
                        {
                            row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                        }
                        else
                        {
                            row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                            if (GlobalVar.TrunkBlocks.Count > 0)
                            {
                                row.Blocks.Add(new WallBlocks(GlobalVar.TrunkBlocks[0]));
                            }
                            if (GlobalVar.AnchorBlocks.Count > 0)
                            {
                                row.Blocks.Add(new WallBlocks(GlobalVar.AnchorBlocks[0]));
                            }
                        }
                    }
                    else
                    {
                        row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                    }

                    // The new row sits one first-block height below the previous one. For example,
                    // a pty of 2.2 with a block height of 0.2 gives 2.0.
                    pty = pty - (float)row.Blocks[0].Height_M;
                    double Density_Temp = 0;
                    // The first block is placed at pty. Each further block goes behind the
                    // previous block, and its Y is the previous block's vertical Y minus its own
                    // height. Length sums the depths, and Density_Temp sums density × depth ×
                    // height.
                    for (i = 0; i < row.Blocks.Count; i++)
                    {
                        if (i == 0)
                        {
                            row.Blocks[0].BlockOriginVertical = Routines.Routines.GetNewPositionVertical(WallStructure, pty);
                            row.Blocks[0].BlockOrigin = Routines.Routines.GetNewPositionVertical(WallStructure, pty, WallStructure.Geometry.Tilt);
                            row.Origin = row.Blocks[0].BlockOrigin;
                            row.Height_M = row.Blocks[0].Height_M;
                            row.Length = row.Blocks[0].Depth_M;
                            Density_Temp = row.Blocks[0].Density_M * row.Blocks[i].Depth_M * row.Blocks[i].Height_M;
                        }
                        else
                        {
                            int preBlock = i - 1;
                            // Later blocks are positioned from the previous block's vertical
                            // origin, using their own depth and height.
                            row.Blocks[i].BlockOriginVertical = Routines.Routines.GetNewPositionVertical(row.Blocks[i - 1].BlockOriginVertical, row.Blocks[i].Depth_M, row.Blocks[i - 1].BlockOriginVertical.Y - row.Blocks[i].Height_M);
                            row.Blocks[i].BlockOrigin = Routines.Routines.GetNewPositionVertical(WallStructure, row.Blocks[i - 1].BlockOriginVertical, row.Blocks[i].Depth_M, row.Blocks[i].Depth_M, row.Blocks[i - 1].BlockOriginVertical.Y - row.Blocks[i].Height_M); 
                            row.Origin = row.Blocks[i].BlockOrigin;
                            row.Height_M = row.Blocks[i].Height_M;
                            row.Length += row.Blocks[i].Depth_M;
                            Density_Temp += row.Blocks[i].Density_M * row.Blocks[i].Depth_M * row.Blocks[i].Height_M;
                        }
                        // Trunk slope values are preferred when trunk blocks exist. Otherwise face
                        // values are used, with StoneSlope set to the arctangent of the
                        // LevelingPadInteraction preference. After the loop, these four values are
                        // replaced by those of the first block.
                        if (GlobalVar.TrunkBlocks.Count > 0)
                        {
                            row.Slope = GlobalVar.TrunkBlocks[0].Slope;
                            row.Intercept_M = GlobalVar.TrunkBlocks[0].Intercept_M;
                            row.StoneSlope = GlobalVar.TrunkBlocks[0].StoneSlope;
                            row.StoneIntercept_M = GlobalVar.TrunkBlocks[0].StoneIntercept_M;
                        }
                        else
                        {
                            row.Slope = GlobalVar.FaceBlocks[0].Slope;
                            row.Intercept_M = GlobalVar.FaceBlocks[0].Intercept_M;
                            row.StoneSlope = Math.Atan(GlobalVar.Preferences.LevelingPadInteraction);
                            row.StoneIntercept_M = GlobalVar.FaceBlocks[0].StoneIntercept_M;
                        }
                        row.Granular_V = row.Blocks[i].Granular_V;
                        // The area-weighted density for blocks of depths 0.3 and 0.6, height 0.2
                        // and densities 20 and 10 is (1.2 + 1.2) / (0.9 × 0.2) = 13.33. The
                        // assignment further down replaces it with the block's own density when
                        // the block is not designed by unit mass.
                        row.Density_M = Density_Temp / (row.Length * row.Height_M);
                        row.CenterOfGravity_M = row.Blocks[i].CenterOfGravity_M;
                        row.Concrete_Vol = row.Blocks[i].Concrete_Vol;
                        if (row.Blocks[i].DesignedByUnitMass)
                        {
                            row.Concrete_Density = row.Blocks[i].Concrete_Density;
                        }
                        else
                        {
                            row.Density_M = row.Blocks[i].Density_M;
                        }
                        row.Granular_M = row.Blocks[i].Granular_M;

                    }
                }
                else
                {
                    // From the third row on, the blocks are copied from the newest row of wall
                    // k-1, so each row begins as the same block set as the row above. Length is
                    // then rebuilt from the summed depths.
                    row.Blocks = CydaZo.Routines.Routines.CopyBlocks(SectionStiffness.WallStructuresStiffness[k - 1].WallBlocks[k - 1].Blocks);
                    row.Length = 0;
                    // As in the branch for k equal to 1, the row drops by one first-block height.
                    pty = pty - (float)row.Blocks[0].Height_M;
                    double Tmp_Density = 0d;
                    double Tmp_Depth = 0d;
                    for (i = 0; i < row.Blocks.Count; i++)
                    {
                        if (i == 0)
                        {
                            row.Blocks[0].BlockOriginVertical = Routines.Routines.GetNewPositionVertical(WallStructure, pty);
                            row.Blocks[0].BlockOrigin = Routines.Routines.GetNewPositionVertical(WallStructure, pty, WallStructure.Geometry.Tilt);
                        }
                        else
                        {
                            // In this branch, blocks after the first go behind the previous block
                            // at the same elevation pty.
                            row.Blocks[i].BlockOriginVertical = Routines.Routines.GetNewPositionVertical(row.Blocks[i - 1].BlockOriginVertical, row.Blocks[i - 1].Depth_M, pty);
                            row.Blocks[i].BlockOrigin = Routines.Routines.GetNewPositionVertical(WallStructure, row.Blocks[i - 1].BlockOrigin, row.Blocks[i - 1].Depth_M, row.Blocks[i].Depth_M, pty);
                        }
                        row.Origin = row.Blocks[i].BlockOrigin;
                        row.Height_M = row.Blocks[i].Height_M;
                        Tmp_Depth += row.Blocks[i].Depth_M;
                        row.Granular_V = row.Blocks[i].Granular_V;
                        Tmp_Density += row.Blocks[i].Density_M * row.Blocks[i].Depth_M * row.Blocks[i].Height_M;
                        row.CenterOfGravity_M = row.Blocks[i].CenterOfGravity_M;
                        row.Concrete_Vol = row.Blocks[i].Concrete_Vol;
                        if (row.Blocks[i].DesignedByUnitMass)
                        {
                            row.Concrete_Density = row.Blocks[i].Concrete_Density;
                        }
                        else
                        {
                            row.Density_M = row.Blocks[i].Density_M;
                        }
                        row.Granular_M = row.Blocks[i].Granular_M;

                        if (GlobalVar.TrunkBlocks.Count > 0)
                        {
                            row.Slope = GlobalVar.TrunkBlocks[0].Slope;
                            row.Intercept_M = GlobalVar.TrunkBlocks[0].Intercept_M;
                            row.StoneSlope = GlobalVar.TrunkBlocks[0].StoneSlope;
                            row.StoneIntercept_M = GlobalVar.TrunkBlocks[0].StoneIntercept_M;
                        }
                        else
                        {
                            row.Slope = GlobalVar.FaceBlocks[0].Slope;
                            row.Intercept_M = GlobalVar.FaceBlocks[0].Intercept_M;
                            row.StoneSlope = Math.Atan(GlobalVar.Preferences.LevelingPadInteraction);
                            row.StoneIntercept_M = GlobalVar.FaceBlocks[0].StoneIntercept_M;
                        }
                    }
                    // The density is averaged over the row's section of summed depth by height, as
                    // in the branch for k equal to 1. The same two-block example again gives
                    // 13.33.
                    row.Density_M = Tmp_Density / (Tmp_Depth * row.Height_M);
                    row.Length = Tmp_Depth;
                }
                // Name, type and slope data come from the first block. Height_M is set to blkHt
                // whatever the block heights are.
                row.Vendor = GlobalVar.AllVendors[CydaZo.Routines.Routines.FindVendor(GlobalVar.BlockVendor.CompanyName)];
                row.Name = row.Blocks[0].Name;
                row.LongName = row.Blocks[0].LongName;
                row.MetricName = row.Blocks[0].MetricName;
                row.Height_M = blkHt;
                row.Slope = row.Blocks[0].Slope;
                row.Intercept_M = row.Blocks[0].Intercept_M;
                row.StoneSlope = row.Blocks[0].StoneSlope;
                row.StoneIntercept_M = row.Blocks[0].StoneIntercept_M;
                row.IsSRW = row.Blocks[0].IsSRW;
                row.HollowUnit = row.Blocks[0].HollowUnit;
                row.Blktype = row.Blocks[0].Blktype;
                // Wall k already holds k rows, so the new row lands at index k, and its Origin is
                // set to the first block's tilted origin.
                SectionStiffness.WallStructuresStiffness[k].WallBlocks.Add(row);
                SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Origin = row.Blocks[0].BlockOrigin;
                // For Modular Gravity Stones. Check Min L/h
                if (GlobalVar.BlockVendor.CompanyName.Length > 11 && GlobalVar.BlockVendor.CompanyName.Substring(0, 12) == "GravityStone")
                {
                    // Found is set when any available block type begins with "A". Substring(0, 1)
                    // needs a non-empty Blktype and throws otherwise.
                    bool Found = false;
                    foreach (CydaZo.WallBlocks block in GlobalVar.BlocksAvailable)
                    {
                        if (block.Blktype.Substring(0, 1) == "A")
                        {
                            Found = true;
                            break;
                        }
                    }
                    // Any exception raised here is rethrown as a new Exception whose message
                    // carries the original text.
                    try
                    {
                        if (Found)
                        {
                            // The ratio uses the working wall, which is still wall k-1 at this
                            // point, plus the new row's height. For example, Length 0.9, DesignHt
                            // 1.0 and height 0.2 give 0.75. Against a MinLh of 0.8, units are
                            // added or replaced when the first block is CR, EG or MNI.
                            if (row.Length / (WallStructureStiffness.Geometry.DesignHt + row.Height_M) < GlobalVar.Preferences.MinLh)
                            {
                                foreach (CydaZo.WallBlocks block in GlobalVar.BlocksAvailable)
                                {
                                    if (block.Blktype.Substring(0, 1) == "A")
                                    {
                                        if (row.Blocks[0].Name == "CR")
                                        {
                                            Routines.Routines.AddOrReplaceUnits(k, new List<WallStructure>(SectionStiffness.WallStructuresStiffness), SectionStiffness);
                                        }

                                        if (row.Blocks[0].Name == "EG")
                                        {
                                            Routines.Routines.AddOrReplaceUnits(k, new List<WallStructure>(SectionStiffness.WallStructuresStiffness), SectionStiffness);
                                        }

                                        if (row.Blocks[0].Name == "MNI")
                                        {
                                            Routines.Routines.AddOrReplaceUnits(k, new List<WallStructure>(SectionStiffness.WallStructuresStiffness), SectionStiffness);
                                        }

                                        break;
                                    }
                                }
                                
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        throw new Exception("Can't find modular section: " + e);
                    }
                }
                // foundIndex becomes the FaceBlocks position matching the new row's block type. It
                // keeps its value from earlier rows when nothing matches. The value left in i is
                // passed on to CopyWallStructures, which overwrites it.
                for (i = 0; i <= GlobalVar.FaceBlocks.Count - 1; i++)
                {
                    if (GlobalVar.FaceBlocks[i].Blktype == SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blktype)
                    {
                        foundIndex = i;
                        break;
                    }
                }
                // HighSpot is the depth from the top of the wall down to the new row's origin,
                // measured against the base wall's Ht.
                double HighSpot = WallStructure.Geometry.Ht - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Origin.Y;
                // The vendor prefix is compared without regard to case. For UltraBlock and
                // TerraBlock walls taller than Util.ft_mt(7.40), a fourth row (k equal to 3) made
                // of one 1X block gets its units replaced by Full units.
                if (GlobalVar.BlockVendor.CompanyName.Length > 4 && GlobalVar.BlockVendor.CompanyName.Substring(0, 5).ToUpper() == "ULTRA" || (GlobalVar.BlockVendor.CompanyName.Length > 9 && GlobalVar.BlockVendor.CompanyName.Substring(0, 10).ToUpper() == "TERRABLOCK"))
                {
                    if (WallStructure.Geometry.Ht > Util.ft_mt(7.40))
                    {
                        if ((row.Blocks[0].Name=="1X" || row.Blocks[0].Name == "1X") && row.Blocks.Count == 1 && k == 3)
                        {
                            Routines.Routines.AddOrReplaceUnits(k, SectionStiffness.WallStructuresStiffness[k], "Full", Section);
                        }
                    }
                }
                else
                {
                    // For other vendors, a row whose Length divided by HighSpot is below MinLh
                    // gets a deeper face block. For example, Length 0.6 over HighSpot 1.0 gives
                    // 0.6, which is below a MinLh of 0.7.
                    if (row.Length / HighSpot < GlobalVar.Preferences.MinLh)
                    {
                        // The first block's origin is saved here and given to the replacement
                        // block after the swap.
                        PointF localBlockPoints = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].BlockOrigin;
                        // The index is stepped up only when some available block's depth equals
                        // the row Length. It then keeps stepping while the candidate is still too
                        // shallow and the list is not exhausted. With face depths 0.3, 0.6 and
                        // 0.9, a foundIndex of 1 and HighSpot 1.0, one step to 0.9 meets a MinLh
                        // of 0.7.
                        if (foundIndex < GlobalVar.FaceBlocks.Count - 1)
                        {
                            foreach (WallBlocks block in GlobalVar.BlocksAvailable)
                            {
                                if (block.Depth_M == SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length)
                                {
                                    foundIndex = foundIndex + 1;
                                    WallBlocks TypBlok = GlobalVar.FaceBlocks[foundIndex];
                                    if (TypBlok.Depth_M / HighSpot < GlobalVar.Preferences.MinLh)
                                    {
                                        while ((TypBlok.Depth_M / HighSpot < GlobalVar.Preferences.MinLh) && (foundIndex < GlobalVar.FaceBlocks.Count - 1))
                                        {
                                            foundIndex = foundIndex + 1;
                                            TypBlok = GlobalVar.FaceBlocks[foundIndex];
                                        }
                                    }
                                    break;
                                }
                            }
                            // Length and Density_M drop by the old first block's values and rise
                            // by the new block's values. For example, a 0.9 row whose 0.3 block
                            // becomes 0.6 grows to 1.2.
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Depth_M;
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Density_M;  // CalcWeight
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Remove(SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0]);
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Insert(0, new WallBlocks(GlobalVar.FaceBlocks[foundIndex]));
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Name = GlobalVar.FaceBlocks[foundIndex].Name;
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length + SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Depth_M;
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M + SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Density_M;
                        }
                        else
                        {
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Depth_M;
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Density_M;  // CalcWeight
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Remove(SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0]);
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Insert(0, new WallBlocks(GlobalVar.FaceBlocks[foundIndex]));
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length + SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Depth_M;
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M + SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Density_M;
                        }
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].BlockOrigin = localBlockPoints;
                        // A single-block row copies all its properties from its block. A
                        // multi-block row gets its centre of gravity at half its Length, 0.6 for a
                        // 1.2 row, and its origin from the first block.
                        if (SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Count == 1)
                        {
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].CopyBlock(SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0]);
                        }
                        else
                        {
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].CenterOfGravity_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length / 2.0f;
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Origin = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].BlockOrigin;
                        }
                        // For unit-mass designs, the granular value is refreshed from the new
                        // first block.
                        if (SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].DesignedByUnitMass)
                        {
                            SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Granular_V = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Granular_V;
                        }
                    }
                }
                // Makes wall k current and recomputes its design height and geometry, so that
                // NewCalcMethod checks the right wall.
                CopyWallStructures(k, i);
                // Resets i so that it serves as NewCalcMethod's attempt counter, starting from 0.
                i = 0;
                NewCalcMethod(foundIndex, k, i);
                // These two vendors then get extra units, and the layers of every partial wall are
                // renamed after each row is added.
                if (GlobalVar.BlockVendor.CompanyName == "UltraBlock" || GlobalVar.BlockVendor.CompanyName == "TerraBlock")
                {
                    AddUnitsForUltraBlock();
                }
                Routines.Routines.NameWallLayers(new List<WallStructure>(SectionStiffness.WallStructuresStiffness));
            }
        }

        /// <summary>
        /// Checks the factors of safety vs the required factors of safety until it finds a solution.
        /// </summary>
        /// <param name="blocki">block location</param>
        /// <param name="k">rows</param>
        /// <param name="j">counter</param>
        public override void NewCalcMethod(int blocki, int k, int j)
        {
            
            // Checks once, then repeats change-and-recheck while the check fails and j is below 4.
            // Starting from 0, this allows at most four changes to row k of wall k.
            bool check = Calculate(TCalcMode.cmNewCalc);
            while (!check && j < 4)
            {
                // GravityStone vendors change units only when some available block type begins
                // with "A". When AddOrReplaceUnits returns false the method returns at once
                // without another check. With no such type, j is set to 4, so the loop ends after
                // the next recheck.
                if (GlobalVar.BlockVendor.CompanyName.Length > 11 && GlobalVar.BlockVendor.CompanyName.Substring(0, 12) == "GravityStone")
                {
                    bool Found = false;
                    foreach (CydaZo.WallBlocks block in GlobalVar.BlocksAvailable)
                    {
                        if (block.Blktype.Substring(0,1) == "A")
                        {
                            Found = true;
                            if (!Routines.Routines.AddOrReplaceUnits(k, new List<WallStructure>(SectionStiffness.WallStructuresStiffness), SectionStiffness))
                            {
                                return;
                            }
                            break;
                        }
                    }
                    if (!Found)
                    {
                        j = 4;
                    }
                }
                else if (GlobalVar.BlockVendor.CompanyName == "UltraBlock" || GlobalVar.BlockVendor.CompanyName == "TerraBlock")
                {
                    // These vendors have units added or replaced by a named kind: Full, Standard
                    // or No-Fines.
                    Routines.Routines.AddOrReplaceUnits(k, SectionStiffness.WallStructuresStiffness[k], "Full", SectionStiffness);
                }
                else if (GlobalVar.BlockVendor.CompanyName == "Envirolok")
                {
                    Routines.Routines.AddOrReplaceUnits(k, SectionStiffness.WallStructuresStiffness[k], "Standard", SectionStiffness);
                }
                else if (GlobalVar.BlockVendor.CompanyName == "NoFines")
                {
                    Routines.Routines.AddOrReplaceUnits(k, SectionStiffness.WallStructuresStiffness[k], "No-Fines", SectionStiffness);
                }
                else
                {
                    // The fallback swaps the row's first block for the next face block, keeping
                    // the old origin. For example, with three face blocks, a blocki of 1 moves to
                    // 2. At the last index the same face type is put back.
                    PointF localBlockPoints = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].BlockOrigin;
                    if (blocki < GlobalVar.FaceBlocks.Count - 1)
                    {
                        blocki = blocki + 1;
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Depth_M;
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Density_M;  // CalcWeight
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Remove(SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0]);
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Insert(0, new WallBlocks(GlobalVar.FaceBlocks[blocki]));
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Name = GlobalVar.FaceBlocks[blocki].Name;
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length + SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Depth_M;
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M + SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Density_M;
                    }
                    else
                    {
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Depth_M;
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Density_M;  // CalcWeight
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Remove(SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0]);
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Insert(0, new WallBlocks(GlobalVar.FaceBlocks[blocki]));
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length + SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Depth_M;
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Density_M + SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Density_M;
                    }
                    SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].BlockOrigin = localBlockPoints;
                    if (SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks.Count == 1)
                    {
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].CopyBlock(SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0]);
                    }
                    else
                    {
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].CenterOfGravity_M = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Length / 2.0f;
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Origin = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].BlockOrigin;
                    }

                    if (SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].DesignedByUnitMass)
                    {
                        SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Granular_V = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].Granular_V;
                    }
                }
                
                
                // The counter advances on every vendor branch, so no branch can loop forever.
                j = j + 1;
                
                check = Calculate(TCalcMode.cmNewCalc);
            }
        }
        /// <summary>
        /// Sets the wall's design height from its top row, clamped so it never goes below zero.
        /// </summary>
        public void AddToMainWallStructures(WallStructureSStiffness wallStructureStiffness)
        {
            wallStructureStiffness.Geometry.Copy(wallStructureStiffness.Geometry);
            wallStructureStiffness.InternalSoil.Copy(wallStructureStiffness.InternalSoil);
            wallStructureStiffness.ExternalSoil.Copy(wallStructureStiffness.ExternalSoil);
            wallStructureStiffness.FoundationSoil.Copy(wallStructureStiffness.FoundationSoil);
            wallStructureStiffness.Seismic.Copy(wallStructureStiffness.Seismic);
            // The result is Ht minus the top row's origin Y, clamped at zero. For example, Ht 2.4
            // with Y 2.6 gives 0, and Ht 2.4 with Y 1.8 gives 0.6.
            wallStructureStiffness.Geometry.DesignHt = wallStructureStiffness.Geometry.Ht - wallStructureStiffness.WallBlocks[0].Origin.Y > 0 ? wallStructureStiffness.Geometry.Ht - wallStructureStiffness.WallBlocks[0].Origin.Y : 0;
        }
        /// <summary>
        /// When k is a valid index, wall k is filled from wall k-1 and made current. The last
        /// wall's block slopes and intercepts are then refreshed from the block catalogue, and wall
        /// k's design height and geometry are recomputed from its newest row.
        /// </summary>
        public override void CopyWallStructures(int k, int j)
        {
            if (k < SectionStiffness.WallStructuresStiffness.Count)
            {
                SectionStiffness.WallStructuresStiffness[k].Copy(SectionStiffness.WallStructuresStiffness[k - 1]);
                SectionStiffness.WallStructuresStiffness[k].Geometry.Copy(SectionStiffness.WallStructuresStiffness[k].Geometry);
                WallStructureStiffness = SectionStiffness.WallStructuresStiffness[k];
            }
            // The incoming j is discarded and replaced by the index of the last partial wall.
            j = SectionStiffness.WallStructuresStiffness.Count - 1;
            for (int i = 0; i < SectionStiffness.WallStructuresStiffness[j].WallBlocks.Count; i++)
            {
                double nonFavorableSlopes = 0;
                double nonFavorableIntercepts = 0;
                for (int q = 0; q < SectionStiffness.WallStructuresStiffness[j].WallBlocks[i].Blocks.Count; q++)
                {
                    // The index FindBlock returns for BlocksAvailable is used to read
                    // AllBlocksAvailable, so the two lists must share positions. A negative index
                    // throws, naming the missing block.
                    int k_found = Routines.Routines.FindBlock(GlobalVar.BlockVendor.CompanyName, SectionStiffness.WallStructuresStiffness[j].WallBlocks[i].Blocks[q].LongName, GlobalVar.BlocksAvailable);
                    if (k_found < 0)
                    {
                        throw new Exception(" " + SectionStiffness.WallStructuresStiffness[j].WallBlocks[i].Blocks[q].LongName + " block not found.");
                    }
                    SectionStiffness.WallStructuresStiffness[j].WallBlocks[i].Blocks[q].Slope = GlobalVar.AllBlocksAvailable[k_found].Slope;
                    SectionStiffness.WallStructuresStiffness[j].WallBlocks[i].Blocks[q].Intercept_M = GlobalVar.AllBlocksAvailable[k_found].Intercept_M;
                    nonFavorableSlopes = nonFavorableSlopes + Math.Tan(SectionStiffness.WallStructuresStiffness[j].WallBlocks[i].Blocks[q].Slope);
                    nonFavorableIntercepts = nonFavorableIntercepts + SectionStiffness.WallStructuresStiffness[j].WallBlocks[i].Blocks[q].Intercept_M * SectionStiffness.WallStructuresStiffness[j].WallBlocks[i].Blocks[q].Depth_M;
                }
            }

            if (k < SectionStiffness.WallStructuresStiffness.Count)
            {
                WallStructureStiffness = SectionStiffness.WallStructuresStiffness[k];
                SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Origin = SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Blocks[0].BlockOrigin;
                // Design height runs from the top down to the row origin, less the base block
                // offset. For example, Ht 2.4, Y 1.8 and offset 0.1 give 0.5.
                SectionStiffness.WallStructuresStiffness[k].Geometry.DesignHt = WallStructure.Geometry.Ht - SectionStiffness.WallStructuresStiffness[k].WallBlocks[k].Origin.Y - WallStructure.Geometry.BaseBlockOffset;
                CalcGeometry(SectionStiffness.WallStructuresStiffness[k].Geometry.DesignHt);
            }

        }
        /// <summary>
        /// Drives a full layout. A new calculation builds rows from block height and cap settings.
        /// Other modes rerun Calculate over the existing partial walls, after rebuilding them from
        /// the main wall first on cmReCalc. Every mode ends by computing geometry for the full
        /// height, naming layers and finishing.
        /// </summary>
        public override void Layout(TCalcMode calc)
        {
            // On cmReCalc the partial walls are rebuilt from the main wall when it exists. The
            // else branch below then recalculates each of them.
            if (calc == TCalcMode.cmReCalc && SectionStiffness.WallStructureStiffness != null)
            {
                ReBuildWall(SectionStiffness.WallStructureStiffness);
            }
            if (calc == TCalcMode.cmNewCalc)
            {
                double blkHeight = 0;
                bool useCap = false;
                int capUnit = 0;
                blkHeight = Routines.Routines.GetBlockHeight();
                useCap = Routines.Routines.GetUseCap();
                // A zero block height aborts the layout with an exception.
                if (blkHeight == 0)
                {
                    throw new Exception("No Block Selected");
                }

                double numberOfRows = 0;
                double baseOffSet = WallStructureStiffness.Geometry.BaseBlockOffset;
                // GetCapCount returns the cap blocks, which are stored globally so the row
                // builders can read them. It also returns their names.
                var capCount = GetCapCount();
                GlobalVar.CapBlocks = capCount.Item1;
                var capNames = capCount.Item2;
                numberOfRows = GetTotalCount(blkHeight, ref capUnit, baseOffSet);
                // The starting elevation is the row count times the block height, less the base
                // offset. Without caps it drops by one face block more. For example, 12 rows of
                // 0.2 with offset 0.1 give 2.3, then 2.1.
                double py = numberOfRows * blkHeight - baseOffSet;
                if (GlobalVar.CapBlocks.Count == 0)
                {
                    py = py - GlobalVar.FaceBlocks[0].Height_M;
                }
                CalcFirstRow(numberOfRows, capUnit, blkHeight, useCap, py);
                CalcNextRows(numberOfRows, blkHeight, py);
                int lastWallStructure = SectionStiffness.WallStructuresStiffness.Count - 1;
                // The main wall takes its geometry points from the last, full-height partial wall.
                SectionStiffness.WallStructureStiffness.GeoPts.Copy(SectionStiffness.WallStructuresStiffness[lastWallStructure].GeoPts);
            }
            else
            {
                // Each partial wall becomes current in turn, from top to bottom, before Calculate
                // runs on it.
                for (int i = 0; i < SectionStiffness.WallStructuresStiffness.Count; i++)
                {
                    WallStructureStiffness = SectionStiffness.WallStructuresStiffness[i];
                    Calculate(TCalcMode.cmReCalc);
                }
            }


            // Geometry is recomputed for the full wall height Ht after the partial walls are done.
            CalcGeometry(SectionStiffness.WallStructureStiffness.Geometry.Ht);

            Routines.Routines.NameWallLayers(new List<WallStructure>(SectionStiffness.WallStructuresStiffness));
            FinishLayout();
        }
        /// <summary>
        /// Copies results from the last wall of the base section's WallStructures list onto the
        /// section's main wall. Results include factors of safety, seismic data, bearing, earth
        /// pressures, result data, geometry points, hinge height and back height. Missing factor
        /// objects are created first.
        /// </summary>
        public override void FinishLayout()
        {

            try
            {
                // Any exception raised while creating or copying the two factor sets is caught,
                // and the remaining copies still run.
                if (SectionStiffness.WallStructureStiffness.OFoS == null)
                {
                    SectionStiffness.WallStructureStiffness.OFoS = new FactorsOfSafety(false);
                }
                if (SectionStiffness.WallStructureStiffness.seisOFoS == null)
                {
                    SectionStiffness.WallStructureStiffness.seisOFoS = new FactorsOfSafety(true);
                }

                SectionStiffness.WallStructureStiffness.OFoS.Copy(Section.WallStructures[Section.WallStructures.Count - 1].OFoS);
                SectionStiffness.WallStructureStiffness.seisOFoS.Copy(Section.WallStructures[Section.WallStructures.Count - 1].seisOFoS);
            }
            catch
            { }
            SectionStiffness.WallStructureStiffness.Seismic.Copy(Section.WallStructures[Section.WallStructures.Count - 1].Seismic);
            SectionStiffness.WallStructureStiffness.Bearing = Section.WallStructures[Section.WallStructures.Count - 1].Bearing;
            SectionStiffness.WallStructureStiffness.sBearing = Section.WallStructures[Section.WallStructures.Count - 1].sBearing;
            SectionStiffness.WallStructureStiffness.Qult = Section.WallStructures[Section.WallStructures.Count - 1].Qult;
            SectionStiffness.WallStructureStiffness.Qults = Section.WallStructures[Section.WallStructures.Count - 1].Qults;
            SectionStiffness.WallStructureStiffness.ExternalEP.Copy(Section.WallStructures[Section.WallStructures.Count - 1].ExternalEP);
            SectionStiffness.WallStructureStiffness.ExternalEP_lvlpad.Copy(Section.WallStructures[Section.WallStructures.Count - 1].ExternalEP_lvlpad);
            SectionStiffness.WallStructureStiffness.LevelingPadSoil.Copy(Section.WallStructures[Section.WallStructures.Count - 1].LevelingPadSoil);
            SectionStiffness.WallStructureStiffness.ResultData = Section.WallStructures[Section.WallStructures.Count - 1].ResultData;
            SectionStiffness.WallStructureStiffness.ResultData_LvlPd = Section.WallStructures[Section.WallStructures.Count - 1].ResultData_LvlPd;
            SectionStiffness.WallStructureStiffness.ExternalEP.FPpassiveWall = Section.WallStructures[Section.WallStructures.Count - 1].ExternalEP.FPpassiveWall;
            SectionStiffness.WallStructureStiffness.GeoPts.Copy(Section.WallStructures[Section.WallStructures.Count - 1].GeoPts);
            // The lowest-factor search must run before the two overturning fields below are read
            // from OverturningMin.
            SearchForLowestFactors();
            // Both the gravity-wall and the general overturning factors are set to the minimum the
            // search found.
            SectionStiffness.WallStructureStiffness.OFoS.Gr_Overturning = SectionStiffness.WallStructureStiffness.OFoS.OverturningMin;
            SectionStiffness.WallStructureStiffness.OFoS.Overturning = SectionStiffness.WallStructureStiffness.OFoS.OverturningMin;
            SectionStiffness.WallStructureStiffness.HingeHeight = Section.WallStructures[Section.WallStructures.Count - 1].HingeHeight;
            SectionStiffness.WallStructureStiffness.Geometry.BackHt = Section.WallStructures[Section.WallStructures.Count - 1].Geometry.BackHt;
        }
    }
}
