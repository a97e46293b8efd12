/*
 * Computes a gravity wall's centers of mass, the vertical and horizontal force components, and
 * their lever arms, and writes them into shared result arrays and structure fields. The three
 * center-of-mass methods walk rows 0 to last_row and form weight-weighted averages of
 * tilt-adjusted centroids. last_row is the block count when TopDesignCheck is set and the base
 * index otherwise. CalcVerticals and CalcHorizontals read the external earth pressures and can
 * redistribute cohesion across the thrusts. They fill rd.Vert and rd.Horiz with each thrust times
 * the sine or cosine of ResultAngle. They also rewrite eprExt.FPaT, and CalcHorizontals rewrites
 * FPaTSeismic, so anything reading those later sees whichever method ran last.
 */
using System;
using System.Drawing;

using CydaZo.Routines;

namespace CydaZo
{
    public partial class GravityDesign
    {
        /// <summary>
        /// Stores the weighted mean of the tilt-adjusted block centroids in CenterOfMassBlocks.X.
        /// For example, rows with cg_x 0.3 and weight 2 and cg_x 0.5 and weight 1 give (0.6 + 0.5)
        /// / 3 ≈ 0.367. Y is not weighted. As a side effect, it writes default centroids into rows
        /// that lack them.
        /// </summary>
        public virtual void CalcCenterOfMassBlock()
        {
            double concrete_sum = 0;
            double total_wt = 0;

            // base_idx is used only when TopDesignCheck is false.
            int base_idx = Routines.Routines.GetBaseIndex(WallStructureRef);

            // For example, with TopDesignCheck off and a base index of 5, rows 0 to 5 are summed,
            // which is six rows.
            int last_row = WallStructureRef.TopDesignCheck
                ? Routines.Routines.GetWallBlockCount(WallStructureRef)
                : base_idx;

            // Inclusive bound: rows 0..last_row are all summed, so WallRows must hold last_row +
            // 1 entries or indexing throws.
            for (int x = 0; x <= last_row; x++)
            {
                // Set concrete center of gravity if not already set
                if (WallStructureRef.WallRows[x].Concrete_CG.X == 0)
                {
                    // An X of zero counts as unset and is replaced by the middle of the row
                    // section. For example, depth 0.6 and height 0.2 give (0.3, 0.1). The value is
                    // stored on the row, so later calls keep it.
                    WallStructureRef.WallRows[x].Concrete_CG = new System.Drawing.PointF(
                        (float)WallStructureRef.WallRows[x].Depth_M / 2f,
                        (float)WallStructureRef.WallRows[x].Height_M / 2f
                    );
                }

                // Same default rule as Concrete_CG: a zero value becomes half the row length, and
                // it is written back to the row.
                if (WallStructureRef.WallRows[x].CenterOfGravity_M == 0)
                {
                    WallStructureRef.WallRows[x].CenterOfGravity_M = WallStructureRef.WallRows[x].Length / 2d;
                }

                double cg_x;
                double unit_wt;

                // Only the horizontal part (Item1) of the tilt-adjusted centroid is used. The
                // routine receives both the row index and last_row.
                var cg_data = Routines.Routines.GetBlockCGDueToTilt(x, last_row, WallStructureRef);
                cg_x = cg_data.Item1; // CG at X due to tilt

                // Only the first block of the row decides the weighting mode and supplies the
                // volume and density.
                if (WallStructureRef.WallRows[x].Blocks[0].DesignedByUnitMass)
                {
                    unit_wt = WallStructureRef.WallRows[x].Blocks[0].Concrete_Vol *
                              WallStructureRef.WallRows[x].Blocks[0].Concrete_Density;
                }
                else
                {
                    // Otherwise the row weight is height × length × the buoyant unit weight for
                    // that row.
                    unit_wt = WallStructureRef.WallRows[x].Height_M *
                              WallStructureRef.WallRows[x].Length *
                              Routines.Routines.GetBlockBouyantWeight(WallStructureRef, WallStructureRef.WallRows[x]);
                }

                // The weighted moment and the total weight grow together, so their ratio below is
                // the weighted mean position.
                concrete_sum += cg_x * unit_wt;
                total_wt += unit_wt;
            }

            // The guard avoids dividing by zero. A wall with no positive total weight gets (0, 0)
            // rather than NaN.
            if (total_wt > 0)
            {
                WallStructureRef.CenterOfMassBlocks.X = (float)(concrete_sum / total_wt);
                // Y is always half the design height, whatever the row weights are.
                WallStructureRef.CenterOfMassBlocks.Y = (float)(WallStructureRef.Geometry.DesignHt / 2d);
            }
            else
            {
                WallStructureRef.CenterOfMassBlocks.X = 0;
                WallStructureRef.CenterOfMassBlocks.Y = 0;
            }
        }

        /// <summary>
        /// Averages the tilt-adjusted X of the soil wedge pieces, weighted by area × buoyant unit
        /// weight, into CenterOfMassSoilWedge. The list comes from the leveling-pad list when
        /// GetCalcLevelingPad is true and from SoilBlocks otherwise. The stored Y is half the
        /// design height.
        /// </summary>
        public virtual void CalcCenterOfMassSoilWedge()
        {
            double sigma_total = 0;
            double sigma_gcx = 0;
            double sigma_gcy = 0;

            // base_idx only feeds last_row when TopDesignCheck is off.
            int base_idx = Routines.Routines.GetBaseIndex(WallStructureRef);

            int last_row = WallStructureRef.TopDesignCheck
                ? Routines.Routines.GetWallBlockCount(WallStructureRef)
                : base_idx;

            int x;
            double cgx, cgy, wt;

            // When the leveling-pad calculation is on and SoilBlocksLvlpad is empty, the method
            // does not fall back to SoilBlocks. The sums stay zero and the result is (0, 0).
            if (Routines.Routines.GetCalcLevelingPad(WallStructureRef))
            {
                if (WallStructureRef.SoilBlocksLvlpad.Count > 0)
                {
                    // Exclusive bound here (x < last_row), unlike the block loop, so the soil
                    // list needs at least last_row entries.
                    for (x = 0; x < last_row; x++)
                    {
                        // Item1 and Item2 are the horizontal and vertical parts of the wedge
                        // piece's tilt-adjusted centroid.
                        var cg = Routines.Routines.GetSoilWedgeCGDueToTilt(x, last_row, WallStructureRef);
                        cgx = cg.Item1;
                        cgy = cg.Item2;

                        // Piece weight is its area times the buoyant soil unit weight. For
                        // example, an area of 0.5 and a unit weight of 19 give 9.5.
                        wt = WallStructureRef.SoilBlocksLvlpad[x].Area *
                             Routines.Routines.GetSoilBouyantWeight(WallStructureRef, WallStructureRef.SoilBlocksLvlpad[x]);

                        sigma_gcx += cgx * wt;
                        sigma_gcy += cgy * wt;
                        sigma_total += wt;
                    }
                }
            }
            else if (WallStructureRef.SoilBlocks.Count > 0)
            {
                // Same accumulation as the leveling-pad branch, reading SoilBlocks instead.
                for (x = 0; x < last_row; x++)
                {
                    var cg = Routines.Routines.GetSoilWedgeCGDueToTilt(x, last_row, WallStructureRef);
                    cgx = cg.Item1;
                    cgy = cg.Item2;

                    wt = WallStructureRef.SoilBlocks[x].Area *
                         Routines.Routines.GetSoilBouyantWeight(WallStructureRef, WallStructureRef.SoilBlocks[x]);

                    sigma_gcx += cgx * wt;
                    sigma_gcy += cgy * wt;
                    sigma_total += wt;
                }
            }

            // Zero total weight, for example from an empty list, gives (0, 0) and avoids a
            // division by zero.
            if (sigma_total > 0)
            {
                WallStructureRef.CenterOfMassSoilWedge.X = (float)(sigma_gcx / sigma_total);
                WallStructureRef.CenterOfMassSoilWedge.Y = (float)(WallStructureRef.Geometry.DesignHt / 2d);
            }
            else
            {
                WallStructureRef.CenterOfMassSoilWedge.X = 0;
                WallStructureRef.CenterOfMassSoilWedge.Y = 0;
            }
        }

        /// <summary>
        /// Both coordinates of CenterOfMassSoil are weighted means, with Granular_V × Granular_M as
        /// the weight of each row. For example, rows of weight 2 at (0.8, 0.5) and weight 2 at
        /// (1.0, 1.5) give (0.9, 1.0).
        /// </summary>
        public virtual void CalcCenterOfMassSoil()
        {
            double sigma_patch_cg_x = 0;
            double sigma_region_y = 0;
            double sigma_wt = 0;

            // The base index only sets last_row when TopDesignCheck is off.
            var base_block = Routines.Routines.GetBaseIndex(WallStructureRef);

            int last_row = WallStructureRef.TopDesignCheck
                ? Routines.Routines.GetWallBlockCount(WallStructureRef)
                : base_block;

            // Guard only checks that rows exist; WallRows must still hold last_row + 1 entries
            // since the loop starts at last_row.
            if (WallStructureRef.WallRows.Count > 0)
            {
                // Rows are visited from last_row down to 0. Apart from floating-point rounding,
                // the order does not change the sums.
                for (int x = last_row; x >= 0; x--)
                {
                    // The row's soil centroid comes back adjusted for tilt, with X in Item1 and Y
                    // in Item2.
                    var cg = Routines.Routines.GetSoilCGDueToTilt(x, last_row, WallStructureRef);
                    double cg_x = cg.Item1;
                    double cg_y = cg.Item2;

                    // The same product, Granular_V × Granular_M, weights the total and both
                    // moments. A row where either factor is zero adds nothing.
                    sigma_wt += WallStructureRef.WallRows[x].Granular_V * WallStructureRef.WallRows[x].Granular_M;
                    sigma_patch_cg_x += WallStructureRef.WallRows[x].Granular_V * WallStructureRef.WallRows[x].Granular_M * cg_x;
                    sigma_region_y += WallStructureRef.WallRows[x].Granular_V * WallStructureRef.WallRows[x].Granular_M * cg_y;
                }
            }

            // A zero total weight, for example when WallRows is empty, leaves the center at (0,
            // 0).
            if (sigma_wt > 0)
            {
                WallStructureRef.CenterOfMassSoil.X = (float)(sigma_patch_cg_x / sigma_wt);
                WallStructureRef.CenterOfMassSoil.Y = (float)(sigma_region_y / sigma_wt);
            }
            else
            {
                WallStructureRef.CenterOfMassSoil.X = 0;
                WallStructureRef.CenterOfMassSoil.Y = 0;
            }
        }

        /// <summary>
        /// Fills rd.Vert. Slots 0–8, 26, 28 and 29 are copied from rd.Weight. The thrust slots (9,
        /// 10, 11, 19, 25, 30) get thrust × sin(ResultAngle), or zero when cohesion outweighs the
        /// thrusts or the face-wall rule applies. Slot 18 holds the leveling-pad weight and slot 21
        /// the parapet weight.
        /// </summary>
        public virtual void CalcVerticals()
        {
            Results rd = Routines.Routines.GetResultsData(WallStructureRef);
            EarthPressure eprExt = Routines.Routines.GetEarthPressureExternal(WallStructureRef);

            // A value of -1 marks the water case, where the three water thrusts fPaw1–fPaw3 take
            // the place of fPa.
            double fPa = -1d;
            double fPaw1 = 0d;
            double fPaw2 = 0d;
            double fPaw3 = 0d;

            // Water counts only when the Water flag is set and the back water elevation Y is above
            // zero. CalcHorizontals uses CheckForWaterAboveBase instead.
            if (WallStructureRef.Geometry.Water && WallStructureRef.GeoPts.W_ElevBack.Y > 0)
            {
                fPa = -1d;
                fPaw1 = eprExt.FPaw1;
                fPaw2 = eprExt.FPaw2;
                fPaw3 = eprExt.FPaw3;
            }
            else
            {
                fPa = eprExt.FPa;
            }

            double fPqLL = eprExt.FPqLL;
            double fPqLL2 = eprExt.FPqLL2;
            double fPaSUniform = eprExt.FPaSUniform;
            double fPqDL = eprExt.FPqDL;
            double fPqDL2 = eprExt.FPqDL2;
            double fPaC = eprExt.FPaC;

            var faceWall = false;

            // Weights pass through to the vertical slots unchanged, except slot 2, which is
            // clipped at zero just below.
            rd.Vert[0] = rd.Weight[0];
            rd.Vert[1] = rd.Weight[1];
            rd.Vert[2] = rd.Weight[2];

            if (rd.Vert[2] < 0)
                rd.Vert[2] = 0;

            rd.Vert[3] = rd.Weight[3];
            rd.Vert[4] = rd.Weight[4];
            rd.Vert[5] = rd.Weight[5];
            rd.Vert[6] = rd.Weight[6];
            rd.Vert[7] = rd.Weight[7];

            rd.Vert[26] = rd.Weight[26];
            rd.Vert[8] = rd.Weight[8];
            rd.Vert[29] = rd.Weight[29];
            rd.Vert[28] = rd.Weight[28];

            // Under NCMA_09_3rd_Ed, faceWall becomes true only when NCMAVerticalForceZero is set
            // and the face angle is not negative. The multi-depth branch only sets the value false
            // again.
            if (Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
            {
                if (Section.NCMAVerticalForceZero && eprExt.FFaceAngle >= 0)
                {
                    faceWall = true;
                }
                else if (Routines.Routines.GetBlockMultiDepth(Section, WallStructureRef))
                {
                    faceWall = false;
                }
            }
            else
            {
                // Every available block whose type starts with "F" and is multi-depth recomputes
                // faceWall, so the last such block in the list decides. Blktype must have at least
                // one character, or Substring throws.
                foreach (var block in GlobalVar.BlocksAvailable)
                {
                    if (block.Blktype.Substring(0, 1) == "F" && block.MultiDepth)
                    {
                        // For example, with three rows, a last row of length 1.2 and row 1 of
                        // length 0.9, and no vertical interface, faceWall becomes false. Otherwise
                        // it takes Section.ZeroDelta.
                        if (WallStructureRef.WallRows.Count > 1 &&
                            WallStructureRef.WallRows[WallStructureRef.WallRows.Count - 1].Length >
                            WallStructureRef.WallRows[1].Length && !Section.VertInterface)
                        {
                            faceWall = false;
                        }
                        else
                        {
                            faceWall = Section.ZeroDelta;
                        }
                    }
                }
            }

            // With cohesion present, the thrust total minus cohesion decides between zeroing the
            // thrust slots and redistributing cohesion across the thrusts.
            if (fPaC > 0)
            {
                if (WallStructureRef.Geometry.Water && WallStructureRef.GeoPts.W_ElevBack.Y > 0)
                {
                    // For example, water thrusts summing to 6 with surcharges of 2 and cohesion of
                    // 9 give -1. That is at most zero, so all six thrust slots become zero.
                    double sumPressure = fPaw1 + fPaw2 + fPaw3 + fPqLL + fPqLL2 + fPqDL + fPqDL2 + fPaSUniform - fPaC;

                    if (sumPressure <= 0)
                    {
                        rd.Vert[9] = 0;
                        rd.Vert[10] = 0;
                        rd.Vert[11] = 0;
                        rd.Vert[30] = 0;
                        rd.Vert[19] = 0;
                        rd.Vert[25] = 0;
                    }
                    else
                    {
                        // The depth is measured from the wall height down to the back water level.
                        // For example, Ht 3.0 and W_ElevBack.Y 1.2 give 1.8.
                        double waterDepth = WallStructureRef.Geometry.Ht - (double)WallStructureRef.GeoPts.W_ElevBack.Y;

                        // The water and surcharge thrusts are redistributed for cohesion, and the
                        // returned values replace the locals; the cohesion is then taken up in them.
                        var distributedData = Routines.Routines.DistributeFPaCWater(
                            fPaw1, fPaw2, fPaw3, fPqLL, fPqLL2, fPqDL, fPqDL2, fPaC, waterDepth, WallStructureRef.Geometry.DesignHt);

                        fPaw1 = distributedData.Item1;
                        fPaw2 = distributedData.Item2;
                        fPaw3 = distributedData.Item3;
                        fPqLL = distributedData.Item4;
                        fPqLL2 = distributedData.Item5;
                        fPqDL = distributedData.Item6;
                        fPqDL2 = distributedData.Item7;
                        // Cohesion is zeroed after redistribution, so FPaT and slot 31 below no
                        // longer subtract it.
                        fPaC = 0;

                        // eprExt is shared, so the revised FPaT is what later readers of the earth
                        // pressure see.
                        eprExt.FPaT = fPaw1 + fPaw2 + fPaw3 + fPqLL + fPqLL2 + fPqDL + fPqDL2 + fPaSUniform - fPaC;

                        // The three water thrusts share slot 9. A live load handled by Boussinesq
                        // gets no vertical component.
                        rd.Vert[9] = (fPaw1 + fPaw2 + fPaw3) * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[11] = fPqDL * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[19] = fPaSUniform * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[30] = fPqDL2 * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[10] = WallStructureRef.Geometry.LiveLoadBoussinesq ? 0 : fPqLL * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[25] = WallStructureRef.Geometry.LiveLoad2Boussinesq ? 0 : fPqLL2 * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[31] = fPaC * Math.Sin(eprExt.ResultAngle);
                    }
                }
                else
                {
                    // Without water, fPa takes the place of the water thrusts in the test sum.
                    double sumPressure = fPa + fPqLL + fPqLL2 + fPqDL + fPqDL2 + fPaSUniform - fPaC;

                    if (sumPressure <= 0)
                    {
                        rd.Vert[9] = 0;
                        rd.Vert[10] = 0;
                        rd.Vert[11] = 0;
                        rd.Vert[30] = 0;
                        rd.Vert[19] = 0;
                        rd.Vert[25] = 0;
                        rd.Vert[31] = fPaC * Math.Sin(eprExt.ResultAngle);
                    }
                    else
                    {
                        // Unlike the water path, the returned cohesion (Item6) is kept and still
                        // subtracted in FPaT.
                        var distributedDataNoWater = Routines.Routines.DistributeFPaC(
                            fPa, fPqLL, fPqLL2, fPqDL, fPqDL2, fPaC, WallStructureRef.Geometry.DesignHt);

                        fPa = distributedDataNoWater.Item1;
                        fPqLL = distributedDataNoWater.Item2;
                        fPqLL2 = distributedDataNoWater.Item3;
                        fPqDL = distributedDataNoWater.Item4;
                        fPqDL2 = distributedDataNoWater.Item5;
                        fPaC = distributedDataNoWater.Item6;

                        eprExt.FPaT = fPa + fPqLL + fPqLL2 + fPqDL + fPqDL2 + fPaSUniform - fPaC;

                        rd.Vert[9] = fPa * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[11] = fPqDL * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[19] = fPaSUniform * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[30] = fPqDL2 * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[10] = WallStructureRef.Geometry.LiveLoadBoussinesq ? 0 : fPqLL * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[25] = WallStructureRef.Geometry.LiveLoad2Boussinesq ? 0 : fPqLL2 * Math.Sin(eprExt.ResultAngle);
                        rd.Vert[31] = fPaC * Math.Sin(eprExt.ResultAngle);
                    }
                }
            }
            else
            {
                // Without cohesion, the values are read straight from eprExt with no
                // redistribution.
                if (WallStructureRef.Geometry.Water && WallStructureRef.GeoPts.W_ElevBack.Y > 0)
                {
                    rd.Vert[9] = (eprExt.FPaw1 + eprExt.FPaw2 + eprExt.FPaw3) * Math.Sin(eprExt.ResultAngle);
                }
                else
                {
                    rd.Vert[9] = eprExt.FPa * Math.Sin(eprExt.ResultAngle);
                }

                rd.Vert[11] = eprExt.FPqDL * Math.Sin(eprExt.ResultAngle);
                rd.Vert[30] = eprExt.FPqDL2 * Math.Sin(eprExt.ResultAngle);
                rd.Vert[19] = eprExt.FPaSUniform * Math.Sin(eprExt.ResultAngle);

                // A live-load vertical is set only when the thrust is positive and not handled by
                // Boussinesq. Otherwise the slot is zero.
                if (eprExt.FPqLL > 0 && !WallStructureRef.Geometry.LiveLoadBoussinesq)
                {
                    rd.Vert[10] = eprExt.FPqLL * Math.Sin(eprExt.ResultAngle);
                }
                else
                {
                    rd.Vert[10] = 0;
                }

                if (eprExt.FPqLL2 > 0 && !WallStructureRef.Geometry.LiveLoad2Boussinesq)
                {
                    rd.Vert[25] = eprExt.FPqLL2 * Math.Sin(eprExt.ResultAngle);
                }
                else
                {
                    rd.Vert[25] = 0;
                }
            }

            // In gravity mode a face wall zeroes the thrust verticals unless the wall is
            // multi-depth with a face angle of zero or more. A NaN face angle also passes the
            // negated test.
            if (GlobalVar.Gravity && (!Routines.Routines.GetBlockMultiDepth(Section, WallStructureRef) ||
                                      !(eprExt.FFaceAngle >= 0)))
            {
                if (faceWall)
                {
                    rd.Vert[9] = 0;
                    rd.Vert[10] = 0;
                    rd.Vert[11] = 0;
                    rd.Vert[30] = 0;
                    rd.Vert[19] = 0;
                    rd.Vert[25] = 0;
                }
            }

            // With seismic on, only the dynamic thrust FPae keeps a vertical component. Slots
            // 12–15 and 17 are zeroed.
            if (WallStructureRef.Seismic.SeismicOn)
            {
                rd.Vert[12] = 0;
                rd.Vert[13] = 0;
                rd.Vert[14] = 0;
                rd.Vert[15] = 0;
                rd.Vert[16] = eprExt.FPae * Math.Sin(eprExt.ResultAngle);
                rd.Vert[17] = 0;
            }

            // Slot 18, the leveling-pad weight, is nonzero only in gravity mode.
            if (GlobalVar.Gravity)
            {
                double lpLength = 0;

                if (Routines.Routines.GetCalcLevelingPad(WallStructureRef))
                {
                    // The pad length is the bottom row length plus the front and rear pad widths.
                    // For example, 0.6 + 0.15 + 0.15 = 0.9, times a thickness of 0.15 and a unit
                    // weight of 20, gives 2.7.
                    lpLength = WallStructureRef.WallRows[WallStructureRef.WallRows.Count - 1].Length +
                               WallStructureRef.Geometry.LpWidthFront + WallStructureRef.Geometry.LpWidthRear;

                    var lpData = Routines.Routines.GetLevelingPadBouyantWeight(WallStructureRef, WallStructureRef.WallRows);
                    string lpMtl = lpData.Item1;
                    double lpMatWt = lpData.Item2;

                    rd.Vert[18] = lpLength * WallStructureRef.Geometry.LpThickness * lpMatWt;
                }
                else if (WallStructureRef.Geometry.DesignHt > WallStructureRef.Geometry.Ht - 0.1)
                {
                    // A concrete pad spans the front and rear widths. Any other pad adds half the
                    // thickness instead: for example, 0.6 + 0.15 / 2 = 0.675.
                    if (WallStructureRef.LevelingPad == LevelingPdTypes.lpConcrete)
                        lpLength = WallStructureRef.WallRows[WallStructureRef.WallRows.Count - 1].Length +
                                   WallStructureRef.Geometry.LpWidthFront + WallStructureRef.Geometry.LpWidthRear;
                    else
                        lpLength = WallStructureRef.WallRows[WallStructureRef.WallRows.Count - 1].Length +
                                   WallStructureRef.Geometry.LpThickness / 2d;

                    // Both branches take the unit weight from the same GetLevelingPadBouyantWeight
                    // call. Only Item2 enters the weight.
                    if (WallStructureRef.LevelingPad == LevelingPdTypes.lpGravel)
                    {
                        var lpDataGravel = Routines.Routines.GetLevelingPadBouyantWeight(WallStructureRef, WallStructureRef.WallRows);
                        string lpMtlGravel = lpDataGravel.Item1;
                        double lpMatWtGravel = lpDataGravel.Item2;

                        rd.Vert[18] = lpLength * WallStructureRef.Geometry.LpThickness * lpMatWtGravel;
                    }
                    else
                    {
                        var lpDataConcrete = Routines.Routines.GetLevelingPadBouyantWeight(WallStructureRef, WallStructureRef.WallRows);
                        string lpMtlConcrete = lpDataConcrete.Item1;
                        double lpMatWtConcrete = lpDataConcrete.Item2;

                        rd.Vert[18] = lpLength * WallStructureRef.Geometry.LpThickness * lpMatWtConcrete;
                    }

                    // LpWidth is updated only in this branch. The leveling-pad branch above leaves
                    // it unchanged.
                    WallStructureRef.Geometry.LpWidth = lpLength;
                }
                else
                {
                    // Slot 18 is zero when the design height falls 0.1 or more below the wall
                    // height.
                    rd.Vert[18] = 0;
                }
            }
            else
            {
                rd.Vert[18] = 0;
            }

            // Whatever the branches above set, slot 31 ends as the full FPaC, not a sine
            // component.
            rd.Vert[31] = eprExt.FPaC;

            // The parapet weight is height × width × density. For example, 0.9 × 0.2 × 24 = 4.32.
            rd.Vert[21] = WallStructureRef.Geometry.ParapetWallHeight * WallStructureRef.Geometry.ParapetWallWidth * WallStructureRef.Geometry.ParapetWallDensity;

            rd.Vert[22] = 0;
            rd.Vert[23] = 0;
        }

        /// <summary>
        /// Only vidx 1 gives a nonzero mass: Vert[1] + Vert[2], rounded through Convert.ToSingle.
        /// For example, 12.3 + 4.5 returns about 16.8 at single precision. Any other index returns
        /// 0.
        /// </summary>
        public virtual double CalcSeismicMass(int vidx)
        {
            Results rd = Routines.Routines.GetResultsData(WallStructureRef);

            switch (vidx)
            {
                case 1:
                    return Convert.ToSingle(rd.Vert[1] + rd.Vert[2]);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Fills rd.Horiz with the thrust components times cos(ResultAngle), with cohesion
        /// redistributed when present. It also sets FPaTSeismic and FPaT on eprExt, the passive
        /// slot 24 and its lever arm, and the water slot 22. Later water and cohesion blocks
        /// overwrite the slots first set by the leveling-pad or plain branch.
        /// </summary>
        public virtual void CalcHorizontals()
        {
            Results rd = Routines.Routines.GetResultsData(WallStructureRef);
            EarthPressure eprExt = Routines.Routines.GetEarthPressureExternal(WallStructureRef);

            double fPaw1 = 0;
            double fPaw2 = 0;
            double fPaw3 = 0;
            double localFPa;

            // CheckForWaterAboveBase chooses the water case here. localFPa set to -1 marks it, and
            // the water thrusts stand in for FPa.
            if (Routines.Routines.CheckForWaterAboveBase(WallStructureRef))
            {
                localFPa = -1;
                fPaw1 = eprExt.FPaw1;

                fPaw2 = eprExt.FPaw2;

                fPaw3 = eprExt.FPaw3;
            }
            else
            {
                localFPa = eprExt.FPa;
            }

            double fPqLL = eprExt.FPqLL;
            double fPqLL2 = eprExt.FPqLL2;
            double fPaSUniform = eprExt.FPaSUniform;
            double fPqDL = eprExt.FPqDL;
            double fPqDL2 = eprExt.FPqDL2;
            double fPaC = eprExt.FPaC;
            double fPhor = eprExt.FPhor;
            double fPassiveWall = eprExt.FPpassiveWall;
            double fPae = eprExt.FPae;
            double fPif = eprExt.FPif;

            // FPaTSeismic is the net horizontal total under seismic load. It adds the static,
            // dynamic, inertial and surcharge thrusts and FPwd − FPwr, and subtracts cohesion and
            // the wall's passive resistance. It is zero whenever seismic is off.
            if (localFPa < 0)
            {
                if (WallStructureRef.Seismic.SeismicOn)
                    eprExt.FPaTSeismic = fPaw1 + fPaw2 + fPaw3 + fPae + fPif + fPqLL + fPqLL2 + fPaSUniform
                                         + fPqDL + fPqDL2 - fPaC + fPhor - fPassiveWall + (eprExt.FPwd - eprExt.FPwr);
                else
                    eprExt.FPaTSeismic = 0;
            }
            else
            {
                if (WallStructureRef.Seismic.SeismicOn)
                    eprExt.FPaTSeismic = localFPa + fPae + fPif + fPqLL + fPqLL2 + fPaSUniform + fPqDL + fPqDL2 - fPaC
                                         + fPhor - fPassiveWall + (eprExt.FPwd - eprExt.FPwr);
                else
                    eprExt.FPaTSeismic = 0;
            }

            // Slots 0–29 are reset so that slots set only under some conditions, such as seismic
            // or Boussinesq, start from zero.
            for (int i = 0; i < 30; i++)
                rd.Horiz[i] = 0;

            // The leveling-pad path reads eprExt directly, even in the water case. A water slot 9
            // is replaced further down.
            if (Routines.Routines.GetCalcLevelingPad(WallStructureRef))
            {
                rd.Horiz[9] = eprExt.FPa * Math.Cos(eprExt.ResultAngle);
                rd.Horiz[11] = eprExt.FPqDL * Math.Cos(eprExt.ResultAngle);
                rd.Horiz[30] = eprExt.FPqDL2 * Math.Cos(eprExt.ResultAngle);
                rd.Horiz[19] = eprExt.FPaSUniform * Math.Cos(eprExt.ResultAngle);
                rd.Horiz[32] = eprExt.FPaC * Math.Cos(eprExt.ResultAngle);

                // A Boussinesq live load is already horizontal, so it is stored at full value
                // without the cosine.
                if (!WallStructureRef.Geometry.LiveLoadBoussinesq)
                    rd.Horiz[10] = eprExt.FPqLL * Math.Cos(eprExt.ResultAngle);
                else
                    rd.Horiz[10] = eprExt.FPqLL;

                if (!WallStructureRef.Geometry.LiveLoad2Boussinesq)
                    rd.Horiz[25] = eprExt.FPqLL2 * Math.Cos(eprExt.ResultAngle);
                else
                    rd.Horiz[25] = eprExt.FPqLL2;


                // Only this path fills slot 24 from FPpassiveWall. The passive-depth logic below
                // then overwrites it.
                rd.Horiz[24] = eprExt.FPpassiveWall;
                rd.Horiz[27] = eprExt.FPhor;

                if (WallStructureRef.Seismic.SeismicOn)
                {
                    rd.Horiz[12] = eprExt.FPif;
                    rd.Horiz[13] = eprExt.FPir;
                    rd.Horiz[15] = eprExt.FPib;
                    rd.Horiz[16] = eprExt.FPae * Math.Cos(eprExt.ResultAngle);
                    rd.Horiz[17] = eprExt.FPidl * Math.Cos(eprExt.ResultAngle);
                }
            }
            else
            {
                // In the water case localFPa is -1, so slot 9 is briefly negative until the water
                // block below replaces it.
                rd.Horiz[9] = localFPa * Math.Cos(eprExt.ResultAngle);
                rd.Horiz[11] = fPqDL * Math.Cos(eprExt.ResultAngle);
                rd.Horiz[30] = fPqDL2 * Math.Cos(eprExt.ResultAngle);
                rd.Horiz[19] = fPaSUniform * Math.Cos(eprExt.ResultAngle);
                rd.Horiz[27] = fPhor;
                rd.Horiz[32] = eprExt.FPaC * Math.Cos(eprExt.ResultAngle);

                if (!WallStructureRef.Geometry.LiveLoadBoussinesq)
                    rd.Horiz[10] = fPqLL * Math.Cos(eprExt.ResultAngle);
                else
                    rd.Horiz[10] = fPqLL;

                if (!WallStructureRef.Geometry.LiveLoad2Boussinesq)
                    rd.Horiz[25] = fPqLL2 * Math.Cos(eprExt.ResultAngle);
                else
                    rd.Horiz[25] = fPqLL2;


                if (WallStructureRef.Seismic.SeismicOn)
                {
                    rd.Horiz[12] = eprExt.FPif;

                    rd.Horiz[13] = eprExt.FPir;

                    rd.Horiz[15] = eprExt.FPib;

                    rd.Horiz[16] = eprExt.FPae * Math.Cos(eprExt.ResultAngle);
                    rd.Horiz[17] = eprExt.FPidl * Math.Cos(eprExt.ResultAngle);
                }
            }


            // With water, slot 9 is rebuilt from the three water thrusts and clipped at zero.
            if (Routines.Routines.CheckForWaterAboveBase(WallStructureRef))
            {
                rd.Horiz[9] = (fPaw1 + fPaw2 + fPaw3) * Math.Cos(eprExt.ResultAngle);

                if (rd.Horiz[9] < 0)
                {
                    rd.Horiz[9] = 0;
                }

                if (fPaC > 0)
                {
                    // The test sum includes the hydrodynamic difference FPwd − FPwr. Cohesion is
                    // redistributed only when the total stays positive.
                    double sumPressures = fPaw1 + fPaw2 + fPaw3 + fPqLL + fPaSUniform + fPqDL + fPqDL2 + (eprExt.FPwd - eprExt.FPwr) -
                                          fPaC;

                    if (sumPressures > 0)
                    {
                        // Water on embedded portion

                        double waterDepth = WallStructureRef.Geometry.Ht - (double)WallStructureRef.GeoPts.W_ElevBack.Y;

                        // The redistributed values replace the locals, so the slots below take
                        // the cohesion-reduced thrusts.
                        var resultTuple = Routines.Routines.DistributeFPaCWater(
                            fPaw1, fPaw2, fPaw3, fPqLL, fPqLL2, fPqDL, fPqDL2, fPaC, waterDepth,
                            WallStructureRef.Geometry.DesignHt);

                        fPaw1 = resultTuple.Item1;
                        fPaw2 = resultTuple.Item2;
                        fPaw3 = resultTuple.Item3;
                        fPqLL = resultTuple.Item4;
                        fPqLL2 = resultTuple.Item5;
                        fPqDL = resultTuple.Item6;
                        fPqDL2 = resultTuple.Item7;
                        // Cohesion is fully taken up in the redistributed thrusts, so FPaT no
                        // longer subtracts it.
                        fPaC = 0;

                        eprExt.FPaT = fPaw1 + fPaw2 + fPaw3 + fPqLL + fPqLL2 + fPqDL + fPqDL2 + fPaSUniform - fPaC;

                        rd.Horiz[9] = (fPaw1 + fPaw2 + fPaw3) * Math.Cos(eprExt.ResultAngle);

                        rd.Horiz[11] = fPqDL * Math.Cos(eprExt.ResultAngle);

                        rd.Horiz[30] = fPqDL2 * Math.Cos(eprExt.ResultAngle);

                        rd.Horiz[19] = fPaSUniform * Math.Cos(eprExt.ResultAngle);

                        if (!WallStructureRef.Geometry.LiveLoadBoussinesq)
                            rd.Horiz[10] = fPqLL * Math.Cos(eprExt.ResultAngle);
                        else
                            rd.Horiz[10] = fPqLL;

                        if (!WallStructureRef.Geometry.LiveLoad2Boussinesq)
                            rd.Horiz[25] = fPqLL2 * Math.Cos(eprExt.ResultAngle);
                        else
                            rd.Horiz[25] = fPqLL2;
                    }
                    else
                    {
                        // When cohesion outweighs the driving thrusts, every thrust slot is zero.
                        rd.Horiz[9] = 0;
                        rd.Horiz[10] = 0;
                        rd.Horiz[11] = 0;
                        rd.Horiz[30] = 0;
                        rd.Horiz[19] = 0;
                        rd.Horiz[25] = 0;
                    }
                }
            }
            else if (fPaC > 0)
            {
                // Without water, cohesion is redistributed before the sum is tested, and the
                // returned cohesion stays in the total.
                var resultTupleNo = Routines.Routines.DistributeFPaC(localFPa, fPqLL, fPqLL2, fPqDL, fPqDL2, fPaC,
                    WallStructureRef.Geometry.DesignHt);

                localFPa = resultTupleNo.Item1;
                fPqLL = resultTupleNo.Item2;
                fPqLL2 = resultTupleNo.Item3;
                fPqDL = resultTupleNo.Item4;
                fPqDL2 = resultTupleNo.Item5;
                fPaC = resultTupleNo.Item6;

                double sumPressures = localFPa + fPqLL + fPqLL2 + fPqDL + fPqDL2 + fPaSUniform - fPaC;

                if (sumPressures > 0)
                {
                    eprExt.FPaT = localFPa + fPqLL + fPqLL2 + fPqDL + fPqDL2 + fPaSUniform - fPaC;

                    rd.Horiz[9] = localFPa * Math.Cos(eprExt.ResultAngle);

                    rd.Horiz[11] = fPqDL * Math.Cos(eprExt.ResultAngle);

                    rd.Horiz[30] = fPqDL2 * Math.Cos(eprExt.ResultAngle);

                    // Slots 10 and 25 are set again by the Boussinesq checks below, which decide
                    // their final values.
                    rd.Horiz[10] = fPqLL * Math.Cos(eprExt.ResultAngle);

                    rd.Horiz[25] = fPqLL2 * Math.Cos(eprExt.ResultAngle);

                    rd.Horiz[19] = fPaSUniform * Math.Cos(eprExt.ResultAngle);

                    rd.Horiz[32] = eprExt.FPaC * Math.Cos(eprExt.ResultAngle);

                    if (!WallStructureRef.Geometry.LiveLoadBoussinesq)
                        rd.Horiz[10] = fPqLL * Math.Cos(eprExt.ResultAngle);
                    else
                        rd.Horiz[10] = fPqLL;

                    if (!WallStructureRef.Geometry.LiveLoad2Boussinesq)
                        rd.Horiz[25] = fPqLL2 * Math.Cos(eprExt.ResultAngle);
                    else
                        rd.Horiz[25] = fPqLL2;
                }
                else
                {
                    // The slots keep the redistributed values even though the net total is not
                    // positive. The seismic slots 16 and 17 collapse to 0.1 when positive and to 0
                    // otherwise.
                    rd.Horiz[9] = localFPa * Math.Cos(eprExt.ResultAngle);
                    rd.Horiz[11] = fPqDL * Math.Cos(eprExt.ResultAngle);
                    rd.Horiz[30] = fPqDL2 * Math.Cos(eprExt.ResultAngle);
                    rd.Horiz[10] = fPqLL * Math.Cos(eprExt.ResultAngle);
                    rd.Horiz[25] = fPqLL2 * Math.Cos(eprExt.ResultAngle);
                    rd.Horiz[19] = fPaSUniform * Math.Cos(eprExt.ResultAngle);
                    rd.Horiz[32] = eprExt.FPaC * Math.Cos(eprExt.ResultAngle);

                    rd.Horiz[16] = rd.Horiz[16] > 0 ? 0.1 : 0.0;
                    rd.Horiz[17] = rd.Horiz[17] > 0 ? 0.1 : 0.0;
                }
            }

            if (GlobalVar.Preferences.PassiveDepth)
            {
                // embed is the height above the embedment. For example, Ht 3.0 and Embed 0.6 give
                // 2.4. With DesignHt 3.0 and DepthForPassive 0.3, depth_for_passive = 0.6 − 0.3 =
                // 0.3, so passive resistance is computed.
                double embed = WallStructureRef.Geometry.Ht - WallStructureRef.Geometry.Embed;
                double depth_for_passive = (WallStructureRef.Geometry.DesignHt - embed) -
                                           GlobalVar.Preferences.DepthForPassive;
                rd.LenY[24] = depth_for_passive / 3d;
                if (WallStructureRef.Geometry.DesignHt > embed && depth_for_passive >= 0)
                {
                    rd.Horiz[24] = eprExt.CalcPpWall(WallStructureRef, true);
                }
                else
                {
                    // Passive resistance is zero when the design height does not reach below the
                    // embedment line or the ignored depth exceeds the embedment.
                    rd.Horiz[24] = 0;
                }
            }
            else
            {
                rd.Horiz[24] = 0;
            }

            // The lever arm set above is overwritten here with DepthForPassive / 3.
            rd.LenX[24] = 0;
            // CalcLengths also writes LenY[24], using (Embed − DepthForPassive) / 3, so whichever
            // method runs last sets the arm.
            rd.LenY[24] = GlobalVar.Preferences.DepthForPassive / 3d;


            // Water on backside of wall
            rd.Horiz[21] = 0d;
            // Slot 22 is set only with water above the base. Otherwise it keeps the zero from the
            // reset.
            if (Routines.Routines.CheckForWaterAboveBase(WallStructureRef))
            {
                rd.Horiz[22] = eprExt.FPwd + eprExt.FPwr;
            }

            // These writes go through WallStructureRef.ResultData and ExternalEP rather than the
            // rd and eprExt fetched above. Slot 17 ends at zero here, replacing the FPidl
            // component set earlier.
            if (WallStructureRef.Seismic.SeismicOn)
            {
                WallStructureRef.ResultData.Horiz[12] = WallStructureRef.ExternalEP.FPif;
                WallStructureRef.ResultData.Horiz[13] = WallStructureRef.ExternalEP.FPir;
                WallStructureRef.ResultData.Horiz[14] = WallStructureRef.ExternalEP.FPis;
                WallStructureRef.ResultData.Horiz[15] = WallStructureRef.ExternalEP.FPib;
                WallStructureRef.ResultData.Horiz[17] = 0;
            }
        }

        /// <summary>
        /// Returns the height at which the combined water thrust acts, as a thrust-weighted average
        /// of each part's own arm.
        /// </summary>
        public virtual double CalcEquivalentHt()
        {
            double equiv_ht = 0;
            double depth;

            EarthPressure eprExt = Routines.Routines.GetEarthPressureExternal(WallStructureRef);
            double fPaw1 = eprExt.FPaw1;
            double fPaw2 = eprExt.FPaw2;
            double fPaw3 = eprExt.FPaw3;

            // The water depth is read through Section.WallStructure's GeoPts, not
            // WallStructureRef's.
            depth = WallStructureRef.Geometry.Ht -
                    (double)Section.WallStructure.GeoPts.W_ElevBack.Y;
            double local_depth = depth;
            // The depth is clamped to the range 0 to DesignHt, so water above the top or below the
            // base does not stretch the arms.
            if (depth <= 0)
            {
                local_depth = 0;
            }
            else if (depth >= WallStructureRef.Geometry.DesignHt)
            {
                local_depth = WallStructureRef.Geometry.DesignHt;
            }

            // local_desHt and designHtWater are equal: both are the design height above the water
            // depth.
            double local_desHt = WallStructureRef.Geometry.DesignHt - local_depth;
            double designHtWater = WallStructureRef.Geometry.DesignHt - local_depth;

            // The sum equals 2 × DesignHt − local_depth, so it is positive whenever DesignHt is
            // positive. Otherwise the method returns 0.
            if ((local_depth + local_desHt + designHtWater) > 0)
            {
                // With no water thrust the arm is a third of the depth. Otherwise, for example,
                // DesignHt 3, depth 1.8 and thrusts 10, 4, 2 give (10 × 1.8 + 4 × 0.6 + 2 × 0.4) /
                // 16 = 1.325.
                if ((fPaw1 + fPaw2 + fPaw3) <= 0)
                    equiv_ht = local_depth / 3;
                else
                    equiv_ht =
                        (fPaw1 * (local_desHt + local_depth / 3) + fPaw2 * local_desHt / 2 + fPaw3 * designHtWater / 3)
                        / (fPaw1 + fPaw2 + fPaw3);
            }

            return equiv_ht;
        }

        /// <summary>
        /// Sets the lever arms in rd.LenX and rd.LenY. The internal arms always come from
        /// CalcInternalLengthsGravity. The external arms come from one of three helpers, chosen by
        /// height, TopDesignCheck and the leveling-pad state.
        /// </summary>
        public virtual void CalcLengths()
        {
            int zeropt = GetZeroPoint(WallStructureRef.Geometry.DesignHt);

            EarthPressure eprExt = Routines.Routines.GetEarthPressureExternal(WallStructureRef);

            Results rd = Routines.Routines.GetResultsData(WallStructureRef);

            CalcInternalLengthsGravity(rd, WallStructureRef, zeropt);

            // GTE compares the wall height with the design height. Full-height or top checks use
            // the external-force arms. Partial heights go to the pad-base helper or the
            // leveling-pad-top helper.
            if (Routines.Routines.GTE(WallStructureRef.Geometry.Ht, WallStructureRef.Geometry.DesignHt) || WallStructureRef.TopDesignCheck)
            {
                CalcLengthsForExternalForces(rd, WallStructureRef, zeropt);
            }
            else if (Routines.Routines.GetCalcLevelingPad(WallStructureRef))
            {
                CalcLengthsToBaseOfConcretePad(rd, WallStructureRef);
            }
            else
            {
                CalcExternalLengthsToTopOfLevelingPad(rd, WallStructureRef, zeropt);
            }


            // Slot 18 takes half the X distance between the pad's bottom back and bottom front
            // corners. For example, 1.0 and 0.1 give 0.45.
            rd.LenX[18] = (WallStructureRef.GeoPts.BottomBackLvlPd.X - WallStructureRef.GeoPts.BottomFrontLvlPd.X) / 2;
            rd.LenY[18] = 0;
            // Slots 19 and 20 copy slot 10's arms, so this must come after the helpers that set
            // slot 10.
            rd.LenX[19] = rd.LenX[10];
            rd.LenY[19] = rd.LenY[10];
            rd.LenX[20] = rd.LenX[10];
            rd.LenY[20] = rd.LenY[10];

            // The parapet weight acts at the parapet origin X plus half its width.
            rd.LenX[21] = WallStructureRef.GeoPts.P_Origin.X + WallStructureRef.Geometry.ParapetWallWidth / 2d;
            rd.LenY[21] = WallStructureRef.GeoPts.P_Origin.Y;

            // For example, Embed 0.6 and DepthForPassive 0.3 give an arm of 0.1. The arm is 0 when
            // the ignored depth is at least the embedment.
            rd.LenX[24] = 0;
            rd.LenY[24] = GlobalVar.Preferences.DepthForPassive < WallStructureRef.Geometry.Embed
                ? (WallStructureRef.Geometry.Embed - GlobalVar.Preferences.DepthForPassive) / 3
                : 0;

            // Without water, slot 22 has zero arms.
            if (WallStructureRef.Geometry.Water)
            {
                CalcLengthsWithWater(rd, WallStructureRef, zeropt);
            }
            else
            {
                rd.LenX[22] = 0;
                rd.LenY[22] = 0;
            }
        }

        /// <summary>
        /// The designHt argument is not used. The zero point is always the base index.
        /// </summary>
        private int GetZeroPoint(double designHt)
        {
            return Routines.Routines.GetBaseIndex(WallStructureRef);
        }
    }
}
