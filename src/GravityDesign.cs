/*
 * Works out the quantities a gravity wall design needs: capstone heights from the global block
 * list, seismic coefficients, the angle of the back face of the block stack, and the external
 * earth pressure inputs (friction angle, cohesion, unit weights and wall friction delta).
 * CalcInitialize sets WallStructureRef, which the other methods read, links the section and
 * structure into the three earth pressure objects, and runs SetupSeismic when seismic loading is
 * on. CalcEarthForces fills the external EarthPressure in stages: soil properties first, then
 * delta, then the pressure itself, then the result angle, slope angle and failure plane lines.
 * GlobalVar (Gravity flag, BlocksAvailable, Preferences) is state shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using CydaZo.Routines;

namespace CydaZo
{
    /// <summary>
    /// GravityDesign represents a wall structure that uses physical weight to resist toppling.
    /// </summary>
    public partial class GravityDesign : WallDesign
    {
        /// <summary>
        /// Leaves GlobalVar.Gravity unchanged, unlike the section constructor below.
        /// </summary>
        public GravityDesign()
        {
        }

        public GravityDesign(Section section)
        : base(section)
        {
            // GlobalVar.Gravity is process-wide, so once any instance is built with a section,
            // CalcEarthForces in every instance takes its gravity branches for ResultAngle and the
            // failure plane lines.
            GlobalVar.Gravity = true;
        }

        ~GravityDesign()
        {
        }

        /// <summary>
        /// Gets the list of the heights for all capstone blocks.
        /// </summary>
        /// <returns>List of cap heights.</returns>
        public List<Double> GetCapHt()
        {
            // Each Blktype must be non-empty, because Substring(0, 1) throws on an empty string.
            // An empty BlocksAvailable gives an empty list.
            List<Double> capHtList = new List<double>(0);
            bool capStoneFound = false;
            foreach (WallBlocks block in GlobalVar.BlocksAvailable)
            {
                if (block.Blktype.Substring(0, 1) == "C")
                {
                    capHtList.Add(block.Height_M);
                    capStoneFound = true;
                }
            }

            // Fallback with no "C" block: the first block's height is taken whatever its type,
            // then each later "F" block overwrites it, so the last full-height block wins. For
            // example, types H (0.15), F (0.2), F (0.3) give [0.3].
            if (!capStoneFound)
            {
                foreach (WallBlocks block in GlobalVar.BlocksAvailable)
                {
                    if (capHtList.Count == 0)
                    {
                        capHtList.Add(block.Height_M);
                    }
                    else if (block.Blktype.Substring(0, 1) == "F")
                    {
                        // Use a full height block, ignore cut blocks.
                        capHtList[0] = block.Height_M;
                    }
                }
            }

            return capHtList;
        }

        /// <summary>
        /// Initializes the object based on the given section and wall structure.
        /// </summary>
        /// <param name="section">Section to be initialized.</param>
        /// <param name="wallStructure">Wall structure to be initialized.</param>
        public virtual void CalcInitialize(Section section, WallStructure wallStructure)
        {
            // Every earth pressure object must point at the same section and structure before
            // CalcEarthForces or SetFaceAngle read them.
            WallStructureRef = wallStructure;
            WallStructureRef.ExternalEP.Section = section;
            WallStructureRef.ExternalEP.WallStructure = wallStructure;
            WallStructureRef.ExternalEP_lvlpad.Section = section;
            WallStructureRef.ExternalEP_lvlpad.WallStructure = wallStructure;
            WallStructureRef.InternalEP.Section = section;
            WallStructureRef.InternalEP.WallStructure = wallStructure;
            // Resets the internal failure plane angles to zero so angles from an earlier structure
            // are not reused.
            WallStructureRef.InternalEP.FRho = 0.0;
            WallStructureRef.InternalEP.FRho_S = 0.0;
            if (WallStructureRef.Seismic.SeismicOn)
                SetupSeismic();
        }

        /// <summary>
        /// Seismic coefficients from the peak acceleration A: Am = (1.45 - A) A; kmax is Am for
        /// NCMA and AASHTO 2002 and A for the LRFD methods; the external kh is kmax reduced for
        /// the allowed displacement (CalcKhd), the internal kh is kmax.
        /// </summary>
        public virtual void SetupSeismic()
        {
            Seismic seismic = WallStructureRef.Seismic;
            double a = seismic.Acceleration;
            // Worked example: A = 0.3 gives Am = 1.15 * 0.3 = 0.345, so kmax is 0.345 under NCMA
            // or AASHTO 2002 and 0.3 under any other design method.
            seismic.SeismicAm = (1.45 - a) * a;
            bool lrfd = Section.DesignMethod != TDesignMethod.NCMA_09_3rd_Ed && Section.DesignMethod != TDesignMethod.AASHTO_2002;
            seismic.kmax = lrfd ? a : seismic.SeismicAm;
            // A zero or negative displacement skips the reduction, which also keeps CalcKhd from
            // dividing by zero.
            seismic.fKh_d = seismic.Displacement > 0 ? CalcKhd(WallStructureRef) : seismic.kmax;
            seismic.fKhext = seismic.fKh_d;
            seismic.fKhint = seismic.kmax;
        }

        /// <summary>
        /// Calculates seismic factor.
        /// </summary>
        /// <param name="wallStructure">Wall structure.</param>
        /// <returns>Seismic factor.</returns>
        public Double CalcKhd(WallStructure wallStructure)
        {
            // Example: kmax = 0.3 and Displacement = 1.2 give (0.25)^0.25 ≈ 0.707, so kh ≈ 0.74 *
            // 0.3 * 0.707 ≈ 0.157. Displacement must be positive.
            return 0.74 * wallStructure.Seismic.kmax * Math.Pow(wallStructure.Seismic.kmax / wallStructure.Seismic.Displacement, 0.25);
        }

        /// <summary>
        /// Sets the face angle based on the current method.
        /// </summary>
        /// <param name="method">Method used to calculate face angle.</param>
        /// <param name="levelingPad">True if leveling pad should be added.</param>
        /// <returns>The calculated face angle of the back of the block.</returns>
        public virtual double SetFaceAngle(string method, bool levelingPad)
        {
            // The result is in radians: Atan values and sums of batter and tilt.
            double result;
            bool capBlock = false;

            // An empty row list has no face to measure; the batter is returned.
            if (WallStructureRef.WallRows.Count == 0)
                return WallStructureRef.Geometry.Batter;

            // Row 0 is treated as the top row, and its first block decides whether a capstone is
            // present. Row 0 must have at least one block.
            if (WallStructureRef.WallRows[0].Blocks[0].Blktype.Substring(0, 1) == "C") //Is there a capstone in the model above grade
            {
                capBlock = true;
            }

            double topLength = 0.0;
            // With a capstone, the row under it gives the top length, so a narrow cap does not
            // change the comparison. A capstone-only wall falls back to row 0.
            if (capBlock)
                topLength = WallStructureRef.WallRows.Count > 1 ? WallStructureRef.WallRows[1].Length : WallStructureRef.WallRows[0].Length;
            else
                topLength = WallStructureRef.WallRows[0].Length;

            // A single row has no height to span, so only a positive tilt is returned and anything
            // else gives 0.
            if (WallStructureRef.WallRows.Count == 1)
                if (WallStructureRef.Geometry.Tilt > 0) return WallStructureRef.Geometry.Tilt;
                else return 0.0;
            else
            {
                int baseIndex = Routines.Routines.GetBaseIndex(WallStructureRef);
                double gradeTopX = WallStructureRef.GeoPts.GradeTop.X;
                double topOffset = Routines.Routines.TopOffset(WallStructureRef);
                double gradeTopY = WallStructureRef.GeoPts.GradeTop.Y - topOffset;
                // Design height at or above the wall height: the angle is measured down to the
                // bottom back of the wall or of the leveling pad.
                if (Routines.Routines.GTE(WallStructureRef.Geometry.DesignHt, WallStructureRef.Geometry.Ht))
                {
                    // When the bottom row is as long as the top row and there is no leveling pad,
                    // the back is parallel to the face, so batter plus tilt is used.
                    if (WallStructureRef.WallRows.Count > 1 && !Routines.Routines.GetCalcLevelingPad(WallStructureRef)
                        && Routines.Routines.EQ(WallStructureRef.WallRows[WallStructureRef.WallRows.Count - 1].Length, topLength))
                    {
                        result = WallStructureRef.Geometry.Batter + WallStructureRef.Geometry.Tilt;
                    }
                    else if (Routines.Routines.GetCalcLevelingPad(WallStructureRef))
                    {
                        if (GlobalVar.Preferences.ForcesToBaseOfConcretePad && WallStructureRef.Geometry.DesignHt > WallStructureRef.Geometry.Ht)
                        {
                            // Angle from vertical between the bottom back of the leveling pad and
                            // the top of grade. For example, dx = 0.3 over dy = 1.2 gives
                            // atan(0.25) ≈ 0.245 rad.
                            result = Math.Atan((WallStructureRef.GeoPts.GradeTop.X - WallStructureRef.GeoPts.BottomBackLvlPd.X) / (gradeTopY - WallStructureRef.GeoPts.BottomBackLvlPd.Y));
                        }
                        else
                        {
                            result =
                                Math.Atan((WallStructureRef.GeoPts.GradeTop.X - WallStructureRef.GeoPts.BottomBackLvlPd.X) /
                                          (gradeTopY - WallStructureRef.GeoPts.BottomBackLvlPd.Y));
                        }
                    }
                    else
                    {
                        // Without a pad, the vertical run is also reduced by gradeTopX * sin(tilt)
                        // before measuring down to the bottom back corner.
                        result =
                            Math.Atan((WallStructureRef.GeoPts.GradeTop.X - WallStructureRef.GeoPts.BottomBack.X) /
                                      (gradeTopY - (gradeTopX * Math.Sin(WallStructureRef.Geometry.Tilt)) - WallStructureRef.GeoPts.BottomBack.Y));
                    }

                }
                else
                {
                    // Design height below the wall height: a zero base index leaves only the tilt.
                    if (baseIndex == 0)
                    {
                        result = 0.0 + WallStructureRef.Geometry.Tilt;
                    }
                    else
                        if (WallStructureRef.WallRows.Count > 1 &&
                        (Routines.Routines.EQ(WallStructureRef.WallRows[WallStructureRef.WallRows.Count - 1].Length,
                                       WallStructureRef.WallRows[1].Length)))
                    {
                        // Equal lengths for the bottom row and row 1 mean a straight back, so the
                        // front geometry is reused.
                        result = WallStructureRef.Geometry.Batter + WallStructureRef.Geometry.Tilt;
                    }
                    else
                    {
                        // baseBackX is the back edge of the base row, block origin plus row length.
                        // The angle runs from that edge up to the top of grade over height.
                        double baseBackX = WallStructureRef.WallRows[baseIndex].Blocks[0].BlockOrigin.X + WallStructureRef.WallRows[baseIndex].Length;
                        double height = WallStructureRef.Geometry.DesignHt;
                        // For GravixUnit walls the top offset is taken off the height, matching
                        // the lowered gradeTopY.
                        if (Routines.Routines.GravixUnit(WallStructureRef))
                        {
                            height -= topOffset;
                        }

                        // Exact equality means the grade top lies directly over the base back
                        // edge, so batter plus tilt is used instead of an Atan of zero.
                        if (gradeTopX == baseBackX)
                            result = WallStructureRef.Geometry.Batter + WallStructureRef.Geometry.Tilt;
                        else
                            result = Math.Atan((WallStructureRef.GeoPts.GradeTop.X - baseBackX) / (height));
                    }
                }

                // With a vertical interface the angle is floored at 0, so a back leaning into the
                // wall is treated as vertical.
                if (Section.VertInterface && result < 0.0)
                {
                    result = 0.0;
                }

                return result;
            }
        }

        /// <summary>
        /// Sets the depth multiplier.
        /// </summary>
        /// <param name="phi">Retained angle.</param>
        /// <param name="selectFill">Select fill angle.</param>
        /// <param name="insideGravelZone">True if the point is in the gravel zone.</param>
        /// <returns>Depth multiplier.</returns>
        internal double SetMultDepth(double phi, double selectFill, bool insideGravelZone)
        {
            double result = 0.0;
            EarthPressure loadingAnalysisEP = Routines.Routines.GetEarthPressureExternal(WallStructureRef);

            // This also sets Section.MultiDepth as a side effect. BlocksAvailable must not be
            // empty.
            if (GlobalVar.BlocksAvailable[0].MultiDepth)           // only the first available block is checked
            {
                Section.MultiDepth = true;
            }

            // Example with selectFill = 36 and phi = 30: inside the gravel zone this gives 27, and
            // outside it gives min(30, 27) = 27. Without select fill or crushed stone, the result
            // is 0.75 * 30 = 22.5.
            if (WallStructureRef.SelectFill)
            {
                if (insideGravelZone)
                {
                    result = 0.75 * selectFill;
                }
                else
                {
                    result = Math.Min(phi, 0.75 * selectFill);
                }
            }
            else
            {
                if (WallStructureRef.CrushStoneOverBlock)
                    result = Math.Min(phi, 0.75 * selectFill);
                else result = 0.75 * phi;
            }

            return result;
        }

        /// <summary>
        /// Calculates the depth multiplier for the delta. 
        /// </summary>
        /// <param name="phiRetained">Retained angle.</param>
        /// <param name="phiStone">Stone angle.</param>
        /// <param name="insideGravelZone">True if the point is in the gravel zone.</param>
        /// <returns>Depth multiplier.</returns>
        public virtual double CalcDeltaExternal(double phiRetained, double phiStone, bool insideGravelZone)
        {
            double result = 0.0;
            EarthPressure loadingAnalysisEP = Routines.Routines.GetEarthPressureExternal(WallStructureRef);

            // The two-thirds rule applies when the face angle equals batter plus tilt or is zero
            // or positive. Only a negative face angle that differs from batter plus tilt falls
            // through to SetMultDepth's 0.75 rule.
            if (loadingAnalysisEP.FFaceAngle == WallStructureRef.Geometry.Batter + Section.WallStructure.Geometry.Tilt || loadingAnalysisEP.FFaceAngle >= 0)
            {
                if (WallStructureRef.CrushStoneOverBlock || WallStructureRef.SelectFill)
                {
                    // 2.0f / 3.0f is a float, so the factor carries single precision (≈
                    // 0.6666667). Example: FPhi = 30 and phiStone = 42 give min(30, 28) = 28.
                    result = Math.Min(loadingAnalysisEP.FPhi, 2.0f / 3.0f * phiStone);
                }
                else
                    result = 2.0f / 3.0f * loadingAnalysisEP.FPhi;
                return result;
            }
            else
            {
                return SetMultDepth(phiRetained, phiStone, insideGravelZone);
            }
        }

        /// <summary>
        /// Calculates the EarthForces.
        /// </summary>
        /// <param name="wallStructure">Wall structure.</param>
        public override void CalcEarthForces(WallStructure wallStructure)
        {
            EarthPressure loadingAnalysisEP = Routines.Routines.GetEarthPressureExternal(wallStructure);

            // Select fill or a top design check starts from the internal soil properties. These
            // can be replaced by external soil after the failure plane is located.
            if (wallStructure.SelectFill || wallStructure.TopDesignCheck)           // is selectfill or is top external design check
            {
                double rho = 0.0;

                loadingAnalysisEP.FPhi = wallStructure.InternalSoil.Phi;
                loadingAnalysisEP.FCoh = wallStructure.InternalSoil.Coh;
                loadingAnalysisEP.FGamma = wallStructure.InternalSoil.Gamma;
                // Submerged unit weight is the saturated unit weight minus the unit weight of
                // water.
                loadingAnalysisEP.FGammaSub = wallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater;

                // A specified delta skips the first failure plane search, so rho stays 0 for the
                // intercepts below.
                if (GlobalVar.Preferences.SpecDelta)
                {
                    loadingAnalysisEP.FDelta = GlobalVar.Preferences.Delta * loadingAnalysisEP.FPhi;
                }
                else if (loadingAnalysisEP.DoTrialWedge(true))
                {
                    loadingAnalysisEP.CalcMaxPa(Section, wallStructure);
                    if (wallStructure.Seismic.SeismicOn)
                    {
                        rho = loadingAnalysisEP.FRho_S;
                    }
                    else
                    {
                        rho = loadingAnalysisEP.FRho;
                    }
                }
                else
                {
                    rho = loadingAnalysisEP.CalcFailurePlane(wallStructure, wallStructure.Geometry, false);
                }

                PointF interSlopeRetained =
                    Util.FindSlopeIntercept(wallStructure, wallStructure.Geometry.DesignHt, rho);
                PointF interSlopeGravel =
                    Util.FindGravelSlopeIntercept(wallStructure, wallStructure.Geometry.Ht, wallStructure.InternalSoil.CrushedStoneAngle);

                // True when the gravel slope intercept is at or beyond the failure plane intercept
                // in X.
                bool insideGravelzone = interSlopeGravel.X >= interSlopeRetained.X;

                // Delta priority: Rankine equivalent slope, then 2/3 of the internal phi for a top
                // check, then the specified fraction, then CalcDeltaExternal, which reads
                // FFaceAngle on the same EarthPressure.
                if (GlobalVar.Preferences.RankineDesign)
                {
                    loadingAnalysisEP.FDelta = CalcEquivalentSlopeAngle(WallStructureRef, false);
                }
                else if (wallStructure.TopDesignCheck)
                {
                    loadingAnalysisEP.FDelta = 2.0f / 3.0f * wallStructure.InternalSoil.Phi;
                }
                else if (GlobalVar.Preferences.SpecDelta)
                {
                    loadingAnalysisEP.FDelta = GlobalVar.Preferences.Delta * loadingAnalysisEP.FPhi;
                }
                else
                {
                    loadingAnalysisEP.FDelta = CalcDeltaExternal(wallStructure.ExternalSoil.Phi, loadingAnalysisEP.FPhi, insideGravelzone);
                }

                // Second pass: the failure plane is recomputed with the chosen delta, and the
                // intercepts are refreshed from it.
                if (loadingAnalysisEP.DoTrialWedge(false))
                {
                    loadingAnalysisEP.CalcMaxPa(Section, wallStructure);
                    if (wallStructure.Seismic.SeismicOn)
                    {
                        rho = loadingAnalysisEP.FRho_S;
                    }
                    else
                    {
                        rho = loadingAnalysisEP.FRho;
                    }
                }
                else
                {
                    rho = loadingAnalysisEP.CalcFailurePlane(wallStructure, wallStructure.Geometry, false);
                }
                interSlopeRetained =
                    Util.FindSlopeIntercept(wallStructure, wallStructure.Geometry.DesignHt, rho);
                interSlopeGravel =
                    Util.FindGravelSlopeIntercept(wallStructure, wallStructure.Geometry.Ht, wallStructure.InternalSoil.CrushedStoneAngle);

                // When the failure plane reaches at or beyond the gravel zone, and this is not a
                // top check, the external soil governs, so its properties and a matching delta
                // replace the internal ones.
                if (interSlopeRetained.X >= interSlopeGravel.X && !wallStructure.TopDesignCheck)
                {
                    loadingAnalysisEP.FPhi = wallStructure.ExternalSoil.Phi;
                    loadingAnalysisEP.FCoh = wallStructure.ExternalSoil.Coh;
                    loadingAnalysisEP.FGamma = wallStructure.ExternalSoil.Gamma;
                    loadingAnalysisEP.FGammaSub = wallStructure.ExternalSoil.GammaSat - GlobalVar.GammaWater;
                    if (GlobalVar.Preferences.SpecDelta)
                    {
                        loadingAnalysisEP.FDelta = GlobalVar.Preferences.Delta * loadingAnalysisEP.FPhi;
                    }
                    else if (wallStructure.CrushStoneOverBlock || wallStructure.SelectFill)
                    {
                        loadingAnalysisEP.FDelta = CalcDeltaExternal(loadingAnalysisEP.FPhi, wallStructure.InternalSoil.Phi, false);
                    }
                    else
                    {
                        loadingAnalysisEP.FDelta = CalcDeltaExternal(loadingAnalysisEP.FPhi, loadingAnalysisEP.FPhi, false);
                    }
                }
            }
            else
            {
                // Plain retained soil: external soil properties are used, and no failure plane
                // search runs before delta is chosen.
                loadingAnalysisEP.FPhi = wallStructure.ExternalSoil.Phi;
                loadingAnalysisEP.FCoh = wallStructure.ExternalSoil.Coh;
                loadingAnalysisEP.FGamma = wallStructure.ExternalSoil.Gamma;
                loadingAnalysisEP.FGammaSub = wallStructure.ExternalSoil.GammaSat - GlobalVar.GammaWater;

                if (GlobalVar.Preferences.SpecDelta)
                {
                    loadingAnalysisEP.FDelta = GlobalVar.Preferences.Delta * loadingAnalysisEP.FPhi;
                }
                else if (GlobalVar.Preferences.RankineDesign)
                {
                    loadingAnalysisEP.FDelta = CalcEquivalentSlopeAngle(WallStructureRef, false);
                }
                else if (wallStructure.CrushStoneOverBlock)
                {
                    loadingAnalysisEP.FDelta = CalcDeltaExternal(loadingAnalysisEP.FPhi, wallStructure.InternalSoil.Phi, false);
                }
                else
                {
                    loadingAnalysisEP.FDelta = CalcDeltaExternal(loadingAnalysisEP.FPhi, wallStructure.ExternalSoil.Phi, false);
                }
            }

            if (GlobalVar.Preferences.UseEquivalentSlope)
                Routines.Routines.GetEquivalentSlope(WallStructureRef, Routines.Routines.GetBackHeight(wallStructure, Section.VertInterface), false, Section.VertInterface);

            // Must run after phi, cohesion, unit weights and delta are set, because it reads them
            // from this EarthPressure.
            loadingAnalysisEP.CalcEarthPressure(wallStructure.Geometry.DesignHt);

            if (GlobalVar.Gravity)
            {
                // The net inclination of the thrust to the back face is delta minus the face
                // angle, floored at 0. For example, 0.35 - 0.1 gives 0.25, while 0.35 - 0.4 gives
                // 0.
                if (loadingAnalysisEP.FDelta - loadingAnalysisEP.FFaceAngle > 0.0)
                {
                    loadingAnalysisEP.ResultAngle = loadingAnalysisEP.FDelta - loadingAnalysisEP.FFaceAngle;
                }
                else
                {
                    loadingAnalysisEP.ResultAngle = 0.0;
                }
            }
            if (wallStructure.Geometry.SlopeAngle != 0.0)
            {
                // A slope that starts before the grade top in X is not applied to the pressure
                // calculation.
                if (wallStructure.GeoPts.SlopeOff.X < wallStructure.GeoPts.GradeTop.X)
                    loadingAnalysisEP.FSlopeAngle = 0.0;
                else
                    loadingAnalysisEP.FSlopeAngle = wallStructure.Geometry.SlopeAngle;
            }
            else
                loadingAnalysisEP.FSlopeAngle = 0.0;

            if (GlobalVar.Gravity)
            {
                if (wallStructure.Seismic.SeismicOn)
                {
                    // Seismic runs draw the failure plane from the seismic angle FRho_S. Static
                    // gravity runs redraw it only for a positive FRho and otherwise keep the
                    // earlier lines.
                    wallStructure.GeoPts.FPLinesExt = loadingAnalysisEP.FindSlopeIntercept(wallStructure, loadingAnalysisEP.FRho_S, false);
                }
                else if (loadingAnalysisEP.FRho > 0.0)
                {
                    wallStructure.GeoPts.FPLinesExt = loadingAnalysisEP.FindSlopeIntercept(wallStructure, loadingAnalysisEP.FRho, false);
                }
            }
            else
            {
                wallStructure.GeoPts.FPLinesExt = loadingAnalysisEP.FindSlopeIntercept(wallStructure, loadingAnalysisEP.FRho, false);
            }
        }

        public virtual double GetHeight(double vht)
        {
            // Returns the height remaining below vht. For example, Ht = 3.0 and vht = 1.2 give
            // 1.8.
            return WallStructureRef.Geometry.Ht - vht;
        }
    }
}
