/*
 * Specializes gravity wall checks: the constructor tags the section with the AASHTO_2002 design
 * method, CalcDeltaExternal picks a wall-friction angle from one of three cases, and
 * CalcOverturning replaces the base check when the top wall row is hollow. The overturning path
 * sums fixed slots of the ResultData MomX, MomY, Weight and LenX arrays, so those arrays must be
 * filled and large enough before it runs. It writes factors of safety to OFoS and, with seismic
 * on, seisOFoS, then returns pass or fail.
 */
using System;

namespace CydaZo
{
    public class GravityAASHTO96 : GravityDesign
    {

        /// <summary>
        /// The base constructor runs first, so setting DesignMethod here overrides any value the
        /// base assigned.
        /// </summary>
        public GravityAASHTO96(Section section) :
            base(section)
        {
            Section.DesignMethod = TDesignMethod.AASHTO_2002;
        }

        ~GravityAASHTO96()
        {
        }

        public override double CalcDeltaExternal(double phiRetained, double phiStone, bool insideGravelZone)
        {
            // With crushed stone over the block, the result is the smaller of phiRetained and half
            // of phiStone, e.g. phiRetained 30 and phiStone 40 give min(30, 20) = 20.
            if (WallStructureRef.CrushStoneOverBlock == true)
            {
                return System.Math.Min(phiRetained, 0.5d * phiStone);
            }
            // delta = .5*phi
            else if (WallStructureRef.ExternalEP.FFaceAngle == WallStructureRef.Geometry.Batter + Section.WallStructure.Geometry.Tilt || WallStructureRef.ExternalEP.FFaceAngle == 0)
            {
                // Uses the stored ExternalEP.FPhi instead of the phiRetained argument; the
                // face-angle test above is an exact double comparison, so a value off by rounding
                // falls through to the multi-depth case.
                return 0.5d * WallStructureRef.ExternalEP.FPhi;
            }
            else
            {
                // Multi Depth Case
                return SetMultDepth(phiRetained, phiStone, insideGravelZone);
            }
        }


        public override bool CalcOverturning()
        {
            double required;
            // A bottom-front Y under 0.1 selects the plain overturning requirement, e.g. Y = 0.05;
            // otherwise the internal one is used.
            if (WallStructureRef.GeoPts.BottomFront.Y < 0.1d)
            {
                required = WallStructureRef.IFoS.Gr_Overturning;
            }
            else
            {
                required = WallStructureRef.IFoS.Gr_Overturning_Internal;
            }

            // Hollow Unit: Block No Filled, AASHTO 2020 Manual Page:14-84, Table:8 Yes, Unfilled and Corners filled


            // Upper block overturn
            if (WallStructureRef.WallRows[(WallStructureRef.WallRows.Count - 1)].HollowUnit == true)
            {
                // Resisting moment for a hollow top unit: MomY slots 0 to 11 and 24, with slot 0
                // scaled by 0.8, minus MomX[23].
                WallStructureRef.ResultData.SumMomRe = WallStructureRef.ResultData.MomY[1] + WallStructureRef.ResultData.MomY[0] * 0.8d +
                    WallStructureRef.ResultData.MomY[2] + WallStructureRef.ResultData.MomY[3] +
                    WallStructureRef.ResultData.MomY[4] + WallStructureRef.ResultData.MomY[5] +
                    WallStructureRef.ResultData.MomY[6] + WallStructureRef.ResultData.MomY[7] +
                    WallStructureRef.ResultData.MomY[8] + WallStructureRef.ResultData.MomY[9] +
                    WallStructureRef.ResultData.MomY[10] + WallStructureRef.ResultData.MomY[11] +
                    WallStructureRef.ResultData.MomY[24] - WallStructureRef.ResultData.MomX[23];
                // Driving moment is the sum of MomX slots 9, 10, 11 and 22.
                WallStructureRef.ResultData.SumMomDr = WallStructureRef.ResultData.MomX[9] +
                    WallStructureRef.ResultData.MomX[10] + WallStructureRef.ResultData.MomX[11] + WallStructureRef.ResultData.MomX[22];
                // MomY[7] is removed from the resisting sum before dividing; if the driving sum is
                // zero, double division gives infinity or NaN rather than throwing.
                double overturningStatic = Math.Abs((WallStructureRef.ResultData.SumMomRe - WallStructureRef.ResultData.MomY[7]) / WallStructureRef.ResultData.SumMomDr);
                WallStructureRef.OFoS.Gr_Overturning = overturningStatic;

                if (WallStructureRef.Seismic.SeismicOn == true)
                {
                    // The seismic resisting sum rebuilds slots 1 and 0 as Weight times LenX[1],
                    // with slot 0 again scaled by 0.8, and draws on a different set of other slots
                    // than the static sum.
                    WallStructureRef.ResultData.SumMomReS = WallStructureRef.ResultData.Weight[1] * WallStructureRef.ResultData.LenX[1] +
                        WallStructureRef.ResultData.Weight[0] * 0.8d * WallStructureRef.ResultData.LenX[1] +
                        WallStructureRef.ResultData.MomY[2] + WallStructureRef.ResultData.MomY[3] + WallStructureRef.ResultData.MomY[4] +
                        WallStructureRef.ResultData.MomY[5] + WallStructureRef.ResultData.MomY[6] + WallStructureRef.ResultData.MomY[7] +
                        WallStructureRef.ResultData.MomY[8] + WallStructureRef.ResultData.MomY[9] + WallStructureRef.ResultData.MomY[11] +
                        WallStructureRef.ResultData.MomY[13] + WallStructureRef.ResultData.MomY[16];

                    WallStructureRef.ResultData.SumMomDrS = WallStructureRef.ResultData.MomX[9] +
                        WallStructureRef.ResultData.MomX[11] + WallStructureRef.ResultData.MomX[12] + WallStructureRef.ResultData.MomX[13] +
                        WallStructureRef.ResultData.MomX[16] + WallStructureRef.ResultData.MomX[17];

                    double overturningSeismic = Math.Abs(WallStructureRef.ResultData.SumMomReS / WallStructureRef.ResultData.SumMomDrS);

                    WallStructureRef.seisOFoS.Gr_Overturning = overturningSeismic;
                    // Both must hold, e.g. required 2.0 needs seismic at least 1.5 and static
                    // strictly above 2.0, whereas the non-seismic path below accepts static equal
                    // to required.
                    if (overturningSeismic >= 0.75d * required && overturningStatic > required)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // With two rows or fewer the check passes without comparing, though the static
                    // factor has already been stored in OFoS.
                    if (WallStructureRef.WallRows.Count > 2)
                    {
                        return overturningStatic >= required;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
            {
                // When the top row is not hollow, none of the sums above are computed or stored
                // here.
                return base.CalcOverturning();
            }
        }

    }
}
