/*
 * Lays out reinforcement layers in a wall and checks each one for tension and connection strength.
 * It starts at the top layer and works down by LayerSpacing. SetGeogridLayout drives the layout:
 * SetReinforcingGeogrids seeds the list with the first of the third, secondary and primary grids
 * that is set, and each later layer is built from _layerTemplate and passed to TestLayer. When a
 * layer fails, TestLayer retests it, first moving to the next grid that GetNextGrid gives and,
 * once at the primary grid, cutting LayerSpacing by one block height. Idx, LayerDepth,
 * LayerSpacing, Upper, Lower, Abort and _layerTemplate are instance state shared across these
 * calls, so SetVerticalSection and TestLayer must run only after Idx and LayerDepth are set for
 * the current layer. In the other calc mode the existing layers are kept and each is only
 * retested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace CydaZo
{
    public partial class ReinforcedDesignLRFD : ReinforcedDesign
    {
        /// <summary>
        /// Computes the loads and capacities of the layer at Idx and loops until it is accepted. It
        /// returns true once the layer passes, once spacing reaches one block height, or after a
        /// single pass outside cmNewCalc. It returns false when it aborts on a bad allowable
        /// tension, and falls out of the loop with false when Abort is already set.
        /// </summary>
        public override bool TestLayer()
        {
            #region TestLayer
            // result is never assigned, so reaching the end of the loop through Abort always gives
            // false.
            bool result = false;
            // CalcGridPressure resets DesignHt to the layer's depth; every pass starts from the
            // DesignHt held on entry, so a retest takes the surcharge terms of the first try.
            double designHt = this.WallStructure.Geometry.DesignHt;
            while (!this.Abort)
            {
                this.WallStructure.Geometry.DesignHt = designHt;
                // In cmNewCalc the section depends on LayerSpacing, so a retest after the spacing
                // is cut works on a smaller tributary section.
                this.SetVerticalSection();
                double waterPressure = 0.0;
                // waterPressure stays 0 when there is no water, when the layer is at or above the
                // back water level, or when back water is not higher than front water.
                if (this.WallStructure.Geometry.Water)
                {
                    if (this.WallStructure.Reinforcing[this.Idx].Origin.Y < this.WallStructure.GeoPts.W_ElevBack.Y)
                    {
                        if (this.WallStructure.GeoPts.W_ElevBack.Y > this.WallStructure.GeoPts.W_ElevFront.Y)
                        {
                            if (this.WallStructure.GeoPts.W_ElevFront.Y < this.WallStructure.Reinforcing[this.Idx].Origin.Y)
                            {
                                // The layer is above front water, so the head is measured from the
                                // back level down to the layer; with back 3.0, front 1.0 and
                                // origin 2.0 the head is 1.0.
                                waterPressure = (this.WallStructure.GeoPts.W_ElevBack.Y - this.WallStructure.Reinforcing[this.Idx].Origin.Y) * GlobalVar.GammaWater;
                            }
                            else
                            {
                                // The layer is at or below front water, so only the difference
                                // between back and front water counts; with back 3.0, front 1.0
                                // and origin 0.5 the head is 2.0.
                                waterPressure = (this.WallStructure.GeoPts.W_ElevBack.Y - this.WallStructure.GeoPts.W_ElevFront.Y) * GlobalVar.GammaWater;
                            }
                        }
                        // Scaled by the same VertSection / Rc factor that the tension terms get
                        // below.
                        this.WallStructure.Reinforcing[this.Idx].Tmax_Water = waterPressure * this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc;
                    }
                    else
                    {
                        // Layers at or above back water carry no water tension, which also clears
                        // any value left from an earlier pass.
                        this.WallStructure.Reinforcing[this.Idx].Tmax_Water = 0.0;
                    }
                }
                // seismic T reqts:
                if (this.WallStructure.Seismic.SeismicOn)
                {
                    // The seismic pass runs before the static one, so Srs_po keeps the seismic
                    // Tmax_po, and the static pass below leaves Tmax and Tmax_po static and scaled.
                    this.CalcGridPressure(this.WallStructure.Reinforcing[this.Idx].VertCenter, true, this.WallStructure.Reinforcing[this.Idx]);
                    this.WallStructure.Reinforcing[this.Idx].Srs_po = this.WallStructure.Reinforcing[this.Idx].Tmax_po;
                }
                //stat pressures
                this.CalcGridPressure(this.WallStructure.Reinforcing[this.Idx].VertCenter, false, this.WallStructure.Reinforcing[this.Idx]);
                // Water is added before the VertSection / Rc scaling, so Tmax gets it scaled;
                // Srt_po is not in the scaling list and keeps the raw pressure.
                this.WallStructure.Reinforcing[this.Idx].Tmax += waterPressure;

                this.WallStructure.Reinforcing[this.Idx].Srt_po += waterPressure;

                //Base friction
                if (GlobalVar.Preferences.BaseFriction)
                {
                    // Only a layer within 0.1 of the base takes the base shear deduction.
                    if (this.WallStructure.Reinforcing[this.Idx].Origin.Y < 0.1)
                    {
                        // GetBaseShear is called again for Srt_po, so both deductions use the same
                        // value only if the call gives the same result each time.
                        this.WallStructure.Reinforcing[this.Idx].Tmax -= this.GetBaseShear();

                        if (this.WallStructure.Reinforcing[this.Idx].Tmax < 0.0)
                        {
                            // Tmax is clamped at zero, while Srt_po below is left free to go
                            // negative.
                            this.WallStructure.Reinforcing[this.Idx].Tmax = 0.0;
                        }
                        this.WallStructure.Reinforcing[this.Idx].Srt_po -= this.GetBaseShear();
                    }
                }
                // These terms come out of CalcGridPressure per unit height and become a layer load
                // here; for example, VertSection 0.6 and Rc 0.8 give a factor of 0.75. They are
                // scaled once per pass because CalcGridPressure sets them again on every retest.
                this.WallStructure.Reinforcing[this.Idx].Tmax *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_po *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_Pa *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_Paw1 *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_Paw2 *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_Paw3 *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_Pasll *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_Pasll2 *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_Pasdl *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_PasUnformdl *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);
                this.WallStructure.Reinforcing[this.Idx].Tmax_PaC *= (this.WallStructure.Reinforcing[this.Idx].VertSection / this.WallStructure.Reinforcing[this.Idx].Rc);

                
                // grayfill
                this.WallStructure.Reinforcing[this.Idx].Ka = this.WallStructure.InternalEP.FKa;
                // Pa is scaled by VertSection alone, not divided by Rc as the Tmax terms are.
                this.WallStructure.Reinforcing[this.Idx].Pa = this.WallStructure.InternalEP.FPa * this.WallStructure.Reinforcing[this.Idx].VertSection;

                double gfillwgt = 0.0;
                double blkwgt = 0.0;
                double gravwgt = 0.0;
                double hingeHt;
                double intDpth;

                // The break stops the sum at the first row deeper than the layer, so the rows are
                // only counted down to the current layer if WallRows lists them from the top.
                foreach (Row row in this.WallStructure.WallRows)
                {
                    double rowDepth = Math.Round(this.WallStructure.Geometry.Ht - row.Blocks[0].BlockOrigin.Y, 2);
                    if (rowDepth > Math.Round(this.LayerDepth, 2))
                    {
                        break;
                    }
                    if (this.WallStructure.Geometry.Water)
                    {
                        if (row.DesignedByUnitMass)
                        {
                            // Submerged rows use buoyant unit weights; rows designed by unit mass
                            // add their concrete and granular fill separately.
                            blkwgt += (row.Concrete_Vol * Routines.Routines.GetBlockBouyantWeight(this.WallStructure, row));
                            gravwgt += (row.Granular_V * Routines.Routines.GetGravelBouyantWeight(this.WallStructure, row));
                        }
                        else
                        {
                            // Other rows count only the block weight, taken as height times length
                            // times density, with no gravel term.
                            blkwgt += (row.Height_M * row.Length * Routines.Routines.GetBlockBouyantWeight(this.WallStructure, row));
                        }
                    }
                    else
                    {
                        if (row.DesignedByUnitMass)
                        {
                            blkwgt += (row.Concrete_Vol * row.Concrete_Density);
                            gravwgt += (row.Granular_V * row.Granular_M);
                        }
                        else
                        {
                            blkwgt += (row.Height_M * row.Length * row.Density_M);
                        }
                    }
                }

                // compute hinge height
                hingeHt = GetHingeHeight(Routines.Routines.GetBlockHeight(), Routines.Routines.GetBlockDepth());
                // For non-standard design methods, the depth used for facing weight is limited to
                // the hinge height.
                intDpth = this.WallStructure.Geometry.DesignHt;
                if (this.Section.DesignMethod != TDesignMethod.dmStandard)
                {
                    intDpth = Math.Min(hingeHt, intDpth);
                }
                // For the vendor matched by this seven-character prefix, the facing weight is
                // intDpth times a fixed unit weight times a fixed width. It ignores the row sums
                // above.
                if (new string(GlobalVar.BlockVendor.CompanyName.Take(7).ToArray()) == "BOULDER")
                {
                    // Store v.panel weight as "apparent gravel weight"
                    // Apparent unit weight of V.Panel = 120 pcf based on product description

                    gfillwgt = intDpth * Util.pcf_kNm3(120.0) * Util.ft_mt(2.0);
                }
                else if (Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS"))
                {
                    // Basket facings use the internal soil unit weight over the block depth
                    // instead of the row sums.
                    gfillwgt = intDpth * this.WallStructure.InternalSoil.Gamma * Routines.Routines.GetBlockDepth();
                }
                else
                {
                    // [b.block wgt + burried block + gravel fill wgt]
                    gfillwgt = (blkwgt + 0.0 + gravwgt);
                }

                // Layout stops with an exception when the layer has no ConnRec.
                if (this.WallStructure.Reinforcing[this.Idx].ConnRec == null)
                {
                    throw new Exception("Grid record not found, terminating layout");
                }
                if (this.WallStructure.Reinforcing[this.Idx].ConnRec == null)
                {
                    throw new Exception("Connection record not found, terminating layout");
                }
                // The facing weight found above is the normal load for the connection lookup, and
                // it is also kept in Normal.
                this.WallStructure.Reinforcing[this.Idx].Conn = this.GetConnection(gfillwgt);
                this.WallStructure.Reinforcing[this.Idx].Normal = gfillwgt;
                if (this.WallStructure.Seismic.SeismicOn)
                {
                    this.WallStructure.Reinforcing[this.Idx].SConn = this.WallStructure.Reinforcing[this.Idx].Conn;
                }


                // Long-term strength divides Tult_M by all three reduction factors. For example,
                // Tult_M 50 with RFcr 1.6, RF_d 1.1 and RF_id 1.1 gives 50 / 1.936 ≈ 25.8, and
                // Uncertainty 1.5 then gives TAllow ≈ 17.2.
                this.WallStructure.Reinforcing[this.Idx].Ltds = this.WallStructure.Reinforcing[this.Idx].Tult_M / (this.WallStructure.Reinforcing[this.Idx].RFcr * this.WallStructure.Reinforcing[this.Idx].RF_d * this.WallStructure.Reinforcing[this.Idx].RF_id);
                this.WallStructure.Reinforcing[this.Idx].TAllow = this.WallStructure.Reinforcing[this.Idx].Ltds / this.WallStructure.IFoS.Uncertainty;
                if (this.WallStructure.Seismic.SeismicOn)
                {
                    // Multiplying by RFcr and the static Uncertainty undoes them, so STAllow works
                    // out as Tult_M / (RF_d × RF_id × seismic Uncertainty), with no creep factor.
                    this.WallStructure.Reinforcing[this.Idx].STAllow = this.WallStructure.Reinforcing[this.Idx].TAllow * this.WallStructure.Reinforcing[this.Idx].RFcr * this.WallStructure.IFoS.Uncertainty / this.WallStructure.seisIFoS.Uncertainty;
                    this.WallStructure.Reinforcing[this.Idx].Tult_tn = this.WallStructure.Reinforcing[this.Idx].Srs_cn + this.WallStructure.Reinforcing[this.Idx].Srt_cn;
                }

                // Setting Abort also ends the layer loop in SetGeogridLayout, and any further
                // TestLayer call returns false without running its loop.
                if (this.WallStructure.Reinforcing[this.Idx].TAllow <= 0.0)
                {
                    System.Windows.Forms.MessageBox.Show("error: Ta = 0");
                    this.Abort = true;
                    return false;
                }
                // A value above 1e10 is taken as an infinite result, such as one caused by a zero
                // reduction factor.
                if (this.WallStructure.Reinforcing[this.Idx].TAllow > Math.Pow(10.0, 10.0))
                {
                    System.Windows.Forms.MessageBox.Show("error: Ta is infinite");
                    this.Abort = true;
                    return false;
                }
                this.Ta = this.WallStructure.Reinforcing[this.Idx].TAllow;

                // Connection strength check
                if (this.Ta < this.WallStructure.Reinforcing[this.Idx].Conn)
                {
                    // Design is the smaller of the grid's allowable tension and the connection
                    // capacity.
                    this.Design = this.Ta;
                }
                else
                {
                    this.Design = this.WallStructure.Reinforcing[this.Idx].Conn;
                }
                // max{Fbc,Ptd and Ftc}
                if ((this.Ta * this.WallStructure.IFoS.Uncertainty) / this.WallStructure.seisIFoS.Uncertainty < (this.WallStructure.Reinforcing[this.Idx].Conn * this.WallStructure.IFoS.ConnPeak) / this.WallStructure.seisIFoS.ConnPeak)
                {
                    // TsDesign takes the smaller of the two seismic capacities. Ta is rescaled
                    // from the static to the seismic uncertainty factor, and Conn from the static
                    // to the seismic peak connection factor.
                    this.TsDesign = (this.Ta * this.WallStructure.IFoS.Uncertainty) / this.WallStructure.seisIFoS.Uncertainty;
                }
                else
                {
                    this.TsDesign = (this.WallStructure.Reinforcing[this.Idx].Conn * this.WallStructure.IFoS.ConnPeak) / this.WallStructure.seisIFoS.ConnPeak;
                }

                // Only cmNewCalc changes the grid or spacing on failure; the other mode accepts
                // the layer as laid out.
                if (this.WallStructure.CalcMode == TCalcMode.cmNewCalc)
                {
                    // The check uses the scaled Tmax from this pass.
                    if (this.TensionOk(this.WallStructure.Reinforcing[this.Idx].Tmax))
                    {
                        return true;
                    }
                    // A failing primary grid cannot be upgraded, so the spacing is tightened
                    // instead. The reduced LayerSpacing stays in place for every layer placed
                    // after this one.
                    if (this.WallStructure.Reinforcing[this.Idx].Reintype == TReinTypes.rfprimary)
                    {
                        // With a block height of 0.2 and a spacing of 0.6, retests run at 0.4 and
                        // then 0.2. The next cut gives 0.0, which is reset to 0.2 and accepted.
                        this.LayerSpacing -= this.BlockHt;
                        if (this.LayerSpacing >= this.BlockHt)
                        {
                            continue;
                        }
                        else
                        {
                            // The layer is accepted at one block of spacing without passing
                            // TensionOk.
                            this.LayerSpacing = this.BlockHt;
                            return true;
                        }
                    }

                    // A failing third or secondary grid is replaced by the next stronger one, and
                    // the loop retests it at the same position.
                    Reinforcing nextGrid = this.GetNextGrid(this.WallStructure.Reinforcing[this.Idx]);
                    if (nextGrid != null)
                    {
                        // The replacement takes this layer's Origin and Lngth, and its other
                        // properties come from the stored grid definition.
                        nextGrid = new Reinforcing(nextGrid);
                        nextGrid.Origin = this.WallStructure.Reinforcing[this.Idx].Origin;
                        nextGrid.Lngth = this.WallStructure.Reinforcing[this.Idx].Lngth;
                        this.WallStructure.Reinforcing[this.Idx] = nextGrid;
                        // Because the template changes, later layers in SetGeogridLayout start
                        // from this stronger grid.
                        this._layerTemplate = nextGrid;
                        //retain this reinforcing as the one used in the primary layout
                        _layerTemplate.Intermediate = false;
                        _layerTemplate.IsOnBlockLayer = true;
                    }
                    else
                    {
                        if (this.WallStructure.Reinforcing[this.Idx].Reintype == TReinTypes.rfprimary)
                        {
                            throw new Exception("no stronger grid available");
                        }
                    }
                }
                else
                {
                    // Outside cmNewCalc the layer is accepted after one pass, whatever Tmax is.
                    return true;
                }
            }
            return result;
            #endregion
        }

        /// <summary>
        /// Gives the next stronger grid in the order third, secondary, primary; a third steps to
        /// the primary when no secondary is set. Primary has no successor.
        /// </summary>
        public override Reinforcing GetNextGrid(Reinforcing renRecord)
        {
            #region GetNextGrid
            if (renRecord.Reintype == TReinTypes.rfthird)
            {
                return SecGrid ?? PrimGrid;
            }
            else if (renRecord.Reintype == TReinTypes.rfsecondary)
            {
                return PrimGrid;
            }
            return null;
            #endregion
        }

        /// <summary>
        /// Sets Upper and Lower, the heights halfway to the layers above and below, and from them
        /// the layer's VertSection and VertCenter.
        /// </summary>
        public override void SetVerticalSection()
        {
            #region SetVertSection
            bool blnSlopingBase = false;
            // A last layer within Util.ft_mt(0.1) of the base marks a sloping base. This flag only
            // matters outside cmNewCalc.
            if (this.WallStructure.Reinforcing[this.WallStructure.Reinforcing.Count - 1].Origin.Y < Util.ft_mt(0.1))
            {
                blnSlopingBase = true;
            }
            if (this.Idx == 0)
            {
                // The top layer's section reaches up to the top of the grade.
                this.Upper = this.WallStructure.GeoPts.GradeTop.Y;
            }
            else
            {
                // GetHeight(LayerDepth) is this layer's height, so Upper is the midpoint to the
                // layer above; for example, heights 4.0 and 4.6 give 4.3.
                this.Upper = (GetHeight(this.LayerDepth) + this.WallStructure.Reinforcing[this.Idx - 1].Origin.Y) / 2.0;
            }
            if (this.WallStructure.CalcMode == TCalcMode.cmNewCalc)
            {
                // In cmNewCalc the next layer does not exist yet, so Lower is taken half a spacing
                // below this layer.
                this.Lower = GetHeight(this.LayerDepth) - this.LayerSpacing / 2.0;
                // When the spacing is close to the layer's own height, Lower falls near half that
                // height; for example, height 0.6 and spacing 0.6 give Lower 0.3. The layer is
                // then treated as the bottom one.
                if (Math.Abs(this.Lower - GetHeight(this.LayerDepth) / 2.0) < Util.ft_mt(0.1))
                {
                    if (GlobalVar.BaseFriction)
                    {
                        this.Lower = GetHeight(this.LayerDepth) / 2.0;
                    }
                    else
                    {
                        this.Lower = 0.0;
                    }
                }
            }
            else if (blnSlopingBase)
            {
                // On a sloping base the second-to-last layer stops at half its height, and the
                // last layer reaches 0.
                if (this.Idx == this.WallStructure.Reinforcing.Count - 2)
                {
                    this.Lower = GetHeight(this.LayerDepth) / 2.0;
                }
                else if (this.Idx == this.WallStructure.Reinforcing.Count - 1)
                {
                    this.Lower = 0.0;
                }
                else
                {
                    this.Lower = (this.WallStructure.Reinforcing[this.Idx].Origin.Y + this.WallStructure.Reinforcing[this.Idx + 1].Origin.Y) / 2.0f;
                }
            }
            else
            {
                // For the bottom layer, base friction keeps the lower half of its height out of
                // the section; otherwise the section runs down to 0.
                if (this.Idx == (this.WallStructure.Reinforcing.Count - 1))
                {
                    if (!GlobalVar.BaseFriction)
                    {
                        this.Lower = 0.0;
                    }
                    else
                    {
                        this.Lower = GetHeight(this.LayerDepth) / 2.0;
                    }
                }
                else
                {
                    this.Lower = (this.WallStructure.Reinforcing[this.Idx].Origin.Y + this.WallStructure.Reinforcing[this.Idx + 1].Origin.Y) / 2.0f;
                }

            }
            // The midpoint formulas can fall below the base, so Lower is clamped to 0.
            if (this.Lower < 0.0)
            {
                this.Lower = 0.0;
            }
            if (this.Lower == 0.0)
            {
                if (GlobalVar.BaseFriction)
                {
                    // With base friction, a Lower of 0 is replaced by half the layer height. For
                    // example, Upper 1.5 and height 1.0 give VertSection 1.0 and VertCenter 1.0,
                    // the midpoint of 0.5 and 1.5.
                    this.WallStructure.Reinforcing[this.Idx].VertSection = this.Upper - GetHeight(this.LayerDepth) / 2.0;
                    this.WallStructure.Reinforcing[this.Idx].VertCenter = GetHeight(this.LayerDepth) / 4.0 + this.Upper / 2.0;
                }
                else
                {
                    this.WallStructure.Reinforcing[this.Idx].VertSection = this.Upper - this.Lower;
                    this.WallStructure.Reinforcing[this.Idx].VertCenter = (this.Upper + this.Lower) / 2.0;
                }
            }
            else
            {
                this.WallStructure.Reinforcing[this.Idx].VertSection = this.Upper - this.Lower;
                this.WallStructure.Reinforcing[this.Idx].VertCenter = (this.Upper + this.Lower) / 2.0;
            }
            #endregion
        }

        /// <summary>
        /// Turns a height above the base into a depth below the wall top Ht.
        /// </summary>
        public override double GetDepth(double reinforcingHt)
        {
            #region GetDepth
            return this.WallStructure.Geometry.Ht - reinforcingHt;
            #endregion
        }

        /// <summary>
        /// Same as the other overload, but measured from the given top height instead of Ht.
        /// </summary>
        public override double GetDepth(double topHeight, double reinforcingHt)
        {
            #region GetDepth
            return topHeight - reinforcingHt;
            #endregion
        }

        /// <summary>
        /// Uses the same formula as GetDepth, so it turns a depth back into a height; for example,
        /// Ht 6.0 and depth 1.8 give 4.2.
        /// </summary>
        public override double GetHeight(double vht)
        {
            #region GetHeight
            //Soil Height Vs Grid Height
            return this.WallStructure.Geometry.Ht - vht;
            #endregion
        }

        /// <summary>
        /// Clears Abort, sets up spacings, then either builds a new layout from the top down or
        /// retests the existing layers. It returns early when a layer test fails, and it throws
        /// when there are no rows or no reinforcing.
        /// </summary>
        public override void SetGeogridLayout()
        {
            #region SetGeogridLayout
            this.Abort = false;
            if (this.WallStructure.WallRows.Count > 0)
            {
                // Every spacing below is measured in multiples of this block height.
                this.BlockHt = Routines.Routines.GetBlockHeight();
            }
            else
            {
                throw new Exception("No Blocks have been selected.");
            }
            // For baskets, an override spacing is rounded to the nearest whole number of blocks;
            // for example, 1.1 with blocks of 0.5 gives 2 × 0.5 = 1.0. Without an override the
            // spacing is one basket.
            if (Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS"))
            {
                // For basket design, ensure that WMaxSpacing is a multiple of basket height
                this.WMaxSpacing = this.WallStructure.Geometry.OverrideSpacing ? Math.Round(this.WallStructure.Geometry.MaxGridSpacing / this.BlockHt, 0) * this.BlockHt : this.BlockHt;
                this.TopSpacing = this.WMaxSpacing;
                // This starts LayerSpacing at the full maximum spacing; TestLayer may reduce it
                // later.
                this.LayerSpacing = (this.WMaxSpacing / this.BlockHt) * this.BlockHt;
            }
            else
            {
                // One grid and block vendor pair always puts the top layer one block down.
                if (GlobalVar.GridVendor == "Tensar" && GlobalVar.BlockVendor.CompanyName == "ReCon")
                {
                    this.TopSpacing = this.BlockHt;
                }
                else
                {
                    // Blocks shorter than Util.ft_mt(1.0) get a two-block top spacing; taller
                    // blocks get one block.
                    if (!Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS") && this.BlockHt < Util.ft_mt(1.0))
                    {
                        this.TopSpacing = 2.0 * this.BlockHt;
                    }
                    else
                    {
                        this.TopSpacing = this.BlockHt;
                    }

                }
                // The divide-then-multiply does not round, so LayerSpacing takes the current
                // WMaxSpacing as it is.
                this.LayerSpacing = (this.WMaxSpacing / this.BlockHt) * this.BlockHt;
            }

            this.Idx = 0;

            // A new layout needs PrimGrid because TestLayer upgrades toward it; a retest needs
            // existing layers.
            if (this.WallStructure.CalcMode == TCalcMode.cmNewCalc)
            {
                if (this.PrimGrid == null)
                {
                    throw new Exception("no primary reinforcing selected");
                }
            }
            else
            {
                if (this.WallStructure.Reinforcing.Count == 0)
                {
                    throw new Exception("no primary reinforcing selected");
                }
            }

            if (this.WallStructure.CalcMode == TCalcMode.cmNewCalc)
            {
                // A new layout discards any earlier layers before SetReinforcingGeogrids adds the
                // first one.
                this.WallStructure.Reinforcing = new List<Reinforcing>();
                _layerTemplate = this.SetReinforcingGeogrids(this.WallStructure);
                //if no secondary or third grid proceed with a single grid design
                if (this.WallStructure.Reinforcing.Count == 0)
                {
                    // This throws when SetReinforcingGeogrids found none of the three grids set.
                    throw new Exception("No reinforcing has been added to the list");
                }
                // set top/base of wall for termination of layers
                // base of wall needs adjustment based on block movement
                
                double z = this.WallStructure.Geometry.TopElevation > 0 ? Util.ConvertUnits_in_ft(this.WallStructure.Geometry.TopElevation - this.WallStructure.Geometry.BaseElevation) : Math.Truncate(this.WallStructure.Geometry.Ht / this.BlockHt) * this.BlockHt;
                // The height z comes from the elevation difference when TopElevation is set,
                // otherwise from Ht truncated to whole blocks; for example, Ht 3.7 with blocks of
                // 0.2 gives 3.6. fX, the top layer's height, is then chosen per vendor.
                double fX;
                if (GlobalVar.BlockVendor.CompanyName == "LockLoad")
                {
                    // For this vendor, the height is rounded to whole blocks and then set half a
                    // block lower; for example, z 3.6, TopSpacing 0.4 and block 0.2 give 16 × 0.2
                    // − 0.1 = 3.1.
                    fX = Math.Round((z - this.TopSpacing) / this.BlockHt, 0) * this.BlockHt - this.BlockHt / 2.0;
                }
                else if (GlobalVar.BlocksAvailable[0].Vendor.CompanyName == "Redi-Rock PC")
                {
                    // For this vendor the top layer sits at z, unless z is within Util.ft_mt(1.0)
                    // of Ht, in which case it drops one block.
                    fX = (z <= this.WallStructure.Geometry.Ht - Util.ft_mt(1.0)) ? z : z - this.BlockHt;
                }
                else
                {
                    fX = z - this.TopSpacing;
                }

                if (new string(GlobalVar.BlockVendor.CompanyName.Take(5).ToArray()) == "ReCon" && GlobalVar.GridVendor.Length>7 && GlobalVar.GridVendor.Substring(7,1)=="R")
                {
                    // This block and grid vendor combination lowers the top layer by another half
                    // block.
                    fX -= this.BlockHt / 2.0;
                }
                // adjust top grid position so that an integer number of layers is used
                if (this.WallStructure.Geometry.TopElevation > 0)
                {
                    // The top layer is aligned to a grid of WMaxSpacing steps from the first
                    // wall's ReferenceElevation, so layers line up across walls. For example, with
                    // reference 0, base 10, fX 3.55, spacing 0.6 and block 0.2, the elevation is
                    // 13.55 and rounds to step 23, which is 13.8, giving an offset of 3.8. That is
                    // more than a block above 3.55, so fX becomes 3.2. Convert.ToInt16 throws an
                    // OverflowException when the step count is outside the short range.
                    if (GlobalVar.Project.WallData.Count > 0)
                    {
                        double fxElevation = fX + Util.ConvertUnits_in_ft(this.WallStructure.Geometry.BaseElevation);
                        double fx1 = fxElevation - Util.ConvertUnits_in_ft(GlobalVar.Project.WallData[0].ReferenceElevation);
                        short fintOddLayerSpacing = Convert.ToInt16(Math.Round(fx1 / this.WMaxSpacing, 0));
                        double fxOddOffset = Util.ConvertUnits_in_ft(GlobalVar.Project.WallData[0].ReferenceElevation) + fintOddLayerSpacing * this.WMaxSpacing - Util.ConvertUnits_in_ft(this.WallStructure.Geometry.BaseElevation);
                        if (fxOddOffset - fX - this.BlockHt > 0.001)
                        {
                            fX = fxOddOffset - this.WMaxSpacing;
                        }
                        else fX = fxOddOffset;
                    }
                }

                // The X offset follows the facing angle Alpha: fX times tan(Alpha − π/2).
                this.WallStructure.Reinforcing[0].Origin = new PointF((float)(fX * Math.Tan(this.WallStructure.Geometry.Alpha - Math.PI / 2.0)), (float)fX);
                this.WallStructure.Reinforcing[0].Lngth = this.WallStructure.ResultData.FreinLength;

                // Reactions are worked out for the top layer before its test; later layers use
                // CalcGeometry instead.
                this.CalcReactions(this.WallStructure.Reinforcing[0].Origin.Y, this.WallStructure.Reinforcing[0].Lngth);
                // LayerDepth must be set before TestLayer, because SetVerticalSection reads it.
                this.LayerDepth = this.GetDepth(this.WallStructure.Reinforcing[0].Origin.Y);

                // A false result means the layer test aborted, so the layout stops with the layers
                // placed so far.
                if (!this.TestLayer())
                    return;
                // transfer temp properties to properties for record at row 0
                this.LayerDepth += this.LayerSpacing;
                // The loop adds layers one LayerSpacing deeper each time until the next one would
                // be within 0.1 of the base, using whatever spacing TestLayer left.
                while (((this.WallStructure.Geometry.Ht - this.LayerDepth) > 0.1) && !this.Abort)
                {
                    this.Idx++;
                    // Each new layer copies _layerTemplate, which may have been upgraded by the
                    // last test, so later layers start from the strongest grid used so far.
                    this.WallStructure.Reinforcing.Add(new Reinforcing(_layerTemplate));
                    // Each layer is placed at its height on the facing line, using the same
                    // tan(Alpha − π/2) offset as the top layer.
                    this.WallStructure.Reinforcing[Idx].Lngth = this.WallStructure.ResultData.FreinLength;
                    this.WallStructure.Reinforcing[Idx].Origin = new PointF((float)((this.WallStructure.Geometry.Ht - this.LayerDepth) * Math.Tan(this.WallStructure.Geometry.Alpha - Math.PI / 2.0)), (float)(this.WallStructure.Geometry.Ht - this.LayerDepth));
                    this.WallStructure.Reinforcing[Idx].Intermediate = false;
                    this.WallStructure.Reinforcing[Idx].IsOnBlockLayer = true;
                    // CalcGeometry must run before TestLayer so the geometry matches this depth.
                    this.CalcGeometry(this.LayerDepth, this.WallStructure.Reinforcing[Idx].Lngth);
                    if (!this.TestLayer())
                        return;
                    // This uses the spacing after TestLayer, which may have been cut while testing
                    // this layer.
                    this.LayerDepth += this.LayerSpacing;
                    if (this.LayerDepth < this.WallStructure.Geometry.Ht)
                    {
                        if (Math.Abs(this.WallStructure.Geometry.Ht - this.LayerDepth) > 0.1)
                        {
                            if ((Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS") || GlobalVar.BlocksAvailable[0].Vendor.CompanyName == "Redi-Rock PC") && Math.Abs(this.WallStructure.Geometry.Ht - this.LayerDepth) < 0.1)
                            {                              
                                this.Idx++;
                                this.WallStructure.Reinforcing.Add(new Reinforcing(_layerTemplate));
                                this.WallStructure.Reinforcing[Idx].Lngth = this.WallStructure.ResultData.FreinLength;
                                this.WallStructure.Reinforcing[Idx].Origin = new PointF(0.0f, 0.0f);
                                this.WallStructure.Reinforcing[Idx].Rc = this.WallStructure.Geometry.Rc;
                                this.WallStructure.Reinforcing[Idx].Intermediate = false;
                                this.WallStructure.Reinforcing[Idx].IsOnBlockLayer = true;
                                this.CalcGeometry(this.LayerDepth, this.WallStructure.Reinforcing[Idx].Lngth);
                                if (!this.TestLayer())
                                    return;
                            }
                        }
                    }
                }
                {
                    // dYa is the largest gap the code allows between the lowest layer and the base
                    // before it moves the last added layer to one block height.
                    double dYa;
                    if ((GlobalVar.BlocksAvailable[0].Vendor.CompanyName == "Redi-Rock PC") || Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS"))
                    {
                        // For wall, the top grid is place at Block height for design(not placement)
                        dYa = 0.0;
                    }
                    else
                    {
                        //limit top grid spacing to 2 * blockHt but do not let it exceed 32 in
                        dYa = Math.Min(2.0 * this.BlockHt, Util.ConvertUnits_in_ft(32.0));
                    }

                    // An extra bottom layer is considered when, for the two special facings, the
                    // layout ended at the base, or when the lowest layer sits more than dYa + 0.1
                    // below Ht.
                    if ((((GlobalVar.BlocksAvailable[0].Vendor.CompanyName == "Redi-Rock PC") || Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS")) && Math.Abs(this.WallStructure.Geometry.Ht - this.LayerDepth) < 0.1) || (this.WallStructure.Geometry.Ht - this.WallStructure.Reinforcing[this.WallStructure.Reinforcing.Count - 1].Origin.Y - dYa > 0.1))
                    {
                        // When the lowest layer is more than dYa + 0.1 above the base, other
                        // facings get the extra layer at one block height.
                        if (this.WallStructure.Reinforcing[this.WallStructure.Reinforcing.Count - 1].Origin.Y - dYa > 0.1)
                        {
                            if (!(Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS")) && !(GlobalVar.BlocksAvailable[0].Vendor.CompanyName == "Redi-Rock PC"))
                                this.LayerDepth = this.WallStructure.Geometry.Ht - this.BlockHt;
                        }
                        // The extra layer is added when some height is left above the base, and
                        // always for the two special facings.
                        if (Routines.Routines.GT(this.WallStructure.Geometry.Ht - this.LayerDepth, 0.0) || Routines.Routines.CheckName(GlobalVar.BlocksAvailable[0].Vendor.CompanyName, "Redi-Rock PC") || Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS"))
                        {
                            this.Idx++;
                            // The extra layer is built from the layer above it, not from
                            // _layerTemplate.
                            this.WallStructure.Reinforcing.Add(new Reinforcing(this.WallStructure.Reinforcing[this.Idx - 1]));
                            this.WallStructure.Reinforcing[Idx].Intermediate = false;
                            this.WallStructure.Reinforcing[Idx].IsOnBlockLayer = true;
                            // Its X offset uses Batter + Tilt over one block height, not the Alpha
                            // line used for the other layers.
                            this.WallStructure.Reinforcing[Idx].Origin = new PointF((float)(Math.Tan(this.WallStructure.Geometry.Batter + this.WallStructure.Geometry.Tilt) * this.BlockHt), (float)(this.WallStructure.Geometry.Ht - this.LayerDepth));
                            this.WallStructure.Reinforcing[Idx].Lngth = this.WallStructure.ResultData.FreinLength;
                            // top grid on rr wall gets Rc/2 rather than Rc
                            this.WallStructure.Reinforcing[Idx].Rc = ((GlobalVar.BlocksAvailable[0].Vendor.CompanyName == "Redi-Rock PC") && this.WallStructure.Geometry.Rc < 1.0) ? this.WallStructure.Geometry.Rc / 2.0 : this.WallStructure.Geometry.Rc;
                            // The return value is not checked; an abort here only leaves Abort
                            // set.
                            this.TestLayer();

                        }
                    }
                }

                // determine reduced spacing for capping
                if (this.WallStructure.Geometry.TopElevation != 0.0 && this.WallStructure.Geometry.BaseElevation != 0.0)
                {
                    // Cap spacing is only adjusted when both elevations are set and the facing is
                    // not baskets.
                    if (!Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS"))
                    {
                        if (GlobalVar.BlocksAvailable[0].Vendor.CompanyName != "Redi-Rock PC")
                        {
                            // capht is found as the largest cap height, but nothing after this
                            // loop reads it.
                            List<double> caphts = this.GetCapHt();
                            double capht = 0.0;
                            foreach (double ch in caphts)
                            {
                                if (ch > capht) capht = ch;
                            }
                            // The adjustment only goes ahead when the top layer is within 0.1 of
                            // one block below the top elevation; otherwise the method returns
                            // here.
                            if (!(Math.Abs(Util.ConvertUnits_in_ft(this.WallStructure.Geometry.TopElevation - this.WallStructure.Geometry.BaseElevation) - this.WallStructure.Reinforcing[0].Origin.Y - this.BlockHt) < 0.1))
                            {
                                return;
                            }
                        }
                        if (GlobalVar.BlocksAvailable[0].Vendor.CompanyName != "Redi-Rock PC")
                            if (this.WallStructure.Reinforcing.Count > 1)
                            {
                                // When the second layer is more than a block below the top layer,
                                // the top layer drops one block to sit under the cap. It is not
                                // retested after the move.
                                if (this.WallStructure.Reinforcing[1].Origin.Y < (float)(this.WallStructure.Reinforcing[0].Origin.Y - this.BlockHt))
                                {
                                    this.WallStructure.Reinforcing[0].Origin = new PointF(this.WallStructure.Reinforcing[0].Origin.X, (float)(this.WallStructure.Reinforcing[0].Origin.Y - this.BlockHt));
                                }
                            }
                    }
                }
            }
            else
            {
                //retain same reinforcing layout
                this.Idx = 0;
                // Each existing layer is retested in order at its own depth. Once one aborts, the
                // later calls return false without doing anything.
                for (; this.Idx < this.WallStructure.Reinforcing.Count; this.Idx++)
                {
                    this.LayerDepth = this.GetDepth(this.WallStructure.Reinforcing[this.Idx].Origin.Y);
                    this.TestLayer();
                }
            }

            #endregion
        }

        /// <summary>
        /// Adds to the list the first grid set among third, secondary and primary, with
        /// IsOnBlockLayer set, and returns that grid's own object for use as the layer template.
        /// </summary>
        public override Reinforcing SetReinforcingGeogrids(WallStructure wallStructure)
        {
            // This stays null, and nothing is added, when none of the three grids is set;
            // SetGeogridLayout then throws.
            Reinforcing firstGrid=null;
            if (ThirdGrid != null)
            {
                // The wall's Rc is written onto the shared grid object itself, so the template
                // returned below carries it too.
                this.ThirdGrid.Rc = wallStructure.Geometry.Rc;
                wallStructure.Reinforcing.Add(new Reinforcing(ThirdGrid));
                wallStructure.Reinforcing[wallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
                firstGrid = ThirdGrid;
            }
            else if (SecGrid != null)
            {
                this.SecGrid.Rc = wallStructure.Geometry.Rc;
                wallStructure.Reinforcing.Add(new Reinforcing(SecGrid));
                wallStructure.Reinforcing[wallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
                firstGrid = SecGrid;
            }
            else if (PrimGrid != null)
            {
                this.PrimGrid.Rc = wallStructure.Geometry.Rc;
                wallStructure.Reinforcing.Add(new Reinforcing(PrimGrid));
                wallStructure.Reinforcing[wallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
                firstGrid = PrimGrid;
            }
            // The caller gets the grid object itself, not the new Reinforcing that was added to
            // the list.
            return firstGrid;
        }
    }
}
