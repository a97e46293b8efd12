/*
 * Checks a reinforced wall section under an LRFD method. It builds the earth-pressure inputs and
 * adds factored vertical forces, lateral forces and moments into several load cases: S1a, S1b,
 * their seismic forms and a service case. Those totals become eccentricity, bearing, sliding and
 * pullout ratios that are compared with the limits in IFoS and seisIFoS. All state is shared
 * through WallStructure, whose ResultData, Factors, OFoS and seisOFoS objects every method reads
 * and writes, so call order matters: SumForces and SumMomentsCenter must run before
 * CalcEccentricity, and CalcEccentricity before CalcBearing, because bearing reads the
 * eccentricities it stores. Several checks lengthen reinforcement in steps of Geometry.Increment,
 * recomputing reactions each time, until a ratio reaches 1 or a length cap stops them with a
 * message box, and Layout stacks block rows, tries a gravity design first, falls back to the
 * reinforced calculation and gathers per-layer ratios into wall-wide minimums.
 */
using CydaZo.Routines;
using System;

namespace CydaZo
{
    /// <summary>
    /// Factors are read from arrays in WallStructure.Factors by index: the static combinations use
    /// index 0 and 1, the seismic ones 2 and 3 (with foundation-soil terms 19 and 20 keeping
    /// GdEv[0]), and service uses 4. The class keeps no fields of its own; everything it computes
    /// is written back into WallStructure or its Reinforcing layers.
    /// </summary>
    public class ReinDesignAASHTOLRFD : ReinforcedDesignLRFD
    {
        /// <summary>
        /// GetNormal reads Section.DesignMethod to choose its seismic branch, so the value set here
        /// decides which normal-force formula applies to walls designed by this class.
        /// </summary>
        public ReinDesignAASHTOLRFD(Section section)
            : base(section)
        {
            // The constructor stamps the design method on the section; each edition stamps its
            // own after it. The seismic checks (eccentricity, sliding) run for every method of
            // the LRFD family (Section.DesignType).
            section.DesignMethod = TDesignMethod.AASHTO_LRFD;
        }

        /// <summary>
        /// Prepares the two earth-pressure objects for a wall cut off localHt below its top and
        /// computes their pressures; localHt 0 gives a full-height pass, and only a call at or very
        /// near full height goes on to rebuild the failure-plane lines in GeoPts.
        /// </summary>
        public override void CalcEarthForces(double localHt)
        {
            ///lrfd calc
            WallStructure.Geometry.DesignHt = WallStructure.Geometry.Ht - localHt;

            // Soil strength and unit weight are copied into the pressure objects on every call,
            // before CalcEarthPressure runs, so any change to the soil records since the last pass
            // is picked up here.
            WallStructure.ExternalEP.FPhi = WallStructure.ExternalSoil.Phi;
            WallStructure.ExternalEP.FCoh = WallStructure.ExternalSoil.Coh;
            WallStructure.ExternalEP.FGamma = WallStructure.ExternalSoil.Gamma;
            WallStructure.InternalEP.FPhi = WallStructure.InternalSoil.Phi;
            WallStructure.InternalEP.FCoh = WallStructure.InternalSoil.Coh;
            WallStructure.InternalEP.FGamma = WallStructure.InternalSoil.Gamma;

            WallStructure.ExternalEP.FSlopeAngle = WallStructure.Geometry.SlopeAngle;

            // A level backslope zeroes wall friction and slope angle on both objects, replacing
            // the external slope angle just copied from Geometry.
            if (WallStructure.Geometry.SlopeAngle == 0)
            {
                WallStructure.InternalEP.FDelta = 0;
                WallStructure.ExternalEP.FDelta = 0;
                WallStructure.InternalEP.FSlopeAngle = 0;
                WallStructure.ExternalEP.FSlopeAngle = 0;
            }
            else
            {
                WallStructure.InternalEP.FSlopeAngle = 0;
                WallStructure.InternalEP.FDelta = WallStructure.InternalEP.FSlopeAngle;

                if (WallStructure.GeoPts.SlopeOff.X < 2 * WallStructure.GeoPts.CalcSlopeInt.Y)
                {
                    WallStructure.ExternalEP.FSlopeAngle = Math.Atan((WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.CalcSlopeInt.Y) / (2 * WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcSlopeInt.X));
                }
                else
                {
                    // When SlopeOff.X is at least twice CalcSlopeInt.Y, the input slope angle is
                    // kept for the external object.
                    WallStructure.ExternalEP.FSlopeAngle = WallStructure.Geometry.SlopeAngle;
                }
                // External wall friction is set equal to whichever external slope angle was chosen
                // above.
                WallStructure.ExternalEP.FDelta = WallStructure.ExternalEP.FSlopeAngle;
            }

            // ResultAngle is the external friction angle less the face angle, never below zero:
            // FDelta 0.30 rad with FFaceAngle 0.10 gives 0.20, while FDelta 0.05 gives 0.
            // GetNormal and CalcSlidingRein take its sine and cosine to split each external thrust
            // into vertical and horizontal parts, so a zero here puts every thrust entirely on the
            // horizontal driving side.
            if (WallStructure.ExternalEP.FDelta - WallStructure.ExternalEP.FFaceAngle > 0)
            {
                WallStructure.ExternalEP.ResultAngle = WallStructure.ExternalEP.FDelta - WallStructure.ExternalEP.FFaceAngle;
            }
            else
            {
                WallStructure.ExternalEP.ResultAngle = 0;
            }

            // Both pressures use DesignHt, not Ht, so a pass for a lower layer works on the
            // shorter wall above that layer.
            WallStructure.ExternalEP.CalcEarthPressure(WallStructure.Geometry.DesignHt);
            WallStructure.InternalEP.CalcEarthPressure(WallStructure.Geometry.DesignHt);

            // Failure-plane lines are rebuilt only when DesignHt is within 0.1 of Ht, that is when
            // localHt is under 0.1; with localHt 1.2 the method stops here and GeoPts keeps the
            // lines from the last full-height pass.
            if (!(Math.Abs(WallStructure.Geometry.DesignHt - WallStructure.Geometry.Ht) < 0.1))
                return;

            // With GlobalVar.Gravity set only the external line is built: from FRho_S when seismic
            // is on, otherwise from FRho and only when FRho is above zero, so a zero FRho without
            // seismic leaves FPLinesExt as it was.
            if (GlobalVar.Gravity)
            {
                if (WallStructure.Seismic.SeismicOn)
                {
                    WallStructure.GeoPts.FPLinesExt = WallStructure.ExternalEP.FindSlopeIntercept(WallStructure, WallStructure.ExternalEP.FRho_S, false);
                }
                else if (WallStructure.ExternalEP.FRho > 0)
                {
                    WallStructure.GeoPts.FPLinesExt = WallStructure.ExternalEP.FindSlopeIntercept(WallStructure, WallStructure.ExternalEP.FRho, false);
                }
            }
            else
            {
                // Reinforced walls use an internal Rankine plane at 45° + phi / 2 of the infill
                // soil. For example, phi 30° gives 60°.
                WallStructure.GeoPts.FPLinesInt = WallStructure.InternalEP.FindSlopeIntercept(WallStructure, (Math.PI / 4 + WallStructure.InternalSoil.Phi / 2), true);
                // The external line of a reinforced wall uses the static FRho even when seismic is
                // on.
                WallStructure.GeoPts.FPLinesExt = WallStructure.ExternalEP.FindSlopeIntercept(WallStructure, WallStructure.ExternalEP.FRho, false);
            }
        }

        /// <summary>
        /// Builds the factored total vertical force and total lateral force for each load case.
        /// Each total is a weighted sum of ResultData.Vert or Horiz entries, one load factor per
        /// entry. Every field is first assigned with = before any +=, so calling this method again
        /// does not accumulate onto old totals.
        /// </summary>
        public override void SumForces()
        {
            // The sums below read ResultData.Vert and Horiz, so those arrays must already hold
            // this pass's forces when this override runs, as in SetSlidingLength, which calls
            // CalcVerticals and CalcHorizontals before SumForces.
            base.SumForces();

            // Sliding form of S1a: terms 0 to 6 and 8 take index-1 factors, term 1 alone on GdDc,
            // and term 7 uses GdLl[1]; the += on the next statement adds the remaining terms on
            // index-0 factors.
            WallStructure.ResultData.SumVLRFD_S1aSldng = WallStructure.ResultData.Vert[0] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[1] * WallStructure.Factors.GdDc[1] +
                WallStructure.ResultData.Vert[2] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[3] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[4] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[5] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[6] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[7] * WallStructure.Factors.GdLl[1] + //dynamic surcharge
                WallStructure.ResultData.Vert[8] * WallStructure.Factors.GdEs[1];

            // Terms 12 to 17 and 26 do not enter the static S1a vertical totals, and the
            // foundation-soil terms 19 and 20 are factored as EV.
            WallStructure.ResultData.SumVLRFD_S1aSldng += WallStructure.ResultData.Vert[9] * WallStructure.Factors.GdEh[0] +
                WallStructure.ResultData.Vert[10] * WallStructure.Factors.GdLl[0] + //static surcharge
                WallStructure.ResultData.Vert[11] * WallStructure.Factors.GdEs[0] +
                WallStructure.ResultData.Vert[19] * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                WallStructure.ResultData.Vert[20] * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                WallStructure.ResultData.Vert[25] * WallStructure.Factors.GdLl[0];//Dynamic Uniform Surch

            // SumVLRFD_S1aEcc repeats the sliding sum except that term 7 uses GdLl[0] instead of
            // GdLl[1]. With Vert[7] = 10, GdLl[1] = 1.0 and GdLl[0] = 1.75, this total is 7.5
            // larger than the sliding one; CalcEccentricity divides by this total.
            WallStructure.ResultData.SumVLRFD_S1aEcc = WallStructure.ResultData.Vert[0] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[1] * WallStructure.Factors.GdDc[1] +
                WallStructure.ResultData.Vert[2] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[3] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[4] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[5] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[6] * WallStructure.Factors.GdEv[1] +
                WallStructure.ResultData.Vert[7] * WallStructure.Factors.GdLl[0] +
                WallStructure.ResultData.Vert[8] * WallStructure.Factors.GdEs[1];

            WallStructure.ResultData.SumVLRFD_S1aEcc += WallStructure.ResultData.Vert[9] * WallStructure.Factors.GdEh[0] +
                WallStructure.ResultData.Vert[10] * WallStructure.Factors.GdLl[0] +
                WallStructure.ResultData.Vert[11] * WallStructure.Factors.GdEs[0] +
                WallStructure.ResultData.Vert[19] * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                WallStructure.ResultData.Vert[20] * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                WallStructure.ResultData.Vert[25] * WallStructure.Factors.GdLl[0];

            // Static S1a lateral total. Horiz[22] enters at factor 1, so it is added as the
            // earlier steps left it; the term list and factors match SumForcesDrLRFD_S1b exactly,
            // so the two lateral totals come out equal.
            WallStructure.ResultData.SumForcesDrLRFD_S1a = WallStructure.ResultData.Horiz[9] * WallStructure.Factors.GdEh[0] +
                WallStructure.ResultData.Horiz[10] * WallStructure.Factors.GdLl[0] +
                WallStructure.ResultData.Horiz[11] * WallStructure.Factors.GdEs[0] +
                WallStructure.ResultData.Horiz[19] * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                WallStructure.ResultData.Horiz[20] * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                WallStructure.ResultData.Horiz[25] * WallStructure.Factors.GdLl[0] +
                WallStructure.ResultData.Horiz[22] * 1;

            //lrfd 1b
            WallStructure.ResultData.SumVLRFD_S1b = WallStructure.ResultData.Vert[0] * WallStructure.Factors.GdEv[0] +
                WallStructure.ResultData.Vert[1] * WallStructure.Factors.GdDc[0] +
                WallStructure.ResultData.Vert[2] * WallStructure.Factors.GdEv[0] +
                WallStructure.ResultData.Vert[3] * WallStructure.Factors.GdEv[0] +
                WallStructure.ResultData.Vert[4] * WallStructure.Factors.GdEv[0] +
                WallStructure.ResultData.Vert[5] * WallStructure.Factors.GdEv[0] +
                WallStructure.ResultData.Vert[6] * WallStructure.Factors.GdEv[0];

            // With the NhiDesign preference, terms 7 and 26 take the EV factor, otherwise the LL
            // factor; the same switch recurs in the seismic S1b, seismic service, moment and
            // grid-pressure sums.
            if (GlobalVar.Preferences.NhiDesign)
            {
                WallStructure.ResultData.SumVLRFD_S1b += WallStructure.ResultData.Vert[7] * WallStructure.Factors.GdEv[0];
                WallStructure.ResultData.SumVLRFD_S1b += WallStructure.ResultData.Vert[26] * WallStructure.Factors.GdEv[0];
            }
            else
            {
                WallStructure.ResultData.SumVLRFD_S1b += WallStructure.ResultData.Vert[7] * WallStructure.Factors.GdLl[0];
                WallStructure.ResultData.SumVLRFD_S1b += WallStructure.ResultData.Vert[26] * WallStructure.Factors.GdLl[0];
            }

            // S1b picks up term 26 through the branch above but never term 25, while the S1a
            // totals include 25 and not 26.
            WallStructure.ResultData.SumVLRFD_S1b += WallStructure.ResultData.Vert[8] * WallStructure.Factors.GdEs[0] +
                WallStructure.ResultData.Vert[9] * WallStructure.Factors.GdEh[0] +
                WallStructure.ResultData.Vert[10] * WallStructure.Factors.GdLl[0] +
                WallStructure.ResultData.Vert[11] * WallStructure.Factors.GdEs[0] +
                WallStructure.ResultData.Vert[19] * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                WallStructure.ResultData.Vert[20] * WallStructure.Factors.GdEv[0];//back of wall foundation soil egt

            WallStructure.ResultData.SumForcesDrLRFD_S1b = WallStructure.ResultData.Horiz[9] * WallStructure.Factors.GdEh[0] +
                WallStructure.ResultData.Horiz[10] * WallStructure.Factors.GdLl[0] +
                WallStructure.ResultData.Horiz[11] * WallStructure.Factors.GdEs[0] +
                WallStructure.ResultData.Horiz[19] * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                WallStructure.ResultData.Horiz[20] * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                WallStructure.ResultData.Horiz[25] * WallStructure.Factors.GdLl[0] +
                WallStructure.ResultData.Horiz[22] * 1;

            //B.3006.9
            //LRFD Seismic 1a
            WallStructure.ResultData.SumVsLRFD_S1a = WallStructure.ResultData.Vert[0] * WallStructure.Factors.GdEv[3] +
                WallStructure.ResultData.Vert[1] * WallStructure.Factors.GdDc[3] +
                WallStructure.ResultData.Vert[2] * WallStructure.Factors.GdEv[3] +
                WallStructure.ResultData.Vert[3] * WallStructure.Factors.GdEv[3] +
                WallStructure.ResultData.Vert[4] * WallStructure.Factors.GdEv[3] +
                WallStructure.ResultData.Vert[5] * WallStructure.Factors.GdEv[3] +
                WallStructure.ResultData.Vert[6] * WallStructure.Factors.GdEv[3];
            // Seismic S1a adds terms 12 to 15 and 17 at factor 1 and term 16 on GdEh[2], while
            // foundation-soil terms 19 and 20 keep GdEv[0]; term 7 is not part of this sum at all.
            WallStructure.ResultData.SumVsLRFD_S1a += WallStructure.ResultData.Vert[8] * WallStructure.Factors.GdEs[3] +
                WallStructure.ResultData.Vert[9] * WallStructure.Factors.GdEh[2] + WallStructure.ResultData.Vert[10] * WallStructure.Factors.GdLl[2] +
                WallStructure.ResultData.Vert[11] * WallStructure.Factors.GdEs[2] + WallStructure.ResultData.Vert[12] + WallStructure.ResultData.Vert[13] + WallStructure.ResultData.Vert[14] +
                WallStructure.ResultData.Vert[15] + WallStructure.ResultData.Vert[16] * WallStructure.Factors.GdEh[2] +
                WallStructure.ResultData.Vert[17] +
                WallStructure.ResultData.Vert[19] * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                WallStructure.ResultData.Vert[20] * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                WallStructure.ResultData.Vert[25] * WallStructure.Factors.GdLl[2];

            // Seismic S1a lateral total: terms 12 to 15 and 22 are unfactored and 16 takes
            // GdEh[2]. The list matches SumForcesDrSLRFD_S1b term for term, so those two totals
            // are equal.
            WallStructure.ResultData.SumForcesDrSLRFD_S1a = WallStructure.ResultData.Horiz[9] * WallStructure.Factors.GdEh[2]
                + WallStructure.ResultData.Horiz[10] * WallStructure.Factors.GdLl[2] +
                WallStructure.ResultData.Horiz[11] * WallStructure.Factors.GdEs[2] +
                WallStructure.ResultData.Horiz[12]
                + WallStructure.ResultData.Horiz[13]
                + WallStructure.ResultData.Horiz[14]
                + WallStructure.ResultData.Horiz[15]//horizontal force due to the uniform dynamic surcharge
                + WallStructure.ResultData.Horiz[16] * WallStructure.Factors.GdEh[2]//horizontal force due to the static surcharge and uniform surcharge
                + WallStructure.ResultData.Horiz[19] * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                WallStructure.ResultData.Horiz[20] * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                WallStructure.ResultData.Horiz[25] * WallStructure.Factors.GdLl[2] +//load Dynamic Uniform Surcharge type surcharge near the wall face
                +WallStructure.ResultData.Horiz[22] * 1; //magnitude of inertial forces of the active portion of the reinforced soil mass and surcharge

            //LRFD Seismic 1b
            WallStructure.ResultData.SumVsLRFD_S1b = WallStructure.ResultData.Vert[0] * WallStructure.Factors.GdEv[2] +
                WallStructure.ResultData.Vert[1] * WallStructure.Factors.GdDc[2] +
                WallStructure.ResultData.Vert[2] * WallStructure.Factors.GdEv[2] +
                WallStructure.ResultData.Vert[3] * WallStructure.Factors.GdEv[2] +
                WallStructure.ResultData.Vert[4] * WallStructure.Factors.GdEv[2] +
                WallStructure.ResultData.Vert[5] * WallStructure.Factors.GdEv[2] +
                WallStructure.ResultData.Vert[6] * WallStructure.Factors.GdEv[2];

            // Same NhiDesign switch as the static S1b, here on the index-2 factors.
            if (GlobalVar.Preferences.NhiDesign)
            {
                WallStructure.ResultData.SumVsLRFD_S1b += WallStructure.ResultData.Vert[7] * WallStructure.Factors.GdEv[2];
                WallStructure.ResultData.SumVsLRFD_S1b += WallStructure.ResultData.Vert[26] * WallStructure.Factors.GdEv[2];
            }
            else
            {
                WallStructure.ResultData.SumVsLRFD_S1b += WallStructure.ResultData.Vert[7] * WallStructure.Factors.GdLl[2];
                WallStructure.ResultData.SumVsLRFD_S1b += WallStructure.ResultData.Vert[26] * WallStructure.Factors.GdLl[2];
            }
            // Unlike seismic S1a, this total leaves out terms 12 to 15, 17 and 25 but keeps term
            // 16 on GdEh[2].
            WallStructure.ResultData.SumVsLRFD_S1b += WallStructure.ResultData.Vert[8] * WallStructure.Factors.GdEs[2] +
                WallStructure.ResultData.Vert[9] * WallStructure.Factors.GdEh[2] +
                WallStructure.ResultData.Vert[10] * WallStructure.Factors.GdLl[2] +
                WallStructure.ResultData.Vert[11] * WallStructure.Factors.GdEs[2] +
                WallStructure.ResultData.Vert[16] * WallStructure.Factors.GdEh[2] +
                WallStructure.ResultData.Vert[19] * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                WallStructure.ResultData.Vert[20] * WallStructure.Factors.GdEv[0]; //back of wall foundation soil egt

            WallStructure.ResultData.SumForcesDrSLRFD_S1b = WallStructure.ResultData.Horiz[9] * WallStructure.Factors.GdEh[2]
                + WallStructure.ResultData.Horiz[10] * WallStructure.Factors.GdLl[2] +
                WallStructure.ResultData.Horiz[11] * WallStructure.Factors.GdEs[2] +
                WallStructure.ResultData.Horiz[12]
                + WallStructure.ResultData.Horiz[13]
                + WallStructure.ResultData.Horiz[14]
                + WallStructure.ResultData.Horiz[15]
                + WallStructure.ResultData.Horiz[16] * WallStructure.Factors.GdEh[2]
                + WallStructure.ResultData.Horiz[19] * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                WallStructure.ResultData.Horiz[20] * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                WallStructure.ResultData.Horiz[25] * WallStructure.Factors.GdLl[2] +
                WallStructure.ResultData.Horiz[22] * 1; //magnitude of inertial forces of the active portion of the reinforced soil mass and surcharge

            //XXXXXXXXXXXXXXXXXXXXXXXXXX SERVICE CONDITIONS  XXXXXXXXXXXXXXXXXXXXXXXXX

            WallStructure.ResultData.SumVLRFD_Service = WallStructure.ResultData.Vert[0] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[1] * WallStructure.Factors.GdDc[4] +
                WallStructure.ResultData.Vert[2] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[3] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[4] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[5] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[6] * WallStructure.Factors.GdEv[4];

            // The plain service vertical total always factors terms 7 and 26 on GdLl[4]; the
            // NhiDesign switch applies only to the seismic service total below.
            WallStructure.ResultData.SumVLRFD_Service += WallStructure.ResultData.Vert[7] * WallStructure.Factors.GdLl[4]; //reinforcing bearing load
            WallStructure.ResultData.SumVLRFD_Service += WallStructure.ResultData.Vert[26] * WallStructure.Factors.GdLl[4]; //Uniform surcharge on the heel
            WallStructure.ResultData.SumVLRFD_Service += WallStructure.ResultData.Vert[8] * WallStructure.Factors.GdEs[4] + WallStructure.ResultData.Vert[9] * WallStructure.Factors.GdEh[4] +
                WallStructure.ResultData.Vert[10] * WallStructure.Factors.GdLl[4] + WallStructure.ResultData.Vert[11] * WallStructure.Factors.GdEs[4] +
                WallStructure.ResultData.Vert[19] * WallStructure.Factors.GdEv[4] +//front of wall foundation soil egt
                WallStructure.ResultData.Vert[20] * WallStructure.Factors.GdEv[4] +//back of wall foundation soil egt
                WallStructure.ResultData.Vert[25] * WallStructure.Factors.GdLl[4];//Dynamic Uniform surcharge near the wall

            // Seismic service vertical total, on index-4 factors throughout, including the
            // foundation-soil terms 19 and 20.
            WallStructure.ResultData.SumVsLRFD_Service = WallStructure.ResultData.Vert[0] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[1] * WallStructure.Factors.GdDc[4] +
                WallStructure.ResultData.Vert[2] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[3] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[4] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[5] * WallStructure.Factors.GdEv[4] +
                WallStructure.ResultData.Vert[6] * WallStructure.Factors.GdEv[4];

            if (GlobalVar.Preferences.NhiDesign)
            {
                WallStructure.ResultData.SumVsLRFD_Service += WallStructure.ResultData.Vert[7] * WallStructure.Factors.GdEv[4]; //reinforcing bearing load
                WallStructure.ResultData.SumVsLRFD_Service += WallStructure.ResultData.Vert[26] * WallStructure.Factors.GdEv[4]; //Uniform surcharge on the heel
            }
            else
            {
                WallStructure.ResultData.SumVsLRFD_Service += WallStructure.ResultData.Vert[7] * WallStructure.Factors.GdLl[4]; //reinforcing bearing load
                WallStructure.ResultData.SumVsLRFD_Service += WallStructure.ResultData.Vert[26] * WallStructure.Factors.GdLl[4]; //Uniform surcharge on the heel
            }

            // Adds term 16 on GdEh[4], which the plain service total omits, and leaves out term
            // 25, which the plain service total includes.
            WallStructure.ResultData.SumVsLRFD_Service += WallStructure.ResultData.Vert[8] * WallStructure.Factors.GdEs[4] + WallStructure.ResultData.Vert[9] * WallStructure.Factors.GdEh[4] +
                WallStructure.ResultData.Vert[10] * WallStructure.Factors.GdLl[4] + WallStructure.ResultData.Vert[11] * WallStructure.Factors.GdEs[4] + WallStructure.ResultData.Vert[16] * WallStructure.Factors.GdEh[4] +
                WallStructure.ResultData.Vert[19] * WallStructure.Factors.GdEv[4] +//front of wall foundation soil egt
                WallStructure.ResultData.Vert[20] * WallStructure.Factors.GdEv[4];//back of wall foundation soil egt

            // Service lateral total; like every lateral total in this method, it adds Horiz[22]
            // unfactored.
            WallStructure.ResultData.SumForcesDrLRFD_Service = WallStructure.ResultData.Horiz[9] * WallStructure.Factors.GdEh[4] + WallStructure.ResultData.Horiz[10] * WallStructure.Factors.GdLl[4] +
                WallStructure.ResultData.Horiz[11] * WallStructure.Factors.GdEs[4] +
                WallStructure.ResultData.Horiz[19] * WallStructure.Factors.GdEv[4] +//front of wall foundation soil egt
                WallStructure.ResultData.Horiz[20] * WallStructure.Factors.GdEv[4] +//back of wall foundation soil egt
                WallStructure.ResultData.Horiz[25] * WallStructure.Factors.GdLl[4]//load Dynamic Uniform surcharge near the wall
                + WallStructure.ResultData.Horiz[22] * 1; //magnitude of inertial forces of the active portion of the reinforced soil mass and surcharge
        }
        ////B.3006.9
        public override void SumMomentsCenter()
        {
            // The totals below read the MomYC and MomXC arrays. Each load's moment passes through
            // ResistingMoment for a resisting total and through DrivingMoment for a driving total,
            // and CalcEccentricity adds the two totals of a case, so a term left out of either
            // side shifts that case's eccentricity directly.
            base.SumMomentsCenter();
            // S1a resisting total: weights 0 to 6 and 8 on index-1 factors, 7 and 26 on GdLl[1],
            // the remaining loads on index-0 factors. Every term comes from MomYC except 22 and
            // 23, which are taken from MomXC at factor 1.
            WallStructure.ResultData.SumMomReCLRFD_S1a = ResistingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[1] +
                ResistingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[1] +
                ResistingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[1] +
                ResistingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[1] +
                ResistingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[1] +
                ResistingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[1] +
                ResistingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[1] +
                ResistingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdLl[1] +
                ResistingMoment(WallStructure.ResultData.MomYC[26]) * WallStructure.Factors.GdLl[1] +  //Heel Dynamic sirchage
                ResistingMoment(WallStructure.ResultData.MomYC[8]) * WallStructure.Factors.GdEs[1] +
                ResistingMoment(WallStructure.ResultData.MomYC[9]) * WallStructure.Factors.GdEh[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[10]) * WallStructure.Factors.GdLl[0] + //Heel Static surcharge  
                ResistingMoment(WallStructure.ResultData.MomYC[11]) * WallStructure.Factors.GdEs[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[19]) * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[20]) * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[25]) * WallStructure.Factors.GdLl[0] +//Heel uniform dynamic
                ResistingMoment(WallStructure.ResultData.MomXC[22]) * 1 + //inertial force within the reinforced soil
                ResistingMoment(WallStructure.ResultData.MomXC[23]) * 1; //inertial force from the retained soil

            // S1a driving total: weights use MomYC with index-1 factors, while the lateral loads
            // use MomXC with index-0 factors; terms 20 and 25 are absent here though the resisting
            // total includes both.
            WallStructure.ResultData.SumMomDrCLRFD_S1a = DrivingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[1] +
                DrivingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[1] +
                DrivingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[1] +
                DrivingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[1] +
                DrivingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[1] +
                DrivingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[1] +
                DrivingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[1] +
                DrivingMoment(WallStructure.ResultData.MomXC[7]) * WallStructure.Factors.GdLl[0] +
                DrivingMoment(WallStructure.ResultData.MomXC[26]) * WallStructure.Factors.GdLl[0] +//heel dynamic sirchage
                DrivingMoment(WallStructure.ResultData.MomYC[8]) * WallStructure.Factors.GdEs[1] +
                DrivingMoment(WallStructure.ResultData.MomXC[9]) * WallStructure.Factors.GdEh[0] +
                DrivingMoment(WallStructure.ResultData.MomXC[10]) * WallStructure.Factors.GdLl[0] +//heel static surcharge
                DrivingMoment(WallStructure.ResultData.MomXC[11]) * WallStructure.Factors.GdEs[0] +
                DrivingMoment(WallStructure.ResultData.MomXC[19]) * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                DrivingMoment(WallStructure.ResultData.MomXC[22]) * 1 + //inertial force within the reinforced soil
                DrivingMoment(WallStructure.ResultData.MomXC[23]) * 1; //inertial force from the retained soil

            // LRFD -1b
            WallStructure.ResultData.SumMomReCLRFD_S1b = ResistingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[8]) * WallStructure.Factors.GdEs[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[9]) * WallStructure.Factors.GdEh[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[10]) * WallStructure.Factors.GdLl[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[11]) * WallStructure.Factors.GdEs[0] +
                ResistingMoment(WallStructure.ResultData.MomYC[19]) * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[20]) * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[22]) * 1 + //inertial force within the reinforced soil
                ResistingMoment(WallStructure.ResultData.MomYC[23]) * 1; //inertial force from the retained soil
            // S1b resisting: terms 7 and 26 follow the NhiDesign switch, and every other term sits
            // on index-0 factors.
            if (GlobalVar.Preferences.NhiDesign)
            {
                WallStructure.ResultData.SumMomReCLRFD_S1b += ResistingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdEv[0];
                WallStructure.ResultData.SumMomReCLRFD_S1b += ResistingMoment(WallStructure.ResultData.MomYC[26]) * WallStructure.Factors.GdEv[0];
            }
            else
            {
                WallStructure.ResultData.SumMomReCLRFD_S1b += ResistingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdLl[0];
                WallStructure.ResultData.SumMomReCLRFD_S1b += ResistingMoment(WallStructure.ResultData.MomYC[26]) * WallStructure.Factors.GdLl[0];
            }

            // S1b driving starts with the weight terms on index-0 factors; terms 7 and 26 are
            // added through the switch that follows.
            WallStructure.ResultData.SumMomDrCLRFD_S1b = DrivingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[0] +
                DrivingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[0] +
                DrivingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[0] +
                DrivingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[0] +
                DrivingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[0] +
                DrivingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[0] +
                DrivingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[0];

            if (GlobalVar.Preferences.NhiDesign)
            {
                WallStructure.ResultData.SumMomDrCLRFD_S1b += DrivingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdEv[0];
                WallStructure.ResultData.SumMomDrCLRFD_S1b += DrivingMoment(WallStructure.ResultData.MomYC[26]) * WallStructure.Factors.GdEv[0];
            }
            else
            {
                WallStructure.ResultData.SumMomDrCLRFD_S1b += DrivingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdLl[0];
                WallStructure.ResultData.SumMomDrCLRFD_S1b += DrivingMoment(WallStructure.ResultData.MomYC[26]) * WallStructure.Factors.GdLl[0];
            }

            // Lateral driving terms for S1b come from MomXC; term 25 is included here, while the
            // S1b resisting total omits it.
            WallStructure.ResultData.SumMomDrCLRFD_S1b += DrivingMoment(WallStructure.ResultData.MomXC[9]) * WallStructure.Factors.GdEh[0] +
                DrivingMoment(WallStructure.ResultData.MomXC[10]) * WallStructure.Factors.GdLl[0] +
                DrivingMoment(WallStructure.ResultData.MomXC[25]) * WallStructure.Factors.GdLl[0] +
                DrivingMoment(WallStructure.ResultData.MomXC[11]) * WallStructure.Factors.GdEs[0] +
                DrivingMoment(WallStructure.ResultData.MomXC[19]) * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                DrivingMoment(WallStructure.ResultData.MomXC[22]) * 1 + //inertial force within the reinforced soil
                DrivingMoment(WallStructure.ResultData.MomXC[23]) * 1; //inertial force from the retained soil

            //LRFD 1a Seismic

            WallStructure.ResultData.SumMomReCSLRFD_S1a = ResistingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[3] +
                ResistingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[3] +
                ResistingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[3] +
                ResistingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[3] +
                ResistingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[3] +
                ResistingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[3] +
                ResistingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[3] +
                ResistingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdLl[3] +
                ResistingMoment(WallStructure.ResultData.MomYC[8]) * WallStructure.Factors.GdEs[3] +
                ResistingMoment(WallStructure.ResultData.MomYC[9]) * WallStructure.Factors.GdEh[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[10]) * WallStructure.Factors.GdLl[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[11]) * WallStructure.Factors.GdEs[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[16]) * WallStructure.Factors.GdEh[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[19]) * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[20]) * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[25]) * WallStructure.Factors.GdLl[0] +//Dynamic uniform surcharge near the wall back
                ResistingMoment(WallStructure.ResultData.MomXC[22]) * 1 + //inertial force within the reinforced soil
                ResistingMoment(WallStructure.ResultData.MomXC[23]) * 1;//inertial force from the retained soil

            // Seismic S1a driving total: weights and term 8 take index-2 factors although the
            // resisting total used index 3, and term 7 takes GdLl[3]. Terms 12 to 17 enter
            // unfactored, including 16, which the resisting total scales by GdEh[2].
            WallStructure.ResultData.SumMomDrCSLRFD_S1a = DrivingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdLl[3] +
                DrivingMoment(WallStructure.ResultData.MomYC[8]) * WallStructure.Factors.GdEs[2] +
                DrivingMoment(WallStructure.ResultData.MomXC[9]) * WallStructure.Factors.GdEh[2] +
                DrivingMoment(WallStructure.ResultData.MomXC[10]) * WallStructure.Factors.GdLl[2] +
                DrivingMoment(WallStructure.ResultData.MomXC[11]) * WallStructure.Factors.GdEs[2] +
                DrivingMoment(WallStructure.ResultData.MomXC[12]) + //inconsistent surfaces surcharge on the back
                DrivingMoment(WallStructure.ResultData.MomXC[13]) + // point and line load surcharges on the back
                DrivingMoment(WallStructure.ResultData.MomXC[14]) +
                DrivingMoment(WallStructure.ResultData.MomXC[15]) +
                DrivingMoment(WallStructure.ResultData.MomXC[17]) + //horizontal surcharges of the back
                DrivingMoment(WallStructure.ResultData.MomXC[16]) +//horizontal earth forces due to the stat and unif surcharge       
                DrivingMoment(WallStructure.ResultData.MomXC[19]) * WallStructure.Factors.GdEv[0] + //front of wall foundation soil egt
                DrivingMoment(WallStructure.ResultData.MomXC[25]) * WallStructure.Factors.GdLl[2] +//Dynamic uniform surcharge near the wall back
                DrivingMoment(WallStructure.ResultData.MomXC[22]) * 1 + //inertial force within the reinforced soil
                DrivingMoment(WallStructure.ResultData.MomXC[23]) * 1;//inertial force from the retained soil

            ///B.3006.9
            ///LRFD 1b Seismic
            WallStructure.ResultData.SumMomReCSLRFD_S1b = ResistingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdLl[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[8]) * WallStructure.Factors.GdEs[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[9]) * WallStructure.Factors.GdEh[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[10]) * WallStructure.Factors.GdLl[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[11]) * WallStructure.Factors.GdEs[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[16]) * WallStructure.Factors.GdEh[2] +
                ResistingMoment(WallStructure.ResultData.MomYC[19]) * WallStructure.Factors.GdEv[0] +//front of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[20]) * WallStructure.Factors.GdEv[0] +//back of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[25]) * WallStructure.Factors.GdLl[2] +
                ResistingMoment(WallStructure.ResultData.MomXC[22]) * 1 + //inertial force within the reinforced soil
                ResistingMoment(WallStructure.ResultData.MomXC[23]) * 1;//inertial force from the retained soil

            // Seismic S1b driving total on index-2 factors, except term 19 at GdEv[0] and terms 12
            // to 17, which are unfactored.
            WallStructure.ResultData.SumMomDrCSLRFD_S1b = DrivingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdLl[2] +
                DrivingMoment(WallStructure.ResultData.MomYC[8]) * WallStructure.Factors.GdEs[2] +
                DrivingMoment(WallStructure.ResultData.MomXC[9]) * WallStructure.Factors.GdEh[2] +
                DrivingMoment(WallStructure.ResultData.MomXC[10]) * WallStructure.Factors.GdLl[2] +
                DrivingMoment(WallStructure.ResultData.MomXC[11]) * WallStructure.Factors.GdEs[2] +
                DrivingMoment(WallStructure.ResultData.MomXC[12]) + //inconsistent surfaces surcharge on the back
                DrivingMoment(WallStructure.ResultData.MomXC[13]) + // point and line load surcharges on the back
                DrivingMoment(WallStructure.ResultData.MomXC[14]) +
                DrivingMoment(WallStructure.ResultData.MomXC[15]) +
                DrivingMoment(WallStructure.ResultData.MomXC[17]) + //horizontal surcharges of the back
                DrivingMoment(WallStructure.ResultData.MomXC[16]) +//horizontal earth forces due to the stat and unif surcharge
                DrivingMoment(WallStructure.ResultData.MomXC[19]) * WallStructure.Factors.GdEv[0] +
                DrivingMoment(WallStructure.ResultData.MomXC[25]) * WallStructure.Factors.GdLl[2] +//Dynamic uniform surcharge near the wall back
                DrivingMoment(WallStructure.ResultData.MomXC[22]) * 1 + //inertial force within the reinforced soil
                DrivingMoment(WallStructure.ResultData.MomXC[23]) * 1;//inertial force from the retained soil

            //XXXXXXXXXXXXXXXXXXXXXXXXX SERVICE CONDITIONS  XXXXXXXXXXXXXXXXXXXXXXXXX
            WallStructure.ResultData.SumMomReCLRFD_Service = ResistingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdLl[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[8]) * WallStructure.Factors.GdEs[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[9]) * WallStructure.Factors.GdEh[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[10]) * WallStructure.Factors.GdLl[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[11]) * WallStructure.Factors.GdEs[4] +
                ResistingMoment(WallStructure.ResultData.MomYC[19]) * WallStructure.Factors.GdEv[4] +//front of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[20]) * WallStructure.Factors.GdEv[4] +//back of wall foundation soil egt
                ResistingMoment(WallStructure.ResultData.MomYC[25]) * WallStructure.Factors.GdLl[4] +
                ResistingMoment(WallStructure.ResultData.MomXC[22]) * 1 + //inertial force within the reinforced soil
                ResistingMoment(WallStructure.ResultData.MomXC[23]) * 1;//inertial force from the retained soil

            // Service driving total on index-4 factors; together with SumMomReCLRFD_Service it
            // yields the service eccentricity.
            WallStructure.ResultData.SumMomDrCLRFD_Service = DrivingMoment(WallStructure.ResultData.MomYC[0]) * WallStructure.Factors.GdEv[4] +
                DrivingMoment(WallStructure.ResultData.MomYC[1]) * WallStructure.Factors.GdDc[4] +
                DrivingMoment(WallStructure.ResultData.MomYC[2]) * WallStructure.Factors.GdEv[4] +
                DrivingMoment(WallStructure.ResultData.MomYC[3]) * WallStructure.Factors.GdEv[4] +
                DrivingMoment(WallStructure.ResultData.MomYC[4]) * WallStructure.Factors.GdEv[4] +
                DrivingMoment(WallStructure.ResultData.MomYC[5]) * WallStructure.Factors.GdEv[4] +
                DrivingMoment(WallStructure.ResultData.MomYC[6]) * WallStructure.Factors.GdEv[4] +
                DrivingMoment(WallStructure.ResultData.MomYC[7]) * WallStructure.Factors.GdLl[4] +
                DrivingMoment(WallStructure.ResultData.MomYC[8]) * WallStructure.Factors.GdEs[4] +
                DrivingMoment(WallStructure.ResultData.MomXC[9]) * WallStructure.Factors.GdEh[4] +
                DrivingMoment(WallStructure.ResultData.MomXC[10]) * WallStructure.Factors.GdLl[4] +
                DrivingMoment(WallStructure.ResultData.MomXC[11]) * WallStructure.Factors.GdEs[4] +
                DrivingMoment(WallStructure.ResultData.MomXC[19]) * WallStructure.Factors.GdEv[4] +//front of wall foundation soil egt
                DrivingMoment(WallStructure.ResultData.MomXC[25]) * WallStructure.Factors.GdLl[4] +//Dynamic uniform surcharge near the wall back
                DrivingMoment(WallStructure.ResultData.MomXC[22]) * 1 + //inertial force within the reinforced soil
                DrivingMoment(WallStructure.ResultData.MomXC[23]) * 1;//inertial force from the retained soil
        }

        /// <summary>
        /// Turns each case's moment totals into an eccentricity e = (resisting + driving) /
        /// vertical total and a ratio e / FreinLength. In a new calculation it may lengthen the
        /// base until the S1a ratio fits, and it returns whether every checked ratio stays within
        /// its limit.
        /// </summary>
        public override bool CalcEccentricity()
        {
            // Negative eccentricities are stored as 0. Moments adding to 45 over a vertical total
            // of 300 give e = 0.15. A zero vertical total makes the double division return
            // infinity or NaN rather than throw; NaN fails the < 0 test and is stored as it is.
            WallStructure.OFoS.EccLRFD_S1a = (WallStructure.ResultData.SumMomReCLRFD_S1a + WallStructure.ResultData.SumMomDrCLRFD_S1a) / WallStructure.ResultData.SumVLRFD_S1aEcc < 0 ? 0 :
                (WallStructure.ResultData.SumMomReCLRFD_S1a + WallStructure.ResultData.SumMomDrCLRFD_S1a) / WallStructure.ResultData.SumVLRFD_S1aEcc;
            WallStructure.OFoS.EccLRFD_S1b = (WallStructure.ResultData.SumMomReCLRFD_S1b + WallStructure.ResultData.SumMomDrCLRFD_S1b) / WallStructure.ResultData.SumVLRFD_S1b < 0 ? 0 :
                (WallStructure.ResultData.SumMomReCLRFD_S1b + WallStructure.ResultData.SumMomDrCLRFD_S1b) / WallStructure.ResultData.SumVLRFD_S1b;
            WallStructure.OFoS.EccLRFD_Service = (WallStructure.ResultData.SumMomReCLRFD_Service + WallStructure.ResultData.SumMomDrCLRFD_Service) / WallStructure.ResultData.SumVLRFD_Service < 0 ? 0 :
                (WallStructure.ResultData.SumMomReCLRFD_Service + WallStructure.ResultData.SumMomDrCLRFD_Service) / WallStructure.ResultData.SumVLRFD_Service;

            // The ratio is taken against the current FreinLength, so a longer base lowers it for
            // the same eccentricity: e = 0.15 over 3.0 gives 0.05, over 3.5 about 0.043.
            WallStructure.OFoS.Eccentricity_S1a = WallStructure.OFoS.EccLRFD_S1a / WallStructure.ResultData.FreinLength;
            WallStructure.OFoS.Eccentricity_S1b = WallStructure.OFoS.EccLRFD_S1b / WallStructure.ResultData.FreinLength;
            WallStructure.OFoS.Eccentricity_Service = WallStructure.OFoS.EccLRFD_Service / WallStructure.ResultData.FreinLength;
            //B.6
            if (WallStructure.Seismic.SeismicOn && Section.DesignType == TDesign.LRFD)
            {
                try
                {
                    // Seismic eccentricities are computed only when seismic is on and DesignType
                    // is LRFD, and unlike the static ones they are not clamped at zero.
                    WallStructure.seisOFoS.EccLRFD_S1a = (WallStructure.ResultData.SumMomReCSLRFD_S1a + WallStructure.ResultData.SumMomDrCSLRFD_S1a) / WallStructure.ResultData.SumVsLRFD_S1a;
                    WallStructure.seisOFoS.EccLRFD_S1b = (WallStructure.ResultData.SumMomReCSLRFD_S1b + WallStructure.ResultData.SumMomDrCSLRFD_S1b) / WallStructure.ResultData.SumVsLRFD_S1b;
                    WallStructure.seisOFoS.EccLRFD_Service = (WallStructure.ResultData.SumMomReCSLRFD_Service + WallStructure.ResultData.SumMomDrCSLRFD_Service) / WallStructure.ResultData.SumVsLRFD_Service;

                    WallStructure.seisOFoS.Eccentricity_S1a = WallStructure.seisOFoS.EccLRFD_S1a / WallStructure.ResultData.FreinLength;
                    WallStructure.seisOFoS.Eccentricity_S1b = WallStructure.seisOFoS.EccLRFD_S1b / WallStructure.ResultData.FreinLength;
                    WallStructure.seisOFoS.Eccentricity_Service = WallStructure.seisOFoS.EccLRFD_Service / WallStructure.ResultData.FreinLength;
                }
                catch
                {
                    WallStructure.seisOFoS.Eccentricity = 0;
                }
                if (WallStructure.seisOFoS.Eccentricity < 0)
                {
                    WallStructure.seisOFoS.Eccentricity = 0;
                }
            }

            // Only a new calculation with no fixed length may lengthen. When the S1a ratio is
            // above the IFoS limit, the base grows by one Increment, reactions are rebuilt at the
            // new length and the method calls itself. Recursion ends once the ratio fits or
            // FreinLength passes four times Ht (20 for Ht 5), which shows a message; the inner
            // call's return value is ignored and the checks below read the fields it left.
            if (WallStructure.CalcMode == TCalcMode.cmNewCalc && WallStructure.Geometry.FixedLen == 0)
            {
                if (WallStructure.OFoS.Eccentricity_S1a > 0 && WallStructure.OFoS.Eccentricity_S1a > WallStructure.IFoS.Eccentricity)
                {
                    LengthenReinforcing(WallStructure.Geometry.Increment);
                    CalcReactions(0, WallStructure.ResultData.FreinLength);

                    if (WallStructure.ResultData.FreinLength > 4 * WallStructure.Geometry.Ht)
                    {
                        System.Windows.Forms.MessageBox.Show("Length exceeds 4 x height, aborting calculation");
                    }
                    else
                    {
                        CalcEccentricity();
                    }
                }
            }

            // Checks run in the order S1a, S1b, then the two seismic ratios when seismic is on.
            // The service ratio is stored but never decides the result, and a ratio exactly equal
            // to its limit passes.
            if (WallStructure.OFoS.Eccentricity_S1a > WallStructure.IFoS.Eccentricity)
            {
                return false;
            }
            else if (WallStructure.OFoS.Eccentricity_S1b > WallStructure.IFoS.Eccentricity)
            {
                return false;
            }
            else if (WallStructure.Seismic.SeismicOn)
            {
                // Seismic ratios are compared with seisIFoS.Eccentricity rather than the static
                // limit.
                if (WallStructure.seisOFoS.Eccentricity_S1a > WallStructure.seisIFoS.Eccentricity)
                {
                    return false;
                }
                else if (WallStructure.seisOFoS.Eccentricity_S1b > WallStructure.seisIFoS.Eccentricity)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Computes factored bearing capacity and applied pressure for S1b and service over an
        /// effective base width and stores the capacity-to-pressure ratios in OFoS. It passes when
        /// the S1b ratio, and the seismic S1b ratio when seismic is on, is at least 1. It relies on
        /// the eccentricities CalcEccentricity left in OFoS.
        /// </summary>
        public override bool CalcBearing(double baseLength)
        {
            double DepthEmbedment;
            double baseWidth = baseLength;

            // The Ncm, Nqm, Ngm, Cwq and Cwg values read below come from ResultData, so they must
            // hold this pass's values by the time the capacity is formed.
            base.CalcBearing(baseLength);

            // With the ZeroEmbedment preference, the embedment term of every capacity below drops
            // out.
            if (GlobalVar.Preferences.ZeroEmbedment)
            {
                DepthEmbedment = 0;
            }
            else
            {
                DepthEmbedment = this.WallStructure.Geometry.Embed;
            }

            // The effective width is FreinLength − 2e when e is positive; e was clamped at zero
            // earlier, so the else branch covers e = 0. FreinLength 4.0 with e 0.3 gives 3.4.
            if (WallStructure.OFoS.EccLRFD_S1b > 0)
                baseWidth = WallStructure.ResultData.FreinLength - 2 * WallStructure.OFoS.EccLRFD_S1b;
            else
                baseWidth = WallStructure.ResultData.FreinLength;

            // Capacity = c·Ncm + D·γ·Nqm·Cwq + 0.5·γ·B'·Ngm·Cwg. With c 0, D 0.5, γ 18, Nqm 18.4,
            // Cwq and Cwg 1, B' 3.4 and Ngm 22.4, it is 165.6 + 685.4 = 851.0 before the
            // resistance factor.
            WallStructure.QnS1b = WallStructure.FoundationSoil.Coh * WallStructure.ResultData.Ncm
            + DepthEmbedment * WallStructure.FoundationSoil.Gamma * WallStructure.ResultData.Nqm
            * WallStructure.ResultData.Cwq + 0.5 * WallStructure.FoundationSoil.Gamma
            * baseWidth * WallStructure.ResultData.Ngm * WallStructure.ResultData.Cwg;
            // S1b capacity takes RfBr[0]; the service capacity below takes RfBr[2].
            WallStructure.QnS1b *= WallStructure.Factors.RfBr[0];

            if (WallStructure.OFoS.EccLRFD_S1b > 0)
            {
                // Applied pressure is the S1b vertical total spread over the same effective width;
                // a total of 300 over 3.4 gives about 88.2.
                WallStructure.BearingLRFD_S1b = WallStructure.ResultData.SumVLRFD_S1b / baseWidth;
            }
            else
            {
                WallStructure.BearingLRFD_S1b =
                    WallStructure.ResultData.SumVLRFD_S1b / WallStructure.ResultData.FreinLength;
            }

            // The ratio is capacity over pressure, and 1.0 or more passes; a zero pressure makes
            // it infinite.
            WallStructure.OFoS.BearingLRFD_S1b = WallStructure.QnS1b / WallStructure.BearingLRFD_S1b;

            // The service check repeats the same steps with the service eccentricity and service
            // vertical total.
            if (this.WallStructure.OFoS.EccLRFD_Service > 0)
                baseWidth = WallStructure.ResultData.FreinLength - 2 * WallStructure.OFoS.EccLRFD_Service;
            else
                baseWidth = WallStructure.ResultData.FreinLength;

            WallStructure.QnService = WallStructure.FoundationSoil.Coh * WallStructure.ResultData.Ncm
                + DepthEmbedment * WallStructure.FoundationSoil.Gamma *
                WallStructure.ResultData.Nqm * WallStructure.ResultData.Cwq + 0.5 * WallStructure.FoundationSoil.Gamma *
                baseWidth * WallStructure.ResultData.Ngm * WallStructure.ResultData.Cwg;
            WallStructure.QnService *= WallStructure.Factors.RfBr[2];

            if (WallStructure.OFoS.EccLRFD_Service > 0)
            {
                WallStructure.BearingLRFD_Service = WallStructure.ResultData.SumVLRFD_Service / baseWidth;
            }
            else
            {
                WallStructure.BearingLRFD_Service =
                    WallStructure.ResultData.SumVLRFD_Service / WallStructure.ResultData.FreinLength;
            }

            // The service ratio is stored but does not affect the return value.
            WallStructure.OFoS.BearingLRFD_Service = WallStructure.QnService / WallStructure.BearingLRFD_Service;

            // CalcBearingSeismic receives the service width just computed and works out its own
            // seismic width. The width passed in only reaches its first WaterCorrectionFactor
            // call.
            if (WallStructure.Seismic.SeismicOn)
                this.CalcBearingSeismic(baseWidth, DepthEmbedment);

            if (WallStructure.OFoS.BearingLRFD_S1b < 1)
            {
                return false;
            }
            else
            {
                if (WallStructure.Seismic.SeismicOn)
                {
                    if (WallStructure.seisOFoS.BearingLRFD_S1b < 1)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Repeats the bearing calculation for the seismic S1b case, and for service loads with the
        /// seismic service vertical total, writing seisOFoS.BearingLRFD_S1b and
        /// OFoS.sBearingLRFD_Service. It also overwrites QnService, which CalcBearing computed just
        /// before calling it.
        /// </summary>
        public void CalcBearingSeismic(double baseWidth, double depthEmbedment)
        {
            this.WaterCorrectionFactor(depthEmbedment, baseWidth);

            if (WallStructure.seisOFoS.EccLRFD_S1b > 0)
                baseWidth = WallStructure.ResultData.FreinLength - 2 * WallStructure.seisOFoS.EccLRFD_S1b;
            else
                baseWidth = WallStructure.ResultData.FreinLength;

            // WaterCorrectionFactor runs a second time, now with the width from the seismic
            // eccentricity, after the first call with the width passed in.
            WaterCorrectionFactor(depthEmbedment, baseWidth);

            // Same capacity formula as the static check, at the seismic effective width and with
            // RfBr[0].
            WallStructure.QnsS1b = WallStructure.FoundationSoil.Coh * WallStructure.ResultData.Ncm
                + depthEmbedment * WallStructure.FoundationSoil.Gamma * WallStructure.ResultData.Nqm *
                WallStructure.ResultData.Cwq + 0.5 * WallStructure.FoundationSoil.Gamma *
                baseWidth * WallStructure.ResultData.Ngm * WallStructure.ResultData.Cwg;
            WallStructure.QnsS1b *= WallStructure.Factors.RfBr[0];

            if (WallStructure.seisOFoS.EccLRFD_S1b > 0)
            {
                WallStructure.sBearingLRFD_S1b = WallStructure.ResultData.SumVsLRFD_S1b / baseWidth;
            }
            else
            {
                WallStructure.sBearingLRFD_S1b =
                    WallStructure.ResultData.SumVsLRFD_S1b / WallStructure.ResultData.FreinLength;
            }
            // This is the seismic S1b ratio that CalcBearing's pass test reads after this method
            // returns.
            WallStructure.seisOFoS.BearingLRFD_S1b = WallStructure.QnsS1b / WallStructure.sBearingLRFD_S1b;

            if (WallStructure.ResultData.FreinLength - 2 * WallStructure.seisOFoS.EccLRFD_S1b > 0)
            {
                WallStructure.sBearingLRFD_S1b = WallStructure.ResultData.SumVsLRFD_S1b / (WallStructure.ResultData.FreinLength - 2 *
                    WallStructure.OFoS.EccLRFD_S1b);
            }
            else
            {
                WallStructure.sBearingLRFD_S1b =
                    WallStructure.ResultData.SumVsLRFD_S1b / WallStructure.ResultData.FreinLength;
            }

            //'Calculate bearing using service loads

            if (WallStructure.OFoS.EccLRFD_Service > 0)
                baseWidth = WallStructure.ResultData.FreinLength - 2 * WallStructure.OFoS.EccLRFD_Service;
            else
                baseWidth = WallStructure.ResultData.FreinLength;

            // Service capacity is recomputed from the static service eccentricity, replacing the
            // QnService that CalcBearing stored. Only the applied pressure differs from
            // CalcBearing's service check, because it uses SumVsLRFD_Service.
            WallStructure.QnService = WallStructure.FoundationSoil.Coh * WallStructure.ResultData.Ncm
                + depthEmbedment * WallStructure.FoundationSoil.Gamma *
                WallStructure.ResultData.Nqm * WallStructure.ResultData.Cwq + 0.5 * WallStructure.FoundationSoil.Gamma *
                baseWidth * WallStructure.ResultData.Ngm * WallStructure.ResultData.Cwg;
            WallStructure.QnService *= WallStructure.Factors.RfBr[2];

            if (WallStructure.OFoS.EccLRFD_Service > 0)
            {
                WallStructure.sBearingLRFD_Service = WallStructure.ResultData.SumVsLRFD_Service / baseWidth;
            }
            else
            {
                WallStructure.sBearingLRFD_Service =
                    WallStructure.ResultData.SumVsLRFD_Service / WallStructure.ResultData.FreinLength;
            }

            // The result is stored on OFoS, not on seisOFoS.
            WallStructure.OFoS.sBearingLRFD_Service = WallStructure.QnService / WallStructure.sBearingLRFD_Service;
        }

        /// <summary>
        /// Lengthens FreinLength one Increment at a time until the smallest rounded sliding ratio
        /// is at least 1. At each length it reruns the full chain of reactions, weights, forces,
        /// lever arms, sums and sliding.
        /// </summary>
        public override void SetSlidingLength()
        {
            double Length = WallStructure.ResultData.FreinLength;
            // Starting at −1 forces at least one full pass, even when the current length already
            // satisfies sliding.
            double resultState = -1;

            while (resultState < 1)
            {
                // The chain is rerun in full at each length, so CalcSliding sees totals for that
                // length rather than stale ones from the previous pass.
                CalcReactions(0, Length);
                CalcWeights();
                CalcVerticals();
                CalcHorizontals();
                CalcLengths();
                CalcLengthsCenter();
                SumForces();
                CalcSliding();

                if (!(Section.WallStructure.Seismic.SeismicOn && Section.DesignType == TDesign.LRFD))
                {
                    // Ratios are rounded to two places before the test, so 0.996 counts as 1.00
                    // and passes, while 0.994 rounds to 0.99 and triggers another step.
                    resultState = Math.Min(Math.Round(WallStructure.OFoS.Sliding, 2),
                        Math.Round(WallStructure.OFoS.SlidingFndn, 2));
                }
                else
                {
                    // The seismic ratios join the minimum only when seismic is on and DesignType
                    // is LRFD.
                    resultState = Math.Min(Math.Round(WallStructure.OFoS.Sliding, 2),
                        Math.Round(WallStructure.OFoS.SlidingFndn, 2));
                    resultState = Math.Min(resultState, Math.Round(WallStructure.OFoS.SlidingFndn, 2));
                    resultState = Math.Min(resultState,
                        Math.Round(WallStructure.seisOFoS.Sliding, 2));
                    resultState = Math.Min(resultState,
                        Math.Round(WallStructure.seisOFoS.SlidingFndn, 2));
                }

                // FreinLength follows the local length at once, so steps that read FreinLength
                // rather than the Length argument also work at the new value. With a zero
                // Increment the length never grows, and the loop ends only if the ratio reaches 1.
                if (resultState < 1)
                {
                    Length += WallStructure.Geometry.Increment;
                    WallStructure.ResultData.FreinLength = Length;
                }

                // The cap is twice GradeTop.Y, 12 for a GradeTop.Y of 6. Because the length is
                // raised before this test, FreinLength keeps the value that passed the cap when
                // the method returns.
                if (Length > (2 * WallStructure.GeoPts.GradeTop.Y))
                {
                    System.Windows.Forms.MessageBox.Show("Reinforcement lengths are > 2x the " + Environment.NewLine +
                        "wall height, check the input");
                    return;
                }
            }
        }

        #region LRFD Grid Pressures
        /// <summary>
        /// Returns the factored lateral pressure at a given height for a reinforcement layer. It
        /// adds soil pressure from depth, a share of each surface load strip and, on a sloped
        /// backfill, a slope term; each term is multiplied by the internal Ka and then by the
        /// static or seismic load factors.
        /// </summary>
        public override double CalcGridPressure(double height, bool seismic)
        {
            double hScale;
            double pressure = 0;
            double kaLowLoad = 0;
            double kaLoad = 0;
            double kaLoad2 = 0;
            double kaSlope = 0;
            double kaUniform = 0;

            // Reactions are rebuilt at this height and the current FreinLength before any value is
            // read.
            CalcReactions(height, WallStructure.ResultData.FreinLength);

            // From here on, height holds the GetDepth result, and every term below uses that
            // value.
            height = this.GetDepth(height);
            double DeadLoad = WallStructure.Geometry.DeadLoad;
            kaLowLoad = 0;
            double LL = WallStructure.Geometry.LiveLoad;
            double LL2 = WallStructure.Geometry.LiveLoad2;
            double UniformLoad = WallStructure.Geometry.UniformLoad;

            // x1 is the horizontal reach of the internal failure plane at this depth. For FRho 60°
            // the first factor is tan 30° ≈ 0.577, so depth 3.0 gives 1.73; adding block depth 0.3
            // gives 2.03 when DesignHt equals Ht, which makes the batter term zero.
            double x1 = Math.Tan((Math.PI / 2) - WallStructure.InternalEP.FRho) * height + Routines.Routines.GetBlockDepth() +
                (WallStructure.Geometry.Ht - WallStructure.Geometry.DesignHt) * Math.Tan(WallStructure.Geometry.Batter);
            // Soil term: depth × γ × Ka, so 3.0 × 19 × 0.33 ≈ 18.8.
            double prh = height * WallStructure.InternalSoil.Gamma * WallStructure.InternalEP.FKa;

            // On a level backfill, each load strip counts only where it lies inside x1, scaled by
            // the share of x1 it covers. With x1 2.0, LLOffset.X 0.5, GradeTop.X 0, LiveWidth 3.0
            // and LL 12, the strip runs past x1, so kaLoad = 12 × (2.0 − 0.5) / 2.0 × Ka 0.33 ≈
            // 2.97.
            if (WallStructure.Geometry.SlopeAngle == 0)
            {
                // hScale is the strip's start measured from GradeTop.X, clamped at zero, so a
                // strip starting at or in front of the grade top is treated as starting there.
                hScale = WallStructure.GeoPts.LLOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0)
                {
                    hScale = 0;
                }
                if (WallStructure.GeoPts.LLOffset.X < x1)
                {
                    if (WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth > x1)
                    {
                        kaLoad = LL * (x1 - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                    else
                    {
                        // A strip that ends inside x1 contributes only its own covered run (offset
                        // plus width minus hScale) over x1.
                        kaLoad = LL * (WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth -
                                                                hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                }

                // The second live load repeats the same steps with its own offset and width.
                hScale = WallStructure.GeoPts.LL2Offset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0)
                {
                    hScale = 0;
                }
                if (WallStructure.GeoPts.LL2Offset.X < x1)
                {
                    if (WallStructure.GeoPts.LL2Offset.X + WallStructure.Geometry.LiveLoad2Width > x1)
                    {
                        kaLoad2 = LL2 * (x1 - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                    else
                    {
                        kaLoad2 = LL2 * (WallStructure.GeoPts.LL2Offset.X + WallStructure.Geometry.LiveLoad2Width
                            - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                }

                // The dead-load strip yields kaLowLoad, which the final sum factors with GdEs
                // rather than GdEv or GdLl.
                hScale = WallStructure.GeoPts.DLOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0)
                {
                    hScale = 0;
                }
                if (WallStructure.GeoPts.DLOffset.X < x1)
                {
                    if (WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth > x1)
                    {
                        kaLowLoad = DeadLoad * (x1 - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                    else
                    {
                        kaLowLoad = DeadLoad * (WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth -
                                                hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                }

                // The uniform load contributes only when its offset lies inside x1.
                hScale = WallStructure.GeoPts.UniformOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0)
                {
                    hScale = 0;
                }
                if (WallStructure.GeoPts.UniformOffset.X < x1)
                {
                    if (WallStructure.GeoPts.UniformWidth.X > x1)
                    {
                        kaUniform = UniformLoad * (x1 - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                    else
                    {
                        kaUniform = UniformLoad * (x1 - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                }
            }
            else
            {
                // On a sloped backfill, the first live load, dead load and uniform load are
                // handled as on level ground. There is no second live-load term, so kaLoad2 stays
                // 0.
                hScale = WallStructure.GeoPts.LLOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0)
                {
                    hScale = 0;
                }
                if (WallStructure.GeoPts.LLOffset.X < x1)
                {
                    if (WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth > x1)
                    {
                        kaLoad = LL * (x1 - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                    else
                    {
                        kaLoad = LL * (WallStructure.GeoPts.LLOffset.X +
                            WallStructure.Geometry.LiveWidth - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                }

                hScale = WallStructure.GeoPts.DLOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0)
                {
                    hScale = 0;
                }
                if (WallStructure.GeoPts.DLOffset.X < x1)
                {
                    if (WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth > x1)
                    {
                        kaLowLoad = DeadLoad * (x1 - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                    else
                    {
                        kaLowLoad = DeadLoad * (WallStructure.GeoPts.DLOffset.X +
                           WallStructure.Geometry.DeadWidth - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                }

                hScale = WallStructure.GeoPts.UniformOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0)
                {
                    hScale = 0;
                }
                if (WallStructure.GeoPts.UniformOffset.X < x1)
                {
                    if (WallStructure.GeoPts.UniformWidth.X > x1)
                    {
                        kaUniform = UniformLoad * (x1 - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                    else
                    {
                        kaUniform = UniformLoad * (x1 - hScale) / x1 * WallStructure.InternalEP.FKa;
                    }
                }

                // prb is 0.7 × Ht, plus the length of the last wall row when the O7HDepth
                // preference is set; Ht 6.0 gives 4.2 without it.
                double prb;
                if (GlobalVar.Preferences.O7HDepth)
                    prb = 0.7 * WallStructure.Geometry.Ht + WallStructure.WallRows[WallStructure.WallRows.Count - 1].Length;
                else
                    prb = 0.7 * WallStructure.Geometry.Ht;

                // When the slope reaches prb, the slope surcharge is half the rise over prb −
                // SlopeToe.X, times γ and the internal Ka. prb 4.2, SlopeToe.X 0.2 and tan(slope)
                // 0.5 give 0.5 × 4.0 × 0.5 = 1.0, times 19 × 0.33 ≈ 6.27.
                if (WallStructure.Geometry.SlopeLength + WallStructure.GeoPts.SlopeToe.X >= prb)
                {
                    kaSlope = 0.5 * ((prb -
                                      WallStructure.GeoPts.SlopeToe.X)
                        * Math.Tan(WallStructure.Geometry.SlopeAngle)) * WallStructure.ExternalSoil.Gamma * WallStructure.InternalEP.FKa;
                }
                else
                {
                    // A shorter slope is averaged over prb − SlopeToe.X: the slope triangle 0.5 ×
                    // SlopeLength² × tan(slope), plus the crest height SlopeOff.Y − GradeTop.Y
                    // over prb less Util.ft_mt(1) less SlopeLength, all times γ and Ka.
                    kaSlope = (0.5 * WallStructure.Geometry.SlopeLength * Math.Tan(WallStructure.Geometry.SlopeAngle)
                        * WallStructure.Geometry.SlopeLength + (WallStructure.GeoPts.SlopeOff.Y -
                        WallStructure.GeoPts.GradeTop.Y) *
                        (prb - Util.ft_mt(1) - WallStructure.Geometry.SlopeLength)) / (prb -
                        WallStructure.GeoPts.SlopeToe.X)
                        * WallStructure.ExternalSoil.Gamma * WallStructure.InternalEP.FKa;
                }
            }

            pressure = 0;

            // Static factors are index 0 and seismic ones index 2. NhiDesign factors live loads
            // as EV.
            if (!seismic)
            {
                if (GlobalVar.Preferences.NhiDesign)
                {
                    pressure = prh * WallStructure.Factors.GdEv[0] + kaLoad * WallStructure.Factors.GdEv[0] +
                     kaLoad2 * WallStructure.Factors.GdEv[0] +
                     kaLowLoad * WallStructure.Factors.GdEs[0] + kaSlope * WallStructure.Factors.GdEv[0] +
                     kaUniform * WallStructure.Factors.GdEv[0];
                }
                else
                {
                    // In both preference settings the soil, slope and uniform terms use GdEv and
                    // the dead-load term GdEs. For example, prh 18.8 and kaLoad 2.97 with GdEv[0]
                    // taken as 1.35 and GdLl[0] as 1.75 give 25.4 + 5.2 ≈ 30.6 when no other term
                    // is present.
                    pressure = prh * WallStructure.Factors.GdEv[0] + kaLoad * WallStructure.Factors.GdLl[0] +
                         kaLoad2 * WallStructure.Factors.GdLl[0] +
                         kaLowLoad * WallStructure.Factors.GdEs[0] + kaSlope * WallStructure.Factors.GdEv[0] +
                         kaUniform * WallStructure.Factors.GdEv[0];
                }

                return pressure;
            }
            else
            {
                if (GlobalVar.Preferences.NhiDesign)
                {
                    // Seismic pressures pair each term with the same factor family on index 2.
                    pressure = prh * WallStructure.Factors.GdEv[2] + kaLoad * WallStructure.Factors.GdEv[2] +
                       kaLoad2 * WallStructure.Factors.GdEv[2] +
                       kaLowLoad * WallStructure.Factors.GdEs[2] + kaSlope * WallStructure.Factors.GdEv[2] +
                       kaUniform * WallStructure.Factors.GdEv[2];
                }
                else
                {
                    pressure = prh * WallStructure.Factors.GdEv[2] + kaLoad * WallStructure.Factors.GdLl[2] +
                        kaLoad2 * WallStructure.Factors.GdLl[2] +
                        kaLowLoad * WallStructure.Factors.GdEs[2] + kaSlope * WallStructure.Factors.GdEv[2] +
                        kaUniform * WallStructure.Factors.GdEv[2];

                }

                return pressure;
            }
        }

        /// <summary>
        /// Scales the tension components computed for a layer by their load factors and adds them
        /// into Tmax and the pullout demand Tmax_po. On seismic passes it also builds Srs_tn and
        /// Srs_po from those factored static parts.
        /// </summary>
        public override void CalcGridPressure(double height, bool seismic, CydaZo.Reinforcing reinforcing)
        {
            // Each component is multiplied in place right after this base call fills it.
            base.CalcGridPressure(height, seismic, reinforcing);

            reinforcing.Tmax_Pa *= WallStructure.Factors.GdEv[0];

            // Water terms are factored only when Water is set and the back water elevation is
            // above zero; the same test picks the water form of the totals below.
            if (WallStructure.Geometry.Water && WallStructure.GeoPts.W_ElevBack.Y > 0)
            {
                reinforcing.Tmax_Paw1 *= WallStructure.Factors.GdEv[0];
                reinforcing.Tmax_Paw2 *= WallStructure.Factors.GdEv[0];
                reinforcing.Tmax_Paw3 *= WallStructure.Factors.GdEv[0];
            }

            // Dead-load tension takes GdEs and the uniform load GdEv; the live-load terms follow
            // the NhiDesign switch.
            reinforcing.Tmax_Pasdl *= WallStructure.Factors.GdEs[0];
            reinforcing.Tmax_PasUnformdl *= WallStructure.Factors.GdEv[0];
            if (GlobalVar.Preferences.NhiDesign)
            {
                reinforcing.Tmax_Pasll *= WallStructure.Factors.GdEv[0];
                reinforcing.Tmax_Pasll2 *= WallStructure.Factors.GdEv[0];
            }
            else
            {
                reinforcing.Tmax_Pasll *= WallStructure.Factors.GdLl[0];
                reinforcing.Tmax_Pasll2 *= WallStructure.Factors.GdLl[0];
            }


            // With water, Tmax is built from Paw1 and Paw3 in place of Pa. Tmax_po leaves out both
            // live-load terms: Pa 10, Pasll 3, Pasll2 0, Pasdl 2 and no uniform load give Tmax 15
            // and Tmax_po 12.
            if (WallStructure.Geometry.Water && WallStructure.GeoPts.W_ElevBack.Y > 0)
            {
                reinforcing.Tmax = (reinforcing.Tmax_Paw1 + reinforcing.Tmax_Paw3 + reinforcing.Tmax_Pasll
                    + reinforcing.Tmax_Pasll2 + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl);
                reinforcing.Tmax_po = (reinforcing.Tmax_Paw1 + reinforcing.Tmax_Paw3
                    + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl);
            }
            else
            {
                reinforcing.Tmax = (reinforcing.Tmax_Pa + reinforcing.Tmax_Pasll
                    + reinforcing.Tmax_Pasll2 + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl);
                reinforcing.Tmax_po = (reinforcing.Tmax_Pa
                    + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl);
            }

            // A static pass ends after the totals. A seismic pass factors the Tult live-load terms
            // on index 2 and forms Srs_tn and Srs_po from Tmax_Pa, Tmax_Pasdl and Tmax_PasUnformdl
            // as they stand after the static factors above.
            if (!seismic)
            {

            }
            else
            {
                if (GlobalVar.Preferences.NhiDesign)
                {
                    reinforcing.Tult_Pasll *= WallStructure.Factors.GdEv[2];
                    reinforcing.Tult_Pasll2 *= WallStructure.Factors.GdEv[2];
                }
                else
                {
                    reinforcing.Tult_Pasll *= WallStructure.Factors.GdLl[2];
                    reinforcing.Tult_Pasll2 *= WallStructure.Factors.GdLl[2];
                }

                reinforcing.Srs_tn = (reinforcing.Tmax_Pa + reinforcing.Tult_Pasll
                        + reinforcing.Tult_Pasll2 + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl);
                // Srs_po, like Tmax_po, leaves out the live-load terms; CalcPullout compares
                // SPullout with Srs_po plus Srt_po.
                reinforcing.Srs_po = (reinforcing.Tmax_Pa + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl);

            }
        }
        #endregion
        #region Pullout Formulas

        /// <summary>
        /// Returns the factored vertical force on a layer's embedded length Le: soil weight above
        /// the layer plus, where they reach, a slope wedge, a dead-load strip and a uniform-load
        /// strip. Added terms use factor index 3 on seismic passes and index 1 otherwise.
        /// CalcPullout multiplies the result by 2 × rhoa × Alpha, so this value scales pullout
        /// capacity directly.
        /// </summary>
        public override double GetConfinement(int idx)
        {
            double tanRho = Math.Tan((WallStructure.InternalEP.FRho));
            // a2 is the complement of FRho, so tan(a2) turns a height into the horizontal run of a
            // plane inclined at FRho from horizontal.
            double a2 = Math.PI / 2 - WallStructure.InternalEP.FRho;
            double reinOrgnY = WallStructure.Reinforcing[idx].Origin.Y;
            // Load offsets are shifted by the layer's Y times tan(FFaceAngle), moving them by the
            // face offset at the layer's level.
            double reinOrgnLLO = (WallStructure.GeoPts.LLOffset.X +
                     (reinOrgnY * Math.Tan(WallStructure.InternalEP.FFaceAngle)));
            double reinOrgnUFO = (WallStructure.GeoPts.UniformOffset.X +
                     (reinOrgnY * Math.Tan(WallStructure.InternalEP.FFaceAngle)));
            // EPOffsetXPos is the plane's horizontal run at the layer's Y plus block depth, minus
            // the same face shift.
            double EPOffsetXPos = (reinOrgnY * Math.Tan(a2) + Routines.Routines.GetBlockDepth() - reinOrgnY *
                    Math.Tan(WallStructure.InternalEP.FFaceAngle));
            var layerLength = WallStructure.Reinforcing[idx].Lngth;
            // ssSlope is the full slope rise, the horizontal extent SlopeOff.X − SlopeToe.X times
            // tan(slope); for example, 4.0 × 0.5 = 2.0.
            double ssSlope = ((WallStructure.GeoPts.SlopeOff.X - WallStructure.GeoPts.SlopeToe.X)
                    * Math.Tan(WallStructure.Geometry.SlopeAngle));
            // Base term: depth × γ × Le × GdEv[1]; depth 2.0, γ 19, Le 1.5 and a factor of 1.0
            // give 57. This term always uses index 1, even on seismic passes, while the added
            // terms below switch to index 3.
            double vs = GetDepth((double)(WallStructure.Reinforcing[idx].Origin.Y))
                * WallStructure.InternalSoil.Gamma * WallStructure.Reinforcing[idx].Le * WallStructure.Factors.GdEv[1];

            double epOffsetY = reinOrgnY;
            // widthSub is the plane's x position at the layer: Y / tan(FRho) + BottomBack.X.
            double widthSub = epOffsetY / tanRho + WallStructure.GeoPts.BottomBack.X;
            // reinLenAngleBatter is the layer length plus Y × tan(Alpha − 90°), the x reached by
            // the layer's end once the batter is counted.
            double reinLenAngleBatter = WallStructure.Reinforcing[idx].Lngth + epOffsetY * Math.Tan(
                WallStructure.Geometry.Alpha - Math.PI / 2);

            // The slope wedge is added only on a sloped backfill whose toe lies short of the
            // layer's end, Origin.X + Lngth.
            if (WallStructure.Geometry.SlopeAngle != 0 && (WallStructure.GeoPts.SlopeToe.X <
                     (WallStructure.Reinforcing[idx].Origin.X + WallStructure.Reinforcing[idx].Lngth)))
            {
                double wl1, wl2;
                // First case, used when the shifted live-load offset lies past the layer or the
                // layer ends within the slope length. The soil above Le is treated as a trapezoid
                // with end heights wl1 and wl2, averaged and multiplied by γ and Le. wl1 is the
                // slope rise at the plane, or the layer depth when the plane lies in front of the
                // toe.
                if (reinOrgnLLO > layerLength || (WallStructure.Reinforcing[idx].Lngth +
                     reinOrgnY * Math.Tan(WallStructure.InternalEP.FFaceAngle))
                    <= WallStructure.Geometry.SlopeLength)
                {
                    if (EPOffsetXPos - GetDepth((double)(WallStructure.Reinforcing[idx].Origin.Y))
                        * Math.Tan(WallStructure.InternalEP.FFaceAngle) > WallStructure.GeoPts.SlopeToe.X)
                    {
                        wl1 = (EPOffsetXPos - GetDepth((double)(WallStructure.Reinforcing[idx].Origin.Y))
                            * Math.Tan(WallStructure.InternalEP.FFaceAngle) - WallStructure.GeoPts.SlopeToe.X) *
                            Math.Tan(WallStructure.Geometry.SlopeAngle);

                    }
                    else
                    {
                        wl1 = GetDepth((double)(WallStructure.Reinforcing[idx].Origin.Y));
                    }

                    wl2 = (layerLength - GetDepth((double)(WallStructure.Reinforcing[idx].Origin.Y))
                        * Math.Tan(WallStructure.InternalEP.FFaceAngle) - WallStructure.GeoPts.SlopeToe.X)
                            * Math.Tan(WallStructure.Geometry.SlopeAngle);

                    if (WallStructure.Seismic.SeismicOn)
                    {
                        vs += ((wl1 + wl2) / 2) * (WallStructure.InternalSoil.Gamma) *
                            WallStructure.Reinforcing[idx].Le * WallStructure.Factors.GdEv[3];
                    }
                    else
                    {

                        vs += ((wl1 + wl2) / 2) * (WallStructure.InternalSoil.Gamma) *
                            WallStructure.Reinforcing[idx].Le * WallStructure.Factors.GdEv[1];
                    }
                }
                else if (((EPOffsetXPos) + reinOrgnY * Math.Tan(WallStructure.InternalEP.FFaceAngle)) >= WallStructure.Geometry.SlopeLength)
                {
                    // Second case, when the plane's position lies at or past the slope length: the
                    // whole rise ssSlope sits over Le.
                    if (WallStructure.Seismic.SeismicOn)
                    {
                        vs += ssSlope * (WallStructure.InternalSoil.Gamma) * WallStructure.Reinforcing[idx].Le * WallStructure.Factors.GdEv[3];
                    }
                    else
                    {
                        vs += ssSlope * (WallStructure.InternalSoil.Gamma) * WallStructure.Reinforcing[idx].Le * WallStructure.Factors.GdEv[1];
                    }
                }
                else
                {
                    // Third case: a trapezoid from the plane to tSlope, then a block of height
                    // ssSlope from tSlope to the layer's end, both times γ; Le does not appear in
                    // this product.
                    double tSlope = WallStructure.Geometry.SlopeLength + GetDepth((double)(WallStructure.Reinforcing[idx].Origin.Y)) *
                        Math.Tan(WallStructure.InternalEP.FFaceAngle);
                    wl1 = (EPOffsetXPos - GetDepth((double)(WallStructure.Reinforcing[idx].Origin.Y))
                        * Math.Tan(WallStructure.InternalEP.FFaceAngle)) * Math.Tan(WallStructure.Geometry.SlopeAngle);
                    wl2 = ssSlope;

                    if (WallStructure.Seismic.SeismicOn)
                    {
                        vs += ((((wl1 + wl2) / 2) * (tSlope - EPOffsetXPos)) + ((layerLength - tSlope) * wl2)) *
                            (WallStructure.InternalSoil.Gamma) * (WallStructure.Factors.GdEv[3]);
                    }
                    else
                    {
                        vs += ((((wl1 + wl2) / 2) * (tSlope - EPOffsetXPos)) + ((layerLength - tSlope) * wl2)) *
                            (WallStructure.InternalSoil.Gamma) * (WallStructure.Factors.GdEv[1]);
                    }
                }
            }

            // Dead load adds only when it is positive and its shifted offset lies short of
            // reinLenAngleBatter. DLWidth.X is used as the x where the strip ends, so the three
            // cases take either the full Le, the run from the offset to the layer's end, or the
            // run from widthSub to the strip's end; a strip fitting none of them adds nothing.
            if (WallStructure.Geometry.DeadLoad > 0)
            {
                if (WallStructure.GeoPts.DLOffset.X + reinOrgnY *
                     Math.Tan(WallStructure.InternalEP.FFaceAngle) < reinLenAngleBatter)
                {
                    if ((WallStructure.GeoPts.DLOffset.X + reinOrgnY * Math.Tan(WallStructure.InternalEP.FFaceAngle)) <
                            widthSub && WallStructure.GeoPts.DLWidth.X > reinLenAngleBatter)
                    {
                        if (WallStructure.Seismic.SeismicOn)
                        {
                            vs += WallStructure.Geometry.DeadLoad * WallStructure.Reinforcing[idx].Le
                                * WallStructure.Factors.GdEs[3];
                        }
                        else
                        {
                            vs += WallStructure.Geometry.DeadLoad * WallStructure.Reinforcing[idx].Le
                                * WallStructure.Factors.GdEs[1];
                        }
                    }
                    else if (WallStructure.GeoPts.DLWidth.X > reinLenAngleBatter && (WallStructure.GeoPts.DLOffset.X +
                            reinOrgnY * Math.Tan(WallStructure.InternalEP.FFaceAngle))> widthSub)
                    {
                        if (WallStructure.Seismic.SeismicOn)
                        {

                            vs += WallStructure.Geometry.DeadLoad * (reinLenAngleBatter - (WallStructure.GeoPts.DLOffset.X +
                                reinOrgnY * Math.Tan(WallStructure.InternalEP.FFaceAngle))) * WallStructure.Factors.GdEs[3];



                        }
                        else
                        {
                            vs += WallStructure.Geometry.DeadLoad * (reinLenAngleBatter - (WallStructure.GeoPts.DLOffset.X +
                                reinOrgnY * Math.Tan(WallStructure.InternalEP.FFaceAngle))) * WallStructure.Factors.GdEs[1];
                        }
                    }
                    else if (((WallStructure.GeoPts.DLOffset.X + reinOrgnY * Math.Tan(WallStructure.InternalEP.FFaceAngle)) < widthSub)
                            && WallStructure.GeoPts.DLWidth.X > widthSub)
                    {
                        if (WallStructure.Seismic.SeismicOn)
                        {
                            vs += WallStructure.Geometry.DeadLoad * (WallStructure.GeoPts.DLWidth.X - widthSub)
                                * WallStructure.Factors.GdEs[3];
                        }
                        else
                        {
                            vs += WallStructure.Geometry.DeadLoad * (WallStructure.GeoPts.DLWidth.X - widthSub)
                                * WallStructure.Factors.GdEs[1];
                        }
                    }
                }
            }

            // The uniform strip uses the same placements as the dead load, plus a final case
            // taking the run from its offset to UniformWidth.X. These branches are reached even
            // when UniformLoad is zero, and then every branch adds zero.
            if (reinOrgnUFO < widthSub && WallStructure.GeoPts.UniformWidth.X > reinLenAngleBatter)
            {
                if (WallStructure.Seismic.SeismicOn)
                {
                    vs += WallStructure.Geometry.UniformLoad * WallStructure.Reinforcing[idx].Le
                        * WallStructure.Factors.GdEv[3];
                }
                else
                {
                    vs += WallStructure.Geometry.UniformLoad * WallStructure.Reinforcing[idx].Le
                        * WallStructure.Factors.GdEv[1];
                }
            }
            else if (WallStructure.GeoPts.UniformWidth.X > reinLenAngleBatter && (reinOrgnUFO > widthSub &&
                reinOrgnUFO < reinLenAngleBatter))
            {
                if (WallStructure.Seismic.SeismicOn)
                {
                    vs += WallStructure.Geometry.UniformLoad * (reinLenAngleBatter - reinOrgnUFO)
                        * WallStructure.Factors.GdEv[3];
                }
                else
                {
                    vs += WallStructure.Geometry.UniformLoad * (reinLenAngleBatter - reinOrgnUFO)
                        * WallStructure.Factors.GdEv[1];
                }
            }
            else if (reinOrgnUFO < widthSub)
            {
                if (WallStructure.Seismic.SeismicOn)
                {
                    vs += WallStructure.Geometry.UniformLoad * (WallStructure.GeoPts.UniformWidth.X - widthSub) *
                        WallStructure.Factors.GdEv[3];
                }
                else
                {
                    vs += WallStructure.Geometry.UniformLoad * (WallStructure.GeoPts.UniformWidth.X - widthSub) *
                        WallStructure.Factors.GdEv[1];
                }
            }
            else
            {
                if (WallStructure.Seismic.SeismicOn)
                {
                    vs += WallStructure.Geometry.UniformLoad * (WallStructure.GeoPts.UniformWidth.X - reinOrgnUFO)
                        * WallStructure.Factors.GdEv[3];
                }
                else
                {
                    vs += WallStructure.Geometry.UniformLoad * (WallStructure.GeoPts.UniformWidth.X - reinOrgnUFO) *
                        WallStructure.Factors.GdEv[1];

                }
            }

            return vs;
        }

        /// <summary>
        /// For each layer, sets the embedded length past the failure plane and computes pullout
        /// resistance from the confinement. In a new calculation it lengthens the layer until
        /// resistance meets demand or hits its allowable cap. Layers are handled in index order,
        /// and each lengthening step recomputes Le and confinement so the resistance follows the
        /// new length.
        /// </summary>
        public override void CalcPullout(WallStructure wallStructure)
        {
            double eptan;
            double maxLen = 0;
            // rhoa is 0.67 × tan(phi) of the infill; phi 30° gives 0.67 × 0.577 ≈ 0.387.
            double rhoa = Math.Tan(wallStructure.InternalSoil.Phi) * 0.67;

            if (wallStructure.Reinforcing.Count > 0)
            {
                eptan = Math.Tan(wallStructure.InternalEP.FRho);
                // A zero tan(FRho) ends the method before any layer is touched, leaving Le,
                // Pullout and lengths as they were.
                if (eptan == 0)
                {
                    return;
                }
                for (int i = 0; i < wallStructure.Reinforcing.Count; i++)
                {
                    var confinement = new double();
                    // New calculations with batter under 20° use SetGridPastFp, which may also
                    // lengthen the layer to reach the minimum embedment; the other cases only read
                    // Le through GetPastFp or the intermediate helpers.
                    if (wallStructure.CalcMode == TCalcMode.cmNewCalc && wallStructure.Geometry.Batter < Util.Radians(20))
                    {
                        wallStructure.Reinforcing[i].Le = SetGridPastFp(i);
                        if (wallStructure.Reinforcing[i].Lngth > maxLen)
                        {
                            maxLen = wallStructure.Reinforcing[i].Lngth;
                        }
                        // With MakeGridsEqualLength, layer i ends up set to the longest length
                        // found among all layers and maxLen.
                        if (this.WallStructure.CalcMode == TCalcMode.cmNewCalc &&
                            GlobalVar.Preferences.MakeGridsEqualLength)
                        {
                            foreach (Reinforcing rein in this.WallStructure.Reinforcing)
                            {
                                if (rein.Lngth > maxLen)
                                {
                                    maxLen = rein.Lngth;
                                }
                                this.WallStructure.Reinforcing[i].Lngth = maxLen;
                            }
                        }
                    }
                    else
                    {
                        wallStructure.Reinforcing[i].Le = GetPastFp(i);
                        if (!wallStructure.Reinforcing[i].Intermediate)
                            wallStructure.Reinforcing[i].Le = GetPastFp(i);
                        //get the bracing block elevation, then get MaxDepth
                        //of that block and, get past where it would be
                        //if it was a face block
                        else
                        {
                            wallStructure.Reinforcing[i].LeLocal = GetIntermediatePastFp(i);
                            if (!(wallStructure.Reinforcing[i].IsOnBlockLayer))
                            {
                                wallStructure.Reinforcing[i].LeLocalInFront = GetIntermediateInFrontFp(i);
                            }
                            if (wallStructure.Reinforcing[i].LeLocal < 0)
                            {
                                wallStructure.Reinforcing[i].LeLocal = 0;
                            }
                        }
                    }
                    // Intermediate layers replace this confinement with the one from
                    // GetintermediateConfinement.
                    confinement = this.GetConfinement(i);
                    if (wallStructure.Reinforcing[i].Intermediate)
                        confinement = GetintermediateConfinement(wallStructure, i);
                    // An Alpha of 0 would zero the pullout, so after a message box the layer is
                    // given 0.8, and that change stays on the layer.
                    if (wallStructure.Reinforcing[i].Alpha == 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Alpha = 0");
                        wallStructure.Reinforcing[i].Alpha = 0.8;
                    }
                    // Pullout = 2 × confinement × rhoa × Alpha × RfPo[0], capped at TAllow;
                    // confinement 57, rhoa 0.387, Alpha 0.8 and a factor of 0.9 give about 31.8.
                    // This first value has no extra 0.8, while every recomputation in the
                    // lengthening loops includes one.
                    wallStructure.Reinforcing[i].Pullout = 2 * confinement * rhoa * wallStructure.Reinforcing[i].Alpha * wallStructure.Factors.RfPo[0];
                    if (wallStructure.Reinforcing[i].Pullout > wallStructure.Reinforcing[i].TAllow)
                    {
                        wallStructure.Reinforcing[i].Pullout = wallStructure.Reinforcing[i].TAllow;
                    }

                    // Tmax_po is forced to 1 when it is not positive, keeping the ratio in the
                    // static loop finite; a layer with no demand then needs a Pullout of at least
                    // 1 to leave the loop.
                    if (wallStructure.Reinforcing[i].Tmax_po <= 0)
                        wallStructure.Reinforcing[i].Tmax_po = 1;
                    if (wallStructure.CalcMode == TCalcMode.cmNewCalc)
                    {
                        if (wallStructure.Seismic.SeismicOn)
                        {
                            // The seismic loop is skipped when the seismic demand Srs_po + Srt_po
                            // is not positive, which also avoids dividing by zero in its
                            // condition.
                            if (wallStructure.Reinforcing[i].Srs_po +
                                wallStructure.Reinforcing[i].Srt_po > 0)
                            {
                                // The seismic loop lengthens the layer until SPullout covers the
                                // static plus transient demand or reaches its STAllow cap. The
                                // resistance is recomputed with an extra 0.8 factor.
                                while (wallStructure.Reinforcing[i].SPullout /
                                    (wallStructure.Reinforcing[i].Srs_po +
                                    wallStructure.Reinforcing[i].Srt_po) < 1 &&
                                    wallStructure.Reinforcing[i].SPullout <
                                    wallStructure.Reinforcing[i].STAllow)
                                {
                                    wallStructure.Reinforcing[i].Lngth =
                                        wallStructure.Reinforcing[i].Lngth + wallStructure.Geometry.Increment;
                                    wallStructure.Reinforcing[i].Le = GetPastFp(i);
                                    confinement = GetConfinement(i);
                                    wallStructure.Reinforcing[i].SPullout =
                                        2 * confinement * rhoa * wallStructure.Reinforcing[i].Alpha * 0.8 *
                                        wallStructure.Factors.RfPo[1];
                                    if (wallStructure.Reinforcing[i].SPullout >
                                         wallStructure.Reinforcing[i].STAllow)
                                    {
                                        wallStructure.Reinforcing[i].SPullout = wallStructure.Reinforcing[i].STAllow;
                                    }
                                }
                            }
                        }
                        // The static loop lengthens while pullout / Tmax_po is under 1 (or the
                        // seismic condition holds), but only while the pullout is under its
                        // TAllow cap.
                        while (
                            ((wallStructure.Seismic.SeismicOn &&
                              (wallStructure.Reinforcing[i].Srt_po <=
                               wallStructure.Reinforcing[i].Tmax_po)) ||
                             (wallStructure.Reinforcing[i].Pullout /
                              wallStructure.Reinforcing[i].Tmax_po < 1))
                            &&
                            wallStructure.Reinforcing[i].Pullout <
                            wallStructure.Reinforcing[i].TAllow)
                        {
                            // Each pass grows the layer by Increment, updates maxLen, and
                            // recomputes Le and confinement from the longer layer before the new
                            // pullout is formed.
                            wallStructure.Reinforcing[i].Lngth = wallStructure.Reinforcing[i].Lngth +
                                wallStructure.Geometry.Increment;
                            if (wallStructure.Reinforcing[i].Lngth > maxLen)
                            {
                                maxLen = wallStructure.Reinforcing[i].Lngth;
                            }
                            wallStructure.Reinforcing[i].Le = GetPastFp(i);
                            confinement = GetConfinement(i);
                            if (this.WallStructure.CalcMode == TCalcMode.cmNewCalc &&
                                GlobalVar.Preferences.MakeGridsEqualLength)
                            {
                                foreach (Reinforcing rein in this.WallStructure.Reinforcing)
                                {
                                    if (rein.Lngth > maxLen)
                                    {
                                        maxLen = rein.Lngth;
                                    }
                                    this.WallStructure.Reinforcing[i].Lngth = maxLen;
                                }
                            }
                            // The recomputed pullout includes the extra 0.8 and the TAllow cap;
                            // reaching TAllow ends the loop even if demand is still higher.
                            wallStructure.Reinforcing[i].Pullout =
                                2 * confinement * rhoa * wallStructure.Reinforcing[i].Alpha * 0.8 * wallStructure.Factors.RfPo[0];
                            if (wallStructure.Reinforcing[i].Pullout >
                                wallStructure.Reinforcing[i].TAllow)
                            {
                                wallStructure.Reinforcing[i].Pullout = wallStructure.Reinforcing[i].TAllow;
                            }
                        }
                    }
                    else
                    {
                        // A recalculation keeps the lengths and sets the seismic pullout once,
                        // with the 0.8 factor, RfPo[1] and the STAllow cap.
                        if (wallStructure.Seismic.SeismicOn)
                        {
                            wallStructure.Reinforcing[i].SPullout =
                                2 * confinement * rhoa * wallStructure.Reinforcing[i].Alpha * 0.8 * wallStructure.Factors.RfPo[1];
                            if (wallStructure.Reinforcing[i].SPullout >
                                wallStructure.Reinforcing[i].STAllow)
                            {
                                wallStructure.Reinforcing[i].SPullout = wallStructure.Reinforcing[i].STAllow;
                            }
                        }
                    }
                    // NormalPullout keeps the confinement used last: the intermediate value for
                    // intermediate layers, and the value at the final length after any
                    // lengthening.
                    wallStructure.Reinforcing[i].NormalPullout = confinement;
                    // Intermediate layers that are not on a block layer also get a front pullout
                    // from CalcFrontPullout.
                    if (this.WallStructure.Reinforcing[i].Intermediate & !(this.WallStructure.Reinforcing[i].IsOnBlockLayer))
                        this.CalcFrontPullout(wallStructure,i);
                    //check for negative results
                    if (wallStructure.OFoS.Pullout < 0)
                    {
                        wallStructure.seisOFoS.Pullout = 0;
                    }
                    if (wallStructure.seisOFoS.Pullout < 0)
                    {
                        wallStructure.seisOFoS.Pullout = 0;
                    }
                }
            }
        }
        #endregion
        #region Sliding Methods

        /// <summary>
        /// Returns the factored normal force on the sliding plane at a layer. It adds Weight[2] to
        /// Weight[6], optionally Weight[1], the vertical parts of the external thrusts, and the
        /// part of the dead-load strip within the layer's reach. The seismic form applies only with
        /// seismic on and one of the three listed design methods; any other method takes the static
        /// form.
        /// </summary>
        public override double GetNormal(int idx)
        {
            double tLength;
            double layerHt;
            if (this.WallStructure.Seismic.SeismicOn == true && (this.Section.DesignMethod == TDesignMethod.AASHTO_LRFD ||
                Section.DesignMethod == TDesignMethod.AASHTO_LRFD_2012 || this.Section.DesignMethod == TDesignMethod.CAN_CSA_S6))

            {
                // Seismic weights take GdEv[3]; Weight[1] joins, at GdDc[1] in both branches, only
                // when ExcludeFaceShear is set.
                double normal = (WallStructure.ResultData.Weight[2]
                    + WallStructure.ResultData.Weight[3] + WallStructure.ResultData.Weight[4] +
                    WallStructure.ResultData.Weight[5] + WallStructure.ResultData.Weight[6]) *
                    WallStructure.Factors.GdEv[3];

                if (GlobalVar.Preferences.ExcludeFaceShear)
                {
                    normal += WallStructure.ResultData.Weight[1] * WallStructure.Factors.GdDc[1];
                }
                // Each thrust's vertical part is P × sin(ResultAngle) times its factor; this
                // branch uses FPae where the static one uses FPa, and with ResultAngle 0 all four
                // parts are zero.
                double pah = WallStructure.ExternalEP.FPae * Math.Sin(WallStructure.ExternalEP.ResultAngle) *
                    WallStructure.Factors.GdEh[2];
                double pals = WallStructure.ExternalEP.FPqLL * Math.Sin(WallStructure.ExternalEP.ResultAngle) *
                    WallStructure.Factors.GdLl[2];
                double palsd = WallStructure.ExternalEP.FPqDL * Math.Sin(WallStructure.ExternalEP.ResultAngle) *
                    WallStructure.Factors.GdEs[2];
                double pavs = WallStructure.ExternalEP.FPaSUniform * Math.Sin(WallStructure.ExternalEP.ResultAngle) *
                    WallStructure.Factors.GdEv[2];

                normal += (pah + pals + palsd + pavs);
                // layerHt is the wall height above the layer, and tLength is the layer length plus
                // that height times tan(Batter).
                layerHt = (WallStructure.Geometry.Ht - this.GetDepth((double)(WallStructure.Reinforcing[idx].Origin.Y)));
                tLength = WallStructure.Reinforcing[idx].Lngth + layerHt * Math.Tan(WallStructure.Geometry.Batter);
                // The dead strip runs from DLOffset.X to DLWidth.X and is cut at tLength: offset
                // 1.0, end 3.0 and tLength 2.5 add 1.5 × DeadLoad × factor, while a strip starting
                // at or past tLength adds nothing.
                if (WallStructure.Geometry.DeadLoad > 0)
                {
                    if (WallStructure.GeoPts.DLOffset.X < tLength)
                    {
                        if (WallStructure.GeoPts.DLWidth.X < tLength)
                        {
                            normal += (WallStructure.GeoPts.DLWidth.X - WallStructure.GeoPts.DLOffset.X) *
                                WallStructure.Geometry.DeadLoad
                                * WallStructure.Factors.GdEs[3];
                        }
                        else
                        {
                            normal += ((tLength - WallStructure.GeoPts.DLOffset.X) *
                                WallStructure.Geometry.DeadLoad)
                                * WallStructure.Factors.GdEs[3];
                        }
                    }
                }

                return normal;
            }
            else
            {
                // The static branch uses GdEv[1] for the weights, index-0 factors for the thrusts
                // and GdEs[1] for the dead strip.
                double normal = (WallStructure.ResultData.Weight[2]
                    + WallStructure.ResultData.Weight[3] + WallStructure.ResultData.Weight[4] +
                    WallStructure.ResultData.Weight[5] + WallStructure.ResultData.Weight[6]) *
                    WallStructure.Factors.GdEv[1];

                double pah = WallStructure.ExternalEP.FPa * Math.Sin(WallStructure.ExternalEP.ResultAngle) * WallStructure.Factors.GdEh[0];
                double pals = WallStructure.ExternalEP.FPqLL * Math.Sin(WallStructure.ExternalEP.ResultAngle) * WallStructure.Factors.GdLl[0];
                double palsd = WallStructure.ExternalEP.FPqDL * Math.Sin(WallStructure.ExternalEP.ResultAngle) * WallStructure.Factors.GdEs[0];
                double pavs = WallStructure.ExternalEP.FPaSUniform * Math.Sin(WallStructure.ExternalEP.ResultAngle) * WallStructure.Factors.GdEv[0];

                normal += (pah + pals + palsd + pavs);
                if (GlobalVar.Preferences.ExcludeFaceShear)
                {
                    normal += (WallStructure.ResultData.Weight[1] * WallStructure.Factors.GdDc[1]);
                }
                layerHt = (WallStructure.Geometry.Ht - this.GetDepth((double)(WallStructure.Reinforcing[idx].Origin.Y)));
                tLength = WallStructure.Reinforcing[idx].Lngth + layerHt * Math.Tan(WallStructure.Geometry.Batter);
                if (WallStructure.Geometry.DeadLoad > 0)
                {
                    if (WallStructure.GeoPts.DLOffset.X < tLength)
                    {
                        if (WallStructure.GeoPts.DLWidth.X < tLength)
                        {
                            normal += ((WallStructure.GeoPts.DLWidth.X - WallStructure.GeoPts.DLOffset.X) *
                                WallStructure.Geometry.DeadLoad)
                                * WallStructure.Factors.GdEs[1];
                        }
                        else
                        {
                            normal += ((tLength - WallStructure.GeoPts.DLOffset.X)
                                * WallStructure.Geometry.DeadLoad) * WallStructure.Factors.GdEs[1];
                        }
                    }
                }
                return normal;
            }
        }
        /// <summary>
        /// Checks sliding along each reinforcement layer: friction, plus face shear unless
        /// ExcludeFaceShear, against the driving external thrusts. In a new calculation it
        /// lengthens the base until each ratio reaches 1 or the length cap stops it. Per-layer
        /// components and ratios are stored on the layer, and the result is whether the smallest
        /// stored ratio is at least 1.
        /// </summary>
        public override bool CalcSlidingRein()
        {
            double minRatio;
            if (WallStructure.Reinforcing.Count > 0)
            {
                // Layers are visited from the last index down to 0.
                for (int i = WallStructure.Reinforcing.Count - 1; i >= 0; i += -1)
                {
                    // The first intermediate layer met sets its ratio to 100 and returns true at
                    // once, so layers with lower indices are not checked on that call.
                    if (this.WallStructure.Reinforcing[i].Intermediate)
                    {
                        this.WallStructure.Reinforcing[i].OFoS.SlidingRein = 100;
                        return true;
                    }
                    // In a new calculation, a layer shorter than FreinLength is raised to it
                    // before its reactions are computed.
                    if (this.WallStructure.CalcMode == TCalcMode.cmNewCalc)
                    {
                        if (this.WallStructure.Reinforcing[i].Lngth < this.WallStructure.ResultData.FreinLength)
                        {
                            this.WallStructure.Reinforcing[i].Lngth = this.WallStructure.ResultData.FreinLength;
                        }
                    }
                    double hfrp;


                    double pah, pals, palsd, pavs, pavc;
                    double sum = 0;
                    // Reactions are computed at the layer's level and length, so GetNormal and the
                    // external thrusts read below describe the wall above this layer.
                    CalcReactions(WallStructure.Reinforcing[i].Origin.Y, WallStructure.Reinforcing[i].Lngth);

                    double normalSliding = GetNormal(i);

                    if (this.Section.DesignType == TDesign.LRFD && this.WallStructure.Seismic.SeismicOn)
                    {
                        // Seismic resistance starts as N × tan(phi) × Cd, plus face shear scaled
                        // by RfSlRein[1] unless ExcludeFaceShear is set.
                        double fr = normalSliding * Math.Tan(WallStructure.InternalSoil.Phi) * WallStructure.Reinforcing[i].Cd;
                        if (!GlobalVar.Preferences.ExcludeFaceShear)
                        {
                            fr += GetShear(i) * WallStructure.Factors.RfSlRein[1];
                        }

                        double fp = WallStructure.ExternalEP.FPa * Math.Cos(WallStructure.ExternalEP.ResultAngle) * WallStructure.Factors.GdEh[2];
                        double fpae = WallStructure.ExternalEP.FPae * Math.Cos(WallStructure.ExternalEP.ResultAngle) * WallStructure.Factors.GdEh[2];
                        double fpir = WallStructure.ExternalEP.FPir;
                        double fpif = WallStructure.ExternalEP.FPif;
                        double fps = WallStructure.ExternalEP.FPqLL * Math.Cos(WallStructure.ExternalEP.ResultAngle) * WallStructure.Factors.GdLl[2];
                        double fpsd = WallStructure.ExternalEP.FPqDL * Math.Cos(WallStructure.ExternalEP.ResultAngle) * WallStructure.Factors.GdEs[2];
                        double fpc = WallStructure.ExternalEP.FPaC * Math.Cos(WallStructure.ExternalEP.ResultAngle) * WallStructure.Factors.GdLl[2];

                        // Seismic driving force is the static thrust plus half of FPae, the
                        // unfactored FPir and FPif, and the surcharge thrusts, less the FPaC term.
                        // For example, fp 40, fpae 20, fpir 5, fpif 3, fps 6, fpsd 2 and fpc 1
                        // give 40 + 10 + 5 + 3 + 6 + 2 − 1 = 65.
                        hfrp = fp + fpae / 2 + fpir + fpif + fps + fpsd - fpc;

                        if (this.WallStructure.CalcMode == TCalcMode.cmNewCalc && hfrp > 0)
                        {
                            // Each pass lengthens this layer by Increment and calls
                            // LengthenReinforcing, then returns false once FreinLength passes four
                            // times Ht. Otherwise it recomputes reactions at FreinLength; inside
                            // the loop the resistance splits N by Geometry.Rc, with Cd applied
                            // only to the Rc share.
                            while (fr / hfrp < 1)
                            {
                                this.WallStructure.Reinforcing[i].Lngth = this.WallStructure.Reinforcing[i].Lngth + this.WallStructure.Geometry.Increment;
                                LengthenReinforcing(this.WallStructure.Geometry.Increment);
                                if (this.WallStructure.ResultData.FreinLength > 4 * this.WallStructure.Geometry.Ht)
                                {
                                    System.Windows.Forms.MessageBox.Show("Length exceeds 4 x height, aborting calculation");
                                    return false;
                                }

                                CalcReactions(this.WallStructure.Reinforcing[i].Origin.Y, this.WallStructure.ResultData.FreinLength);
                                normalSliding = this.GetNormal(i);
                                fr = this.WallStructure.Geometry.Rc * normalSliding * Math.Tan(this.WallStructure.InternalSoil.Phi) *
                                    this.WallStructure.Reinforcing[i].Cd;
                                fr = fr + (1 - this.WallStructure.Geometry.Rc) * normalSliding * Math.Tan(this.WallStructure.InternalSoil.Phi);
                                if (!GlobalVar.Preferences.ExcludeFaceShear)
                                {
                                    fr += GetShear(i) * this.WallStructure.Factors.RfSlRein[1];
                                }

                                fp = this.WallStructure.ExternalEP.FPa * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEh[2];
                                fpae = this.WallStructure.ExternalEP.FPae * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEh[2];
                                fpir = this.WallStructure.ExternalEP.FPir;
                                fpif = this.WallStructure.ExternalEP.FPif;

                                fps = this.WallStructure.ExternalEP.FPqLL * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdLl[2];
                                fpsd = this.WallStructure.ExternalEP.FPqDL * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEs[2];
                                fpc = this.WallStructure.ExternalEP.FPaC * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdLl[2];
                                hfrp = fp + fpae / 2 + fpir + fpif + fps + fpsd - fpc;
                            }
                        }

                        // The seismic ratio is stored on the layer's SeisOFoS, and Layout later
                        // takes the minimum across layers.
                        this.WallStructure.Reinforcing[i].SeisOFoS.SlidingRein = fr / hfrp;
                    }

                    hfrp = this.WallStructure.Reinforcing[i].Rc * normalSliding * Math.Tan(this.WallStructure.InternalSoil.Phi) * 0.9;
                    hfrp = hfrp + (1 - this.WallStructure.Reinforcing[i].Rc) * normalSliding * Math.Tan(this.WallStructure.InternalSoil.Phi);
                    if (!GlobalVar.Preferences.ExcludeFaceShear)
                    {
                        hfrp += GetShear(i);
                    }
                    pah = this.WallStructure.ExternalEP.FPa * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEh[0];
                    pals = this.WallStructure.ExternalEP.FPqLL * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdLl[0];
                    palsd = this.WallStructure.ExternalEP.FPqDL * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEs[0];
                    pavc = this.WallStructure.ExternalEP.FPaC * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdLl[0];
                    pavs = this.WallStructure.ExternalEP.FPaSUniform * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEv[0];
                    // Static driving sum: earth thrust, both surcharge thrusts and the uniform
                    // thrust, less the FPaC term, each as a horizontal part through
                    // cos(ResultAngle) and index-0 factors.
                    sum = pah + pals + palsd - pavc + pavs;
                    if (this.WallStructure.CalcMode == TCalcMode.cmNewCalc && sum > 0)
                    {
                        // The static loop lengthens the base only through LengthenReinforcing and
                        // recomputes reactions with the layer's own Lngth; the same
                        // four-times-height cap ends it with false.
                        while (hfrp / sum < 1)
                        {
                            LengthenReinforcing(this.WallStructure.Geometry.Increment);
                            if (this.WallStructure.ResultData.FreinLength > 4 * this.WallStructure.Geometry.Ht)
                            {
                                System.Windows.Forms.MessageBox.Show("Length exceeds 4 x height, aborting calculation");
                                return false;
                            }
                            CalcReactions(this.WallStructure.Reinforcing[i].Origin.Y, this.WallStructure.Reinforcing[i].Lngth);
                            normalSliding = this.GetNormal(i);
                            hfrp = this.WallStructure.Reinforcing[i].Rc * normalSliding * Math.Tan(this.WallStructure.InternalSoil.Phi) * this.WallStructure.Reinforcing[i].Cd;
                            hfrp = hfrp + (1 - this.WallStructure.Reinforcing[i].Rc) * normalSliding * Math.Tan(this.WallStructure.InternalSoil.Phi);
                            if (!GlobalVar.Preferences.ExcludeFaceShear)
                            {
                                hfrp += GetShear(i);
                            }
                            pah = this.WallStructure.ExternalEP.FPa * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEh[0];
                            pals = this.WallStructure.ExternalEP.FPqLL * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdLl[0];
                            palsd = this.WallStructure.ExternalEP.FPqDL * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEs[0];
                            pavc = this.WallStructure.ExternalEP.FPaC * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdLl[0];
                            pavs = this.WallStructure.ExternalEP.FPaSUniform * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEv[0];
                            sum = pah + pals + palsd - pavc + pavs;
                        }
                    }
                    // Final resistance splits the normal force by the layer's Rc: Rc × N ×
                    // tan(phi) × Cd + (1 − Rc) × N × tan(phi). N 100, phi 30°, Rc 0.8 and Cd 0.8
                    // give 36.9 + 11.5 ≈ 48.5.
                    hfrp = this.WallStructure.Reinforcing[i].Rc * normalSliding * Math.Tan(this.WallStructure.InternalSoil.Phi) * this.WallStructure.Reinforcing[i].Cd;
                    hfrp = hfrp + (1 - this.WallStructure.Reinforcing[i].Rc) * normalSliding * Math.Tan(this.WallStructure.InternalSoil.Phi);
                    pah = this.WallStructure.ExternalEP.FPa * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEh[0];
                    pals = this.WallStructure.ExternalEP.FPqLL * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdLl[0];
                    palsd = this.WallStructure.ExternalEP.FPqDL * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEs[0];
                    pavc = this.WallStructure.ExternalEP.FPaC * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdLl[0];
                    pavs = this.WallStructure.ExternalEP.FPaSUniform * Math.Cos(this.WallStructure.ExternalEP.ResultAngle) * this.WallStructure.Factors.GdEv[0];
                    sum = pah + pals + palsd - pavc + pavs;
                    // The horizontal components, driving total, face shear, normal force and
                    // external depth are stored on the layer before face shear is added to the
                    // resistance. FRresisting therefore includes shear, unless ExcludeFaceShear is
                    // set, while the stored components do not.
                    this.WallStructure.Reinforcing[i].PaExt = pah;
                    this.WallStructure.Reinforcing[i].PqExt = pals;
                    this.WallStructure.Reinforcing[i].PqdExt = palsd;
                    this.WallStructure.Reinforcing[i].PacExt = pavc;
                    this.WallStructure.Reinforcing[i].PqUniformExt = pavs;
                    this.WallStructure.Reinforcing[i].FDriving = sum;
                    this.WallStructure.Reinforcing[i].FaceShear = this.GetShear(i);
                    this.WallStructure.Reinforcing[i].NormalSliding = normalSliding;
                    this.WallStructure.Reinforcing[i].DepthExternal = this.WallStructure.ExternalEP.DepthExternal;
                    if (!GlobalVar.Preferences.ExcludeFaceShear)
                    {
                        hfrp += this.GetShear(i);
                    }
                    this.WallStructure.Reinforcing[i].FRresisting = hfrp;
                    this.WallStructure.Reinforcing[i].OFoS.SlidingRein = hfrp / sum;
                    // A negative ratio, as from a negative driving sum, is replaced with 1000, so
                    // it cannot become the minimum.
                    if (this.WallStructure.Reinforcing[i].OFoS.SlidingRein < 0)
                    {
                        this.WallStructure.Reinforcing[i].OFoS.SlidingRein = 1000;
                    }

                }
            }
            // The minimum starts at 1000, so a wall with no layers returns true.
            minRatio = 1000;
            foreach (Reinforcing rein in this.WallStructure.Reinforcing)
            {
                if (rein.OFoS.SlidingRein < minRatio)
                {
                    minRatio = rein.OFoS.SlidingRein;
                }
            }
            return minRatio >= 1;
        }
        #endregion
        #region "Grid Methods"
        /// <summary>
        /// Returns the embedded length past a failure plane at 45° + phi/2 through BottomBack, and
        /// lengthens the layer when that embedment is under MinEmbedmentLength.
        /// </summary>
        public override double SetGridPastFp(int idx)
        {
            double y2;
            double minEmbed;
            double y1;
            double eptan;
            double facerad = Math.PI / 4 + this.WallStructure.InternalSoil.Phi / 2;
            eptan = Math.Tan(facerad);
            minEmbed = this.WallStructure.Geometry.MinEmbedmentLength;
            // y2 is the x of the layer's end, Lngth plus Y × tan(Batter); y1 is the plane's x at
            // the layer, Y / tan(45° + phi/2) + BottomBack.X. With phi 30°, tan 60° ≈ 1.732, so Y
            // 3.0 and BottomBack.X 0.3 give y1 ≈ 2.03.
            y2 = this.WallStructure.Reinforcing[idx].Lngth + this.WallStructure.Reinforcing[idx].Origin.Y * Math.Tan(this.WallStructure.Geometry.Batter);
            y1 = this.WallStructure.Reinforcing[idx].Origin.Y / eptan + this.WallStructure.GeoPts.BottomBack.X;
            // A short embedment moves the end to y1 + minEmbed and rounds the length to the
            // nearest multiple of Increment. Lngth 2.5 at zero batter gives about 0.47; with
            // minEmbed 0.9 the end becomes 2.93, Increment 0.1 rounds the length to 2.9, and the
            // returned value stays 0.9. Math.Round sends exact midpoints to the even multiple.
            if (y2 - y1 < minEmbed)
            {
                y2 = y1 + minEmbed;
                this.WallStructure.Reinforcing[idx].Lngth = this.WallStructure.Geometry.Increment * Math.Round((y2 - this.WallStructure.Reinforcing[idx].Origin.Y * Math.Tan(
                    this.WallStructure.Geometry.Batter)) / this.WallStructure.Geometry.Increment);
            }
            return y2 - y1;
        }
        /// <summary>
        /// In a new calculation, stacks block rows to the wall height and tries a gravity design,
        /// keeping it if it passes. Otherwise it switches to the reinforced design and runs it new,
        /// then again as a recalculation; a recalculation alone only rechecks the top of the wall
        /// and recalculates. Unless the gravity design is kept, both paths end by rebuilding
        /// geometry and gathering wall-wide sliding, pullout and connection summaries from the
        /// layers.
        /// </summary>
        public override void Layout(TCalcMode calc)
        {
            if (calc == TCalcMode.cmNewCalc)
            {
                //get height of block
                int rowCount;
                double blockHeight = 0;
                bool mayCapTop = false;
                // Block height comes from the first available block, unless there are several and
                // the first one's type code starts with "C", in which case the second is used.
                if (GlobalVar.BlocksAvailable.Count == 1)
                {
                    blockHeight = (GlobalVar.BlocksAvailable[0].Height_M);
                }
                else if (GlobalVar.BlocksAvailable[0].Blktype.Substring(0, 1) != "C")
                {
                    blockHeight = (GlobalVar.BlocksAvailable[0].Height_M);
                }
                else
                {
                    blockHeight = (GlobalVar.BlocksAvailable[1].Height_M);
                }

                //calculate how many blocks to ht.
                if (GlobalVar.BlockVendor.CompanyName == "Ultrablock" | GlobalVar.BlockVendor.CompanyName == "TerraBlock")
                {
                    // For the two vendor names tested just above, the row count is worked out with
                    // the cap or face block height taken off, and mayCapTop is set from how the
                    // leftover height compares with CapOffset.
                    if (GlobalVar.CapBlocks.Count > 0)
                    {
                        // Convert.ToInt32 rounds to the nearest whole number, with halves going to
                        // the even one, rather than truncating: Ht 3.0, cap 0.1 and block 0.2 give
                        // 14.5, which becomes 14.
                        rowCount = Convert.ToInt32(((this.WallStructure.Geometry.Ht - GlobalVar.CapBlocks[0].Height_M) / blockHeight));
                        if ((this.WallStructure.Geometry.Ht - ((blockHeight * rowCount) + GlobalVar.CapBlocks[0].Height_M)) >
                        this.WallStructure.Geometry.CapOffset)
                        {
                            mayCapTop = false;
                        }
                        else
                        {
                            mayCapTop = true;
                        }
                    }
                    else
                    {
                        rowCount = Convert.ToInt32(((this.WallStructure.Geometry.Ht - GlobalVar.FaceBlocks[0].Height_M) / blockHeight));
                        if ((this.WallStructure.Geometry.Ht - ((blockHeight * rowCount) + GlobalVar.FaceBlocks[0].Height_M))
                            > this.WallStructure.Geometry.CapOffset)
                        {
                            rowCount = rowCount + 1;
                            mayCapTop = true;
                        }
                    }
                }
                else if (GlobalVar.CapBlocks.Count > 0)
                {
                    // Example for other vendors with cap blocks: Ht 3.0, cap 0.1 and block 0.2
                    // give 14 rows leaving 3.0 − 2.9 = 0.1, so a CapOffset of 0.05 adds a 15th
                    // row.
                    rowCount = Convert.ToInt32(((this.WallStructure.Geometry.Ht - GlobalVar.CapBlocks[0].Height_M) / blockHeight));
                    // If the leftover height beyond rowCount rows plus the cap exceeds CapOffset, another
                    // row is added.
                    if ((this.WallStructure.Geometry.Ht - ((blockHeight * rowCount) + GlobalVar.CapBlocks[0].Height_M)) >
                         this.WallStructure.Geometry.CapOffset)
                    {
                        rowCount = rowCount + 1;
                    }
                }
                else
                {
                    // Without cap blocks, the top course is a face block, so one block height is
                    // taken off before counting.
                    rowCount = Convert.ToInt32(((this.WallStructure.Geometry.Ht
                         - blockHeight) / blockHeight));
                    if ((this.WallStructure.Geometry.Ht - ((blockHeight * rowCount) + blockHeight)) >
                         this.WallStructure.Geometry.CapOffset)
                    {
                        rowCount = rowCount + 1;
                    }
                }

                //Calc first block location
                double rowY = (float)(rowCount * blockHeight);

                //Add first row and truncated block,
                //adjust next location
                Row rowStart = new Row();
                // The top row is built first, at rowY = rowCount × blockHeight, and its block type
                // depends on the vendor and on whether cap blocks exist.
                rowStart.Blocks = new System.Collections.Generic.List<CydaZo.BlockRec>();

                if (GlobalVar.BlockVendor.CompanyName == "Ultrablock" || GlobalVar.BlockVendor.CompanyName == "TerraBlock")
                {
                    if (mayCapTop)
                    {
                        if (GlobalVar.CapBlocks.Count > 0)
                        {
                            // For those two vendors, a cap block goes on top only if the leftover
                            // height is under half a face block; otherwise a face block is used.
                            if ((this.WallStructure.Geometry.Ht - ((rowCount * blockHeight) + GlobalVar.CapBlocks[0]
                                    .Height_M)) < GlobalVar.FaceBlocks[0].Height_M / 2)
                            {
                                rowStart.Blocks.Add(new CydaZo
                                    .WallBlocks(GlobalVar.CapBlocks[0]));
                            }
                            else
                            {
                                rowStart.Blocks.Add(new CydaZo
                                    .WallBlocks(GlobalVar.FaceBlocks[0]));
                            }
                        }
                        else
                        {
                            rowStart.Blocks.Add(new CydaZo
                                .WallBlocks(GlobalVar.FaceBlocks[0]));
                        }
                    }
                    else
                    {
                        rowStart.Blocks.Add(new CydaZo
                            .WallBlocks(GlobalVar.FaceBlocks[0]));
                    }
                }
                else
                {
                    if (GlobalVar.CapBlocks.Count > 0)
                    {
                        rowStart.Blocks.Add(new CydaZo
                            .WallBlocks(GlobalVar.CapBlocks[0]));
                    }
                    else
                    {
                        rowStart.Blocks.Add(new CydaZo
                            .WallBlocks(GlobalVar.FaceBlocks[0]));
                    }
                }

                this.WallStructure.WallRows.Add(rowStart);
                this.Section.WallStructures.Add(this.WallStructure);
                this.Section.WallStructures.Add(this.WallStructure);
                if (GlobalVar.CapBlocks.Count > 0)
                {
                    // Each block's x origin is rowY × tan(Alpha − 90°), so blocks step back with
                    // height.
                    this.WallStructure.WallRows[0].Blocks[0].BlockOrigin = new System.Drawing.PointF(
                        (float)(rowY * Math.Tan(this.WallStructure.Geometry.Alpha - (Math.PI / 2))), (float)rowY);
                }
                else
                {
                    this.WallStructure.WallRows[0].Blocks[0].BlockOrigin = new System.Drawing.PointF(
                       (float)(rowY * Math.Tan(this.WallStructure.Geometry.Alpha - (Math.PI / 2))), (float)rowY);
                }
                this.WallStructure.WallRows[0].Blocks[0].Vendor = rowStart.Blocks[0].Vendor;
                this.WallStructure.WallRows[0].CopyBlock(rowStart.Blocks[0]);
                // Rows below are placed one blockHeight lower each, giving rowCount + 1 rows
                // counting the top one.
                rowY = rowY - (float)blockHeight;
                //add rows as calculated
                for (int i = 1; i <= rowCount; i++)
                {
                    Row nextRow = new Row();
                    nextRow.Blocks = new System.Collections.Generic.List<CydaZo.BlockRec>();
                    WallBlocks wb = new WallBlocks(GlobalVar.FaceBlocks[0]);
                    nextRow.Blocks.Add(wb);
                    // Values under 0.001 are snapped to 0, absorbing float rounding from the
                    // repeated subtraction so that the bottom row sits at exactly zero.
                    if (rowY < .001)
                    {
                        rowY = 0;
                    }
                    nextRow.Blocks[0].BlockOrigin = new System.Drawing.PointF((float)(rowY * Math.Tan(this.WallStructure.Geometry.Alpha -
                        (Math.PI / 2))), (float)rowY);
                    this.WallStructure.WallRows.Add(nextRow);
                    this.Section.WallStructures.Add(this.WallStructure);
                    this.WallStructure.WallRows[i].Blocks[0].Vendor = nextRow.Blocks[0].Vendor;
                    this.WallStructure.WallRows[i].CopyBlock(nextRow.Blocks[0]);
                    rowY = rowY - (float)blockHeight;
                    this.Section.WallStructures.Add(this.WallStructure);
                }
                // DesignHt is measured from the last row added, which is the lowest one.
                this.WallStructure.Geometry.DesignHt = this.WallStructure.Geometry.Ht - this.WallStructure.WallRows[this.WallStructure.WallRows.Count - 1].BlockOrigin.Y;

                bool calced = false;

                this.WallStructure.BlkVendor = GlobalVar.BlockVendor.CompanyName;
                this.WallStructure.GrdVendor = GlobalVar.GridVendor;


                Design design = null;

                // The gravity design class is chosen from the section's design method.
                switch (this.Section.DesignMethod)
                {
                    case TDesignMethod.AASHTO_2002:
                        design = new GravityAASHTO96(this.Section);
                        break;
                    case TDesignMethod.AASHTO_LRFD:
                        design = new GravityAASHTOLRFDDesign(this.Section);
                        break;
                    case TDesignMethod.AASHTO_LRFD_2012:
                        design = new GravityLRFD2012Design(this.Section);
                        break;
                    case TDesignMethod.AASHTO_LRFD_2014:
                        design = new GravityLrfd2014Design(this.Section);
                        break;
                    case TDesignMethod.AASHTO_LRFD_2020:
                        design = new GravityLrfd2020Design(this.Section);
                        break;
                    case TDesignMethod.CAN_CSA_S6:
                        design = new GravityCsa2012Design(this.Section);
                        break;
                }

                CydaZo.Routines.Routines.AddSoilBlocks(this.Section, this.WallStructure);

                // The gravity result is turned into a fail when ForceReinforcing is set or
                // CheckBaseToHeight fails.
                calced = design.Calculate(TCalcMode.cmNewCalc);
                if (Section.ForceReinforcing || !Routines.Routines.CheckBaseToHeight(this.WallStructure))
                {
                    calced = false;
                }
                // A passing gravity design is kept and the method returns, unless CheckName
                // matches the upper-cased vendor name against "BASKETS" with arguments 0 and 7.
                // Returning here also skips the geometry rebuild and summaries after the if/else.
                if (calced && (!Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS")))
                {
                    return;
                }
                // From here the wall is reinforced: GlobalVar.Gravity is cleared, which
                // CalcEarthForces reads to choose the reinforced failure planes, and each layer is
                // refreshed before the new calculation.
                GlobalVar.Gravity = false;

                foreach (Reinforcing rein in this.WallStructure.Reinforcing)
                {
                    Routines.Routines.UpdateReinforcing(rein);
                }
                this.WallStructure.CalcMode = TCalcMode.cmNewCalc;

                Routines.Routines.AddSoilBlocks(this.Section, this.WallStructure);

                // The reinforced design first runs as a new calculation, which may lengthen
                // layers; then the top of the wall is checked and the design runs again as a
                // recalculation at the resulting height.
                calced = this.Calculate(TCalcMode.cmNewCalc, this.WallStructure.Reinforcing);

                //make sure top of wall has the right thickness
                Routines.Routines.CheckTopOfWall(this.Section, this.WallStructure);


                this.WallStructure.CalcMode = TCalcMode.cmReCalc;
                //Recalc with new wall height
                this.Calculate(TCalcMode.cmReCalc, this.WallStructure.Reinforcing);
            }
            else
            {
                Routines.Routines.CheckTopOfWall(this.Section, this.WallStructure);

                this.WallStructure.CalcMode = TCalcMode.cmReCalc;
                //Recalc with new wall height
                this.Calculate(TCalcMode.cmReCalc, this.WallStructure.Reinforcing);
            }
            // Wall-wide minimums start at 1000 and totals at 0, so each is rebuilt from the layers
            // below on every call.
            this.CalcGeometry(this.WallStructure.Geometry.Ht);
            this.WallStructure.OFoS.SlidingRein = 1000;
            this.WallStructure.OFoS.ConnPeak = 1000;
            this.WallStructure.seisOFoS.SlidingRein = 1000;
            this.WallStructure.seisOFoS.SlidingReinPae = 1000;
            this.WallStructure.seisOFoS.SlidingReinPir = 1000;
            this.WallStructure.TotalPullout = 0;
            this.WallStructure.TotalPulloutS = 0;
            for (int i = 0; i < this.WallStructure.Reinforcing.Count; i++)
            {
                // Intermediate layers are left out of the static sliding minimum but still count
                // toward the seismic minimums, the totals and the connection ratio.
                if (!this.WallStructure.Reinforcing[i].Intermediate)
                    if (this.WallStructure.Reinforcing[i].OFoS.SlidingRein < this.WallStructure.OFoS.SlidingRein)
                    {
                        this.WallStructure.OFoS.SlidingRein = this.WallStructure.Reinforcing[i].OFoS.SlidingRein;
                    }
                // Seismic minimums read a layer's SeisOFoS only when it is not null.
                if (this.WallStructure.Seismic.SeismicOn)
                {
                    if (this.WallStructure.Reinforcing[i].SeisOFoS != null)
                    {
                        if (this.WallStructure.Reinforcing[i].SeisOFoS.SlidingRein < this.WallStructure.seisOFoS.SlidingRein)
                        {
                            this.WallStructure.seisOFoS.SlidingRein = this.WallStructure.Reinforcing[i].SeisOFoS.SlidingRein;
                        }
                    }
                    if (this.WallStructure.Reinforcing[i].SeisOFoS != null)
                    {
                        if (this.WallStructure.Reinforcing[i].SeisOFoS.SlidingReinPae < this.WallStructure.seisOFoS.SlidingReinPae)
                        {
                            this.WallStructure.seisOFoS.SlidingReinPae = this.WallStructure.Reinforcing[i].SeisOFoS.SlidingReinPae;
                        }
                    }
                    if (this.WallStructure.Reinforcing[i].SeisOFoS != null)
                    {
                        if (this.WallStructure.Reinforcing[i].SeisOFoS.SlidingReinPir < this.WallStructure.seisOFoS.SlidingReinPir)
                        {
                            this.WallStructure.seisOFoS.SlidingReinPir = this.WallStructure.Reinforcing[i].SeisOFoS.SlidingReinPir;
                        }
                    }
                }
                this.WallStructure.TotalPullout = this.WallStructure.TotalPullout + this.WallStructure.Reinforcing[i].Pullout;
                // With BlockShearInTotalPullout, base shear is added once, with the first layer.
                if (GlobalVar.Preferences.BlockShearInTotalPullout && i == 0)
                {
                    this.WallStructure.TotalPullout = this.WallStructure.TotalPullout + this.WallStructure.GetBaseShear(
                        (WallStructure.ResultData.Vert[1]));
                }

                // TotalPulloutS sums SPullout in parallel and takes the same one-time base shear.
                this.WallStructure.TotalPulloutS = this.WallStructure.TotalPulloutS + this.WallStructure.Reinforcing[i].SPullout;
                if (GlobalVar.Preferences.BlockShearInTotalPullout && i == 0)
                {
                    this.WallStructure.TotalPulloutS = this.WallStructure.TotalPulloutS + this.WallStructure.GetBaseShear(
                        (WallStructure.ResultData.Vert[1]));
                }

                double connRatio;
                // The connection ratio is Conn / Tmax, scaled by IFoS.ConnPeak for the 2002
                // method: Conn 30 over Tmax 20 gives 1.5. A zero Tmax gives an infinite or NaN
                // ratio in double arithmetic, which never lowers the minimum.
                if (this.Section.DesignMethod == TDesignMethod.AASHTO_2002)
                {
                    connRatio = this.WallStructure.Reinforcing[i].Conn * this.WallStructure.IFoS.ConnPeak / this.WallStructure.Reinforcing[i].Tmax;
                }
                else
                {
                    connRatio = this.WallStructure.Reinforcing[i].Conn / this.WallStructure.Reinforcing[i].Tmax;
                }
                if (connRatio < this.WallStructure.OFoS.ConnPeak)
                {
                    this.WallStructure.OFoS.ConnPeak = connRatio;
                }
            }
        }
        #endregion
    }
}
