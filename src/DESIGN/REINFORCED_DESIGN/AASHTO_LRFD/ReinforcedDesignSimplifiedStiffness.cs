/*
 * Designs the internal stability of a segmental retaining wall section by the simplified stiffness
 * method, built on the AASHTO LRFD reinforced design it derives from. Layout first builds the
 * facing rows from the top down. It then tries a gravity design and falls back to Calculate for a
 * reinforced wall, and ends by collecting wall-wide minimum safety factors and pullout totals.
 * Calculate sets the largest grid spacing, picks the grids and lays out layers. It then fills a
 * chain of stiffness factors on SectionStiffness, each read by later ones, before GetTmax gives
 * each layer its load, and it toggles the seismic flag off and on around chosen external checks.
 * TestLayer checks the layer at Idx against its factored load and, in a new calculation, shrinks
 * spacing or swaps grids until the layer passes. State is shared through SectionStiffness,
 * WallStructureStiffness and the base members Section, WallStructure, Idx, Abort and LayerSpacing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CydaZo.DESIGN;
using CydaZo.Forms.Print.NCMA;
using CydaZo.LITERATURE;

namespace CydaZo.DESIGN.REINFORCED_DESIGN.AASHTO_LRFD
{
    /// <summary>
    /// After construction the base members Section and WallStructure and this class's two fields
    /// point at the same section and wall model, so code in the base class and here reads and
    /// writes one set of data.
    /// </summary>
    public class ReinforcedDesignSimplifiedStiffness : ReinDesignAASHTOLRFD2020
    {
        /// <summary>
        /// Holds the stiffness factors (Kavh, Ka, Kabh, Sglobal, the PHI terms, zb and others) that
        /// Calculate fills in a fixed order and that GetDtmax and GetTmax read.
        /// </summary>
        private SectionSimplifiedStiffness SectionStiffness;

        /// <summary>
        /// The wall model these methods work on. Layout moves it to the newest entry of
        /// WallStructuresStiffness each time it adds a row, so after Layout it refers to that
        /// entry.
        /// </summary>
        private WallStructureSStiffness WallStructureStiffness;

        /// <summary>
        /// Marks the section for the simplified stiffness method. It points both this class's
        /// fields and the base Section and WallStructure at the given section and its wall model.
        /// </summary>
        public ReinforcedDesignSimplifiedStiffness(SectionSimplifiedStiffness sectionStiffness) : base(sectionStiffness)
        {
            SectionStiffness = sectionStiffness;
            WallStructureStiffness = sectionStiffness.WallStructureStiffness;
            sectionStiffness.DesignMethod = TDesignMethod.SIMPLIFIED_STIFFNESS;
            Section = sectionStiffness;
            WallStructure = sectionStiffness.WallStructureStiffness;
        }

        /// <summary>
        /// Loops on the layer at Idx until the layer is accepted or Abort is set. Each pass
        /// rebuilds the load from scratch, so a spacing or grid change made at the end of one pass
        /// takes effect in the next. Returns true when the tension check passes, when the spacing
        /// reaches its one-course floor, or after a single pass outside new-calculation mode.
        /// Returns false when the connection record is missing or Abort ends the loop.
        /// </summary>
        public override bool TestLayer()
        {
            double waterPressure;
            while (!Abort)
            {
                SetVerticalSection();
                // Reset on every pass so that a layer above the water keeps no head from an
                // earlier pass.
                waterPressure = 0.0;
                // Tmax_Water is only touched when CheckForWaterAboveBase holds; otherwise it keeps
                // whatever value it had.
                if (ReinforcedDesignLRFD.CheckForWaterAboveBase(WallStructure))
                {
                    // Only a layer below the back water level gets a head; for a layer at or above
                    // it, Tmax_Water is set to zero.
                    if ((float)WallStructure.Reinforcing[Idx].Origin.Y < WallStructure.GeoPts.W_ElevBack.Y)
                    {
                        // The head runs from the back water level down to the higher of the front
                        // water level and the layer. Example: back 3, front 1 and a layer at 2
                        // give (3 − 2)·GammaWater, while a layer at 0.5 gives (3 − 1)·GammaWater.
                        // If the back level is not above the front one, the head stays 0.
                        if (WallStructure.GeoPts.W_ElevBack.Y > WallStructure.GeoPts.W_ElevFront.Y)
                        {
                            if ((float)WallStructure.GeoPts.W_ElevFront.Y < WallStructure.Reinforcing[Idx].Origin.Y)
                            {
                                waterPressure = (WallStructure.GeoPts.W_ElevBack.Y - WallStructure.Reinforcing[Idx].Origin.Y) * GlobalVar.GammaWater;
                            }
                            else
                            {
                                waterPressure = (WallStructure.GeoPts.W_ElevBack.Y - WallStructure.GeoPts.W_ElevFront.Y) * GlobalVar.GammaWater;
                            }
                        }
                        // Tmax_Water is the pressure times the tributary height, divided by Rc.
                        // Example: 9.81 kPa, VertSection 0.6 and Rc 1 give about 5.9.
                        WallStructure.Reinforcing[Idx].Tmax_Water = waterPressure * WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                    }
                    else
                    {
                        WallStructure.Reinforcing[Idx].Tmax_Water = 0.0;
                    }
                }
                // CalcGridPressure rebuilds Tmax and the seismic sums from scratch. The water term
                // waterPressure must therefore be added after this call, not before.
                CalcGridPressure(WallStructure.Reinforcing[Idx].VertCenter, WallStructure.Seismic.SeismicOn, WallStructure.Reinforcing[Idx]);
                // Added while Tmax is still a pressure, so the VertSection ÷ Rc scaling below
                // turns the water term into a force along with the soil terms. Srt_po receives the
                // same unscaled amount.
                WallStructure.Reinforcing[Idx].Tmax += waterPressure;
                WallStructure.Reinforcing[Idx].Srt_po += waterPressure;
                // With base friction on, a layer within 0.1 of the base has the value from
                // GetBaseShear taken off Tmax and off the three seismic sums. Each is floored at
                // zero, so the friction can lower a tension but cannot make it negative.
                if (GlobalVar.Preferences.BaseFriction && WallStructure.Reinforcing[Idx].Origin.Y < 0.10000000149011612)
                {
                    WallStructure.Reinforcing[Idx].Tmax -= GetBaseShear();
                    if (WallStructure.Reinforcing[Idx].Tmax < 0.0)
                    {
                        WallStructure.Reinforcing[Idx].Tmax = 0.0;
                    }
                    WallStructure.Reinforcing[Idx].Srs_tn -= GetBaseShear();
                    if (WallStructure.Reinforcing[Idx].Srs_tn < 0.0)
                    {
                        WallStructure.Reinforcing[Idx].Srs_tn = 0.0;
                    }
                    WallStructure.Reinforcing[Idx].Srs_po -= GetBaseShear();
                    if (WallStructure.Reinforcing[Idx].Srs_po < 0.0)
                    {
                        WallStructure.Reinforcing[Idx].Srs_po = 0.0;
                    }
                    WallStructure.Reinforcing[Idx].Srs_cn -= GetBaseShear();
                    if (WallStructure.Reinforcing[Idx].Srs_cn < 0.0)
                    {
                        WallStructure.Reinforcing[Idx].Srs_cn = 0.0;
                    }
                }
                // From here each component changes from pressure to force on the layer: it is
                // multiplied by the tributary height and divided by the coverage ratio Rc.
                // Example: 20 kPa, VertSection 0.6 and Rc 0.8 give 15. Tmax and all its parts are
                // scaled alike, so their sum still matches.
                WallStructure.Reinforcing[Idx].Tmax *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                WallStructure.Reinforcing[Idx].Tmax_po *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                WallStructure.Reinforcing[Idx].Tmax_Pa *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                WallStructure.Reinforcing[Idx].Tmax_Paw1 *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                WallStructure.Reinforcing[Idx].Tmax_Paw2 *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                WallStructure.Reinforcing[Idx].Tmax_Paw3 *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                WallStructure.Reinforcing[Idx].Tmax_Pasll *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                WallStructure.Reinforcing[Idx].Tmax_Pasll2 *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                WallStructure.Reinforcing[Idx].Tmax_Pasdl *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                WallStructure.Reinforcing[Idx].Tmax_PasUnformdl *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                if (WallStructure.Seismic.SeismicOn)
                {
                    // The base seismic tension runs first. Srs_po is then scaled by RF_d · RF_id ·
                    // RFcr ÷ RfPo[1] and converted to a force the same way as Tmax.
                    CalcSeismicTension();
                    WallStructure.Reinforcing[Idx].Srs_po *= WallStructure.Reinforcing[Idx].RF_d * WallStructure.Reinforcing[Idx].RF_id * WallStructure.Reinforcing[Idx].RFcr / WallStructure.Factors.RfPo[1];
                    WallStructure.Reinforcing[Idx].Srs_po *= WallStructure.Reinforcing[Idx].VertSection / WallStructure.Reinforcing[Idx].Rc;
                }
                WallStructure.Reinforcing[Idx].Ka = WallStructure.InternalEP.FKa;
                WallStructure.Reinforcing[Idx].Pa = WallStructure.InternalEP.FPa * WallStructure.Reinforcing[Idx].VertSection;
                // Weight of the facing rows from the top down to this layer's depth, used below as
                // the normal load for the connection capacity.
                double weight = 0.0;
                double blockWeight = 0.0;
                double gravelWeight = 0.0;
                foreach (Row wallBlock in WallStructure.WallBlocks)
                {
                    // WallBlocks runs from the top row down, so the loop stops at the first row
                    // deeper than LayerDepth. Both depths are rounded to 2 decimals so that float
                    // noise does not drop or add a row at the boundary.
                    if (Math.Round((double)WallStructure.Geometry.Ht - (double)wallBlock.Blocks[0].BlockOrigin.Y, 2) > Math.Round(LayerDepth, 2))
                    {
                        break;
                    }
                    // With water on, buoyant unit weights replace dry densities. Rows designed by
                    // unit mass add block concrete and granular infill separately; other rows use
                    // height × length × a single density.
                    if (WallStructure.Geometry.Water)
                    {
                        if (wallBlock.DesignedByUnitMass)
                        {
                            blockWeight += wallBlock.Concrete_Vol * Routines.Routines.GetBlockBouyantWeight(WallStructure, wallBlock);
                            gravelWeight += wallBlock.Granular_V * Routines.Routines.GetGravelBouyantWeight(WallStructure, wallBlock);
                        }
                        else
                        {
                            blockWeight += (double)wallBlock.Height_M * (double)wallBlock.Length * Routines.Routines.GetBlockBouyantWeight(WallStructure, wallBlock);
                        }
                    }
                    else if (wallBlock.DesignedByUnitMass)
                    {
                        blockWeight += wallBlock.Concrete_Vol * (double)wallBlock.Concrete_Density;
                        gravelWeight += wallBlock.Granular_V * (double)wallBlock.Granular_M;
                    }
                    else
                    {
                        blockWeight += (double)wallBlock.Height_M * (double)wallBlock.Length * (double)wallBlock.Density_M;
                    }
                }
                weight = blockWeight + gravelWeight;
                // When the connection record is missing, the layout stops: Abort is set and false
                // is returned.
                if (WallStructure.Reinforcing[Idx].ConnRec == null)
                {
                    MessageBox.Show("Grid record not found, terminating layout", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Abort = true;
                    return false;
                }
                if (WallStructure.Reinforcing[Idx].ConnRec == null)
                {
                    MessageBox.Show("Connection record not found, terminating layout");
                    Abort = true;
                    return false;
                }
                // The connection capacity follows from the facing weight above the layer. The
                // capacity and that normal load are stored, then the capacity is factored by
                // RfTen[0].
                WallStructure.Reinforcing[Idx].Conn = GetConnection(weight);
                WallStructure.Reinforcing[Idx].Normal = weight;
                WallStructure.Reinforcing[Idx].Conn *= WallStructure.Factors.RfTen[0];
                // Ltds is Tult_M divided by RFcr · RF_d · RF_id, and TAllow applies RfTen[0] to
                // it. Example: Tult_M 50, RFcr 1.6, RF_d 1.1 and RF_id 1.2 give 50 ÷ 2.112 ≈ 23.7,
                // and RfTen[0] of 0.9 makes TAllow ≈ 21.3.
                WallStructure.Reinforcing[Idx].Ltds = WallStructure.Reinforcing[Idx].Tult_M / (WallStructure.Reinforcing[Idx].RFcr * WallStructure.Reinforcing[Idx].RF_d * WallStructure.Reinforcing[Idx].RF_id);
                WallStructure.Reinforcing[Idx].TAllow = WallStructure.Reinforcing[Idx].Ltds * WallStructure.Factors.RfTen[0];
                if (WallStructure.Seismic.SeismicOn)
                {
                    // The seismic allowance multiplies RFcr back in, so that reduction is not
                    // applied, and it uses the seismic factor RfTen[1] instead.
                    WallStructure.Reinforcing[Idx].STAllow = WallStructure.Reinforcing[Idx].Ltds * WallStructure.Reinforcing[Idx].RFcr * WallStructure.Factors.RfTen[1];
                }
                // A TAllow of zero or less, or above 1e10, throws, so the ratios below never
                // divide by zero or carry an unbounded capacity.
                if (WallStructure.Reinforcing[Idx].TAllow <= 0.0)
                {
                    throw new Exception("error: Ta = 0");
                }
                if (WallStructure.Reinforcing[Idx].TAllow > Math.Pow(10.0, 10.0))
                {
                    throw new Exception("error: Ta is infinite");
                }
                Ta = WallStructure.Reinforcing[Idx].TAllow;
                // Design is the lesser of the grid's allowable tension and the connection
                // capacity. Example: Ta 21.3 and Conn 18 give 18.
                Design = ((!(Ta < (double)WallStructure.Reinforcing[Idx].Conn)) ? WallStructure.Reinforcing[Idx].Conn : Ta);
                // TsDesign is also a minimum of Ta and Conn. Here each is first rescaled by the
                // ratio of its IFoS factor to the matching seisIFoS factor (Uncertainty for Ta,
                // ConnPeak for Conn).
                if (Ta * WallStructure.IFoS.Uncertainty / WallStructure.seisIFoS.Uncertainty < WallStructure.Reinforcing[Idx].Conn * WallStructure.IFoS.ConnPeak / (double)WallStructure.seisIFoS.ConnPeak)
                {
                    TsDesign = Ta * WallStructure.IFoS.Uncertainty / WallStructure.seisIFoS.Uncertainty;
                }
                else
                {
                    TsDesign = (double)WallStructure.Reinforcing[Idx].Conn * WallStructure.IFoS.ConnPeak / (double)WallStructure.seisIFoS.ConnPeak;
                }
                // Only a new calculation revises the layer; a recalculation returns true after one
                // pass whatever the result.
                if (WallStructure.CalcMode == TCalcMode.cmNewCalc)
                {
                    // The candidate next grid is built before the check, but it is only used when
                    // the layer fails and is not primary.
                    Reinforcing newReinforcing = new Reinforcing(GetNextGrid(WallStructure.Reinforcing[Idx]));
                    if (TensionOk(WallStructure.Reinforcing[Idx].Tmax))
                    {
                        return true;
                    }
                    // A failing primary layer keeps its grid while the spacing drops by one block
                    // course, and the loop then recomputes the load. At one course the spacing is
                    // clamped and the layer is accepted. Example: LayerSpacing 0.6 and BlockHt 0.2
                    // try 0.4 and then 0.2; a third drop to 0 is clamped back to 0.2 and returns
                    // true.
                    if (WallStructure.Reinforcing[Idx].Reintype == TReinTypes.rfprimary)
                    {
                        LayerSpacing -= (double)BlockHt;
                        if (LayerSpacing < (double)BlockHt)
                        {
                            LayerSpacing = BlockHt;
                            return true;
                        }
                        continue;
                    }
                    // Other layers switch to the next grid in place, keeping position and length,
                    // and the loop rechecks them with the new strengths.
                    if (newReinforcing != null)
                    {
                        newReinforcing.Origin = WallStructure.Reinforcing[Idx].Origin;
                        newReinforcing.Lngth = WallStructure.Reinforcing[Idx].Lngth;
                        WallStructure.Reinforcing[Idx] = newReinforcing;
                    }
                    else if (WallStructure.Reinforcing[Idx].Reintype == TReinTypes.rfprimary)
                    {
                        MessageBox.Show("no stronger grid available");
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            // Reached only once Abort has been set.
            return false;
        }

        /// <summary>
        /// Loads the soil properties and angles into both earth-pressure objects for the design
        /// height Ht − localHt and computes their pressures. At the base (localHt under 0.1) it
        /// also finds the failure-plane lines. A localHt of 0 gives DesignHt = Ht.
        /// </summary>
        public override void CalcEarthForces(double localHt)
        {
            WallStructureStiffness.Geometry.DesignHt = WallStructureStiffness.Geometry.Ht - localHt;
            WallStructureStiffness.ExternalSStiffnessEp.FPhi = WallStructureStiffness.ExternalSoil.Phi;
            WallStructureStiffness.ExternalSStiffnessEp.FCoh = WallStructureStiffness.ExternalSoil.Coh;
            WallStructureStiffness.ExternalSStiffnessEp.FGamma = WallStructureStiffness.ExternalSoil.Gamma;
            WallStructureStiffness.InternalSStiffnessEp.FPhi = WallStructureStiffness.InternalSoil.Phi;
            WallStructureStiffness.InternalSStiffnessEp.FCoh = WallStructureStiffness.InternalSoil.Coh;
            WallStructureStiffness.InternalSStiffnessEp.FGamma = WallStructureStiffness.InternalSoil.Gamma;
            WallStructureStiffness.ExternalSStiffnessEp.FSlopeAngle = WallStructureStiffness.Geometry.SlopeAngle;
            // A level backslope sets every wall-friction and slope angle to zero for both wedges.
            if (WallStructureStiffness.Geometry.SlopeAngle == 0.0)
            {
                WallStructureStiffness.InternalSStiffnessEp.FDelta = 0.0;
                WallStructureStiffness.ExternalSStiffnessEp.FDelta = 0.0;
                WallStructureStiffness.InternalSStiffnessEp.FSlopeAngle = 0.0;
                WallStructureStiffness.ExternalSStiffnessEp.FSlopeAngle = 0.0;
            }
            else
            {
                // On a slope the internal wedge still ends with zero slope and zero FDelta,
                // because FDelta copies the slope angle that was just set to zero.
                WallStructureStiffness.InternalSStiffnessEp.FSlopeAngle = 0.0;
                WallStructureStiffness.InternalSStiffnessEp.FDelta = WallStructureStiffness.InternalSStiffnessEp.FSlopeAngle;
                // When twice CalcSlopeInt.Y exceeds SlopeOff.X, the external slope angle is the
                // arctangent of the rise from CalcSlopeInt.Y to SlopeOff.Y over the run
                // 2·CalcSlopeInt.Y − CalcSlopeInt.X. Otherwise the input slope angle is used. The
                // external FDelta then takes whichever angle was chosen.
                if (2f * WallStructureStiffness.GeoPts.CalcSlopeInt.Y > WallStructureStiffness.GeoPts.SlopeOff.X)
                {
                    WallStructureStiffness.ExternalSStiffnessEp.FSlopeAngle = Math.Atan((WallStructureStiffness.GeoPts.SlopeOff.Y - WallStructureStiffness.GeoPts.CalcSlopeInt.Y) / (2f * WallStructureStiffness.GeoPts.CalcSlopeInt.Y - WallStructureStiffness.GeoPts.CalcSlopeInt.X));
                }
                else
                {
                    WallStructureStiffness.ExternalSStiffnessEp.FSlopeAngle = WallStructureStiffness.Geometry.SlopeAngle;
                }
                WallStructureStiffness.ExternalSStiffnessEp.FDelta = WallStructureStiffness.ExternalSStiffnessEp.FSlopeAngle;
            }
            // ResultAngle is FDelta minus the face angle, floored at zero. Example: FDelta 0.3 and
            // FFaceAngle 0.1 give 0.2, while FFaceAngle 0.4 gives 0.
            if (WallStructureStiffness.ExternalSStiffnessEp.FDelta - WallStructureStiffness.ExternalSStiffnessEp.FFaceAngle > 0.0)
            {
                WallStructureStiffness.ExternalSStiffnessEp.ResultAngle = WallStructureStiffness.ExternalSStiffnessEp.FDelta - WallStructureStiffness.ExternalSStiffnessEp.FFaceAngle;
            }
            else
            {
                WallStructureStiffness.ExternalSStiffnessEp.ResultAngle = 0.0;
            }
            WallStructureStiffness.ExternalSStiffnessEp.CalcEarthPressure(WallStructureStiffness.Geometry.DesignHt);
            WallStructureStiffness.InternalSStiffnessEp.CalcEarthPressure(WallStructureStiffness.Geometry.DesignHt);
            // Failure-plane lines are only found for the full-height case, within 0.1 of Ht.
            if (Math.Abs(WallStructureStiffness.Geometry.DesignHt - WallStructureStiffness.Geometry.Ht) < 0.1)
            {
                // A gravity wall gets only an external plane: at FRho_S when seismic is on, or at
                // FRho when it is positive; otherwise FPLinesExt keeps its earlier value.
                if (GlobalVar.Gravity)
                {
                    if (WallStructureStiffness.Seismic.SeismicOn)
                    {
                        WallStructureStiffness.GeoPts.FPLinesExt = WallStructureStiffness.ExternalSStiffnessEp.FindSlopeIntercept(WallStructureStiffness, WallStructureStiffness.ExternalSStiffnessEp.FRho_S);
                    }
                    else if (WallStructureStiffness.ExternalSStiffnessEp.FRho > 0.0)
                    {
                        WallStructureStiffness.GeoPts.FPLinesExt = WallStructureStiffness.ExternalSStiffnessEp.FindSlopeIntercept(WallStructureStiffness, WallStructureStiffness.ExternalSStiffnessEp.FRho);
                    }
                }
                else
                {
                    // A reinforced wall gets an internal plane at π/4 + Phi/2, with Phi in
                    // radians, so Phi of 30° gives 60°. The external plane uses FRho.
                    WallStructureStiffness.GeoPts.FPLinesInt = WallStructureStiffness.InternalSStiffnessEp.FindSlopeIntercept(WallStructureStiffness, Math.PI / 4 + WallStructureStiffness.InternalSoil.Phi / 2.0, internalGeo: true);
                    WallStructureStiffness.GeoPts.FPLinesExt = WallStructureStiffness.ExternalSStiffnessEp.FindSlopeIntercept(WallStructureStiffness, WallStructureStiffness.ExternalSStiffnessEp.FRho);
                }
            }
        }

        /// <summary>
        /// Returns the factored pressure at a given height. It is the soil self-weight plus the
        /// strip, uniform and, on a slope, slope surcharges, each taken times Ka. CalcReactions
        /// runs first, and the value returned by GetDepth stands in for height in everything below.
        /// </summary>
        public override double CalcGridPressure(double height, bool seismic)
        {
            double hScale = default(double);
            double kaLoad = 0.0;
            double kaLoad2 = 0.0;
            double kaLowLoad = 0.0;
            double kaSlope = 0.0;
            double uniformLoad = 0.0;
            double kaUniform = 0.0;
            CalcReactions(height, WallStructure.ResultData.FreinLength);
            height = GetDepth(height);
            double deadLoad = WallStructure.Geometry.DeadLoad;
            kaSlope = 0.0;
            double liveLoad = WallStructure.Geometry.LiveLoad;
            double liveLoad2 = WallStructure.Geometry.LiveLoad2;
            uniformLoad = WallStructure.Geometry.UniformLoad;
            // wedgeWidth is the horizontal distance from the face to the failure plane at this depth. It
            // adds tan(π/2 − ρ)·depth, the block depth and the batter offset of the section.
            // Example: ρ 60°, depth 2, block 0.3 give 2·0.577 + 0.3 ≈ 1.45.
            double wedgeWidth = Math.Tan(Math.PI / 2 - WallStructure.InternalEP.FRho) * height + Routines.Routines.GetBlockDepth() + (WallStructure.Geometry.Ht - WallStructure.Geometry.DesignHt) * Math.Tan(WallStructure.Geometry.Batter);
            // Soil pressure grows linearly with depth. Example: depth 2, Gamma 18 and Ka 0.3 give
            // 10.8.
            double soilPressure = height * (double)WallStructure.InternalSoil.Gamma * WallStructure.InternalEP.FKa;
            if (WallStructure.Geometry.SlopeAngle == 0.0)
            {
                // A strip load counts only for the part that falls inside wedgeWidth. Its
                // intensity is spread over wedgeWidth and multiplied by Ka. Example: 10 kPa, strip from
                // 0.5 to 1.0 and wedgeWidth 2 give 10·(1.0−0.5)/2·Ka = 2.5·Ka.
                hScale = WallStructure.GeoPts.LLOffset.X - WallStructure.GeoPts.GradeTop.X;
                // hScale is how far the load starts behind the grade top. It is floored at zero,
                // so a load that starts in front of the grade top is counted from the grade top.
                if (hScale <= 0.0)
                {
                    hScale = 0.0;
                }
                if (WallStructure.GeoPts.LLOffset.X < wedgeWidth)
                {
                    // A strip that ends inside the wedge counts from hScale to its far edge; a
                    // strip that crosses wedgeWidth counts only up to wedgeWidth. A strip that
                    // starts at or beyond wedgeWidth adds nothing.
                    kaLoad = ((!(WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth > wedgeWidth)) ? (liveLoad * (WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa) : (liveLoad * (wedgeWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa));
                }
                hScale = WallStructure.GeoPts.LL2Offset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0.0)
                {
                    hScale = 0.0;
                }
                if (WallStructure.GeoPts.LL2Offset.X < wedgeWidth)
                {
                    kaLoad2 = ((!(WallStructure.GeoPts.LL2Offset.X + WallStructure.Geometry.LiveLoad2Width > wedgeWidth)) ? (liveLoad2 * (WallStructure.GeoPts.LL2Offset.X + WallStructure.Geometry.LiveLoad2Width - hScale) / wedgeWidth * WallStructure.InternalEP.FKa) : (liveLoad2 * (wedgeWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa));
                }
                hScale = WallStructure.GeoPts.DLOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0.0)
                {
                    hScale = 0.0;
                }
                if (WallStructure.GeoPts.DLOffset.X < wedgeWidth)
                {
                    kaLowLoad = ((!(WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth > wedgeWidth)) ? (deadLoad * (WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa) : (deadLoad * (wedgeWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa));
                }
                hScale = WallStructure.GeoPts.UniformOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0.0)
                {
                    hScale = 0.0;
                }
                if (WallStructure.GeoPts.UniformOffset.X < wedgeWidth)
                {
                    // The uniform load uses the span from hScale to wedgeWidth on both branches,
                    // whatever UniformWidth.X is.
                    kaUniform = ((!(WallStructure.GeoPts.UniformWidth.X > wedgeWidth)) ? (uniformLoad * (wedgeWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa) : (uniformLoad * (wedgeWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa));
                }
            }
            else
            {
                // The sloped case has no term for the second live load, so kaLoad2 stays 0.
                hScale = WallStructure.GeoPts.LLOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0.0)
                {
                    hScale = 0.0;
                }
                if (WallStructure.GeoPts.LLOffset.X < wedgeWidth)
                {
                    kaLoad = ((!(WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth > wedgeWidth)) ? (liveLoad * (WallStructure.GeoPts.LLOffset.X + WallStructure.Geometry.LiveWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa) : (liveLoad * (wedgeWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa));
                }
                hScale = WallStructure.GeoPts.DLOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0.0)
                {
                    hScale = 0.0;
                }
                if (WallStructure.GeoPts.DLOffset.X < wedgeWidth)
                {
                    kaLowLoad = ((!(WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth > wedgeWidth)) ? (deadLoad * (WallStructure.GeoPts.DLOffset.X + WallStructure.Geometry.DeadWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa) : (deadLoad * (wedgeWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa));
                }
                hScale = WallStructure.GeoPts.UniformOffset.X - WallStructure.GeoPts.GradeTop.X;
                if (hScale <= 0.0)
                {
                    hScale = 0.0;
                }
                if (WallStructure.GeoPts.UniformOffset.X < wedgeWidth)
                {
                    kaUniform = ((!(WallStructure.GeoPts.UniformWidth.X > wedgeWidth)) ? (uniformLoad * (wedgeWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa) : (uniformLoad * (wedgeWidth - hScale) / wedgeWidth * WallStructure.InternalEP.FKa));
                }
                // slopeWidth is 0.7·Ht, plus the length of the bottom row's block when O7HDepth is
                // set; the last WallBlocks entry is the bottom row.
                double slopeWidth = (GlobalVar.Preferences.O7HDepth ? (0.7 * WallStructure.Geometry.Ht + WallStructure.WallBlocks[WallStructure.WallBlocks.Count - 1].Length) : (0.7 * WallStructure.Geometry.Ht));
                // If the slope reaches slopeWidth, the surcharge is half of (slopeWidth −
                // SlopeToe.X)·tan(slope). Otherwise it adds the slope triangle to the crest rise
                // over the rest of the width, less one foot, and averages the sum over slopeWidth
                // − SlopeToe.X. Example: Ht 5, SlopeToe.X 0.5, SlopeLength 4 and tan 0.5 give
                // slopeWidth 3.5 and 0.5·3·0.5 = 0.75, times Gamma and Ka.
                kaSlope = ((!((double)WallStructure.Geometry.SlopeLength + WallStructure.GeoPts.SlopeToe.X < slopeWidth)) ? (0.5 * ((slopeWidth - (double)WallStructure.GeoPts.SlopeToe.X) * Math.Tan(WallStructure.Geometry.SlopeAngle)) * (double)WallStructure.ExternalSoil.Gamma * WallStructure.InternalEP.FKa) : ((0.5 * WallStructure.Geometry.SlopeLength * Math.Tan(WallStructure.Geometry.SlopeAngle) * WallStructure.Geometry.SlopeLength + (WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.GradeTop.Y) * (slopeWidth - Util.ft_mt(1.0) - WallStructure.Geometry.SlopeLength)) / (slopeWidth - (double)WallStructure.GeoPts.SlopeToe.X) * (double)WallStructure.ExternalSoil.Gamma * WallStructure.InternalEP.FKa));
            }
            double pressure = 0.0;
            double result;
            // Static cases use factor index 0 and seismic cases index 2. Under NhiDesign the live
            // loads take the GdEv factor, otherwise GdLl. The dead strip load always takes GdEs.
            if (!seismic)
            {
                pressure = ((!GlobalVar.Preferences.NhiDesign) ? (soilPressure * WallStructure.Factors.GdEv[0] + kaLoad * WallStructure.Factors.GdLl[0] + kaLoad2 * WallStructure.Factors.GdLl[0] + kaLowLoad * WallStructure.Factors.GdEs[0] + kaSlope * WallStructure.Factors.GdEv[0] + kaUniform * WallStructure.Factors.GdEv[0]) : (soilPressure * WallStructure.Factors.GdEv[0] + kaLoad * WallStructure.Factors.GdEv[0] + kaLoad2 * WallStructure.Factors.GdEv[0] + kaLowLoad * WallStructure.Factors.GdEs[0] + kaSlope * WallStructure.Factors.GdEv[0] + kaUniform * WallStructure.Factors.GdEv[0]));
                result = pressure;
            }
            else
            {
                pressure = ((!GlobalVar.Preferences.NhiDesign) ? (soilPressure * WallStructure.Factors.GdEv[2] + kaLoad * WallStructure.Factors.GdLl[2] + kaLoad2 * WallStructure.Factors.GdLl[2] + kaLowLoad * WallStructure.Factors.GdEs[2] + kaSlope * WallStructure.Factors.GdEv[2] + kaUniform * WallStructure.Factors.GdEv[2]) : (soilPressure * WallStructure.Factors.GdEv[2] + kaLoad * WallStructure.Factors.GdEv[2] + kaLoad2 * WallStructure.Factors.GdEv[2] + kaLowLoad * WallStructure.Factors.GdEs[2] + kaSlope * WallStructure.Factors.GdEv[2] + kaUniform * WallStructure.Factors.GdEv[2]));
                result = pressure;
            }
            return result;
        }

        /// <summary>
        /// Lets the base class build the unfactored components on reinforcing. It then applies load
        /// factors and rebuilds Tmax and Tmax_po, plus Srs_tn and Srs_po when seismic, from those
        /// components, overwriting any earlier values.
        /// </summary>
        public override void CalcGridPressure(double height, bool seismic, Reinforcing reinforcing)
        {
            base.CalcGridPressure(height, seismic, reinforcing);
            reinforcing.Tmax_Pa *= WallStructure.Factors.GdEv[0];
            // The water components are factored only when water is on and the back water level is
            // above zero, the same test that picks the sum below.
            if (WallStructure.Geometry.Water && (double)WallStructure.GeoPts.W_ElevBack.Y > 0.0)
            {
                reinforcing.Tmax_Paw1 *= WallStructure.Factors.GdEv[0];
                reinforcing.Tmax_Paw2 *= WallStructure.Factors.GdEv[0];
                reinforcing.Tmax_Paw3 *= WallStructure.Factors.GdEv[0];
            }
            reinforcing.Tmax_Pasdl *= WallStructure.Factors.GdEs[0];
            reinforcing.Tmax_PasUnformdl *= WallStructure.Factors.GdEv[0];
            // The live strip loads take GdEv under NhiDesign and GdLl otherwise, as in the
            // pressure overload.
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
            // With water, Tmax_Paw1 and Tmax_Paw3 take the place of Tmax_Pa. Tmax_po leaves out
            // both live loads.
            if (WallStructure.Geometry.Water && (double)WallStructure.GeoPts.W_ElevBack.Y > 0.0)
            {
                reinforcing.Tmax = reinforcing.Tmax_Paw1 + reinforcing.Tmax_Paw3 + reinforcing.Tmax_Pasll + reinforcing.Tmax_Pasll2 + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl;
                reinforcing.Tmax_po = reinforcing.Tmax_Paw1 + reinforcing.Tmax_Paw3 + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl;
            }
            else
            {
                reinforcing.Tmax = reinforcing.Tmax_Pa + reinforcing.Tmax_Pasll + reinforcing.Tmax_Pasll2 + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl;
                reinforcing.Tmax_po = reinforcing.Tmax_Pa + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl;
            }
            // The seismic live terms Tult_Pasll and Tult_Pasll2 use factor index 2. Srs_tn
            // includes them and Srs_po leaves them out, and both use Tmax_Pa even when water is
            // on.
            if (seismic)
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
                reinforcing.Srs_tn = reinforcing.Tmax_Pa + reinforcing.Tult_Pasll + reinforcing.Tult_Pasll2 + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl;
                reinforcing.Srs_po = reinforcing.Tmax_Pa + reinforcing.Tmax_Pasdl + reinforcing.Tmax_PasUnformdl;
            }
        }

        /// <summary>
        /// After the base seismic work, spreads one inertial total over all layers. That total is
        /// fKhint times the ActiveWedge value, plus FPif and FPidl. Each layer then gets its
        /// seismic tension, connection demand and totals from its share.
        /// </summary>
        public override void CalcSeismicTension()
        {
            base.CalcSeismicTension();
            // Example: inertia 30, FPif 10, FPidl 5, three layers and GdEv[2] of 1 give a Tmd of
            // 15 for each layer. An empty layer list skips the loop, so the division by the count
            // never runs with zero.
            double inertia = WallStructure.Seismic.fKhint * Routines.Routines.ActiveWedge(WallStructure);
            for (int i = 0; i < WallStructure.Reinforcing.Count; i++)
            {
                // SConn is the connection capacity with the seismic factor RfTen[1] applied.
                Section.WallStructure.Reinforcing[i].SConn = (double)Section.WallStructure.Reinforcing[i].Conn * Section.WallStructure.Factors.RfTen[1];
                WallStructure.Reinforcing[i].Tmd = (inertia + WallStructure.InternalEP.FPif + WallStructure.InternalEP.FPidl) / (double)WallStructure.Reinforcing.Count * WallStructure.Factors.GdEv[2];
                Section.WallStructure.Reinforcing[i].Srt_tn = Section.WallStructure.Reinforcing[i].Tmd * Section.WallStructure.Reinforcing[i].RF_d * Section.WallStructure.Reinforcing[i].RF_id;
                Section.WallStructure.Reinforcing[i].Srt_po = Section.WallStructure.Reinforcing[i].Tmd * Section.WallStructure.Reinforcing[i].RF_d * Section.WallStructure.Reinforcing[i].RF_id;
                // connRatio, then the ConnCreep and TLot values from ConnRec, reduce a connection
                // strength ratio. Srt_cn divides the dynamic demand by that ratio and by RfTen[2],
                // so a smaller ratio gives a larger demand. Every layer needs a ConnRec here.
                double connRatio = Section.WallStructure.Reinforcing[i].SConn * Section.WallStructure.Reinforcing[i].RF_d / Section.WallStructure.Reinforcing[i].Tult_M * Section.WallStructure.Factors.RfTen[1];
                double creepConnRatio = connRatio * Section.WallStructure.Reinforcing[i].ConnRec.ConnCreep;
                double lotConnRatio = creepConnRatio * Section.WallStructure.Reinforcing[i].ConnRec.TLot;
                Section.WallStructure.Reinforcing[i].Srt_cn = Section.WallStructure.Reinforcing[i].Tmd * Section.WallStructure.Reinforcing[i].VertSection * Section.WallStructure.Reinforcing[i].RF_d / (Section.WallStructure.Reinforcing[i].Rc * lotConnRatio * WallStructure.Factors.RfTen[2]);
                // A frictional connection raises the demand by dividing it by 0.8; for example 10
                // becomes 12.5.
                if (Section.FrictionalConnection)
                {
                    Section.WallStructure.Reinforcing[i].Srt_cn /= 0.8;
                }
                // Srt_tn and Srt_po are divided by Rc here; Srt_cn already has Rc in its
                // denominator.
                Section.WallStructure.Reinforcing[i].Srt_tn /= WallStructure.Reinforcing[i].Rc;
                Section.WallStructure.Reinforcing[i].Srt_po /= WallStructure.Reinforcing[i].Rc;
                // Srs_cn is built from the layer's current Tmax, so Tmax has to be set before this
                // runs.
                Section.WallStructure.Reinforcing[i].Srs_cn = Section.WallStructure.Reinforcing[i].Tmax * Section.WallStructure.Reinforcing[i].RF_d / (Section.WallStructure.Reinforcing[i].Rc * Section.WallStructure.Factors.RfTen[1]);
                if (Section.FrictionalConnection)
                {
                    Section.WallStructure.Reinforcing[i].Srs_cn /= 0.8;
                }
                // Ttotal is floored at zero; Tult_cn is not.
                WallStructure.Reinforcing[i].Ttotal = Section.WallStructure.Reinforcing[i].Srt_po + Section.WallStructure.Reinforcing[i].Srs_po;
                WallStructure.Reinforcing[i].Tult_cn = Section.WallStructure.Reinforcing[i].Srt_cn + WallStructure.Reinforcing[i].Srs_cn;
                if (WallStructure.Reinforcing[i].Ttotal < 0.0)
                {
                    WallStructure.Reinforcing[i].Ttotal = 0.0;
                }
            }
        }

        /// <summary>
        /// Links both earth-pressure objects back to this section and wall, and resets their FRho
        /// and FRho_S to zero so that no angle from an earlier run carries over. Seismic data is
        /// set up when seismic is on. Calculate calls this after WMaxSpacing has been set.
        /// </summary>
        private void CalcInitialize(SectionSimplifiedStiffness sectionStiffness, WallStructureSStiffness wallStructureStiffness)
        {
            base.CalcInitialize(sectionStiffness, wallStructureStiffness);
            SectionStiffness = sectionStiffness;
            WallStructureStiffness = wallStructureStiffness;
            wallStructureStiffness.ExternalSStiffnessEp.SectionStiffness = sectionStiffness;
            wallStructureStiffness.ExternalSStiffnessEp.WallStructureStiffness = wallStructureStiffness;
            wallStructureStiffness.InternalSStiffnessEp.SectionStiffness = sectionStiffness;
            wallStructureStiffness.InternalSStiffnessEp.WallStructureStiffness = wallStructureStiffness;
            WallStructureStiffness.InternalSStiffnessEp.FRho = 0.0;
            WallStructureStiffness.InternalSStiffnessEp.FRho_S = 0.0;
            if (WallStructureStiffness.Seismic.SeismicOn)
            {
                SetupSeismic();
            }
        }

        /// <summary>
        /// Runs the full design or the recheck of the section. New mode lays out layers and sets
        /// their lengths; recalc mode keeps the existing layers. Both paths fill the stiffness
        /// factors in a fixed order, run the external checks and finish with force and moment sums.
        /// </summary>
        public override bool Calculate(TCalcMode calcMode, List<Reinforcing> reinforcing)
        {
            // A first row under 0.2 high makes every available unit reload its data from the
            // record FindBlock locates for the vendor. A unit that is not found is reported and
            // left as it was.
            if (WallStructureStiffness.WallBlocks[0].Height_M < 0.2)
            {
                foreach (WallBlocks block in GlobalVar.AllBlocksAvailable)
                {
                    int blockIndex = Routines.Routines.FindBlock(GlobalVar.BlockVendor.CompanyName, block.LongName);
                    if (blockIndex < 0)
                    {
                        MessageBox.Show("Unit " + block.LongName + " not found.");
                    }
                    else
                    {
                        block.Copy(GlobalVar.AllBlocksAvailable[blockIndex]);
                    }
                }
            }
            double blockDepth = Routines.Routines.GetBlockDepth();
            double blockHeight = Routines.Routines.GetBlockHeight();
            // WMaxSpacing is the largest grid spacing, and on every path it is a whole number of
            // block courses.
            if (WallStructureStiffness.Geometry.OverrideSpacing)
            {
                WMaxSpacing = Math.Round(WallStructureStiffness.Geometry.MaxGridSpacing / blockHeight, 0) * blockHeight;
            }
            else
            {
                // Without an override the limit is two block depths, capped at 8/3 ft converted by
                // Util.ft_mt (about 0.81 m). Example: depth 0.5 and height 0.2 give 1.0, above the
                // cap, so round(0.81 ÷ 0.2) = 4 courses, or 0.8. A depth of 0.3 gives round(0.6 ÷
                // 0.2) = 3 courses, or 0.6.
                if (2.0 * blockDepth > Util.ft_mt(8.0 / 3.0))
                {
                    int courses = (int)Math.Round(Util.ft_mt(8.0 / 3.0) / blockHeight, 0);
                    WMaxSpacing = ((float)courses * blockHeight);
                    if (WMaxSpacing > Util.ft_mt(8.0 / 3.0))
                    {
                        WMaxSpacing = ((float)(courses - 1) * blockHeight);
                    }
                }
                else
                {
                    int courses = (int)Math.Round(2.0 * blockDepth / blockHeight, 0);
                    WMaxSpacing = ((float)courses * blockHeight);
                }
                // A spacing above MaxGridSpacing drops to the nearest whole number of courses, one
                // fewer if rounding went over, and never below one course. Math.Round rounds
                // halves to even. Example: MaxGridSpacing 0.45 with height 0.2 gives round(2.25) =
                // 2, so 0.4.
                if ((double)WMaxSpacing > WallStructureStiffness.Geometry.MaxGridSpacing)
                {
                    int courses = (int)Math.Round(WallStructureStiffness.Geometry.MaxGridSpacing / blockHeight, 0);
                    WMaxSpacing = ((float)courses * blockHeight);
                    if (Math.Round(WMaxSpacing, 2) > WallStructureStiffness.Geometry.MaxGridSpacing && courses > 1)
                    {
                        WMaxSpacing = ((float)(courses - 1) * blockHeight);
                    }
                    if (WMaxSpacing < blockHeight)
                    {
                        WMaxSpacing = blockHeight;
                    }
                }
                // For one vendor, four courses replace the value above whenever four courses stay
                // under MaxGridSpacing.
                if (GlobalVar.BlockVendor.CompanyName == "Envirolok" && 4.0 * blockHeight < WallStructureStiffness.Geometry.MaxGridSpacing)
                {
                    WMaxSpacing = 4f * blockHeight;
                }
            }
            CalcInitialize(SectionStiffness, WallStructureStiffness);
            // Each available grid is copied into the slot for its type, takes Rc from the geometry
            // and has its name saved on the section. A later grid of the same type replaces an
            // earlier one, and intermediate grids also fill IntermGrid.
            foreach (Reinforcing grid in GlobalVar.GridsAvailable)
            {
                switch (grid.Reintype)
                {
                    case TReinTypes.rfprimary:
                        PrimGrid = new Reinforcing(grid);
                        PrimGrid.Rc = WallStructureStiffness.Geometry.Rc;
                        Section.PrimaryGrid = grid.Name;
                        break;
                    case TReinTypes.rfsecondary:
                        SecGrid = new Reinforcing(grid);
                        SecGrid.Rc = WallStructureStiffness.Geometry.Rc;
                        Section.SecondaryGrid = grid.Name;
                        break;
                    case TReinTypes.rfthird:
                        ThirdGrid = new Reinforcing(grid);
                        ThirdGrid.Rc = WallStructureStiffness.Geometry.Rc;
                        Section.ThirdGrid = grid.Name;
                        break;
                }
                if (grid.Intermediate)
                {
                    IntermGrid = new Reinforcing(grid);
                    IntermGrid.Rc = WallStructureStiffness.Geometry.Rc;
                }
            }
            CalcCenterOfMassBlock();
            if (calcMode == TCalcMode.cmNewCalc)
            {
                // The minimum length is set first; a positive FixedLen then overrides it.
                WallStructureStiffness.ResultData.FreinLength = SetMinimumReinforcementLength(WallStructureStiffness);
                if (WallStructureStiffness.Geometry.FixedLen > 0.0)
                {
                    WallStructureStiffness.ResultData.FreinLength = WallStructureStiffness.Geometry.FixedLen;
                }
                // Layout and the static checks run with seismic off. The saved flag is restored
                // around CalcSlidingRein and again at the end.
                bool seismicOn = WallStructureStiffness.Seismic.SeismicOn;
                WallStructureStiffness.Seismic.SeismicOn = false;
                GetBaseShear();
                SetSlidingLength();
                SetGeogridLayout();
                // Sv is each layer's tributary height and feeds GetTmax.
                for (int i = 0; i < WallStructureStiffness.Reinforcing.Count; i++)
                {
                    WallStructureStiffness.Reinforcing[i].Sv = GetReinforcingSv(i);
                }
                // Order matters here. PHIfs needs Sglobal and Ff, PHIg needs Sglobal, PHIfb needs
                // Kabh and Kavh, PHIlocal needs Slocal, and zb needs PHIfb. GetDtmax needs zb
                // before GetTmax reads Dtmax and every PHI factor.
                SectionStiffness.Kavh = WallStructureStiffness.InternalSStiffnessEp.CalcKavh();
                SectionStiffness.Ka = WallStructureStiffness.InternalSStiffnessEp.CalcKa();
                SectionStiffness.Kabh = WallStructureStiffness.InternalSStiffnessEp.CalcKabh();
                SectionStiffness.Sglobal = GetSglobal();
                SectionStiffness.Ff = GetFacingStiffnessParameter();
                SectionStiffness.PHIfs = GetFacingStiffness();
                SectionStiffness.Slocal = GetSLocal();
                SectionStiffness.PHIg = GetPHIglobal();
                SectionStiffness.PHIfb = GetPHIFacingBatter();
                SectionStiffness.PHIlocal = GetPHILocal();
                SectionStiffness.PHIc = GetPHIc();
                SectionStiffness.zb = Getzb();
                GetDtmax(WallStructureStiffness.Reinforcing);
                GetTmax(WallStructureStiffness.Reinforcing);
                // An empty layer list would break the bottom-layer lookups below, so it throws
                // here.
                if (WallStructureStiffness.Reinforcing.Count == 0)
                {
                    throw new Exception("No Reinforcing has been calculated");
                }
                // Reactions and pullout first use FreinLength. The external checks then repeat
                // with the length of the last list entry, which is the bottom layer.
                CalcReactions(0.0, WallStructureStiffness.ResultData.FreinLength);
                CalcPullout(WallStructureStiffness);
                // Sliding of the reinforced mass is the only check in this block that runs with
                // the seismic flag restored.
                WallStructureStiffness.Seismic.SeismicOn = seismicOn;
                CalcSlidingRein();
                WallStructureStiffness.Seismic.SeismicOn = false;
                CalcReactions(0.0, WallStructureStiffness.Reinforcing[WallStructureStiffness.Reinforcing.Count - 1].Lngth);
                CalcPullout(WallStructureStiffness);
                CalcSliding();
                CalcOverturning();
                CalcEccentricity();
                CalcBearing(WallStructureStiffness.Reinforcing[WallStructureStiffness.Reinforcing.Count - 1].Lngth);
                CalcShear();
                CalcBending();
                WallStructureStiffness.Seismic.SeismicOn = seismicOn;
                SetSlidingLength();
                // Any layer shorter than FreinLength is lengthened to it.
                foreach (Reinforcing layer in WallStructureStiffness.Reinforcing)
                {
                    if (layer.Lngth < WallStructureStiffness.ResultData.FreinLength)
                    {
                        layer.Lngth = WallStructureStiffness.ResultData.FreinLength;
                    }
                }
            }
            else
            {
                if (WallStructureStiffness.Geometry.FixedLen > 0.0)
                {
                    WallStructureStiffness.ResultData.FreinLength = WallStructureStiffness.Geometry.FixedLen;
                }
                // Only the first layer's length is tested. Zero lengths default to MinLh·Ht, or
                // with O7HDepth to that plus the bottom row's block length, rounded to 0.1.
                // Example: MinLh 0.7 and Ht 5 give 3.5.
                if (WallStructureStiffness.Reinforcing.Count > 0 && WallStructureStiffness.Reinforcing[0].Lngth == 0.0)
                {
                    MessageBox.Show("Reinforcing lengths zero, defaulting to minLength");
                    double minLength = 0.0;
                    foreach (Reinforcing layer in WallStructureStiffness.Reinforcing)
                    {
                        minLength = ((!GlobalVar.Preferences.O7HDepth) ? (WallStructureStiffness.Geometry.MinLh * WallStructureStiffness.Geometry.Ht) : Math.Round(WallStructureStiffness.Geometry.MinLh * WallStructureStiffness.Geometry.Ht + WallStructureStiffness.WallBlocks[WallStructureStiffness.WallBlocks.Count - 1].Length, 1));
                        layer.Lngth = minLength;
                    }
                }
                if (WallStructureStiffness.Reinforcing.Count == 0)
                {
                    MessageBox.Show("no reinforcing, aborting calc.");
                    return false;
                }
                // The bottom layer's length sets FreinLength for the reactions that follow.
                WallStructureStiffness.ResultData.FreinLength = WallStructureStiffness.Reinforcing[WallStructureStiffness.Reinforcing.Count - 1].Lngth;
                CalcSlidingRein();
                SetGeogridLayout();
                for (int j = 0; j < WallStructureStiffness.Reinforcing.Count; j++)
                {
                    WallStructureStiffness.Reinforcing[j].Sv = GetReinforcingSv(j);
                }
                SectionStiffness.Kavh = WallStructureStiffness.InternalSStiffnessEp.CalcKavh();
                SectionStiffness.Ka = WallStructureStiffness.InternalSStiffnessEp.CalcKa();
                SectionStiffness.Kabh = WallStructureStiffness.InternalSStiffnessEp.CalcKabh();
                SectionStiffness.Sglobal = GetSglobal();
                SectionStiffness.Ff = GetFacingStiffnessParameter();
                SectionStiffness.PHIfs = GetFacingStiffness();
                SectionStiffness.Slocal = GetSLocal();
                SectionStiffness.PHIg = GetPHIglobal();
                SectionStiffness.PHIfb = GetPHIFacingBatter();
                SectionStiffness.PHIlocal = GetPHILocal();
                SectionStiffness.PHIc = GetPHIc();
                SectionStiffness.zb = Getzb();
                GetDtmax(WallStructureStiffness.Reinforcing);
                GetTmax(WallStructureStiffness.Reinforcing);
                CalcReactions(0.0, WallStructureStiffness.ResultData.FreinLength);
                // With seismic on, the external, internal and tension seismic calculations follow
                // the reactions.
                if (WallStructureStiffness.Seismic.SeismicOn)
                {
                    CalcSeismicExt();
                    CalcSeismicInt();
                    CalcSeismicTension();
                }
                GetBaseShear();
                CalcSliding();
                CalcOverturning();
                // With seismic on, pullout runs twice: first static with the flag off, then again
                // with the flag as the user set it.
                if (WallStructureStiffness.Seismic.SeismicOn)
                {
                    bool seismicOn = WallStructureStiffness.Seismic.SeismicOn;
                    WallStructureStiffness.Seismic.SeismicOn = false;
                    CalcReactions(0.0, WallStructureStiffness.ResultData.FreinLength);
                    CalcPullout(WallStructureStiffness);
                    WallStructureStiffness.Seismic.SeismicOn = seismicOn;
                }
                CalcPullout(WallStructureStiffness);
                CalcEccentricity();
                CalcBearing(WallStructureStiffness.Reinforcing[WallStructureStiffness.Reinforcing.Count - 1].Lngth);
                CalcShear();
                CalcBending();
            }
            // The reactions kept for the sums are always the static ones; the seismic flag is
            // restored afterwards.
            if (WallStructureStiffness.Seismic.SeismicOn)
            {
                bool seismicOn = WallStructureStiffness.Seismic.SeismicOn;
                WallStructureStiffness.Seismic.SeismicOn = false;
                CalcReactions(0.0, WallStructureStiffness.ResultData.FreinLength);
                WallStructureStiffness.Seismic.SeismicOn = seismicOn;
            }
            else
            {
                CalcReactions(0.0, WallStructureStiffness.ResultData.FreinLength);
            }
            // The remaining steps compute weights, vertical and horizontal terms, lengths and
            // moments, then sum the forces and moments; every path that reaches this point returns
            // true.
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
        /// PHIfs is eta · (Sglobal ÷ Pa · Ff)^kappa, so Sglobal and Ff have to be set first.
        /// </summary>
        private double GetFacingStiffness()
        {
            double result;
            result = SectionStiffness.eta * Math.Pow(SectionStiffness.Sglobal / SectionStiffness.Pa * SectionStiffness.Ff, SectionStiffness.kappa);
            return result;
        }

        /// <summary>
        /// Dtmax rises linearly from Dtmax0 at the top to 1 at depth zb and stays 1 below that.
        /// Example: Dtmax0 0.5, zb 4 and depth 2 give 0.5 + 0.5·0.5 = 0.75. If zb is zero or less,
        /// every layer gets 1.
        /// </summary>
        private void GetDtmax(List<Reinforcing> reinforcings)
        {
            foreach (Reinforcing reinforcing in reinforcings)
            {
                double depth = (double)WallStructureStiffness.Geometry.Ht - (double)reinforcing.Origin.Y;
                if (depth < SectionStiffness.zb)
                {
                    reinforcing.Dtmax = SectionStiffness.Dtmax0 + depth / SectionStiffness.zb * (1.0 - SectionStiffness.Dtmax0);
                }
                else
                {
                    reinforcing.Dtmax = 1.0;
                }
            }
        }

        /// <summary>
        /// zb is Ch · Ht^y · PHIfb, so PHIfb has to be computed first.
        /// </summary>
        private double Getzb()
        {
            double result;
            result = SectionStiffness.Ch * Math.Pow(WallStructureStiffness.Geometry.Ht, SectionStiffness.y) * SectionStiffness.PHIfb;
            return result;
        }

        /// <summary>
        /// Assumes the layer list runs from the top down, index 0 highest, as GetSLocal and the
        /// bottom-layer lookups in Calculate do.
        /// </summary>
        private double GetReinforcingSv(int i)
        {
            double spacing = 0.0;
            // Tributary height: the top layer runs from Ht to midway to the next layer. Middle
            // layers span half the gap between their neighbours, and the bottom layer takes half
            // the height of the layer above; a lone layer takes Ht. Example: Ht 5 and layers at
            // 4, 2, 0.5 give 2, 1.75 and 1.
            spacing = ((i != 0 || WallStructureStiffness.Reinforcing.Count <= 1) ? ((i >= WallStructureStiffness.Reinforcing.Count - 1) ? ((i == 0) ? (double)WallStructureStiffness.Geometry.Ht : ((double)WallStructureStiffness.Reinforcing[i - 1].Origin.Y / 2.0)) : (((double)WallStructureStiffness.Reinforcing[i - 1].Origin.Y - (double)WallStructureStiffness.Reinforcing[i + 1].Origin.Y) / 2.0)) : ((double)WallStructureStiffness.Geometry.Ht - (double)(WallStructureStiffness.Reinforcing[i].Origin.Y + WallStructureStiffness.Reinforcing[i + 1].Origin.Y) / 2.0));
            return spacing;
        }

        /// <summary>
        /// Tmax is Sv · (InFillSoil Gamma · Ht · Dtmax + Href ÷ Ht · SurchargeSoil Gamma · 2) ·
        /// Kavh, times every PHI factor, with PHIlocal taken at the same index. The full height Ht
        /// is used; depth enters only through Dtmax. Example: Sv 0.6, Gamma 20, Ht 5, Dtmax 1, Href
        /// 0, Kavh 0.3 and a PHI product of 0.5 give 0.6·100·0.3·0.5 = 9.
        /// </summary>
        private void GetTmax(List<Reinforcing> reinforcings)
        {
            for (int i = 0; i < reinforcings.Count; i++)
            {
                double depth = (double)WallStructureStiffness.Geometry.Ht - (double)reinforcings[i].Origin.Y;
                reinforcings[i].Tmax = (double)reinforcings[i].Sv * ((double)WallStructureStiffness.InFillSoil.Gamma * (double)WallStructureStiffness.Geometry.Ht * reinforcings[i].Dtmax + SectionStiffness.Href / (double)WallStructureStiffness.Geometry.Ht * (double)WallStructureStiffness.SurchargeSoil.Gamma * 2.0) * SectionStiffness.Kavh * SectionStiffness.PHIfb * SectionStiffness.PHIg * SectionStiffness.PHIfs * SectionStiffness.PHIlocal[i] * SectionStiffness.PHIc;
            }
        }

        /// <summary>
        /// Read by GetTmax through SectionStiffness.PHIc.
        /// </summary>
        private double GetPHIc()
        {
            double result;
            // The exponent is lamda × Coh ÷ (Gamma × Ht). Zero cohesion gives 1.
            result = Math.Pow(Math.E, SectionStiffness.lamda * ((double)WallStructureStiffness.InternalSoil.Coh / ((double)WallStructureStiffness.InternalSoil.Gamma * (double)WallStructureStiffness.Geometry.Ht)));
            return result;
        }

        /// <summary>
        /// Gives each layer a local stiffness: TStrain_2prcnt over a tributary height. Top and
        /// middle layers use the same height as GetReinforcingSv, but the bottom layer here uses
        /// the mean of its own elevation and the layer above. Example: layers at 4, 2 and 0.5 give
        /// the bottom layer 1.25, and a TStrain_2prcnt of 500 gives 400.
        /// </summary>
        private List<double> GetSLocal()
        {
            List<double> list = new List<double>();
            double stiffness = default(double);
            for (int i = 0; i < WallStructureStiffness.Reinforcing.Count; i++)
            {
                double spacing = 0.0;
                spacing = ((i != 0 || WallStructureStiffness.Reinforcing.Count <= 1) ? ((i >= WallStructureStiffness.Reinforcing.Count - 1) ? ((i == 0) ? (double)WallStructureStiffness.Geometry.Ht : ((double)(WallStructureStiffness.Reinforcing[i - 1].Origin.Y + WallStructureStiffness.Reinforcing[i].Origin.Y) / 2.0)) : ((double)(WallStructureStiffness.Reinforcing[i - 1].Origin.Y - WallStructureStiffness.Reinforcing[i + 1].Origin.Y) / 2.0)) : ((double)WallStructureStiffness.Geometry.Ht - (double)(WallStructureStiffness.Reinforcing[i].Origin.Y + WallStructureStiffness.Reinforcing[i + 1].Origin.Y) / 2.0));
                stiffness = WallStructureStiffness.Reinforcing[i].TStrain_2prcnt / spacing;
                list.Add(stiffness);
            }
            return list;
        }

        /// <summary>
        /// Each layer's factor is its Slocal over the mean Slocal, raised to the power a. Example:
        /// Slocal 400 and 200 with a of 0.5 give about 1.15 and 0.82. An empty Slocal gives an
        /// empty list.
        /// </summary>
        private List<double> GetPHILocal()
        {
            List<double> list = new List<double>();
            double sum = 0.0;
            foreach (double slocal in SectionStiffness.Slocal)
            {
                sum += slocal;
            }
            double mean;
            mean = sum / (double)SectionStiffness.Slocal.Count;
            for (int i = 0; i < SectionStiffness.Slocal.Count; i++)
            {
                list.Add(Math.Pow(SectionStiffness.Slocal[i] / mean, SectionStiffness.a));
            }
            return list;
        }

        /// <summary>
        /// The ratio Kabh ÷ Kavh is raised to the power d, so equal values give 1.
        /// </summary>
        private double GetPHIFacingBatter()
        {
            double result;
            result = Math.Pow(SectionStiffness.Kabh / SectionStiffness.Kavh, SectionStiffness.d);
            return result;
        }

        /// <summary>
        /// Scales (Sglobal ÷ Pa)^beta by alphi, so Sglobal has to be set first.
        /// </summary>
        private double GetPHIglobal()
        {
            double result;
            result = SectionStiffness.alphi * Math.Pow(SectionStiffness.Sglobal / SectionStiffness.Pa, SectionStiffness.beta);
            return result;
        }

        /// <summary>
        /// Sums TStrain_2prcnt over all layers and divides by Ht and by 1000. Example: three layers
        /// of 500 and Ht 5 give 0.3; no layers give 0.
        /// </summary>
        private double GetSglobal()
        {
            double stiffness = 0.0;
            double sum = 0.0;
            foreach (Reinforcing layer in WallStructureStiffness.Reinforcing)
            {
                sum += layer.TStrain_2prcnt;
            }
            stiffness = sum / (double)WallStructureStiffness.Geometry.Ht / 1000.0;
            return stiffness;
        }

        /// <summary>
        /// Ff is 1.5·Ht³·Pa ÷ (mean Modulus · Depth_M³ · Href ÷ Ht). The mean is taken over the
        /// first block of each row, and Depth_M comes from the second row, so at least two rows are
        /// needed.
        /// </summary>
        private double GetFacingStiffnessParameter()
        {
            double result = 0.0;
            double modulusSum = 0.0;
            foreach (Row wallBlock in WallStructureStiffness.WallBlocks)
            {
                modulusSum += wallBlock.blocks[0].Modulus;
            }
            double meanModulus = modulusSum / (double)WallStructureStiffness.WallBlocks.Count;
            return 1.5 * Math.Pow(WallStructureStiffness.Geometry.Ht, 3.0) * SectionStiffness.Pa / (meanModulus * Math.Pow(WallStructureStiffness.WallBlocks[1].Depth_M, 3.0) * (SectionStiffness.Href / (double)WallStructureStiffness.Geometry.Ht));
        }

        /// <summary>
        /// In new mode, builds the facing rows, tries a gravity design and, if that does not hold,
        /// designs the wall as reinforced; in recalc mode it only rechecks. It finishes by
        /// collecting wall-wide minimum factors and pullout totals, except when the gravity design
        /// is kept, which returns early.
        /// </summary>
        public override void Layout(TCalcMode calc)
        {
            if (calc == TCalcMode.cmNewCalc)
            {
                double blockHeight = 0.0;
                // Block height comes from the first available unit. When there are several units
                // and the first one's type starts with "C", the second unit's height is used
                // instead.
                blockHeight = ((GlobalVar.BlocksAvailable.Count != 1) ? ((!(GlobalVar.BlocksAvailable[0].Blktype.Substring(0, 1) != "C")) ? ((double)GlobalVar.BlocksAvailable[1].Height_M) : ((double)GlobalVar.BlocksAvailable[0].Height_M)) : ((double)GlobalVar.BlocksAvailable[0].Height_M));
                bool mayCapTop = false;
                int rowCount;
                // For two vendors, rowCount is the number of whole courses below the top unit, and
                // mayCapTop records whether the leftover gap fits within CapOffset.
                // Convert.ToInt32 rounds to nearest, halves to even. Example: Ht 3, height 0.2 and
                // cap 0.15 give round(14.25) = 14 and a gap of about 0.05.
                if (GlobalVar.BlockVendor.CompanyName == "Ultrablock" || GlobalVar.BlockVendor.CompanyName == "TerraBlock")
                {
                    if (GlobalVar.CapBlocks.Count > 0)
                    {
                        rowCount = Convert.ToInt32(((double)SectionStiffness.WallStructureStiffness.Geometry.Ht - (double)GlobalVar.CapBlocks[0].Height_M) / blockHeight);
                        if ((double)SectionStiffness.WallStructureStiffness.Geometry.Ht - (blockHeight * (double)rowCount + (double)GlobalVar.CapBlocks[0].Height_M) > (double)WallStructureStiffness.Geometry.CapOffset)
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
                        // Without cap blocks, a gap over CapOffset adds a course and allows a top
                        // unit.
                        rowCount = Convert.ToInt32(((double)SectionStiffness.WallStructureStiffness.Geometry.Ht - (double)GlobalVar.FaceBlocks[0].Height_M) / blockHeight);
                        if ((double)SectionStiffness.WallStructureStiffness.Geometry.Ht - (blockHeight * (double)rowCount + (double)GlobalVar.FaceBlocks[0].Height_M) > (double)WallStructureStiffness.Geometry.CapOffset)
                        {
                            rowCount++;
                            mayCapTop = true;
                        }
                    }
                }
                else if (GlobalVar.CapBlocks.Count > 0)
                {
                    // For the other vendors, a course is added when the gap left above the rows
                    // and the top unit exceeds CapOffset.
                    rowCount = Convert.ToInt32(((double)SectionStiffness.WallStructureStiffness.Geometry.Ht - (double)GlobalVar.CapBlocks[0].Height_M) / blockHeight);
                    if ((double)SectionStiffness.WallStructureStiffness.Geometry.Ht - (blockHeight * (double)rowCount + (double)GlobalVar.CapBlocks[0].Height_M) > (double)WallStructureStiffness.Geometry.CapOffset)
                    {
                        rowCount++;
                    }
                }
                else
                {
                    rowCount = Convert.ToInt32(((double)SectionStiffness.WallStructureStiffness.Geometry.Ht - blockHeight) / blockHeight);
                    if ((double)SectionStiffness.WallStructureStiffness.Geometry.Ht - (blockHeight * (double)rowCount + blockHeight) > (double)WallStructureStiffness.Geometry.CapOffset)
                    {
                        rowCount++;
                    }
                }
                // The top unit sits rowCount courses up, and the face rows below it step down to
                // zero, giving rowCount + 1 rows with index 0 at the top.
                double rowY = (float)(rowCount * blockHeight);
                Row row = new Row();
                row.Blocks = new List<BlockRec>();
                if (GlobalVar.BlockVendor.CompanyName == "Ultrablock" || GlobalVar.BlockVendor.CompanyName == "TerraBlock")
                {
                    // When a cap is allowed, a cap unit is used if the gap above it is under half
                    // a face block; otherwise a face unit tops the wall.
                    if (mayCapTop)
                    {
                        if (GlobalVar.CapBlocks.Count > 0)
                        {
                            if ((double)SectionStiffness.WallStructureStiffness.Geometry.Ht - (blockHeight * (double)rowCount + (double)GlobalVar.CapBlocks[0].Height_M) < (double)GlobalVar.FaceBlocks[0].Height_M / 2.0)
                            {
                                row.Blocks.Add(new WallBlocks(GlobalVar.CapBlocks[0]));
                            }
                            else
                            {
                                row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                            }
                        }
                        else
                        {
                            row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                        }
                    }
                    else
                    {
                        row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                    }
                }
                else if (GlobalVar.CapBlocks.Count > 0)
                {
                    row.Blocks.Add(new WallBlocks(GlobalVar.CapBlocks[0]));
                }
                else
                {
                    row.Blocks.Add(new WallBlocks(GlobalVar.FaceBlocks[0]));
                }
                SectionStiffness.WallStructureStiffness.WallBlocks.Add(row);
                // The section list gets an entry here for the top row, and another after each face
                // row below.
                SectionStiffness.WallStructureStiffness.AddWallSection(SectionStiffness.WallStructures, SectionStiffness.WallStructuresStiffness, WallStructureStiffness);
                if (GlobalVar.CapBlocks.Count > 0)
                {
                    // Each block is offset horizontally by Y·tan(Alpha − π/2), so the face follows
                    // the wall angle. The top block sits at the full stacked height rowY.
                    WallStructureStiffness.WallBlocks[0].Blocks[0].BlockOrigin = new System.Drawing.PointF((float)(rowY * Math.Tan((double)SectionStiffness.WallStructureStiffness.Geometry.Alpha - Math.PI / 2)), (float)rowY);
                }
                else
                {
                    WallStructureStiffness.WallBlocks[0].Blocks[0].BlockOrigin = new System.Drawing.PointF((float)(rowY * Math.Tan((double)SectionStiffness.WallStructureStiffness.Geometry.Alpha - Math.PI / 2)), (float)rowY);
                }
                SectionStiffness.WallStructureStiffness.WallBlocks[0].Blocks[0].Vendor = row.Blocks[0].Vendor;
                SectionStiffness.WallStructureStiffness.WallBlocks[0].CopyBlock(row.Blocks[0]);
                rowY -= (float)blockHeight;
                int rowIndex = 1;
                while (rowIndex <= rowCount)
                {
                    row = new Row();
                    row.Blocks = new List<BlockRec>();
                    WallBlocks wallBlocks = new WallBlocks(GlobalVar.FaceBlocks[0]);
                    row.Blocks.Add(wallBlocks);
                    // Float residue near zero is snapped to exactly 0 so the bottom row sits on
                    // the base.
                    if (rowY < 0.001)
                    {
                        rowY = 0.0;
                    }
                    row.Blocks[0].BlockOrigin = new System.Drawing.PointF((float)(rowY * Math.Tan((double)WallStructureStiffness.Geometry.Alpha - Math.PI / 2)), (float)rowY);
                    WallStructureStiffness.WallBlocks.Add(row);
                    WallStructureStiffness.WallBlocks[rowIndex].Blocks[0].Vendor = row.Blocks[0].Vendor;
                    WallStructureStiffness.WallBlocks[rowIndex].CopyBlock(row.Blocks[0]);
                    rowY -= (float)blockHeight;
                    SectionStiffness.WallStructureStiffness.AddWallSection(SectionStiffness.WallStructures, SectionStiffness.WallStructuresStiffness, WallStructureStiffness);
                    // WallStructureStiffness moves to the newest section entry, so the next row
                    // and the code after the loop work on it.
                    WallStructureStiffness = SectionStiffness.WallStructuresStiffness[SectionStiffness.WallStructuresStiffness.Count - 1];
                    rowIndex++;
                }
                // DesignHt is the height above the bottom row's origin, which is Ht when that row
                // sits at 0.
                WallStructureStiffness.Geometry.DesignHt = WallStructureStiffness.Geometry.Ht - WallStructureStiffness.WallBlocks[WallStructureStiffness.WallBlocks.Count - 1].Origin.Y;
                bool calcOk = false;
                WallStructureStiffness.BlkVendor = GlobalVar.BlockVendor.CompanyName;
                WallStructureStiffness.GrdVendor = GlobalVar.GridVendor;
                Design design = null;
                // Only the simplified stiffness method has a gravity design here.
                switch (SectionStiffness.DesignMethod)
                {
                    case TDesignMethod.SIMPLIFIED_STIFFNESS:
                        design = new GravitySimplifiedStiffness(SectionStiffness);
                        break;
                }
                Routines.Routines.AddSoilBlocks(SectionStiffness, SectionStiffness.WallStructureStiffness);
                calcOk = design.Calculate(TCalcMode.cmNewCalc);
                // The gravity result is rejected when reinforcing is forced or the base-to-height
                // check fails.
                if (GlobalVar.ForceReinforcing || !Routines.Routines.CheckBaseToHeight(SectionStiffness.WallStructureStiffness))
                {
                    calcOk = false;
                }
                // A failing gravity design, or a vendor name matched by CheckName, switches to a
                // reinforced design. Grids are refreshed, a new calculation lays out layers, the
                // top of the wall is checked, and a recalc runs on that layout. A passing gravity
                // design returns without the summary below.
                if (!calcOk || Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS"))
                {
                    GlobalVar.Gravity = false;
                    foreach (Reinforcing reinforcing in SectionStiffness.WallStructureStiffness.Reinforcing)
                    {
                        Routines.Routines.UpdateReinforcing(reinforcing);
                    }
                    SectionStiffness.WallStructureStiffness.CalcMode = TCalcMode.cmNewCalc;
                    Routines.Routines.AddSoilBlocks(SectionStiffness, SectionStiffness.WallStructureStiffness);
                    calcOk = Calculate(TCalcMode.cmNewCalc, SectionStiffness.WallStructureStiffness.Reinforcing);
                    Routines.RoutineStiffness.CheckTopOfWall(SectionStiffness, SectionStiffness.WallStructureStiffness);
                    SectionStiffness.WallStructureStiffness.CalcMode = TCalcMode.cmReCalc;
                    Calculate(TCalcMode.cmReCalc, SectionStiffness.WallStructureStiffness.Reinforcing);
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Recalc mode keeps the layout, checks the top of the wall and recalculates.
                Routines.RoutineStiffness.CheckTopOfWall(SectionStiffness, SectionStiffness.WallStructureStiffness);
                SectionStiffness.WallStructureStiffness.CalcMode = TCalcMode.cmReCalc;
                Calculate(TCalcMode.cmReCalc, SectionStiffness.WallStructureStiffness.Reinforcing);
            }
            CalcGeometry(WallStructureStiffness.Geometry.Ht);
            // Each minimum is seeded with 1000 so the first layer's value replaces it; with no
            // layers the seeds remain.
            SectionStiffness.WallStructureStiffness.OFoS.SlidingRein = 1000.0;
            SectionStiffness.WallStructureStiffness.OFoS.ConnPeak = 1000.0;
            SectionStiffness.WallStructureStiffness.seisOFoS.SlidingRein = 1000.0;
            SectionStiffness.WallStructureStiffness.seisOFoS.SlidingReinPae = 1000.0;
            SectionStiffness.WallStructureStiffness.seisOFoS.SlidingReinPir = 1000.0;
            SectionStiffness.WallStructureStiffness.TotalPullout = 0.0;
            SectionStiffness.WallStructureStiffness.TotalPulloutS = 0.0;
            for (int i = 0; i < SectionStiffness.WallStructureStiffness.Reinforcing.Count; i++)
            {
                // Intermediate layers are left out of the static sliding minimum; the seismic
                // minima skip layers that have no SeisOFoS.
                if (!SectionStiffness.WallStructureStiffness.Reinforcing[i].Intermediate && SectionStiffness.WallStructureStiffness.Reinforcing[i].OFoS.SlidingRein < SectionStiffness.WallStructureStiffness.OFoS.SlidingRein)
                {
                    SectionStiffness.WallStructureStiffness.OFoS.SlidingRein = SectionStiffness.WallStructureStiffness.Reinforcing[i].OFoS.SlidingRein;
                }
                if (SectionStiffness.WallStructureStiffness.Seismic.SeismicOn)
                {
                    if (SectionStiffness.WallStructureStiffness.Reinforcing[i].SeisOFoS != null && SectionStiffness.WallStructureStiffness.Reinforcing[i].SeisOFoS.SlidingRein < SectionStiffness.WallStructureStiffness.seisOFoS.SlidingRein)
                    {
                        SectionStiffness.WallStructureStiffness.seisOFoS.SlidingRein = SectionStiffness.WallStructureStiffness.Reinforcing[i].SeisOFoS.SlidingRein;
                    }
                    if (SectionStiffness.WallStructureStiffness.Reinforcing[i].SeisOFoS != null && SectionStiffness.WallStructureStiffness.Reinforcing[i].SeisOFoS.SlidingReinPae < SectionStiffness.WallStructureStiffness.seisOFoS.SlidingReinPae)
                    {
                        SectionStiffness.WallStructureStiffness.seisOFoS.SlidingReinPae = SectionStiffness.WallStructureStiffness.Reinforcing[i].SeisOFoS.SlidingReinPae;
                    }
                    if (SectionStiffness.WallStructureStiffness.Reinforcing[i].SeisOFoS != null && SectionStiffness.WallStructureStiffness.Reinforcing[i].SeisOFoS.SlidingReinPir < SectionStiffness.WallStructureStiffness.seisOFoS.SlidingReinPir)
                    {
                        SectionStiffness.WallStructureStiffness.seisOFoS.SlidingReinPir = SectionStiffness.WallStructureStiffness.Reinforcing[i].SeisOFoS.SlidingReinPir;
                    }
                }
                // With BlockShearInTotalPullout set, base shear at the vertical load
                // ResultData.Vert[1] is added to both totals once, on the first pass only.
                SectionStiffness.WallStructureStiffness.TotalPullout += SectionStiffness.WallStructureStiffness.Reinforcing[i].Pullout;
                if (GlobalVar.Preferences.BlockShearInTotalPullout && i == 0)
                {
                    SectionStiffness.WallStructureStiffness.TotalPullout += SectionStiffness.WallStructureStiffness.GetBaseShear(WallStructureStiffness.ResultData.Vert[1]);
                }
                SectionStiffness.WallStructureStiffness.TotalPulloutS += SectionStiffness.WallStructureStiffness.Reinforcing[i].SPullout;
                if (GlobalVar.Preferences.BlockShearInTotalPullout && i == 0)
                {
                    SectionStiffness.WallStructureStiffness.TotalPulloutS += SectionStiffness.WallStructureStiffness.GetBaseShear(WallStructureStiffness.ResultData.Vert[1]);
                }
                // The connection ratio is capacity over Tmax, times IFoS.ConnPeak for AASHTO_2002,
                // and the lowest ratio becomes OFoS.ConnPeak. Example: Conn 30 and Tmax 20 give
                // 1.5.
                double connRatio = (!(SectionStiffness.DesignMethod == TDesignMethod.AASHTO_2002)) ? (WallStructureStiffness.Reinforcing[i].Conn / WallStructureStiffness.Reinforcing[i].Tmax) : (WallStructureStiffness.Reinforcing[i].Conn * WallStructureStiffness.IFoS.ConnPeak / WallStructureStiffness.Reinforcing[i].Tmax);
                if (connRatio < SectionStiffness.WallStructureStiffness.OFoS.ConnPeak)
                {
                    SectionStiffness.WallStructureStiffness.OFoS.ConnPeak = connRatio;
                }
            }
        }
    }
}
