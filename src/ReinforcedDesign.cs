/*
 * Works out the design for one reinforcing layer of a wall section, chosen by Idx in
 * Section.WallStructure.Reinforcing, and writes the results back into that layer's record and into
 * Design, TsDesign and Ta. TestLayer first calls SetVerticalSection and
 * SetVerticalSectionIntermediate, which set the layer's tributary band from midpoints between
 * neighbouring layers. It then adds water pressure, scales the computed pressures to per-grid
 * forces, sums the weight of the rows it selects for the connection check, and derives allowable
 * and design tensions. In new-calculation mode it may shrink LayerSpacing, or swap in the next
 * grid of the chain and repeat. Callers set Idx, LayerSpacing, LayerDepth, BlockHt and the grid
 * fields before calling it.
 */
using System;
using System.Windows.Forms;
using R = CydaZo.Routines.Routines;

namespace CydaZo
{
    public partial class ReinforcedDesign : GravityDesign
    {
        #region instance fields

        /// <summary>
        /// Grid candidates that GetNextGrid hands out, each one step nearer the primary grid.
        /// </summary>
        public Reinforcing PrimGrid;
        public Reinforcing SecGrid;
		public Reinforcing ThirdGrid;
		public Reinforcing ForthGrid;
        /// <summary>
        /// Index of the layer under design; every method here reads
        /// Section.WallStructure.Reinforcing[Idx].
        /// </summary>
        public int Idx;
        /// <summary>
        /// Depth used for the band just above a base layer (through GetHeight) and as VertBottom
        /// when base friction applies.
        /// </summary>
        public double LayerDepth;
        /// <summary>
        /// Static design tension from the last TestLayer pass: the smaller of Ta and Conn /
        /// ConnPeak.
        /// </summary>
        public double Design;
        /// <summary>
        /// Seismic design tension from the last TestLayer pass.
        /// </summary>
        public double TsDesign;
        /// <summary>
        /// Copy of the layer's TAllow from the last pass.
        /// </summary>
        public double Ta;
        /// <summary>
        /// Spacing that bounds the bottom band of the lowest layer; TestLayer lowers it by BlockHt
        /// when a primary grid fails the tension check.
        /// </summary>
        public double LayerSpacing;
        /// <summary>
        /// Step by which LayerSpacing shrinks, and its lower limit.
        /// </summary>
        public double BlockHt;
        /// <summary>
        /// Once true, TestLayer skips its loop and returns false on this and every later call until
        /// it is cleared.
        /// </summary>
        public bool Abort = false;

        #endregion instance fields

        #region instance methods

        #region private

        /// <summary>
        /// Holds the grid copy put in place by the last swap in TestLayer.
        /// </summary>
        private Reinforcing currentGrid;

        #endregion private

        #region protected

        /// <summary>
        /// Sets the grid's design value by analysing the reinforcing at a particular layer in the wall.
        /// </summary>
        /// <returns>
        /// False if no suitable grid could be found.  The thrown exception contains
        /// the reason for the failure to find suitable grids.
        /// </returns>
        public virtual bool TestLayer()
        {
            // The loop repeats only after a weaker grid has been replaced by the next one; every
            // other path returns or throws.
            while (!Abort)
            {
                // Band limits must be set first, because VertSection, VertSectionInterm and the
                // two centres feed all later steps.
                SetVerticalSection();
                SetVerticalSectionIntermediate();

                double waterPressure = 0.0;

                //analyse for water if required
                if (Section.WallStructure.Geometry.Water)
                {
                    // Water only loads layers whose origin is below the back water elevation;
                    // otherwise Tmax_Water is zeroed.
                    if (Section.WallStructure.Reinforcing[Idx].Origin.Y < Section.WallStructure.GeoPts.W_ElevBack.Y)
                    {
                        //reinforcing below pore pressure level
                        if (Section.WallStructure.GeoPts.W_ElevBack.Y > Section.WallStructure.GeoPts.W_ElevFront.Y)
                        {
                            // The head is the back-to-front water difference, reduced by the
                            // origin elevation when the front level is below the layer. Example:
                            // back 3.0, front 1.0, origin 1.5 gives (3.0 − 1.0 − 1.5) × GammaWater
                            // = 0.5 × GammaWater.
                            if (Section.WallStructure.GeoPts.W_ElevFront.Y < Section.WallStructure.Reinforcing[Idx].Origin.Y)
                            {
                                waterPressure =
                                    (Section.WallStructure.GeoPts.W_ElevBack.Y - Section.WallStructure.GeoPts.W_ElevFront.Y -
                                     Section.WallStructure.Reinforcing[Idx].Origin.Y) * GlobalVar.GammaWater;
                            }
                            else
                            {
                                // Layer at or below the front level, so the full difference
                                // applies: back 3.0, front 1.0 gives 2.0 × GammaWater. If the back
                                // level is not above the front, waterPressure stays 0.
                                waterPressure = (Section.WallStructure.GeoPts.W_ElevBack.Y - Section.WallStructure.GeoPts.W_ElevFront.Y) *
                                                GlobalVar.GammaWater;
                            }
                        }

                        // Turns the head into a force per grid the same way as the Tmax terms
                        // below: times the band height, over Rc.
                        Section.WallStructure.Reinforcing[Idx].Tmax_Water = waterPressure *
                                                                     Section.WallStructure.Reinforcing[Idx].VertSection /
                                                                     Section.WallStructure.Reinforcing[Idx].Rc;
                    }
                    else
                    {
                        //reinforcing is above pore pressure level
                        Section.WallStructure.Reinforcing[Idx].Tmax_Water = 0.0;
                    }
                }

                //calculates major design stuff
                CalcReactions(Section.WallStructure.Reinforcing[Idx].VertCenter, Section.WallStructure.Reinforcing[0].Lngth);

                // Static call at the main band centre; it supplies the Tmax terms that the next
                // lines adjust.
                CalcGridPressure(Section.WallStructure.Reinforcing[Idx].VertCenter, false, Section.WallStructure.Reinforcing[Idx]);

                // Water is added before Tmax is scaled, so it is scaled with the rest; Srt_po gets
                // the same pressure without scaling.
                Section.WallStructure.Reinforcing[Idx].Tmax += waterPressure;

                Section.WallStructure.Reinforcing[Idx].Srt_po += waterPressure;

                // Converts pressures to force per grid: value × band height / Rc. Example: Tmax
                // 10, VertSection 0.6, Rc 1.0 gives 6.0. Rc of zero gives infinity or NaN, not an
                // exception. Each term is multiplied in place, so its value before this block must
                // be a pressure.
                Section.WallStructure.Reinforcing[Idx].Tmax *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                        Section.WallStructure.Reinforcing[Idx].Rc;

                // Terms named with Cn use the intermediate band height VertSectionInterm; the
                // others use VertSection.
                Section.WallStructure.Reinforcing[Idx].Tmax_cn *= Section.WallStructure.Reinforcing[Idx].VertSectionInterm /
                                                          Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_po *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                          Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_Pa *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                          Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_Paw1 *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                          Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_Paw2 *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                          Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_Paw3 *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                          Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_Pasll *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                           Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].TmaxCn_Pqll *= Section.WallStructure.Reinforcing[Idx].VertSectionInterm /
                                                             Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_Pasll2 *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                           Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].TmaxCn_Pqll2 *= Section.WallStructure.Reinforcing[Idx].VertSectionInterm /
                                                             Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_Pasdl *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                           Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].TmaxCn_Pqdl *= Section.WallStructure.Reinforcing[Idx].VertSectionInterm /
                                                             Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_Pqdl2 *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                           Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].TmaxCn_Pqdl2 *= Section.WallStructure.Reinforcing[Idx].VertSectionInterm /
                                                             Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_PasUnformdl *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                                  Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].TmaxCn_PqUnformdl *= Section.WallStructure.Reinforcing[Idx].VertSectionInterm /
                                                                    Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].Tmax_PaC *= Section.WallStructure.Reinforcing[Idx].VertSection /
                                                            Section.WallStructure.Reinforcing[Idx].Rc;

                Section.WallStructure.Reinforcing[Idx].TmaxCn_PaC *= Section.WallStructure.Reinforcing[Idx].VertSectionInterm /
                                                              Section.WallStructure.Reinforcing[Idx].Rc;

                // The seismic calls run after the scaling block, so nothing they write is
                // multiplied by band height / Rc here; Srs_po then takes the current Tmax_po.
                if (Section.WallStructure.Seismic.SeismicOn)
                {
                    CalcGridPressure(Section.WallStructure.Reinforcing[Idx].VertCenter, true, Section.WallStructure.Reinforcing[Idx]);
                    CalcGridPressure(Section.WallStructure.Reinforcing[Idx].VertCenterInterm, true, Section.WallStructure.Reinforcing[Idx]);
                    Section.WallStructure.Reinforcing[Idx].Srs_po = Section.WallStructure.Reinforcing[Idx].Tmax_po;
                }

                Section.WallStructure.Reinforcing[Idx].Ka = Section.WallStructure.InternalEP.FKa;
                // Net lateral force over the band: (FPa − FPaC) × VertSection, floored at zero
                // when FPaC is larger.
                Section.WallStructure.Reinforcing[Idx].Pa = (Section.WallStructure.InternalEP.FPa - Section.WallStructure.InternalEP.FPaC) *
                                                    Section.WallStructure.Reinforcing[Idx].VertSection;
                if (Section.WallStructure.Reinforcing[Idx].Pa < 0)
                    Section.WallStructure.Reinforcing[Idx].Pa = 0;

                var weight = 0.0;
                double blockWeight = 0.0, gravelWeight = 0.0;
                double hingeHt, designHt;

                // Adds up row weights from the top row down, stopping at the first row whose depth
                // exceeds the layer's depth, so WallRows must be ordered by increasing depth.
                foreach (Row row in Section.WallStructure.WallRows)
                {
                    double bot;
                    // Row depth is Ht − block origin Y, rounded to two places. When the vendor
                    // name check passes and that depth equals one block height, a second block
                    // height is added, which excludes that row unless the layer is at least two
                    // blocks deep.
                    if (R.CheckName(GlobalVar.BlocksAvailable[0].Vendor.CompanyName, 2, "PC") && Math.Round(Section.WallStructure.Geometry.Ht - row.Blocks[0].BlockOrigin.Y, 2) == row.Blocks[0].Height_M)
                        bot = Math.Round(Section.WallStructure.Geometry.Ht - row.Blocks[0].BlockOrigin.Y, 2) + row.Blocks[0].Height_M;
                    else
                        bot = Math.Round(Section.WallStructure.Geometry.Ht - row.Blocks[0].BlockOrigin.Y, 2);
                    // Layer depth, rounded the same way. Example: Ht 3.0, origin 1.8 gives 1.2; a
                    // row with origin 2.4 (depth 0.6) counts, a row with origin 1.2 (depth 1.8)
                    // ends the loop.
                    double top = Math.Round(Section.WallStructure.Geometry.Ht - Section.WallStructure.Reinforcing[Idx].Origin.Y, 2);
                    if (R.LTE(bot, top))
                    {
                        //this block is under the reinforcing
                        if (Section.WallStructure.Geometry.Water)
                        {
                            // Rows designed by unit mass count concrete and granular volumes
                            // separately; other rows use height × length times a single unit
                            // weight.
                            if (row.DesignedByUnitMass)
                            {
                                // With water present the row uses buoyant unit weights from the
                                // Routines helpers instead of the row's own densities.
                                blockWeight += row.Concrete_Vol * R.GetBlockBouyantWeight(Section.WallStructure, row);
                                gravelWeight += row.Granular_V * R.GetGravelBouyantWeight(Section.WallStructure, row);
                            }
                            else
                            {
                                blockWeight += row.Height_M * row.Length * R.GetBlockBouyantWeight(Section.WallStructure, row);
                            }
                        }
                        else if (row.DesignedByUnitMass)
                        {
                            blockWeight += row.Concrete_Vol * row.Concrete_Density;
                            gravelWeight += row.Granular_V * row.Granular_M;
                        }
                        else
                        {
                            blockWeight += row.Height_M * row.Length * row.Density_M;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // The hinge height is computed here but is not used further in this method.
                hingeHt = GetHingeHeight(R.GetBlockHeight(), R.GetBlockDepth());
                // designHt drives the boulder and basket weights, which ignore the row sum
                // entirely.
                designHt = Section.WallStructure.Geometry.DesignHt;

                //Boulders weight is unique
                if (R.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BOULDER"))
                {
                    // Boulder walls use designHt times a fixed unit weight and a fixed width, both
                    // converted through Util.
                    weight = designHt * Util.pcf_kNm3(120.0) * Util.ft_mt(2.0);
                }
                //Baskets weight is unique but also not on an area basis
                else if (R.ReturnValueBaskets() || R.ReturnValueGeoWeb())
                {
                    // Baskets and GeoWeb use designHt × internal soil Gamma × block depth.
                    weight = designHt * Section.WallStructure.InternalSoil.Gamma * R.GetBlockDepth();
                }
                else
                {
                    weight = blockWeight + gravelWeight;
                }

                // A basket layer without a connection record is accepted here without any strength
                // or connection check.
                if (R.ReturnValueBaskets() && Section.WallStructure.Reinforcing[Idx].ConnRec == null)
                    return true;

                //basket designer has no grid records
                if (!R.ReturnValueBaskets() && Section.WallStructure.Reinforcing[Idx].ConnRec == null)
                {
                    // Outside the basket case a missing connection record stops the whole layout
                    // with an exception.
                    throw new System.Exception("Grid record not found, terminating layout");
                }

                // Connection capacity is looked up from the summed normal weight, which is also
                // stored as Normal.
                Section.WallStructure.Reinforcing[Idx].Conn = GetConnection(weight);
                Section.WallStructure.Reinforcing[Idx].Normal = weight;

                if (Section.WallStructure.Seismic.SeismicOn)
                {
                    Section.WallStructure.Reinforcing[Idx].SConn = Section.WallStructure.Reinforcing[Idx].Conn;
                }

                // Allowable tension = Ltds / Uncertainty; for example Ltds 30 with Uncertainty 1.5
                // gives 20.
                Section.WallStructure.Reinforcing[Idx].TAllow = Section.WallStructure.Reinforcing[Idx].Ltds / Section.WallStructure.IFoS.Uncertainty;

                if (Section.WallStructure.Seismic.SeismicOn)
                {
                    // Equals Ltds × RFcr / seismic Uncertainty, since the static Uncertainty
                    // cancels; Ltds 30, RFcr 2, seismic Uncertainty 1.2 gives 50.
                    Section.WallStructure.Reinforcing[Idx].STAllow = Section.WallStructure.Reinforcing[Idx].TAllow *
                                                Section.WallStructure.Reinforcing[Idx].RFcr * Section.WallStructure.IFoS.Uncertainty /
                                                Section.WallStructure.seisIFoS.Uncertainty;
                    Section.WallStructure.Reinforcing[Idx].Tult_tn = Section.WallStructure.Reinforcing[Idx].Srs_cn + Section.WallStructure.Reinforcing[Idx].Srt_cn;
                }

                // A non-positive or huge TAllow shows a message, sets Abort and returns false,
                // which also blocks later calls.
                if (Section.WallStructure.Reinforcing[Idx].TAllow <= 0)
                {
                    MessageBox.Show("error: Ta = 0");
                    Abort = true;
                    return false;
                }
                if (Section.WallStructure.Reinforcing[Idx].TAllow > Math.Pow(10, 10))
                {
                    MessageBox.Show("error: Ta is infinite");
                    Abort = true;
                    return false;
                }

                //Static
                Ta = Section.WallStructure.Reinforcing[Idx].TAllow;

                // Design is the smaller of Ta and Conn / ConnPeak: Ta 20, Conn 45, ConnPeak 1.5
                // gives min(20, 30) = 20.
                if (Ta < Section.WallStructure.Reinforcing[Idx].Conn / Section.WallStructure.IFoS.ConnPeak)
                {
                    Design = Ta;
                }
                else
                {
                    Design = Section.WallStructure.Reinforcing[Idx].Conn / Section.WallStructure.IFoS.ConnPeak;
                }

                //Seismic

                if (Ta * Section.WallStructure.IFoS.Uncertainty / Section.WallStructure.seisIFoS.Uncertainty < Section.WallStructure.Reinforcing[Idx].Conn *
                    Section.WallStructure.IFoS.ConnPeak / Section.WallStructure.seisIFoS.ConnPeak)
                {
                    // TsDesign is the smaller of Ta × static Uncertainty / seismic Uncertainty and
                    // Conn × static ConnPeak / seismic ConnPeak.
                    TsDesign = Ta * Section.WallStructure.IFoS.Uncertainty / Section.WallStructure.seisIFoS.Uncertainty;
                }
                else
                {
                    TsDesign = Section.WallStructure.Reinforcing[Idx].Conn * Section.WallStructure.IFoS.ConnPeak / Section.WallStructure.seisIFoS.ConnPeak;
                }
                //after all calcs are performed and if mode is new calc, then test
                if (Section.WallStructure.CalcMode == TCalcMode.cmNewCalc)
                {
                    // A passing tension check ends the call; only a failed check goes on to change
                    // spacing or grid.
                    if (TensionOk(Section.WallStructure.Reinforcing[Idx].Tmax))
                    {
                        return true;
                    }

                    // A failing primary grid cannot be upgraded, so the spacing is tightened
                    // instead. The call still returns true, so the caller has to compare
                    // LayerSpacing to see that it changed.
                    if (Section.WallStructure.Reinforcing[Idx].Reintype == TReinTypes.rfprimary)
                    {
                        // With fixed spacing a primary layer that fails the check is returned as
                        // true and left unchanged.
                        if (GlobalVar.Preferences.FixedReinforcingSpacing) return true;

                        if (R.ReturnValueBaskets() && R.LTE(LayerSpacing, 0))
                        {
							// A basket layer with no positive spacing gets half a block height.
							LayerSpacing = BlockHt / 2f;
							return true;
                        }
                        // Lowers spacing by one block, floored at one block: 0.6 with BlockHt 0.2
                        // becomes 0.4, and 0.3 becomes 0.2.
                        LayerSpacing -= BlockHt;
                        if (R.LT(LayerSpacing, BlockHt))
                            LayerSpacing = BlockHt;
                        return true;
                    }
					else
					{
						// A weaker grid is replaced by a copy of the next one in the chain, placed
						// at the same origin and length, and the loop recomputes the layer with
						// it.
						Reinforcing nextGrid = GetNextGrid(Section.WallStructure.Reinforcing[Idx]);
						if (nextGrid != null)
						{
							nextGrid = new Reinforcing(nextGrid);
							nextGrid.Origin = Section.WallStructure.Reinforcing[Idx].Origin;
							nextGrid.Lngth = Section.WallStructure.Reinforcing[Idx].Lngth;
							Section.WallStructure.Reinforcing[Idx] = nextGrid;
							currentGrid = nextGrid;
							currentGrid.Intermediate = false;
							currentGrid.IsOnBlockLayer = true;
						}
						else if (Section.WallStructure.Reinforcing[Idx].Reintype == TReinTypes.rfprimary)
						{
							throw new Exception("no stronger grid available");
						}
					}
				}
				else
				{
					// Other calculation modes keep the computed values and skip the tension check.
					return true;
				}
			}

			// Reached only when Abort was already true on entry, since every abort inside the loop
			// returns directly.
			return false;
		}

		/// <summary>
		/// Maps each grid type one step toward the primary grid: fifth to ForthGrid, forth to
		/// ThirdGrid, third to SecGrid, secondary and any other type to PrimGrid.
		/// </summary>
		public virtual Reinforcing GetNextGrid(Reinforcing renRecord)
		{
			if (renRecord.Reintype == TReinTypes.rffifth)
			{
				return ForthGrid;
			}
			else if (renRecord.Reintype == TReinTypes.rfforth)
			{
				return ThirdGrid;
			}
			else if (renRecord.Reintype == TReinTypes.rfthird)
			{
				return SecGrid;
			}
			else if (renRecord.Reintype == TReinTypes.rfsecondary)
			{
				return PrimGrid;
			}
			else return PrimGrid;
		}

		/// <summary>
		/// Sets the main band of layer Idx. Its top and bottom are midpoints to the nearest
		/// non-intermediate layers above and below. VertTop and VertBottom store depths (Ht minus
		/// elevation), while VertSection and VertCenter use elevations.
		/// </summary>
		public virtual void SetVerticalSection()
		{
			double reinforcingTop;
			double reinforcingBottom = 0;
			bool hasBaseLayer = false;
			double refTop = 0;
			double refBot = 0;
			// A base layer exists when the last layer sits less than 0.1 ft, converted to metres,
			// above elevation zero.
			if (Section.WallStructure.Reinforcing[checked(Section.WallStructure.Reinforcing.Count - 1)].Origin.Y < Util.ft_mt(0.1))
			{
				hasBaseLayer = true;
			}

			if (Idx == 0)
			{
				// The top layer's band reaches up to the top of grade.
				reinforcingTop = Section.WallStructure.GeoPts.GradeTop.Y;
			}
			else
			{
				// Example with elevations 2.4, 1.8, 1.2 and Idx 1: top (1.8 + 2.4) / 2 = 2.1,
				// bottom (1.8 + 1.2) / 2 = 1.5, VertSection 0.6, VertCenter 1.8.
				refTop = GetUpperReinforcingY(Idx, Section.WallStructure);
				reinforcingTop = (Section.WallStructure.Reinforcing[Idx].Origin.Y + refTop) / 2;
			}

			refBot = GetLowerReinforcingY(Idx, Section.WallStructure);

			// For the last layer the bottom is half a spacing below it, but only if the origin is
			// at least one spacing high; otherwise it stays 0.
			if (Idx < checked(Section.WallStructure.Reinforcing.Count - 1))
				reinforcingBottom = (Section.WallStructure.Reinforcing[Idx].Origin.Y + refBot) / 2;
			else if (LayerSpacing > 0 && Section.WallStructure.Reinforcing[Idx].Origin.Y >= LayerSpacing)
				reinforcingBottom = Section.WallStructure.Reinforcing[Idx].Origin.Y - LayerSpacing / 2;
			// Any layer whose origin is at or below LayerSpacing gets its band taken down to
			// elevation 0, even when a layer lies below it.
			if (R.LTE(Section.WallStructure.Reinforcing[Idx].Origin.Y, LayerSpacing))
			{
				reinforcingBottom = 0;
			}

			//bottom layer is special case
			if (hasBaseLayer)
			{
				// With a base layer, the layer just above it ends at GetHeight(LayerDepth) / 2 =
				// (Ht − LayerDepth) / 2, and the base layer ends at 0. Every other layer is set
				// back to the plain midpoint, overriding the spacing rule above.
				if (Idx == checked(Section.WallStructure.Reinforcing.Count - 2))
				{
					reinforcingBottom = GetHeight(LayerDepth) / 2;
				}
				else if (Idx == checked(Section.WallStructure.Reinforcing.Count - 1))
				{
					reinforcingBottom = 0;
				}
				else
				{
					reinforcingBottom = (Section.WallStructure.Reinforcing[Idx].Origin.Y + refBot) / 2;
				}
			}

			if (reinforcingBottom < 0)
			{
				reinforcingBottom = 0;
			}

			// A band reaching the bottom is handled separately: with base friction, VertBottom
			// holds LayerDepth and the band bottom becomes half the origin elevation, so origin
			// 0.4 gives a bottom of 0.2.
			if (reinforcingBottom == 0)
			{
				if (GlobalVar.BaseFriction)
				{
					Section.WallStructure.Reinforcing[Idx].VertTop = Section.WallStructure.Geometry.Ht - reinforcingTop;
					Section.WallStructure.Reinforcing[Idx].VertBottom = LayerDepth;
					reinforcingBottom = Section.WallStructure.Reinforcing[Idx].Origin.Y / 2f;
					Section.WallStructure.Reinforcing[Idx].VertSection = reinforcingTop - reinforcingBottom;
					Section.WallStructure.Reinforcing[Idx].VertCenter = (reinforcingTop + reinforcingBottom) / 2;
				}
				else
				{
					Section.WallStructure.Reinforcing[Idx].VertTop = Section.WallStructure.Geometry.Ht - reinforcingTop;
					Section.WallStructure.Reinforcing[Idx].VertBottom = Section.WallStructure.Geometry.Ht - reinforcingBottom;
					Section.WallStructure.Reinforcing[Idx].VertSection = reinforcingTop - reinforcingBottom;
					Section.WallStructure.Reinforcing[Idx].VertCenter = (reinforcingTop + reinforcingBottom) / 2;
				}
			}
			else
			{
				Section.WallStructure.Reinforcing[Idx].VertTop = Section.WallStructure.Geometry.Ht - reinforcingTop;
				Section.WallStructure.Reinforcing[Idx].VertBottom = Section.WallStructure.Geometry.Ht - reinforcingBottom;
				Section.WallStructure.Reinforcing[Idx].VertSection = reinforcingTop - reinforcingBottom;
				Section.WallStructure.Reinforcing[Idx].VertCenter = (reinforcingTop + reinforcingBottom) / 2;
			}
		}

		/// <summary>
		/// Same procedure as SetVerticalSection for the Interm fields, but it uses the immediate
		/// neighbours whether or not they are intermediate. It applies the spacing cut-off only to
		/// the last layer and gives that layer a bottom of 0 when LayerSpacing is not positive.
		/// </summary>
		public virtual void SetVerticalSectionIntermediate()
		{
			double reinforcingTop, reinforcingBottom;

			bool hasBaseLayer = false;
			double refTop = 0.0;
			double refBot = 0.0;

			if (Section.WallStructure.Reinforcing[checked(Section.WallStructure.Reinforcing.Count - 1)].Origin.Y < Util.ft_mt(0.1))
			{
				hasBaseLayer = true;
			}

			if (Idx == 0)
			{
				reinforcingTop = Section.WallStructure.GeoPts.GradeTop.Y;
			}
			else
			{
				refTop = Section.WallStructure.Reinforcing[checked(Idx - 1)].Origin.Y;
				reinforcingTop = (Section.WallStructure.Reinforcing[Idx].Origin.Y + refTop) / 2;
			}

			// refBot stays 0 for the last layer, whose bottom comes from LayerSpacing below.
			if (Idx < checked(Section.WallStructure.Reinforcing.Count - 1))
				refBot = Section.WallStructure.Reinforcing[checked(Idx + 1)].Origin.Y;

			if (Idx < checked(Section.WallStructure.Reinforcing.Count - 1))
				reinforcingBottom = (Section.WallStructure.Reinforcing[Idx].Origin.Y + refBot) / 2;
			else if (LayerSpacing > 0)
			{
				reinforcingBottom = Section.WallStructure.Reinforcing[Idx].Origin.Y - LayerSpacing / 2;
				if (R.LTE(Section.WallStructure.Reinforcing[Idx].Origin.Y, LayerSpacing))
					reinforcingBottom = 0;
			}
			else
			{
				reinforcingBottom = 0;
			}

			//bottom layer is special case
			if (hasBaseLayer)
			{
				if (Idx == checked(Section.WallStructure.Reinforcing.Count - 2))
				{
					reinforcingBottom = GetHeight(LayerDepth) / 2;
				}
				else if (Idx == checked(Section.WallStructure.Reinforcing.Count - 1))
				{
					reinforcingBottom = 0;
				}
				else
				{
					reinforcingBottom = (Section.WallStructure.Reinforcing[Idx].Origin.Y + refBot) / 2;
				}
			}

			if (reinforcingBottom < 0)
			{
				reinforcingBottom = 0;
			}

			if (reinforcingBottom == 0)
			{
				if (GlobalVar.BaseFriction)
				{
					Section.WallStructure.Reinforcing[Idx].VertTopInterm = Section.WallStructure.Geometry.Ht - reinforcingTop;
					Section.WallStructure.Reinforcing[Idx].VertBottomInterm = LayerDepth;
					reinforcingBottom = Section.WallStructure.Reinforcing[Idx].Origin.Y / 2f;
					Section.WallStructure.Reinforcing[Idx].VertSectionInterm = reinforcingTop - reinforcingBottom;
					Section.WallStructure.Reinforcing[Idx].VertCenterInterm = (reinforcingTop + reinforcingBottom) / 2;
				}
				else
				{
					Section.WallStructure.Reinforcing[Idx].VertTopInterm = Section.WallStructure.Geometry.Ht - reinforcingTop;
					Section.WallStructure.Reinforcing[Idx].VertBottomInterm = Section.WallStructure.Geometry.Ht - reinforcingBottom;
					Section.WallStructure.Reinforcing[Idx].VertSectionInterm = reinforcingTop - reinforcingBottom;
					Section.WallStructure.Reinforcing[Idx].VertCenterInterm = (reinforcingTop + reinforcingBottom) / 2;
				}
			}
			else
			{
				Section.WallStructure.Reinforcing[Idx].VertTopInterm = Section.WallStructure.Geometry.Ht - reinforcingTop;
				Section.WallStructure.Reinforcing[Idx].VertBottomInterm = Section.WallStructure.Geometry.Ht - reinforcingBottom;
				Section.WallStructure.Reinforcing[Idx].VertSectionInterm = reinforcingTop - reinforcingBottom;
				Section.WallStructure.Reinforcing[Idx].VertCenterInterm = (reinforcingTop + reinforcingBottom) / 2;
			}
		}

		//vertical boundaries are defined as the midpoint of reinforcing levels

		/// <summary>
		/// Determine the lower grid's Y coordinate.
		/// </summary>
		/// <param name="idx"></param>
		/// <param name="wallStructure"></param>
		/// <returns></returns>
		private double GetLowerReinforcingY(int idx, WallStructure wallStructure)
		{
			// Looks past one intermediate layer below, returning the elevation of the layer two
			// places down; the last layer gets 0.
			if (idx < checked(wallStructure.Reinforcing.Count - 1))
				if (!wallStructure.Reinforcing[checked(idx + 1)].Intermediate)
					return wallStructure.Reinforcing[checked(idx + 1)].Origin.Y;
				else
					return wallStructure.Reinforcing[checked(idx + 2)].Origin.Y;
			else
				return 0;
		}

		/// <summary>
		/// Determine the grid above the given grid.
		/// </summary>
		/// <param name="idx"></param>
		/// <param name="wallStructure"></param>
		/// <returns></returns>
		private double GetUpperReinforcingY(int idx, WallStructure wallStructure)
		{
			// An intermediate layer directly above is skipped and the one before it is used; with
			// no usable layer above, the wall height Ht is returned.
			if (idx > 0 && !wallStructure.Reinforcing[checked(idx - 1)].Intermediate)
				return wallStructure.Reinforcing[checked(idx - 1)].Origin.Y;  //not an intermediate layer
			else if (idx > 1)
				return wallStructure.Reinforcing[checked(idx - 2)].Origin.Y;  //prior was an intermediate layer OR the 2nd layer, which could either be interm or regular
			else
			{
				return wallStructure.Geometry.Ht;
			}
		}

		#endregion protected

		#region public

		/// <summary>
		/// Depth below the wall top, floored at zero: Ht 3.0 and height 3.5 give 0 rather than
		/// −0.5.
		/// </summary>
		public virtual double GetDepth(double reinforcingHt)
		{
			double result = 0.0;
			result = Section.WallStructure.Geometry.Ht - reinforcingHt;
			return result > 0 ? result : 0;
		}

		/// <summary>
		/// Calculates depth of a reinforcing layer from a reinforcing height.
		/// </summary>
		/// <param name="reinforcingHt"></param>
		/// <returns></returns>
		public virtual double GetDepth(double topHeight, double reinforcingHt)
		{
			// No floor here, so a height above topHeight gives a negative result.
			return topHeight - reinforcingHt;
		}

		/// <summary>
		/// Converts between depth and elevation against wall height Ht; SetVerticalSection uses it
		/// to turn LayerDepth into an elevation.
		/// </summary>
		public override double GetHeight(double vht)
		{
			return Section.WallStructure.Geometry.Ht - vht;
		}

		#endregion public

		#endregion instance methods
	}
}
