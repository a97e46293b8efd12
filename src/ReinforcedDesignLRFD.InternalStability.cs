/*
 * Works out, for each reinforcing layer of a reinforced wall, the tension the layer must carry,
 * the pullout resistance of its embedded length and, under seismic loading, the sliding resistance
 * along the layer. Tension comes from earth pressure, water pressure and surcharge strips, either
 * from trial-wedge resultants or from vertical stress times FKa, and is written into the
 * Reinforcing object's Tmax fields. Pullout reads those fields. It takes the embedded length,
 * turns the overburden, slope soil and dead load above it into a confining force, and in a new
 * calculation lengthens the layer until the pullout-to-pressure ratio reaches IFoS.Pullout. The
 * steps share mutable state on WallStructure: Geometry.DesignHt, reset to the layer's depth on
 * each tension call, plus ResultData.FreinLength and the layer lengths. Tension must therefore be
 * computed before pullout so the ratio uses current values, and the water test picks the dry or
 * submerged branches of the tension calculation.
 */
using System;
using System.Windows.Forms;
using CydaZo.Routines;

namespace CydaZo
{
    public partial class ReinforcedDesignLRFD : ReinforcedDesign
    {
        // LRFD grid pressure
        #region LRFD grid pressure
        public override void CalcGridPressure(double height, Boolean seismic, Reinforcing reinforcing)
        {
            // Fills one layer's tension fields after running CalcReactions with the caller's
            // height and the current FreinLength. Tmax holds every term. Tmax_po leaves out the
            // first live load, and, except in the non-seismic trial-wedge case, the second one
            // too. Tmax_Pa, or Tmax_Paw1 and Tmax_Paw3 with water, keep the soil-and-water part
            // that CalcPullout divides pullout by.
            CalcReactions(height, WallStructure.ResultData.FreinLength);

            // DoTrialWedge on FZoneInternal chooses the method: true uses the internal wedge
            // resultants turned into pressures, false uses vertical stress and surcharge strips
            // times FKa.
            if (WallStructure.InternalEP.DoTrialWedge(WallStructure.InternalEP.FZoneInternal))
            {
                double z1 = 0;
                // n1–n4 turn the surcharge resultants into uniform pressures by dividing by
                // DesignHt; DesignHt is reassigned only further down, so these use the value it
                // holds on entry, not this layer's depth.
                double n1 = WallStructure.InternalEP.FPqLL / WallStructure.Geometry.DesignHt;
                double n2 = WallStructure.InternalEP.FPqLL2 / WallStructure.Geometry.DesignHt;
                double n3 = WallStructure.InternalEP.FPqDL / WallStructure.Geometry.DesignHt;
                double n4 = WallStructure.InternalEP.FPaSUniform / WallStructure.Geometry.DesignHt;

                double h1 = 0, h2 = 0;
                double wedgeH2 = 0, wedgeH3 = 0;
                double localH = 0;

                // DesignHt becomes the depth from the wall top down to this layer and stays
                // written on the shared Geometry after the method returns; Ht 12 with Origin.Y 4
                // gives 8.
                WallStructure.Geometry.DesignHt = WallStructure.Geometry.Ht - reinforcing.Origin.Y;

                if (CheckForWaterAboveBase(WallStructure))
                {
                    // localH is the depth from the wall top to the water acting on the wedge: the
                    // drain elevation when the back water lies within FLocalHeight of the top,
                    // otherwise FLocalHeight itself.
                    if ((WallStructure.Geometry.Ht - WallStructure.GeoPts.W_ElevBack.Y) <= WallStructure.InternalEP.FLocalHeight)	// Fill Drain at wall
                        localH = WallStructure.Geometry.Ht - WallStructure.GeoPts.W_ElevDrain.Y;	      // Height from top of wall to water surface behind wall (PAW1 to PAW2)
                    else								                                          // Fill Drain above wall
                        localH = WallStructure.InternalEP.FLocalHeight;							      // Height from top of wall to water surface behind wall (PAW1 to PAW2)

                    if (Math.Abs(localH - WallStructure.InternalEP.FLocalHeight) < .001)
                    {
                        wedgeH2 = 0;
                        wedgeH3 = 0;
                    }
                    else
                    {
                        wedgeH2 = WallStructure.InternalEP.FLocalHeight - localH;  // Above Wall
                        wedgeH3 = wedgeH2;			                  // Below Wall
                    }
                }

                // Reactions are computed again now that DesignHt refers to this layer.
                CalcReactions(height, WallStructure.ResultData.FreinLength);
                double a;

                // a scales surcharge intensity by 1/cos of the backslope angle, so a 0.5 rad slope
                // gives about 1.139; a zero or negative angle leaves it at 1.
                if (WallStructure.Geometry.SlopeAngle > 0)
                    a = 1 / Math.Cos(WallStructure.Geometry.SlopeAngle);
                else
                    a = 1;
                double n5 = WallStructure.Geometry.DeadLoad * a;
                // n6 stays zero, so adding it in the sums below changes nothing.
                double n6 = 0;

                if (CheckForWaterAboveBase(WallStructure))
                {
                    // Each resultant P becomes the base value of a triangular pressure, 2P/H, over
                    // the height it acts on. Above the water only FPaw1 acts, over DesignHt or
                    // localH. Below it, FPaw2 is spread uniformly and FPaw3 triangularly over the
                    // submerged depth DesignHt − localH.
                    if (WallStructure.Geometry.DesignHt <= localH)
                        h1 = (2 * WallStructure.InternalEP.FPaw1) / WallStructure.Geometry.DesignHt;
                    else if (WallStructure.Geometry.DesignHt > localH)
                    {
                        h1 = (2 * WallStructure.InternalEP.FPaw1) / localH;
                        h2 = WallStructure.InternalEP.FPaw2 / (WallStructure.Geometry.DesignHt - localH) + (2 * WallStructure.InternalEP.FPaw3) / (WallStructure.Geometry.DesignHt - localH);
                    }
                }
                else
                {
                    // Dry case: FPa 3000 over DesignHt 10 gives z1 = 600.
                    z1 = (2 * WallStructure.InternalEP.FPa) / WallStructure.Geometry.DesignHt;
                }

                if (!seismic)
                {
                    // Tmax sums soil and all four surcharge pressures, while Tmax_po drops n1, the
                    // first live load.
                    reinforcing.Tmax = z1 + n1 + n2 + n3 + n4;
                    reinforcing.Tmax_po = z1 + n3 + n2 + n4;
                    if (!CheckForWaterAboveBase(WallStructure))
                    {
                        reinforcing.Tmax_Pa = z1;
                        reinforcing.Tmax_Paw1 = 0;
                        reinforcing.Tmax_Paw2 = 0;
                        reinforcing.Tmax_Paw3 = 0;
                    }
                    else
                    {
                        // With water, z1 is zero and the soil part is carried by Tmax_Paw1, plus
                        // Tmax_Paw3 when the layer lies below localH.
                        reinforcing.Tmax_Pa = 0;
                        if (WallStructure.Geometry.DesignHt <= localH)
                        {
                            reinforcing.Tmax_Paw1 = h1;
                            reinforcing.Tmax_Paw2 = 0;
                            reinforcing.Tmax_Paw3 = 0;
                        }
                        else if (WallStructure.Geometry.DesignHt > localH)
                        {
                            reinforcing.Tmax_Paw1 = h1;
                            reinforcing.Tmax_Paw3 = h2;
                        }
                        // With water present z1 is zero, so the water parts are added to Tmax and
                        // Tmax_po in its place.
                        reinforcing.Tmax += reinforcing.Tmax_Paw1 + reinforcing.Tmax_Paw3;
                        reinforcing.Tmax_po += reinforcing.Tmax_Paw1 + reinforcing.Tmax_Paw3;
                    }
                    // The non-seismic branch stores the surcharge resultants FPqLL, FPqLL2, FPqDL
                    // and FPaSUniform as they are, whereas the seismic branch stores the n1–n4
                    // pressures.
                    reinforcing.Tmax_Pasll = WallStructure.InternalEP.FPqLL;
                    reinforcing.Tmax_Pasll2 = WallStructure.InternalEP.FPqLL2;
                    reinforcing.Tmax_Pasdl = WallStructure.InternalEP.FPqDL;
                    reinforcing.Tmax_PasUnformdl = WallStructure.InternalEP.FPaSUniform;
                    reinforcing.Tult_Pasll = WallStructure.InternalEP.FPqLL;
                    reinforcing.Tult_Pasll2 = WallStructure.InternalEP.FPqLL2;
                }
                else //seismic
                {
                    // Seismic Tmax_po leaves out both live loads, n1 and n2.
                    reinforcing.Tmax = z1 + n1 + n2 + n3 + n6 + n4;
                    reinforcing.Tmax_po = z1 + n3 + n4;
                    if (!CheckForWaterAboveBase(WallStructure))
                    {
                        reinforcing.Tmax_Pa = z1;
                        reinforcing.Tmax_Paw1 = 0;
                        reinforcing.Tmax_Paw2 = 0;
                        reinforcing.Tmax_Paw3 = 0;
                    }
                    else
                    {
                        // With water, the seismic value (z1 + n6) × FKa goes to Tmax_Paw1 or
                        // Tmax_Paw3 depending on which side of localH the layer lies, and is
                        // mirrored into Tmax_Pa.
                        if (WallStructure.Geometry.DesignHt <= localH)
                        {
                            reinforcing.Tmax_Paw1 = (z1 + n6) * WallStructure.InternalEP.FKa; // IBC
                            reinforcing.Tmax_Pa = reinforcing.Tmax_Paw1;
                        }
                        else if (WallStructure.Geometry.DesignHt > localH)
                        {
                            reinforcing.Tmax_Paw1 = 0;
                            reinforcing.Tmax_Paw3 = (z1 + n6) * WallStructure.InternalEP.FKa; // IBC
                            reinforcing.Tmax_Pa = reinforcing.Tmax_Paw3;
                        }
                    }
                    reinforcing.Tmax_Pasll = n1;
                    reinforcing.Tmax_Pasll2 = n2;
                    reinforcing.Tmax_Pasdl = n3;
                    reinforcing.Tmax_PasUnformdl = n4;
                    reinforcing.Tult_Pasll = n1;
                    reinforcing.Tult_Pasll2 = n2;
                    reinforcing.Srs_cn = reinforcing.Tmax;
                }
            }
            else
            {
                // Surcharge Load
                double sub = 0, sub2 = 0, sdead = 0, slab = 0, supay = 0;
                // Without a trial wedge, tension is vertical stress times FKa: soil weight down to
                // the layer plus each surcharge strip's share inside the failure wedge, plus
                // backslope soil.
                double actH1 = 0, actH3 = 0, actH4 = 0, actH5 = 0;
                double a;
                double wallTerm;
                double hw1 = 0;

                WallStructure.Geometry.DesignHt = WallStructure.Geometry.Ht - reinforcing.Origin.Y;

                // actH5 is the depth from the wall top to the water behind the wall; both branches
                // set it the same way.
                if (CheckForWaterAboveBase(WallStructure))
                {
                    if ((WallStructure.Geometry.Ht - WallStructure.GeoPts.W_ElevBack.Y) <= WallStructure.Geometry.DesignHt)
                    {
                        actH5 = WallStructure.Geometry.Ht - WallStructure.GeoPts.W_ElevBack.Y;
                        hw1 = 0;
                    }
                    else
                    {
                        actH5 = WallStructure.Geometry.Ht - WallStructure.GeoPts.W_ElevBack.Y;
                        hw1 = WallStructure.Geometry.DesignHt - actH5;
                    }
                }

                // Reactions are computed after DesignHt has been set to this layer's depth.
                CalcReactions(height, WallStructure.ResultData.FreinLength);

                if (WallStructure.Geometry.SlopeAngle > 0)
                    a = 1 / Math.Cos(WallStructure.Geometry.SlopeAngle);
                else
                    a = 1;

                // n7–n11 are the dead, two live and uniform surcharges, each scaled by a.
                double n7 = WallStructure.Geometry.DeadLoad * a;
                double n9 = WallStructure.Geometry.LiveLoad * a;
                double n10 = WallStructure.Geometry.LiveLoad2 * a;
                double n11 = WallStructure.Geometry.UniformLoad * a;
                // wedgeWidth is the horizontal reach of the failure plane at this layer: cot(FRho)
                // × DesignHt, plus the block depth, plus the face setback tan(Batter) × (Ht −
                // DesignHt). With FRho 60°, DesignHt 10 and no batter, this is 5.77 plus the block
                // depth.
                double wedgeWidth = Math.Tan(Math.PI / 2 - WallStructure.InternalEP.FRho) * WallStructure.Geometry.DesignHt + Routines.Routines.GetBlockDepth() + (WallStructure.Geometry.Ht - WallStructure.Geometry.DesignHt) * Math.Tan(WallStructure.Geometry.Batter);

                if (CheckForWaterAboveBase(WallStructure))
                {
                    // Vertical stress uses moist unit weight above the water and buoyant weight,
                    // GammaSat − GammaWater, below it. With DesignHt 12, actH5 8, Gamma 120,
                    // GammaSat 125 and GammaWater 62.4, actH3 is 960 and actH4 is 4 × 62.6 =
                    // 250.4.
                    if (WallStructure.Geometry.DesignHt <= actH5)
                    {
                        actH3 = WallStructure.Geometry.DesignHt * WallStructure.InternalSoil.Gamma;
                        actH4 = 0;
                    }
                    else if (WallStructure.Geometry.DesignHt > actH5)
                    {
                        actH3 = actH5 * WallStructure.InternalSoil.Gamma;
                        actH4 = (WallStructure.Geometry.DesignHt - actH5) * (WallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater);
                    }
                }
                else
                    actH1 = WallStructure.Geometry.DesignHt * WallStructure.InternalSoil.Gamma;

                double tmp;
                // Each surcharge is reduced to the share of its strip that falls inside wedgeWidth,
                // divided by wedgeWidth. Example: live load 250, offset 2 from grade top, width 10,
                // wedgeWidth 6 gives 250 × (6 − 2) / 6 = 166.7.
                if (WallStructure.Geometry.SlopeAngle == 0)
                {
                    // tmp is the strip's start measured from GradeTop and floored at 0, while the
                    // wedge tests use LLOffset.X itself.
                    tmp = WallStructure.GeoPts.LLOffset.X - WallStructure.GeoPts.GradeTop.X;
                    if (tmp <= 0)
                        tmp = 0;
                    // A strip starting beyond wedgeWidth lies outside the failure wedge and adds
                    // nothing, so sub stays zero.
                    if (WallStructure.GeoPts.LLOffset.X <= wedgeWidth)
                        if (WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth > wedgeWidth)
                            sub = n9 * (wedgeWidth - tmp) / wedgeWidth;
                        else
                            sub = n9 * (WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth - tmp) / wedgeWidth;

                    // The second live load follows the same rule with LL2Offset and
                    // LiveLoad2Width.
                    tmp = WallStructure.GeoPts.LL2Offset.X - WallStructure.GeoPts.GradeTop.X;
                    if (tmp <= 0)
                        tmp = 0;
                    if (WallStructure.GeoPts.LL2Offset.X <= wedgeWidth)
                        if (WallStructure.GeoPts.LL2Offset.X + WallStructure.Geometry.LiveLoad2Width > wedgeWidth)
                            sub2 = n10 * (wedgeWidth - tmp) / wedgeWidth;
                        else
                            sub2 = n10 * (WallStructure.GeoPts.LL2Offset.X + WallStructure.Geometry.LiveLoad2Width - tmp) / wedgeWidth;

                    tmp = WallStructure.GeoPts.DLOffset.X - WallStructure.GeoPts.GradeTop.X;
                    if (tmp <= 0)
                        tmp = 0;
                    if (WallStructure.GeoPts.DLOffset.X <= wedgeWidth)
                        if (WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth > wedgeWidth)
                            sdead = n7 * (wedgeWidth - tmp) / wedgeWidth;
                        else
                            sdead = n7 * (WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth - tmp) / wedgeWidth;
                    // For the uniform load, UniformOffset.X is the start and UniformWidth.X the
                    // end position, with no GradeTop shift; a strip starting beyond wedgeWidth
                    // leaves slab at zero.
                    tmp = WallStructure.GeoPts.UniformOffset.X;
                    if (tmp <= 0)
                        tmp = 0;
                    if (WallStructure.GeoPts.UniformOffset.X <= wedgeWidth)
                        if (WallStructure.GeoPts.UniformWidth.X > wedgeWidth)
                            slab = n11 * (wedgeWidth - tmp) / wedgeWidth;
                        else
                            slab = n11 * (WallStructure.GeoPts.UniformWidth.X - tmp) / wedgeWidth;
                }
                else // sloping
                {
                    // On a slope only the first live load, the dead load and the uniform load are
                    // spread, so sub2 stays zero.
                    tmp = WallStructure.GeoPts.LLOffset.X - WallStructure.GeoPts.GradeTop.X;
                    if (tmp <= 0)
                        tmp = 0;
                    if (WallStructure.GeoPts.LLOffset.X < wedgeWidth)
                        if (WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth > wedgeWidth)
                            sub = n9 * (wedgeWidth - tmp) / wedgeWidth;
                        else
                            sub = n9 * (WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth - tmp) / wedgeWidth;

                    tmp = WallStructure.GeoPts.DLOffset.X - WallStructure.GeoPts.GradeTop.X;
                    if (tmp <= 0)
                        tmp = 0;
                    if (WallStructure.GeoPts.DLOffset.X <= wedgeWidth)
                        if (WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth > wedgeWidth)
                            sdead = n7 * (wedgeWidth - tmp) / wedgeWidth;
                        else
                            sdead = n7 * (WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth - tmp) / wedgeWidth;

                    // Here tmp is the uniform strip's length; when the strip runs past the wedge,
                    // its share starts from UniformOffset.X rather than tmp.
                    tmp = WallStructure.GeoPts.UniformWidth.X - WallStructure.GeoPts.UniformOffset.X;
                    if (tmp <= 0)
                        tmp = 0;
                    if (WallStructure.GeoPts.UniformOffset.X <= wedgeWidth)
                        if (WallStructure.GeoPts.UniformWidth.X > wedgeWidth)
                            slab = n11 * (wedgeWidth - WallStructure.GeoPts.UniformOffset.X) / wedgeWidth;
                        else
                            slab = n11 * tmp / wedgeWidth;

                    // wallTerm is a horizontal distance of 0.7 × Ht plus the last wall row's
                    // length, and supay is the backslope soil over that distance, averaged and
                    // multiplied by the external unit weight. With Ht 10, a last row of 1, the toe
                    // at 2, a slope tangent of 0.5 and Gamma 120, wallTerm is 8. While the slope
                    // reaches past 8, supay = 0.5 × 6 × 0.5 × 120 = 180.
                    wallTerm = 0.7 * WallStructure.Geometry.Ht + WallStructure.WallRows[WallStructure.WallRows.Count - 1].Length;
                    // When the slope ends before wallTerm, the slope triangle and a flat band of
                    // height SlopeOff.Y − GradeTop.Y, shortened by Util.ft_mt(1), are summed and
                    // divided by wallTerm − SlopeToe.X.
                    if (WallStructure.GeoPts.SlopeToe.X >= wallTerm)
                        supay = 0;
                    else if ((WallStructure.Geometry.SlopeLength + WallStructure.GeoPts.SlopeToe.X) >= wallTerm) //surcharge soil is all in shear plane
                        supay = 0.5 * ((wallTerm - WallStructure.GeoPts.SlopeToe.X) * Math.Tan(WallStructure.Geometry.SlopeAngle)) * WallStructure.ExternalSoil.Gamma;
                    else // Part of surcharge soil is in shear plane
                        supay = (0.5 * WallStructure.Geometry.SlopeLength * Math.Tan(WallStructure.Geometry.SlopeAngle) * WallStructure.Geometry.SlopeLength + (WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.GradeTop.Y) * (wallTerm - Util.ft_mt(1) - WallStructure.Geometry.SlopeLength)) / (wallTerm - WallStructure.GeoPts.SlopeToe.X) * WallStructure.ExternalSoil.Gamma;
                }

                if (!seismic)
                {
                    // With actH1 1200, sub 166.7, other surcharges 0 and FKa 0.3, Tmax is 410 and
                    // Tmax_po 360, since Tmax_po leaves out both live loads.
                    reinforcing.Tmax = ((actH1 + sub + sub2 + sdead + supay + slab) * WallStructure.InternalEP.FKa);
                    reinforcing.Tmax_po = ((actH1 + sdead + supay + slab) * WallStructure.InternalEP.FKa);
                    if (!CheckForWaterAboveBase(WallStructure))
                    {
                        // Tmax_Pa keeps only soil and backslope soil, the part CalcPullout
                        // compares pullout against.
                        reinforcing.Tmax_Pa = ((actH1 + supay) * WallStructure.InternalEP.FKa);
                        reinforcing.Tmax_Paw1 = 0;
                        reinforcing.Tmax_Paw2 = 0;
                        reinforcing.Tmax_Paw3 = 0;
                    }
                    else
                    {
                        reinforcing.Tmax_Pa = 0;
                        if (WallStructure.Geometry.DesignHt <= actH5)
                        {
                            reinforcing.Tmax_Paw1 = (actH3 + supay) * WallStructure.InternalEP.FKa;
                        }
                        else if (WallStructure.Geometry.DesignHt > actH5)
                        {
                            // Below the water, supay is added to both the above-water and the
                            // below-water part.
                            reinforcing.Tmax_Paw1 = (actH3 + supay) * WallStructure.InternalEP.FKa;
                            reinforcing.Tmax_Paw3 = (actH4 + supay) * WallStructure.InternalEP.FKa;
                        }
                        // With water, actH1 is zero, so Tmax and Tmax_po are rebuilt from the
                        // water parts plus the surcharges times FKa.
                        reinforcing.Tmax = reinforcing.Tmax_Paw1 + reinforcing.Tmax_Paw3 + (sub + sub2 + sdead + slab) * WallStructure.InternalEP.FKa;
                        reinforcing.Tmax_po = reinforcing.Tmax_Paw1 + reinforcing.Tmax_Paw3 + (sdead + slab) * WallStructure.InternalEP.FKa;
                    }
                    reinforcing.Tmax_Pasll = sub * WallStructure.InternalEP.FKa;
                    reinforcing.Tmax_Pasll2 = sub2 * WallStructure.InternalEP.FKa;
                    reinforcing.Tmax_Pasdl = sdead * WallStructure.InternalEP.FKa;
                    reinforcing.Tmax_PasUnformdl = slab * WallStructure.InternalEP.FKa;
                    reinforcing.Tult_Pasll = sub * WallStructure.InternalEP.FKa;
                    reinforcing.Tult_Pasll2 = sub2 * WallStructure.InternalEP.FKa;
                }
                else
                {
                    // The seismic branch uses the same sums; it differs in how the water parts are
                    // split into Tmax_Pa and in copying Tmax to Srs_cn.
                    reinforcing.Tmax = ((actH1 + sub + sub2 + sdead + supay + slab) * WallStructure.InternalEP.FKa);
                    reinforcing.Tmax_po = ((actH1 + sdead + supay + slab) * WallStructure.InternalEP.FKa);
                    if (!CheckForWaterAboveBase(WallStructure))
                    {
                        reinforcing.Tmax_Pa = ((actH1 + supay) * WallStructure.InternalEP.FKa);
                        reinforcing.Tmax_Paw1 = 0;
                        reinforcing.Tmax_Paw2 = 0;
                        reinforcing.Tmax_Paw3 = 0;
                    }
                    else
                    {
                        if (WallStructure.Geometry.DesignHt <= actH5)
                        {
                            reinforcing.Tmax_Paw1 = (actH1 + supay) * WallStructure.InternalEP.FKa;
                            reinforcing.Tmax_Paw2 = 0;
                            reinforcing.Tmax_Paw3 = 0;
                            reinforcing.Tmax_Pa = reinforcing.Tmax_Paw1;
                        }
                        else if (WallStructure.Geometry.DesignHt > actH5)
                        {
                            reinforcing.Tmax_Paw1 = 0;
                            reinforcing.Tmax_Paw3 = (actH1 + supay) * WallStructure.InternalEP.FKa;
                            reinforcing.Tmax_Pa = reinforcing.Tmax_Paw3;
                        }
                    }
                    reinforcing.Tmax_Pasll = sub * WallStructure.InternalEP.FKa;
                    reinforcing.Tmax_Pasll2 = sub2 * WallStructure.InternalEP.FKa;
                    reinforcing.Tmax_Pasdl = sdead * WallStructure.InternalEP.FKa;
                    reinforcing.Tmax_PasUnformdl = slab * WallStructure.InternalEP.FKa;
                    reinforcing.Tult_Pasll = sub * WallStructure.InternalEP.FKa;
                    reinforcing.Tult_Pasll2 = sub2 * WallStructure.InternalEP.FKa;
                    reinforcing.Srs_cn = reinforcing.Tmax;
                }
            }
        }
        #endregion

        // Check for water
        #region Check for water
        public static bool CheckForWaterAboveBase(WallStructure wallStructure)
        {
            // True only when the wall has water and that water is flagged above the footing;
            // either flag being false gives false.
            bool result = false;
            if (wallStructure.Geometry.Water)
            {
                if (wallStructure.Geometry.waterAboveFooting)
                {
                    result = true;
                }
            }
            return result;
        }
        #endregion

        // Confinement
        #region Confinement
        public override double GetConfinement(int idx)
        {
            // Returns the normal force on one layer's embedded length: soil overburden over Le,
            // plus backslope soil and dead load between the failure plane and the layer's far end.
            // Le must already be set, as CalcPullout does before calling. Dead load counts only
            // when its strip starts before bottomX and ends past the far end; a strip covering
            // part of the span adds nothing.
            double g, x, topY, bottomX;
            double k1 = 0, k2 = 0;

            // Calculate the confinement pressure using Rankine theory
            g = GetDepth(WallStructure.Reinforcing[idx].Origin.Y) * WallStructure.InternalSoil.Gamma * WallStructure.Reinforcing[idx].Le;

            // bottomX is where a Rankine plane at 45° + Phi/2 from horizontal, rising from
            // BottomBack, reaches the layer height. With Phi 30° the tangent is 1.732, so a layer
            // at height 6 lies 3.46 past BottomBack.X.
            topY = WallStructure.Reinforcing[idx].Origin.Y;
            bottomX = topY / Math.Tan(Util.Radians(45) + WallStructure.InternalSoil.Phi / 2) + WallStructure.GeoPts.BottomBack.X;
            x = WallStructure.Reinforcing[idx].Origin.X + WallStructure.Reinforcing[idx].Lngth; // Far end of the reinforcing

            // On a backslope, k1 and k2 are the slope-soil heights above bottomX and above the far
            // end. k2 is the full slope height past the crest and zero when the end lies at or
            // before the toe.
            if (WallStructure.Geometry.SlopeAngle != 0)
            {
                if (bottomX > WallStructure.GeoPts.SlopeToe.X)
                    k1 = (bottomX - WallStructure.GeoPts.SlopeToe.X) * Math.Tan(WallStructure.Geometry.SlopeAngle);
                else
                    k1 = 0;

                if (x > WallStructure.GeoPts.SlopeToe.X && x < WallStructure.GeoPts.SlopeOff.X)
                    k2 = (x - WallStructure.GeoPts.SlopeToe.X) * Math.Tan(WallStructure.Geometry.SlopeAngle);  // AASHTO
                else if (x > WallStructure.GeoPts.SlopeToe.X && x > WallStructure.GeoPts.SlopeOff.X)
                    k2 = WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.SlopeToe.Y;

                // Past the crest, the area is a trapezoid from bottomX to the crest plus a
                // rectangle of height k2 beyond it; otherwise it is one trapezoid from bottomX to
                // x. With k1 0, k2 2, bottomX 4 and x 8, the area is 4, times external gamma.
                if (WallStructure.GeoPts.SlopeOff.X < x)
                    g = g + ((k1 + k2) / 2 * (WallStructure.GeoPts.SlopeOff.X - bottomX) + (x - WallStructure.GeoPts.SlopeOff.X) * k2) * WallStructure.ExternalSoil.Gamma;
                else
                    g = g + (k1 + k2) / 2 * (x - bottomX) * WallStructure.ExternalSoil.Gamma;
            }

            // Compute confining pressure due to dead load
            if (WallStructure.GeoPts.DLOffset.X < bottomX && WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth > x)
                g = g + (x - bottomX) * WallStructure.Geometry.DeadLoad;

            return g;
        }
        #endregion

        // Pullout
        #region Pullout
        public override void CalcPullout(WallStructure wallStructure)
        {
            // testLength is the running longest layer length used when grids are made equal; it
            // carries over from one layer to the next.
            double testLength = 0;
            // A zero rho for the active mode, FRho_S when seismic and FRho otherwise, shows a
            // message and returns before any layer is changed.
            if (wallStructure.Seismic.SeismicOn)
            {
                if (wallStructure.InternalEP.FRho_S == 0)
                {
                    MessageBox.Show("Internal rho is zero", "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
            }
            else
            {
                if (wallStructure.InternalEP.FRho == 0)
                {
                    MessageBox.Show("Internal rho is zero", "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }
            }

            // Each non-intermediate layer gets Le, confinement and pullout; intermediate layers
            // keep their values apart from the clamping and Alpha scaling below.
            for (int i = 0; i < wallStructure.Reinforcing.Count; i++)
            {
                if (!wallStructure.Reinforcing[i].Intermediate)
                {
                    // In a new calculation with batter plus tilt under 20°, SetGridPastFp runs
                    // first, and the value it assigns is replaced at once by GetPastFp.
                    if (wallStructure.CalcMode == TCalcMode.cmNewCalc && wallStructure.Geometry.Batter + wallStructure.Geometry.Tilt < Util.Radians(20))
                    {
                        wallStructure.Reinforcing[i].Le = SetGridPastFp(i);
                        wallStructure.Reinforcing[i].Le = GetPastFp(i);
                    }
                    else
                        wallStructure.Reinforcing[i].Le = GetPastFp(i);
                    // A negative Le is floored at 0, which makes the overburden term of the
                    // confinement zero.
                    if (wallStructure.Reinforcing[i].Le < 0)
                        wallStructure.Reinforcing[i].Le = 0;

                    // If NewCalc, and if grids are equal length, set grid to running max
                    if (wallStructure.CalcMode == TCalcMode.cmNewCalc && GlobalVar.Preferences.MakeGridsEqualLength)
                    {
                        // The scan gives this layer the longest length met so far across all
                        // layers, so it ends at the maximum of the list and of earlier scans.
                        foreach (Reinforcing reinforcing in wallStructure.Reinforcing)
                        {
                            if (reinforcing.Lngth > testLength)
                                testLength = reinforcing.Lngth;
                            wallStructure.Reinforcing[i].Lngth = testLength;
                        }
                    }

                    // Pullout counts both faces of the layer as 2 × k × tan(Phi) × Ci; k 2000, Phi
                    // 30° and Ci 0.8 give 1847.5. With seismic on, the result goes to SPullout
                    // instead.
                    double k = GetConfinement(i);
                    if (!wallStructure.Seismic.SeismicOn)
                    {
                        wallStructure.Reinforcing[i].Pullout = (2 * k) * Math.Tan(wallStructure.InternalSoil.Phi) * wallStructure.Reinforcing[i].Ci;
                    }
                    else
                    {
                        wallStructure.Reinforcing[i].SPullout = (2 * k) * Math.Tan(wallStructure.InternalSoil.Phi) * wallStructure.Reinforcing[i].Ci;
                    }

                    if (wallStructure.Reinforcing[i].Tmax <= 0)
                    {
                        wallStructure.Reinforcing[i].Tmax = 1;
                    }

                    // Iterate grid length to attain IFos
                    if (wallStructure.CalcMode == TCalcMode.cmNewCalc && wallStructure.Geometry.FixedLen == 0)
                    {
                        // Grows the layer by Increment until the pullout ratio over the earth
                        // pressure (Tmax_Pa dry, Tmax_Paw1 and Tmax_Paw3 with water above the
                        // footing) reaches IFoS.Pullout or the pullout reaches the long-term
                        // strength Ltds, whichever comes first.
                        while ((wallStructure.Reinforcing[i].Pullout / (wallStructure.Reinforcing[i].Tmax_Pa + wallStructure.Reinforcing[i].Tmax_Paw1 + wallStructure.Reinforcing[i].Tmax_Paw3)) < wallStructure.IFoS.Pullout && wallStructure.Reinforcing[i].Pullout < wallStructure.Reinforcing[i].Ltds)
                        {
                            // Each pass recomputes Le, confinement and pullout for the longer
                            // layer. If the pressure sum is zero and pullout is positive, the
                            // ratio is infinite and the loop does not run.
                            wallStructure.Reinforcing[i].Lngth += wallStructure.Geometry.Increment;
                            wallStructure.Reinforcing[i].Le = GetPastFp(i);
                            k = GetConfinement(i); //confinement pressure   
                            wallStructure.Reinforcing[i].Pullout = (2 * k) * Math.Tan(wallStructure.InternalSoil.Phi) * wallStructure.Reinforcing[i].Ci;

                            // Only the last layer's growth is copied to ResultData.FreinLength
                            // while it happens.
                            if (i == wallStructure.Reinforcing.Count - 1)
                            {
                                WallStructure.ResultData.FreinLength = wallStructure.Reinforcing[i].Lngth;
                            }
                            // Growth past 4 × Ht shows a message and returns, skipping the
                            // FreinLength update and the Alpha scaling at the end.
                            if (wallStructure.Reinforcing[i].Lngth > 4 * wallStructure.Geometry.Ht)
                            {
                                MessageBox.Show("Reinforcement lengths > 4 times the height, " + Environment.NewLine + "Check the data");
                                return;
                            }
                            if (wallStructure.CalcMode == TCalcMode.cmNewCalc && GlobalVar.Preferences.MakeGridsEqualLength) // update other grids if necessary
                            {
                                foreach (Reinforcing reinforcing in wallStructure.Reinforcing)
                                    reinforcing.Lngth = wallStructure.Reinforcing[i].Lngth;
                            }
                        }
                    }
                    else
                    {
                        // With a fixed length or outside a new calculation the layer is not grown,
                        // and pullout is computed once from k.
                        wallStructure.Reinforcing[i].Pullout = (2 * k) * Math.Tan(wallStructure.InternalSoil.Phi) * wallStructure.Reinforcing[i].Ci;
                    }
                    if (wallStructure.Seismic.SeismicOn)
                    {
                        wallStructure.Reinforcing[i].SPullout = (2 * k) * Math.Tan(wallStructure.InternalSoil.Phi) * wallStructure.Reinforcing[i].Ci;
                    }
                    // NormalPullout keeps the confinement from the last pass.
                    wallStructure.Reinforcing[i].NormalPullout = k;
                }

                // Clamping applies to every layer, intermediate ones included.
                if (wallStructure.Reinforcing[i].Pullout < 0)
                    wallStructure.Reinforcing[i].Pullout = 0;
                if (wallStructure.Reinforcing[i].SPullout < 0)
                    wallStructure.Reinforcing[i].SPullout = 0;
            }
            // Set FReinLength from reinforcing array

            if (wallStructure.CalcMode == TCalcMode.cmNewCalc && GlobalVar.Preferences.MakeGridsEqualLength)
                wallStructure.ResultData.FreinLength = testLength;
            else
                wallStructure.ResultData.FreinLength = wallStructure.Reinforcing[wallStructure.Reinforcing.Count - 1].Lngth;

            // Fix pullout for EW tee alphas 
            foreach (Reinforcing reinforcing in wallStructure.Reinforcing)
            {
                // Alpha scales pullout once, after every layer has been sized, so the IFoS test
                // above compared unscaled pullout.
                reinforcing.Pullout = reinforcing.Pullout * reinforcing.Alpha;
                if (wallStructure.Seismic.SeismicOn)
                    reinforcing.SPullout = reinforcing.SPullout * reinforcing.Alpha;
            }
        }
        #endregion

        // Calc Sliding Rein
        #region Calc Sliding
        public override bool CalcSlidingRein()
        {
            // The base sliding check runs first, and its result gates the final answer.
            bool result = base.CalcSlidingRein();
            double shearFc = 0;
            double Pa = 0;
            double fos;

            if (WallStructure.Seismic.SeismicOn)
            {
                // With seismic on, each layer, from the last index to the first, has the shear
                // resistance along its plane compared with the horizontal push Pa.
                for (int i = WallStructure.Reinforcing.Count - 1; i >= 0; i--)
                {
                    CalcReactions(WallStructure.Reinforcing[i].Origin.Y, WallStructure.Reinforcing[i].Lngth);
                    double normal = GetNormal(i);
                    // Before any lengthening, the whole plane uses Cd: normal × tan(Phi) × Cd,
                    // plus face shear unless the preference excludes it.
                    shearFc = normal * Math.Tan(WallStructure.InternalSoil.Phi) * WallStructure.Reinforcing[i].Cd;
                    if (!GlobalVar.Preferences.ExcludeFaceShear)
                        shearFc += GetShear(i);
                    double Pa1 = WallStructure.ExternalEP.FPa * Math.Cos(WallStructure.ExternalEP.ResultAngle);
                    double Pa2 = WallStructure.ExternalEP.FPae * Math.Cos(WallStructure.ExternalEP.ResultAngle);
                    double Pa3 = WallStructure.ExternalEP.FPqLL * Math.Cos(WallStructure.ExternalEP.ResultAngle);
                    double Pa4 = WallStructure.ExternalEP.FPqDL * Math.Cos(WallStructure.ExternalEP.ResultAngle);
                    double Pac = WallStructure.ExternalEP.FPaC * Math.Cos(WallStructure.ExternalEP.ResultAngle); // Cohesion
                    // Pa adds half of the seismic resultant FPae and subtracts the cohesion term,
                    // all as horizontal components through cos(ResultAngle). For example, 1000 +
                    // 400/2 + 200 + 100 − 50 gives 1450.
                    Pa = Pa1 + (Pa2 / 2) + Pa3 + Pa4 - Pac;

                    // Lengthening runs only in a new calculation with positive Pa, until shear
                    // reaches Pa.
                    if (WallStructure.CalcMode == TCalcMode.cmNewCalc && Pa > 0)
                        while (shearFc / Pa < 1)
                        {
                            // The layer grows by Increment and LengthenReinforcing is called with
                            // the same step; the 4 × Ht limit is checked on
                            // ResultData.FreinLength, not on this layer.
                            WallStructure.Reinforcing[i].Lngth += WallStructure.Geometry.Increment;
                            LengthenReinforcing(WallStructure.Geometry.Increment);
                            if (WallStructure.ResultData.FreinLength > 4 * WallStructure.Geometry.Ht)
                            {
                                MessageBox.Show("Length exceeds 4 x height, aborting calculation");
                                return false;
                            }
                            // Inside the loop, reactions are recomputed at height 0 with
                            // FreinLength, not at this layer's height as before the loop.
                            CalcReactions(0, WallStructure.ResultData.FreinLength);
                            normal = GetNormal(i);
                            // Inside the loop a fraction Rc of the plane uses Cd and the rest
                            // plain soil friction. Rc 0.8, normal 1000, tan(Phi) 0.5774 and Cd 0.9
                            // give 415.7 + 115.5 = 531.2.
                            shearFc = WallStructure.Geometry.Rc * normal * Math.Tan(WallStructure.InternalSoil.Phi) * WallStructure.Reinforcing[i].Cd;
                            shearFc = shearFc + (1 - WallStructure.Geometry.Rc) * normal * Math.Tan(WallStructure.InternalSoil.Phi);
                            if (!GlobalVar.Preferences.ExcludeFaceShear)
                                shearFc += GetShear(i);
                            Pa1 = WallStructure.ExternalEP.FPa * Math.Cos(WallStructure.ExternalEP.ResultAngle);
                            Pa2 = WallStructure.ExternalEP.FPae * Math.Cos(WallStructure.ExternalEP.ResultAngle);
                            Pa3 = WallStructure.ExternalEP.FPqLL * Math.Cos(WallStructure.ExternalEP.ResultAngle);
                            Pa4 = WallStructure.ExternalEP.FPqDL * Math.Cos(WallStructure.ExternalEP.ResultAngle);
                            Pac = WallStructure.ExternalEP.FPaC * Math.Cos(WallStructure.ExternalEP.ResultAngle);
                            Pa = Pa1 + (Pa2 / 2) + Pa3 + Pa4 - Pac;
                        }

                    // A Pa of zero stores an infinite ratio for positive shear, or NaN if shear is
                    // also zero.
                    WallStructure.Reinforcing[i].SeisOFoS.SlidingRein = shearFc / Pa;
                }
            }

            // 1000 is a starting minimum; with no layers it stays, and the check passes.
            fos = 1000;
            if (result)
            {
                // The smallest SeisOFoS.SlidingRein over all layers must reach 1; these values are
                // written above only when seismic is on.
                foreach (Reinforcing reinforcing in WallStructure.Reinforcing)
                    if (reinforcing.SeisOFoS.SlidingRein < fos)
                        fos = reinforcing.SeisOFoS.SlidingRein;
                return fos >= 1;
            }
            else
                return result;
        }
        #endregion
    }
}
