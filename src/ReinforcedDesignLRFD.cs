/*
 * Runs a reinforced segmental-wall design for one section. It makes the section's wall structure
 * the only entry, sets a maximum reinforcement spacing in whole block courses, loads the available
 * grids, and then runs a fixed chain of checks in one of two modes. A new calculation sizes a
 * minimum length and lays the grids out. A recalculation keeps the lengths already on the layers.
 * CalcReactions is the shared step: CalcGeometry places the calculation points, then
 * CalcEarthForces fills the earth-pressure parameters, then weights, forces and moments are
 * summed. The structure's seismic flag is switched off around several steps and must be put back
 * afterwards.
 */
using System;
using CydaZo.Routines;
using System.Collections.Generic;
using System.Windows.Forms;



namespace CydaZo
{
    public partial class ReinforcedDesignLRFD : ReinforcedDesign
    {

        private GravityAASHTOLRFDDesign GravityAASHTOLRFDDesign { get; set; }

        /// <summary>
        /// Hands the section to the base design and sets its design method to NCMA_09_3rd_Ed, the
        /// value the first branch of SetMinimumReinforcementLength tests.
        /// </summary>
        public ReinforcedDesignLRFD(Section section)
            : base(section)
        {
            section.DesignMethod = TDesignMethod.NCMA_09_3rd_Ed; 
        }
        /// <summary>
        /// Makes the given structure the only entry in Section.WallStructures, clearing the list or
        /// creating it when null, and resets each row's origin from its blocks, so each row needs
        /// at least one block.
        /// </summary>
        private void ReBuildOldFiles(WallStructure source)
        {
            if (Section.WallStructures != null)
            {
                this.Section.WallStructures.Clear();
            }
            else
            {
                Section.WallStructures = new List<WallStructure>();
            }
            foreach (Row row in source.WallRows)
            {
                row.CopyRow(row);
                // A row's BlockOrigin is taken from its first block, so later geometry reads row
                // origins that agree with the block data.
                row.BlockOrigin = row.Blocks[0].BlockOrigin;
            }
            Section.WallStructures.Add(source);
        }
        /// <summary>
        /// Returns false only when a recalculation finds no reinforcing layers; a new calculation
        /// with no layers throws instead. Both modes end with the same final reaction pass and
        /// summations.
        /// </summary>
        public override Boolean Calculate(TCalcMode calcMode, List<Reinforcing> reinforcing)
        {
            this.ReBuildOldFiles(this.WallStructure);
            Double blockDepth, BlockHeight;
            // A first row under 0.2 high triggers a refresh of block data. Each available block is
            // copied from the entry FindBlock locates by vendor and long name; a negative index
            // means not found, which is reported and skipped.
            if (this.WallStructure.WallRows[0].Height_M < 0.2)
            {
                foreach (WallBlocks block in GlobalVar.AllBlocksAvailable)
                {
                    int Index = Routines.Routines.FindBlock(GlobalVar.BlockVendor.CompanyName, block.LongName);
                    if (Index < 0)
                    {
                        MessageBox.Show("Unit " + block.LongName + " not found.");
                        continue;
                    }
                    block.Copy(GlobalVar.AllBlocksAvailable[Index]);
                }
            }
            // Block depth and height are read here and used below to snap the spacing to whole
            // courses.
            blockDepth = Routines.Routines.GetBlockDepth();
            BlockHeight = Routines.Routines.GetBlockHeight();

            if (WallStructure.Geometry.OverrideSpacing)
            {
                // With the spacing overridden, the maximum grid spacing is rounded to the nearest
                // whole number of courses with no cap, e.g. 0.6 / 0.2 = 3 courses, so 0.6.
                this.WMaxSpacing = Math.Round(WallStructure.Geometry.MaxGridSpacing / BlockHeight,0) * BlockHeight;
            }
            else
            {
                // When twice the block depth is above the fixed limit Util.ft_mt(2.0 + 8.0 / 12),
                // the spacing is that limit in whole courses. If the limit over the block height
                // is 3.6, it rounds to 4 courses; when 4 courses exceed the limit, 3 are used.
                if (2 * blockDepth > Util.ft_mt(2.0 + 8.0 / 12))
                {
                    int n = (int)Math.Round(Util.ft_mt(2.0 + 8.0 / 12) / BlockHeight, 0);
                    this.WMaxSpacing = n * BlockHeight;
                    if (this.WMaxSpacing > Util.ft_mt(2.0 + 8.0 / 12))
                    {
                        this.WMaxSpacing = (n - 1) * BlockHeight;
                    }
                }
                else
                {
                    // Otherwise twice the block depth is rounded to whole courses, e.g. depth 0.3
                    // and height 0.2 give 0.6 / 0.2 = 3 courses, so 0.6.
                    this.WMaxSpacing = (int)Math.Round(2 * blockDepth / BlockHeight, 0) * BlockHeight;
                }
                // The spacing is then capped by the geometry's maximum. With a maximum of 0.55 and
                // a height of 0.2, 2.75 rounds to 3 courses (0.6). That is over 0.55 with n above
                // 1, so 2 courses (0.4) are used. A maximum of 0.05 rounds to 0 courses and is
                // raised to one course.
                if (this.WMaxSpacing > WallStructure.Geometry.MaxGridSpacing)
                {
                    int n = (int)Math.Round(WallStructure.Geometry.MaxGridSpacing / BlockHeight, 0);
                    this.WMaxSpacing = n * BlockHeight;
                    if (Math.Round(this.WMaxSpacing, 2) > WallStructure.Geometry.MaxGridSpacing && n > 1)
                    {
                        this.WMaxSpacing = (n - 1) * BlockHeight;
                    }
                    if (this.WMaxSpacing < BlockHeight) this.WMaxSpacing = BlockHeight;
                }
                // For one vendor name the spacing becomes exactly four courses whenever four
                // courses fit under the maximum grid spacing, replacing the value found above even
                // when that value was smaller.
                if (GlobalVar.BlockVendor.CompanyName == "Envirolok")
                {
                    if (4 * BlockHeight < WallStructure.Geometry.MaxGridSpacing)
                    {
                        this.WMaxSpacing = 4 * BlockHeight;
                    }
                }
            }

            CalcInitialize(Section,WallStructure);
            // Each grid is copied into the slot for its type and gets the geometry's Rc; a later
            // grid of the same type replaces an earlier one. The intermediate flag is tested
            // separately, so one grid can fill both a typed slot and IntermGrid.
            foreach (Reinforcing grid in GlobalVar.GridsAvailable)
            {
                switch (grid.Reintype)
                {
                    case TReinTypes.rfprimary:
                        PrimGrid = new Reinforcing(grid)
                        {
                            Rc = this.WallStructure.Geometry.Rc
                        };
                        Section.PrimaryGrid = grid.Name;
                        break;
                    case TReinTypes.rfsecondary:
                        SecGrid = new Reinforcing(grid)
                        {
                            Rc = this.WallStructure.Geometry.Rc
                        };
                        Section.SecondaryGrid = grid.Name;
                        break;
                    case TReinTypes.rfthird:
                        ThirdGrid = new Reinforcing(grid)
                        {
                            Rc = this.WallStructure.Geometry.Rc
                        };
                        Section.ThirdGrid = grid.Name;
                        break;
                }
                if (grid.Intermediate)
                {
                    IntermGrid = new Reinforcing(grid)
                    {
                        Rc = this.WallStructure.Geometry.Rc
                    };
                }
            }

            CalcCenterOfMassBlock();
            if (calcMode == TCalcMode.cmNewCalc)
            {
                // INITIAL CALC section down
                WallStructure.ResultData.FreinLength = SetMinimumReinforcementLength(WallStructure);
                // A positive fixed length replaces the computed minimum as the trial length.
                if (WallStructure.Geometry.FixedLen > 0)
                {
                    WallStructure.ResultData.FreinLength = WallStructure.Geometry.FixedLen;
                }
                // Seismic loading is switched off for the layout, reaction and first pullout pass,
                // restored only for the sliding-length check, then switched off again; every path
                // below, a thrown exception included, puts the saved value back.
                bool savedSeismic = WallStructure.Seismic.SeismicOn;
                WallStructure.Seismic.SeismicOn = false;
                try
                {
                    // Base shear, sliding length and the grid layout come first; the layout must
                    // leave at least one layer, or the exception below ends the pass, with the
                    // finally block still restoring the seismic flag.
                    GetBaseShear();
                    SetSlidingLength();
                    SetGeogridLayout();

                    if (WallStructure.Reinforcing.Count == 0)
                    {
                        throw new Exception("No Reinforcing has been calculated");
                    }

                    // A quarter of the last layer's Origin.Y goes to CalcGridPressure with the
                    // saved seismic flag, and the result is scaled by half that Origin.Y. For an
                    // Origin.Y of 0.8, the pressure is found at 0.2 and multiplied by 0.4.
                    double underGeoGrids = WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Origin.Y / 4f;
                    WallStructure.ResultData.BaseGridReduction = CalcGridPressure(underGeoGrids, savedSeismic) * (WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Origin.Y / 2f);

                    // The first reaction and pullout pass uses the trial length. Sliding
                    // reinforcement is then checked with the user's seismic setting, and the
                    // remaining checks use the length now on the last layer.
                    CalcReactions(0, WallStructure.ResultData.FreinLength);
                    CalcPullout(WallStructure);
                    WallStructure.Seismic.SeismicOn = savedSeismic;
                    CalcSlidingRein();
                    WallStructure.Seismic.SeismicOn = false;
                    CalcReactions(0, WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Lngth);
                    CalcPullout(WallStructure);
                    CalcSliding();
                    CalcOverturning();
                    CalcEccentricity();
                    CalcBearing(WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Lngth);
                    CalcShear();
                    CalcBending();
                }
                finally
                {
                    WallStructure.Seismic.SeismicOn = savedSeismic;
                }
                // Once the seismic flag is restored, the sliding length is set again. Any layer
                // shorter than the trial length is raised to it, e.g. a layer of 2.4 with a trial
                // length of 2.8 becomes 2.8.
                SetSlidingLength();
                foreach (Reinforcing layer in WallStructure.Reinforcing)
                {
                    if (layer.Lngth < WallStructure.ResultData.FreinLength)
                    {
                        layer.Lngth = WallStructure.ResultData.FreinLength;
                    }
                }
            }
            else
            {
                // RECALC
                if (WallStructure.Geometry.FixedLen > 0)
                {
                    WallStructure.ResultData.FreinLength =
                        WallStructure.Geometry.FixedLen;
                }
                double underGeoGrids;
                // Only the first layer's length is tested. When it is zero, every layer gets MinLh
                // × Ht, plus the last row's length rounded to one decimal when the O7HDepth
                // preference is on. MinLh 0.7 and Ht 5 give 3.5, or 3.8 with a last row of 0.3. No
                // increment rounding is applied here.
                if (WallStructure.Reinforcing.Count > 0 &&
                    WallStructure.Reinforcing[0].Lngth == 0)
                {
                    MessageBox.Show(
                        "Reinforcing lengths zero, defaulting to minLength");
                    Double tot = 0.0;
                    foreach (Reinforcing layer in WallStructure.Reinforcing)
                    {
                        if (GlobalVar.Preferences.O7HDepth)
                        {
                            tot = Math.Round(
                                WallStructure.Geometry.MinLh *
                                WallStructure.Geometry.Ht +
                                WallStructure.WallRows[WallStructure.WallRows.Count - 1]
                                                    .Length,
                                1);
                        }
                        else
                        {
                            tot = WallStructure.Geometry.MinLh *
                                      WallStructure.Geometry.Ht;
                        }

                        layer.Lngth = tot;
                    }
                }

                // A recalculation cannot proceed without layers, so it reports this and returns
                // false before any layer is indexed.
                if (WallStructure.Reinforcing.Count == 0)
                {
                    MessageBox.Show("no reinforcing, aborting calc.");
                    return false;
                }
                // In this mode the trial length is always the length of the last layer.
                WallStructure.ResultData.FreinLength =
                    WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1]
                                             .Lngth;
                // Reactions and sliding reinforcement run before the layout, and the base grid
                // reduction here follows the current seismic flag. Reactions are then recomputed
                // at the same length for the sliding and overturning checks.
                CalcReactions(0.0, WallStructure.ResultData.FreinLength);
                CalcSlidingRein();
                SetGeogridLayout();
                underGeoGrids = WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Origin.Y / 4f;
                WallStructure.ResultData.BaseGridReduction = CalcGridPressure(underGeoGrids, WallStructure.Seismic.SeismicOn) * (WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Origin.Y / 2f);
                CalcReactions(0.0,
                                   WallStructure.ResultData.FreinLength);
                if (WallStructure.Seismic.SeismicOn)
                {
                    CalcSeismicExt();
                    CalcSeismicInt();
                    CalcSeismicTension();
                }
                GetBaseShear();
                CalcSliding();
                CalcOverturning();

                // With seismic on, one pullout pass runs at a non-seismic reaction state. The flag
                // is put back, and pullout runs again on that stored state, so pullout is
                // evaluated twice in this case.
                if (WallStructure.Seismic.SeismicOn)
                {
                    bool savedSeismic = WallStructure.Seismic.SeismicOn;
                    WallStructure.Seismic.SeismicOn = false;
                    CalcReactions(0.0,
                                        WallStructure.ResultData.FreinLength);
                    CalcPullout(WallStructure);
                    WallStructure.Seismic.SeismicOn = savedSeismic;

                }
                CalcPullout(WallStructure);
                CalcEccentricity();
                CalcBearing(WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1]
                                                          .Lngth);
                CalcShear();
                CalcBending();
            }
            // Both branches compute the final reactions at the trial length; with seismic on, the
            // flag is off for that pass and is then restored.
            if (WallStructure.Seismic.SeismicOn)
            {
                bool savedSeismic = WallStructure.Seismic.SeismicOn;
                WallStructure.Seismic.SeismicOn = false;
                CalcReactions(0.0, WallStructure.ResultData.FreinLength);
                WallStructure.Seismic.SeismicOn = savedSeismic;
            }
            else
            {
                CalcReactions(0.0, WallStructure.ResultData.FreinLength);
            }

            // Repeats the weight, force, length and moment steps and their sums in the order
            // CalcReactions uses, leaving out geometry, earth pressure and seismic Pa.
            CalcWeights();
            CalcVerticals();
            CalcHorizontals();
            CalcLengths();
            CalcLengthsCenter();
            CalcMoments();
            CalcMomentsCenter();
            SumForces();
            SumMoments();
            SumMomentsCenter();
            return true;
        }
        /// <summary>
        /// Returns the smallest reinforcement length on the Increment grid that satisfies both
        /// MinLh × Ht and MinLen. Only the NCMA_09_3rd_Ed method rounds to the nearest increment;
        /// other methods use counting loops.
        /// </summary>
        public double SetMinimumReinforcementLength(WallStructure wallStructure)
        {
            double Frein = default(double), tot;
            int increments = 0;
            
            if (Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
            {
                // With the NCMA method, MinLen wins unless it is below MinLh × Ht. For 2.8 with an
                // increment of 0.3, 9.33 rounds to 9 (2.7). That is below 2.8, so one increment is
                // added, giving 3.0; 2.87 rounds straight to 10 × 0.3 = 3.0.
                if (wallStructure.Geometry.MinLen < wallStructure.Geometry.MinLh * wallStructure.Geometry.Ht)
                {
                    // is for rounding up to next largest batch.
                    Frein = Math.Round(wallStructure.Geometry.MinLh * wallStructure.Geometry.Ht / wallStructure.Geometry.Increment) * wallStructure.Geometry.Increment;
                    if (Frein < wallStructure.Geometry.MinLh * wallStructure.Geometry.Ht)
                        Frein += wallStructure.Geometry.Increment;
                }
                else
                    Frein = wallStructure.Geometry.MinLen;
            }
            else
            {
                // For other methods the count of increments is rounded, and one more is added
                // whenever MinLh × Ht is not an exact multiple. So 2.8 / 0.3 gives 9 + 1 = 10
                // (3.0), while 2.87 gives 10 + 1 = 11 (3.3).
                increments = (int)Math.Round(wallStructure.Geometry.MinLh * wallStructure.Geometry.Ht / wallStructure.Geometry.Increment);
                tot = 0;
                if (GlobalVar.Preferences.O7HDepth)
                {

                    // With O7HDepth on, the last row's length is added on top of the increment
                    // total.
                    if (wallStructure.Geometry.MinLh * wallStructure.Geometry.Ht % wallStructure.Geometry.Increment > 0)
                        tot = (increments + 1) * wallStructure.Geometry.Increment + wallStructure.WallRows[wallStructure.WallRows.Count - 1].Length;
                    else
                        tot = increments * wallStructure.Geometry.Increment + wallStructure.WallRows[wallStructure.WallRows.Count - 1].Length;
                }
                else
                {
                    if ((wallStructure.Geometry.MinLh * wallStructure.Geometry.Ht) % wallStructure.Geometry.Increment > 0)
                        tot = (increments + 1) * wallStructure.Geometry.Increment;
                    else
                        tot = increments * wallStructure.Geometry.Increment;

                }
                if (Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
                {
                    tot = (int)(tot / wallStructure.Geometry.Increment) * wallStructure.Geometry.Increment;
                }
                // The total is rounded to one decimal. The two loops then add increments until it
                // covers MinLh × Ht and then MinLen, and Frein follows each step.
                tot = Math.Round(tot, 1);
                Frein = tot;
                while (wallStructure.Geometry.MinLh * wallStructure.Geometry.Ht > tot)
                {
                    tot += wallStructure.Geometry.Increment;
                    Frein = tot;
                }
                while (wallStructure.Geometry.MinLen > tot)
                {
                    tot += wallStructure.Geometry.Increment;
                    Frein = tot;
                }
            }
            return Frein;
        }
        /// <summary>
        /// Geometry must come first: CalcEarthForces reads CalcSlopeInt and SlopeOff, which
        /// CalcGeometry sets. External seismic Pa is refreshed after the horizontal forces and
        /// before the lever lengths and moments.
        /// </summary>
        public override void CalcReactions(double height, double length)
        {
            CalcGeometry(height, length);
            CalcEarthForces(height);
            CalcWeights();
            CalcVerticals();
            CalcHorizontals();
            WallStructure.ExternalEP.CalcSeismicPa();
            CalcLengths();
            CalcLengthsCenter();
            CalcMoments();
            CalcMomentsCenter();
            SumForces();
            SumMoments();
            SumMomentsCenter();
        }
        /// <summary>
        /// Runs the base geometry first, then moves the grade top out past a tilted front row and
        /// places the reinforcement end, slope intercept, local heights and back vertical used by
        /// the earth-force and moment steps.
        /// </summary>
        public override void CalcGeometry(double localHt, double length)
        {
            base.CalcGeometry(localHt, length);
            EarthPressure earthPressure = Routines.Routines.GetEarthPressureExternal(WallStructure);
            double Reinlength = length;

            double len1 = -1.0;
            // With at least two rows of equal length, GradeTop.X moves to the end of the first
            // row, or else the second, when that row reaches past it. The new X is length ×
            // cos(tilt) + origin X, plus the first row's height × tan(tilt) when tilted; with no
            // tilt, a length of 1.0 gives origin X + 1.0.
            if (WallStructure.WallRows.Count > 1)
            {
                if (WallStructure.WallRows[0].Length ==
                    WallStructure.WallRows[1].Length)
                {
                    if (WallStructure.WallRows[0].Length +
                        WallStructure.WallRows[0].BlockOrigin.X >
                        WallStructure.GeoPts.GradeTop.X)
                    {
                        WallStructure.GeoPts.GradeTop.X =
                            (float)
                            (WallStructure.WallRows[0].Length *
                             Math.Cos(WallStructure.Geometry.Tilt) +
                             WallStructure.WallRows[0].BlockOrigin.X);
                        if (WallStructure.Geometry.Tilt > 0.0)
                        {
                            WallStructure.GeoPts.GradeTop.X +=
                                (float)
                                (WallStructure.WallRows[0].Height_M *
                                 Math.Tan(WallStructure.Geometry.Tilt));
                        }
                    } 
                    else if (WallStructure.WallRows[1].Length + WallStructure.WallRows[1].BlockOrigin.X >
                              WallStructure.GeoPts.GradeTop.X)
                    {
                        WallStructure.GeoPts.GradeTop.X =
                            (float)
                            (WallStructure.WallRows[1].Length *
                             Math.Cos(WallStructure.Geometry.Tilt) +
                             WallStructure.WallRows[1].BlockOrigin.X);
                        if (WallStructure.Geometry.Tilt > 0.0)
                        {
                            WallStructure.GeoPts.GradeTop.X +=
                                (float)
                                (WallStructure.WallRows[0].Height_M *
                                 Math.Tan(WallStructure.Geometry.Tilt));
                        }
                    }
                }
            }

            double blockHeight;
            blockHeight = Routines.Routines.GetBlockHeight();
            // len1 is the second row's length, or the first row's when there is only one row.
            if (WallStructure.WallRows.Count > 1)
            {
                len1 = WallStructure.WallRows[1].Length;
            } 
            else
            {
                len1 = WallStructure.WallRows[0].Length;
            }

            double slopeTangent = Math.Tan(WallStructure.Geometry.SlopeAngle);
            // The calculation frame starts at the back of the wall bottom. The real reinforcement
            // end is measured from the front bottom, and the top end sits len1 back from the front
            // of the grade top.
            WallStructure.GeoPts.CalcBottomFront.X = WallStructure.GeoPts.BottomBack.X;
            WallStructure.GeoPts.CalcBottomFront.Y = WallStructure.GeoPts.BottomBack.Y;
            WallStructure.GeoPts.ReinEndBottom.X =
                (float)(WallStructure.GeoPts.BottomFront.X + Reinlength);
            WallStructure.GeoPts.ReinEndBottom.Y = WallStructure.GeoPts.BottomBack.Y;
            WallStructure.GeoPts.ReinEndTop.X =
                (float)
                (WallStructure.GeoPts.GradeTopFront.X + Reinlength - len1);
            WallStructure.GeoPts.ReinEndTop.Y = WallStructure.GeoPts.GradeTop.Y;
            // The calculation end point is never shorter than len1, e.g. a length of 0.2 with len1
            // 0.3 gives 0.3. Its top point leans out by tan(face angle) × Ht.
            WallStructure.GeoPts.CalcReinEndBottom.X = (float) Reinlength; 
            if (WallStructure.GeoPts.CalcReinEndBottom.X < (float)len1)
            {
                WallStructure.GeoPts.CalcReinEndBottom.X = (float)len1;
            }
            WallStructure.GeoPts.CalcReinEndBottom.Y = WallStructure.GeoPts.CalcBottomFront.Y;
            WallStructure.GeoPts.CalcReinEndTop.X =
                (float)
                (WallStructure.GeoPts.CalcReinEndBottom.X +
                  Math.Tan(WallStructure.ExternalEP.
                                                           FFaceAngle) *
                 WallStructure.Geometry.Ht);
            WallStructure.GeoPts.CalcReinEndTop.Y = WallStructure.GeoPts.ReinEndTop.Y;
            double faceAngle = earthPressure.FFaceAngle;




            // For AASHTO or LRFD designs with a batter under 10°, the slope intercept is found
            // along a vertical line (π/2); steeper batters and other design types use π/2 minus
            // the face angle.
            if (Section.DesignType == TDesign.AASHTO || Section.DesignType == TDesign.LRFD )
            {
                if (this.WallStructure.Geometry.Batter < Util.Radians(10.0))
                {
                    WallStructure.GeoPts.CalcSlopeInt = earthPressure.FindSlopeIntercept(WallStructure,
                                                         Math.PI/2,
                                                         true);
                }
                else
                {
                    WallStructure.GeoPts.CalcSlopeInt = earthPressure.FindSlopeIntercept(WallStructure,
                                                  Math.PI / 2 - faceAngle,
                                                  true);
                }
            }
            else
            {
                WallStructure.GeoPts.CalcSlopeInt = earthPressure.FindSlopeIntercept(WallStructure,
                                                 Math.PI/2 - faceAngle,
                                                 true);
            }
            // Gravity walls take the external local height from SlopeInt.Y plus sin(tilt) × the
            // last row's length. Otherwise the internal height is Ht − localHt (5 − 0 = 5 at the
            // base), and the external height runs from the bottom back up to CalcSlopeInt.
            if (GlobalVar.Gravity)
            {
                earthPressure.FLocalHeight = WallStructure.GeoPts.SlopeInt.Y + Math.Sin(WallStructure.Geometry.Tilt) * WallStructure.WallRows[WallStructure.WallRows.Count - 1].Length;
            }
            else
            {
                WallStructure.InternalEP.FLocalHeight = WallStructure.Geometry.Ht - localHt;
                earthPressure.FLocalHeight = WallStructure.GeoPts.CalcSlopeInt.Y -
                                             WallStructure.GeoPts.BottomBack.Y;
            }
            // The back vertical stands at the reinforcement end. If the slope runs past the top
            // end, its height comes from the slope line, e.g. (4 − 1) × 0.5 + 5 = 6.5; otherwise
            // SlopeOff.Y is used.
            WallStructure.GeoPts.CalcVertBack.X = WallStructure.GeoPts.ReinEndBottom.X;
            if (WallStructure.GeoPts.SlopeOff.X > WallStructure.GeoPts.ReinEndTop.X)
            {
                WallStructure.GeoPts.CalcVertBack.Y =
                    (float)
                    ((WallStructure.GeoPts.ReinEndBottom.X - WallStructure.GeoPts.SlopeToe.X) *
                      slopeTangent + WallStructure.GeoPts.GradeTop.Y);
            }
            else
            {
                WallStructure.GeoPts.CalcVertBack.Y = WallStructure.GeoPts.SlopeOff.Y;
            }
        }
        /// <summary>
        /// Fills the external and internal earth-pressure inputs from the two soils, then computes
        /// both pressures. At the base height it also finds the failure-plane lines. The submerged
        /// weight is GammaSat − GammaWater, e.g. 20 − 9.81 = 10.19.
        /// </summary>
        public override void CalcEarthForces(double localHt)
        {
            WallStructure.ExternalEP.FPhi = WallStructure.ExternalSoil.Phi;
            WallStructure.ExternalEP.FCoh = WallStructure.ExternalSoil.Coh;
            WallStructure.ExternalEP.FGamma = WallStructure.ExternalSoil.Gamma;
            WallStructure.ExternalEP.FGammaSub = WallStructure.ExternalSoil.GammaSat - GlobalVar.GammaWater;
            WallStructure.ExternalEP.FFillType = WallStructure.ExternalSoil.FillTypes;

            // With NCMAVerticalForceBeta on, a flat slope gives zero external delta; otherwise
            // delta takes the slope angle found here. Only FDelta keeps this value, since
            // FSlopeAngle is assigned again below.
            if (Section.NCMAVerticalForceBeta)
            {
                if (WallStructure.Geometry.SlopeAngle == 0.0)
                {
                    WallStructure.ExternalEP.FDelta = 0.0f;
                }
                else
                {
                    double fillPhi = WallStructure.ExternalEP.FFaceAngle + Math.PI / 2;
                    if (WallStructure.GeoPts.SlopeOff.X < (2 * WallStructure.GeoPts.CalcSlopeInt.Y))
                        WallStructure.ExternalEP.FSlopeAngle = Math.Atan((WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.CalcSlopeInt.Y) / (2 * WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcSlopeInt.X));
                    else
                        // AASHTO is infinte slope                        
                        WallStructure.ExternalEP.FSlopeAngle = WallStructure.Geometry.SlopeAngle;
                    WallStructure.ExternalEP.FDelta = WallStructure.ExternalEP.FSlopeAngle;
                }

            }
            else
            {
                // Otherwise delta is the Delta preference × phi when the preference is set, e.g.
                // 0.667 × 30° ≈ 20°, or phi itself.
                if (GlobalVar.Preferences.SpecDelta)
                {
                    WallStructure.ExternalEP.FDelta = GlobalVar.Preferences.Delta * WallStructure.ExternalSoil.Phi;
                }
                else
                {
                    WallStructure.ExternalEP.FDelta = WallStructure.ExternalSoil.Phi;
                }
            }

            WallStructure.InternalEP.FPhi = WallStructure.InternalSoil.Phi;
            WallStructure.InternalEP.FCoh = WallStructure.InternalSoil.Coh;
            WallStructure.InternalEP.FGamma = WallStructure.InternalSoil.Gamma;
            WallStructure.InternalEP.FGammaSub = WallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater;
            WallStructure.InternalEP.FFillType = WallStructure.InternalSoil.FillTypes;
            // Internal delta is always two thirds of the internal phi, e.g. 30° gives 20°.
            WallStructure.InternalEP.FDelta = 0.6666667f * WallStructure.InternalSoil.Phi;

            // The resultant angle is delta minus the face angle, floored at zero: delta 20° with
            // face 5° gives 15°, and with face 25° gives 0.
            if ((WallStructure.ExternalEP.FDelta - WallStructure.ExternalEP.FFaceAngle) > 0)
            {
                WallStructure.ExternalEP.ResultAngle = (WallStructure.ExternalEP.FDelta - WallStructure.ExternalEP.FFaceAngle);
            }
            else
            {
                WallStructure.ExternalEP.ResultAngle = 0;
            }

            if ((WallStructure.InternalEP.FDelta - WallStructure.InternalEP.FFaceAngle) > 0)
            {
                WallStructure.InternalEP.ResultAngle = (WallStructure.InternalEP.FDelta - WallStructure.InternalEP.FFaceAngle);
            }
            else
            {
                WallStructure.InternalEP.ResultAngle = 0;
            }

            // The internal slope is always the geometry slope. The external slope is zero when the
            // ground is flat or when the slope offset starts before the grade top.
            WallStructure.InternalEP.FSlopeAngle = WallStructure.Geometry.SlopeAngle;
            if (!(WallStructure.Geometry.SlopeAngle == 0.0))
            {
                if (WallStructure.GeoPts.SlopeOff.X < WallStructure.GeoPts.GradeTop.X)
                {
                    WallStructure.ExternalEP.FSlopeAngle = 0.0f;
                }
                else
                {
                    WallStructure.ExternalEP.FSlopeAngle = WallStructure.Geometry.SlopeAngle;
                }
            }
            else
            {
                WallStructure.ExternalEP.FSlopeAngle = 0.0f;
            }

            // Both pressures are computed only after every parameter above is assigned.
            WallStructure.ExternalEP.CalcEarthPressure(localHt);
            WallStructure.InternalEP.CalcEarthPressure(localHt);
            // Failure-plane lines are found only at the base (localHt 0). For non-gravity walls,
            // the AASHTO-family methods replace the internal line with one at 45° + phi/2, e.g.
            // 60° for phi 30°, while other methods keep FRho.
            if (localHt == 0)
            {
                WallStructure.GeoPts.FPLinesInt = WallStructure.InternalEP.FindSlopeIntercept(WallStructure, WallStructure.InternalEP.FRho, true);
                if (GlobalVar.Gravity)
                {
                    WallStructure.GeoPts.FPLinesExt = WallStructure.ExternalEP.FindSlopeIntercept(WallStructure, WallStructure.ExternalEP.FRho, false);
                }
                else
                {
                    if (Section.DesignMethod == TDesignMethod.AASHTO_LRFD || Section.DesignMethod == TDesignMethod.AASHTO_LRFD_2012 || Section.DesignMethod == TDesignMethod.AASHTO_2002 || Section.DesignMethod == TDesignMethod.CAN_CSA_S6 || Section.DesignMethod == TDesignMethod.SIMPLIFIED_STIFFNESS)
                    {
                        WallStructure.GeoPts.FPLinesInt = WallStructure.InternalEP.FindSlopeIntercept(WallStructure, ((Math.PI / 4) + (WallStructure.InternalSoil.Phi / 2)), true);
                    }
                    else
                    {
                        WallStructure.GeoPts.FPLinesInt = WallStructure.InternalEP.FindSlopeIntercept(WallStructure, WallStructure.InternalEP.FRho, true);
                    }
                    WallStructure.GeoPts.FPLinesExt = WallStructure.ExternalEP.FindSlopeIntercept(WallStructure, WallStructure.ExternalEP.FRho, false);
                }
            }
        }
    }
}
