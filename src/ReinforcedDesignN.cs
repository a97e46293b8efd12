/*
 * Lays out geogrid layers down a block wall section and works out, for each layer, its embedment
 * beyond a failure plane and the vertical load confining it. In new-calc mode SetGeogridLayout
 * replaces the reinforcing list: it places a top layer from block courses, vendor rules and
 * project reference elevation, then adds layers downward at LayerSpacing. It may add one last
 * layer near the base, and it runs CalcGeometry/TestLayer on layers as it goes. Otherwise it
 * re-tests the layers already in the list. Idx, LayerDepth, TopSpacing, LayerSpacing, WMaxSpacing,
 * BlockHt and Abort are shared fields that these steps read and write in turn. The Fp and
 * confinement helpers index the finished list, including the layers below idx, so they need the
 * list in top-to-bottom order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using CydaZo.Routines;

namespace CydaZo
{
	public partial class ReinforcedDesign : GravityDesign
	{
		public virtual void SetGeogridLayout()
		{
			// Cleared here so an Abort left over from a previous run cannot stop the layer loop
			// before it starts.
			Abort = false;
			// BlockHt must be known before any spacing is derived, so a section with no rows fails
			// here.
			if (this.Section.WallStructure.WallRows.Count > 0)
			    BlockHt = Routines.Routines.GetBlockHeight();
		     else throw new Exception("No Blocks have been selected.");

            // Baskets and stacked blocks round the maximum spacing to whole courses, e.g.
            // MaxGridSpacing 2.0 and BlockHt 0.67 give 2.985, rounded to 3, so 2.01. TopSpacing
            // and LayerSpacing both take that value.
            if (Routines.Routines.ReturnValueBaskets() || GlobalVar.VendorBlockID == TBlockID.BSK_Stacked)
                {
                    WMaxSpacing = Math.Round(this.Section.WallStructure.Geometry.MaxGridSpacing / BlockHt, 0) * BlockHt;
                    TopSpacing = WMaxSpacing;
                    LayerSpacing = (WMaxSpacing / BlockHt) * BlockHt;
                }
                else
                {
                    // WMaxSpacing is not set in this branch, so LayerSpacing uses the value it
                    // already holds. TopSpacing is one course for this vendor pair or for blocks
                    // at least Util.ft_mt(1) tall, and two courses for shorter blocks.
                    if (GlobalVar.GridVendor == "Tensar" && GlobalVar.BlockVendor.CompanyName == "ReCon")
                        TopSpacing = BlockHt;
                    else
                        if (BlockHt < Util.ft_mt(1))
                            TopSpacing = 2 * BlockHt;
                       else
                            TopSpacing = BlockHt;

                    LayerSpacing = (WMaxSpacing / BlockHt) * BlockHt;
                }
            Idx = 0;

			// Both modes need reinforcing before any layout. New calc needs a primary grid, and
			// re-testing needs a non-empty list.
			if (this.Section.WallStructure.CalcMode == TCalcMode.cmNewCalc)
			{
				if (PrimGrid == null)
				    throw new Exception("no primary reinforcing selected");
			}
            else
			    if (this.Section.WallStructure.Reinforcing.Count == 0)
			        throw new Exception("no primary reinforcing selected");

			if (this.Section.WallStructure.CalcMode == TCalcMode.cmNewCalc)
			{
                // A new list drops earlier layers. Because PrimGrid is non-null here,
                // SetReinforcingGeogrids adds exactly one layer, which becomes index 0.
                this.Section.WallStructure.Reinforcing = new List<Reinforcing>();
				currentGrid = SetReinforcingGeogrids(WallStructureRef);
				if (this.Section.WallStructure.Reinforcing.Count == 0)
				    throw new Exception("No reinforcing has been added to the list");

				// Counts only rows with blocks whose first block type starts with 'F' or 'B'. Aht
				// is that count times BlockHt.
				int numBlockLayers = 0;
				foreach (Row r in this.Section.WallStructure.WallRows)
				{
					if (r.Blocks.Count > 0)
					{
                        BlockRec aBlock = r.Blocks[0];
						if ((aBlock.Blktype[0] == 'F') || (aBlock.Blktype[0] == 'B'))
						    numBlockLayers = numBlockLayers + 1;
					}
				}

				double Aht = BlockHt * numBlockLayers;
				double initialDepth;

				// initialDepth is the top layer's height above the base. For example, with Aht
				// 6.0, TopSpacing 1.0 and BlockHt 0.5, LockLoad rounds 10 courses and subtracts
				// half a block to get 4.75. "PC" uses 6.0, and other vendors use 5.0.
				if (Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName, "LockLoad"))
                    initialDepth = Math.Round(((Aht - TopSpacing)/ BlockHt), 0) * BlockHt - (BlockHt / 2);
                else if (Routines.Routines.CheckName(GlobalVar.BlocksAvailable[0].Vendor.CompanyName, (int)TVendorID.VDR_PMC, "PC"))
                    initialDepth = Aht;
                else
                    initialDepth = Aht - TopSpacing;

                // The length test keeps Substring(7, 1) from throwing on short grid vendor names.
                if (Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName, "ReCon") && 
                        GlobalVar.GridVendor.Length > 7 && GlobalVar.GridVendor.Substring(7, 1) == "R")
                    initialDepth -= BlockHt / 2;

				// Moves the top layer onto a grid of WMaxSpacing steps counted from the project's
				// first reference elevation. For example, base 100, reference 95, initialDepth 4.2
				// and WMax 2 give extra 9.2, and 9.2/2 = 4.6 rounds to 5, so Aa = 5. Because 5 −
				// 4.2 − 0.5 > 0.001, the layer drops one step to 3.
				if (this.Section.WallStructure.Geometry.TopElevation > 0)
				{
					if (GlobalVar.Project.WallData.Count > 0)
					{				
                     double lclBaseElev = initialDepth + Util.ConvertUnits_in_ft(this.Section.WallStructure.Geometry.BaseElevation);

                     double extra = lclBaseElev - Util.ConvertUnits_in_ft(GlobalVar.Project.WallData[0].ReferenceElevation);

                     Int16 intNumWMaxGrids = System.Convert.ToInt16(Math.Round(extra / WMaxSpacing, 0));

                     double Aa = (Util.ConvertUnits_in_ft(GlobalVar.Project.WallData[0].ReferenceElevation) + (intNumWMaxGrids * WMaxSpacing)) -
                                    Util.ConvertUnits_in_ft(this.Section.WallStructure.Geometry.BaseElevation);

                     if (Aa - initialDepth - this.BlockHt > .001)
                     {
                         initialDepth = Aa - WMaxSpacing;
                     }
                    else 
                         initialDepth = Aa;
				  }

				}

				// X is the face offset at that height. tan(Alpha − π/2) is zero for a vertical
				// face (Alpha = π/2).
				this.Section.WallStructure.Reinforcing[Idx].Index = Idx;
				this.Section.WallStructure.Reinforcing[0].Origin = new PointF((float)(initialDepth * Math.Tan(this.Section.WallStructure.Geometry.Alpha - (Math.PI / 2))), (float)(initialDepth));

                // The "PC" vendor gives the top layer half the geometry Rc. Lower layers in the
                // loop reset Rc to the full value.
                if (Routines.Routines.CheckName(GlobalVar.BlocksAvailable[0].Vendor.CompanyName, (int)TVendorID.VDR_PMC, "PC"))
                this.Section.WallStructure.Reinforcing[0].Rc = this.Section.WallStructure.Geometry.Rc/2;

				this.Section.WallStructure.Reinforcing[0].Lngth = WallStructureRef.ResultData.FreinLength;
                // CalcReactions runs first at height 0 and then at the top layer's height, both
                // with the top layer's length.
                CalcReactions(0, this.Section.WallStructure.Reinforcing[0].Lngth);
				CalcReactions(this.Section.WallStructure.Reinforcing[0].Origin.Y, this.Section.WallStructure.Reinforcing[0].Lngth);
				// LayerDepth becomes the running depth that later layers step down from.
				LayerDepth = this.GetDepth(this.Section.WallStructure.Reinforcing[0].Origin.Y);
				this.Section.WallStructure.Reinforcing[0].IsOnBlockLayer = true;

                // A failed top layer ends the layout with only this one layer in the list.
                if (!TestLayer())
                {
                    return;
                }

			    LayerDepth += LayerSpacing;

			    // Each pass copies the layer above, then overrides Rc, Index, length and origin at
			    // Y = Ht − LayerDepth. For example, with Ht 10, a first LayerDepth of 3 and
			    // spacing 2, layers land at Y = 7, 5, 3 and 1. Depth 11 stops the loop, as does
			    // Abort.
			    while (Routines.Routines.GT(this.Section.WallStructure.Geometry.Ht, LayerDepth) && !Abort)
				{
					Idx = Idx + 1;
					this.Section.WallStructure.Reinforcing.Add(new Reinforcing(this.Section.WallStructure.Reinforcing[Idx - 1]));
					this.Section.WallStructure.Reinforcing[Idx].Rc = this.Section.WallStructure.Geometry.Rc;
					this.Section.WallStructure.Reinforcing[Idx].Index = Idx;
            		this.Section.WallStructure.Reinforcing[Idx].Lngth = WallStructureRef.ResultData.FreinLength;
                    this.Section.WallStructure.Reinforcing[Idx].Origin = new PointF((float)((this.Section.WallStructure.Geometry.Ht - LayerDepth) * Math.Tan(WallStructureRef.Geometry.Alpha - (Math.PI / 2))), (float)(this.Section.WallStructure.Geometry.Ht - LayerDepth));
					this.Section.WallStructure.Reinforcing[Idx].Intermediate = false;
					this.Section.WallStructure.Reinforcing[Idx].IsOnBlockLayer = true;

					// Geometry is recalculated for this layer's depth and length before TestLayer
					// judges it. A failing layer stays in the list and ends the layout.
					CalcGeometry(LayerDepth, this.Section.WallStructure.Reinforcing[Idx].Lngth);
                    if (!TestLayer())
                    {
                        return;
                    }

					LayerDepth += LayerSpacing;
				}

                // Bottom spacing limit between the lowest layer and the base. It is zero for the
                // "PC" vendor and for baskets, so an extra bottom layer is considered whenever
                // depth remains. A preference left at zero takes the spacing or 32 in, the less.
                double maxBottomSpacing;
                // A non-zero preference takes the least of the preference, the preference times
                // BlockHt, and 32 in. For example, preference 2 and BlockHt 0.67 give min(2, 1.34,
                // 2.67) = 1.34 ft.
                if ((Routines.Routines.CheckName(GlobalVar.BlocksAvailable[0].Vendor.CompanyName, (int)TVendorID.VDR_PMC, "PC")) || 
                    (Routines.Routines.ReturnValueBaskets()))
                    maxBottomSpacing = 0;
                else
                    if (GlobalVar.Preferences.MaxBottomSpacing == 0)
                    maxBottomSpacing = Math.Min(WMaxSpacing, Util.ConvertUnits_in_ft(32.0));
                else
                    maxBottomSpacing = Math.Min(GlobalVar.Preferences.MaxBottomSpacing, Math.Min(GlobalVar.Preferences.MaxBottomSpacing * BlockHt, Util.ConvertUnits_in_ft(32.0)));

                // The Substring(Length − 2) checks need a CompanyName of at least two characters.
                // A bottom layer is considered for "PC"/baskets while the rounded depth is above
                // the wall height. For other vendors it is considered when Ht minus the lowest
                // layer's Y exceeds maxBottomSpacing.
                if ((((GlobalVar.BlockVendor.CompanyName.Substring(GlobalVar.BlockVendor.CompanyName.Length - 2) == "PC") || Routines.Routines.ReturnValueBaskets()) && Routines.Routines.GT(this.Section.WallStructure.Geometry.Ht, Math.Round(LayerDepth,2))) ||
                    Routines.Routines.GT(this.Section.WallStructure.Geometry.Ht - this.Section.WallStructure.Reinforcing[this.Section.WallStructure.Reinforcing.Count - 1].Origin.Y, maxBottomSpacing))
                {
                    // If the lowest layer sits more than maxBottomSpacing above the base, the
                    // candidate goes one course below it. It goes two courses below if that
                    // layer's course number rounds to 3, e.g. Y 2.0 with BlockHt 0.67 gives 2.98,
                    // so 3. closestRow stays 0 for baskets and "PC", so they always take one
                    // course.
                    if (Routines.Routines.GT(this.Section.WallStructure.Reinforcing[this.Section.WallStructure.Reinforcing.Count - 1].Origin.Y, maxBottomSpacing))
                    {
                        int closestRow = 0;
                        if (!(Routines.Routines.ReturnValueBaskets()) && GlobalVar.BlockVendor.CompanyName.Substring(GlobalVar.BlockVendor.CompanyName.Length - 2) != "PC")
                            closestRow = (int)Math.Round(((this.Section.WallStructure.Reinforcing[this.Section.WallStructure.Reinforcing.Count - 1].Origin.Y) / BlockHt), 0);

                        if (closestRow == 3)
                            LayerDepth =
                                    GetDepth((this.Section.WallStructure.Reinforcing[this.Section.WallStructure.Reinforcing.Count - 1].Origin.Y) - 2.0 * BlockHt);
                        else
                            LayerDepth =
                                GetDepth((this.Section.WallStructure.Reinforcing[this.Section.WallStructure.Reinforcing.Count - 1].Origin.Y) - BlockHt);
                    }

					// "PC" and baskets may also place this layer at exactly the wall height, which
					// is the base. Other vendors need it strictly above. The layer copies its
					// neighbour, gets a fresh origin and Rc, and TestLayer's result is not used.
					if (Routines.Routines.LTE(LayerDepth, this.Section.WallStructure.Geometry.Ht) &&
					    (Routines.Routines.GT(this.Section.WallStructure.Geometry.Ht, LayerDepth) || Routines.Routines.CheckName(GlobalVar.BlocksAvailable[0].Vendor.CompanyName, (int)TVendorID.VDR_PMC, "PC") ||
					    Routines.Routines.ReturnValueBaskets()))
						{
                            Idx = Idx + 1;
                            this.Section.WallStructure.Reinforcing.Add(new Reinforcing(this.Section.WallStructure.Reinforcing[Idx - 1]));
                            this.Section.WallStructure.Reinforcing[Idx].Intermediate = false;
                            this.Section.WallStructure.Reinforcing[Idx].IsOnBlockLayer = true;
                            this.Section.WallStructure.Reinforcing[Idx].Origin = new PointF((float)((this.Section.WallStructure.Geometry.Ht - LayerDepth) * Math.Tan(WallStructureRef.Geometry.Alpha - (Math.PI / 2))), (float)(this.Section.WallStructure.Geometry.Ht - LayerDepth));
                            this.Section.WallStructure.Reinforcing[Idx].Rc = 
                                Routines.Routines.CheckName(GlobalVar.BlocksAvailable[0].Vendor.CompanyName, (int)TVendorID.VDR_PMC, "PC") ? 
                                this.Section.WallStructure.Geometry.Rc / 2 : this.Section.WallStructure.Geometry.Rc;

                            TestLayer();
                        }
				}
                
                // Runs only when both elevations are non-zero and the wall is not baskets. For
                // non-"PC" vendors it stops unless the top layer sits within 0.1 of one course
                // below the top.
                if (!(this.Section.WallStructure.Geometry.TopElevation == 0 || this.Section.WallStructure.Geometry.BaseElevation == 0) &&
				    !(Routines.Routines.ReturnValueBaskets()))
				{
					if (!(GlobalVar.BlockVendor.CompanyName.Substring(GlobalVar.BlockVendor.CompanyName.Length - 2) == "PC"))
					{
						List<double> capHeight = GetCapHt();
						double maxcap = 0;
						foreach (double val in capHeight)
					    	if (val > maxcap) maxcap = val;

						double wallHeight = Util.ConvertUnits_in_ft(this.Section.WallStructure.Geometry.TopElevation - this.Section.WallStructure.Geometry.BaseElevation);
						if (!(Math.Abs(wallHeight - this.Section.WallStructure.Reinforcing[0].Origin.Y - BlockHt) < 0.1))
						    return;
					}

					// Lowers the top layer by one course when the second layer is more than a
					// course below it. For example, with the top at 9.33, BlockHt 0.67 and the
					// second at 7.33, 7.33 < 8.66, so the top moves to 8.66.
					if (!(GlobalVar.BlockVendor.CompanyName.Substring(GlobalVar.BlockVendor.CompanyName.Length - 2) == "PC"))
					    if ((this.Section.WallStructure.Reinforcing.Count > 1) && this.Section.WallStructure.Reinforcing[1].Origin.Y < Convert.ToSingle(this.Section.WallStructure.Reinforcing[0].Origin.Y - BlockHt))
                            this.Section.WallStructure.Reinforcing[0].Origin = new PointF(this.Section.WallStructure.Reinforcing[0].Origin.X, Convert.ToSingle(this.Section.WallStructure.Reinforcing[0].Origin.Y - BlockHt));
				}
			}
			else
			{
				// Re-test mode keeps the existing layers and origins. It only recomputes each
				// LayerDepth and calls TestLayer, ignoring its result and Abort.
				for (Idx = 0; Idx < this.Section.WallStructure.Reinforcing.Count; Idx++)
				{
					LayerDepth = this.GetDepth(this.Section.WallStructure.Reinforcing[Idx].Origin.Y);
					TestLayer();
				}
			}
		}


        /// <summary>
        /// Takes the highest-numbered grid that is set, checking from FifthGrid down to PrimGrid,
        /// and sets that grid field's own Rc from the geometry. It appends a copy flagged as on a
        /// block layer and returns the field object, not the copy in the list. If none is set, it
        /// adds nothing and returns null.
        /// </summary>
        public virtual Reinforcing SetReinforcingGeogrids(WallStructure wallStructure)
        {
            Reinforcing grid = null;
            if (FifthGrid != null)
            {
                FifthGrid.Rc = wallStructure.Geometry.Rc;
                wallStructure.Reinforcing.Add(new Reinforcing(FifthGrid));
                wallStructure.Reinforcing[wallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
                grid = FifthGrid;
            }
            else
                if (ForthGrid != null)
            {
                ForthGrid.Rc = wallStructure.Geometry.Rc;
                wallStructure.Reinforcing.Add(new Reinforcing(ForthGrid));
                wallStructure.Reinforcing[wallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
                grid = ForthGrid;
            }
            else
                if (ThirdGrid != null)
            {
                ThirdGrid.Rc = wallStructure.Geometry.Rc;
                wallStructure.Reinforcing.Add(new Reinforcing(ThirdGrid));
                wallStructure.Reinforcing[wallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
                grid = ThirdGrid;
            }
            else
                if (SecGrid != null)
            {
                SecGrid.Rc = wallStructure.Geometry.Rc;
                wallStructure.Reinforcing.Add(new Reinforcing(SecGrid));
                wallStructure.Reinforcing[wallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
                grid = SecGrid;
            }
            else
                if (PrimGrid != null)
            {
                PrimGrid.Rc = wallStructure.Geometry.Rc;
                wallStructure.Reinforcing.Add(new Reinforcing(PrimGrid));
                wallStructure.Reinforcing[wallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
                grid = PrimGrid;
            }
            return grid;
        }

        /// <summary>
        /// Passes straight through to CalcReactions with the same height and length.
        /// </summary>
        public virtual void CalcExtGridPressure(double height, double length)
        {
            CalcReactions(height, length);
        }

		/// <summary>
		/// The comparison is strict, so a tension equal to Design fails.
		/// </summary>
		public virtual bool TensionOk(double tens)
		{
			return tens < this.Design;
		}

		/// <summary>
		/// The comparison is strict, so a tension equal to TsDesign fails.
		/// </summary>
		public virtual bool TensionSOk(double tens)
		{
			return tens < TsDesign;
		}

		/// <summary>
		/// oL is the grid's far end, its length plus the face offset at its height. fpbot is the
		/// failure plane's X at that height, rising from BottomBack at angle FRho. For example, Y
		/// 4, FRho 60° and BottomBack.X 1 give 4/1.732 + 1 = 3.31, so an 8 ft grid on a vertical
		/// face has 4.69 past it. Intermediate layers also get LeLocal stored as a side effect.
		/// </summary>
		public virtual double GetPastFp(int idx)
		{
			double result = 0.0;
            double oH = WallStructureRef.Reinforcing[idx].Origin.Y;
            double oL = WallStructureRef.Reinforcing[idx].Lngth + oH * Math.Tan(WallStructureRef.Geometry.Alpha - (Math.PI / 2));
            double fpbot = (WallStructureRef.Reinforcing[idx].Origin.Y / Math.Tan(WallStructureRef.InternalEP.FRho) + WallStructureRef.GeoPts.BottomBack.X);
			result = oL - fpbot;
			if (WallStructureRef.Reinforcing[idx].Intermediate)
				WallStructureRef.Reinforcing[idx].LeLocal = GetIntermediatePastFp(idx);
			return result;
		}

		/// <summary>
		/// Same as GetPastFp, except the plane's height is measured from the next lower layer (idx
		/// + 1) rather than the base. The lowest layer falls back to its full height. For example,
		/// layers at Y 4 and 2 give a height of 2, so fpbot is 2/tan(FRho) + BottomBack.X.
		/// </summary>
		public virtual double GetIntermediatePastFp(int idx)
		{
			double result = 0.0;
            double fpbot = 0.0;
            double oH = WallStructureRef.Reinforcing[idx].Origin.Y;
            double oL = WallStructureRef.Reinforcing[idx].Lngth + oH * Math.Tan(WallStructureRef.Geometry.Alpha - (Math.PI / 2));
			if (idx < (WallStructureRef.Reinforcing.Count - 1))
			{
				fpbot = (WallStructureRef.Reinforcing[idx].Origin.Y - WallStructureRef.Reinforcing[idx + 1].Origin.Y)
					/ Math.Tan(WallStructureRef.InternalEP.FRho) + WallStructureRef.GeoPts.BottomBack.X;
			}
			else
			{
				fpbot = WallStructureRef.Reinforcing[idx].Origin.Y / Math.Tan(WallStructureRef.InternalEP.FRho) + WallStructureRef.GeoPts.BottomBack.X;
			}
			result = oL - fpbot;
			return result;
		}

		/// <summary>
		/// The result is p − oL: the run of the failure plane over a height, minus the face setback
		/// from Batter over that same height. The height is measured to the layer two below if that
		/// one is on a block layer, else to the layer three below if it exists, else to the base.
		/// BottomBack.X is added only in the two base cases that follow the two-below and
		/// three-below tests. For the second-to-last layer it is left out, and for the last layer
		/// oL stays 0.
		/// </summary>
		public virtual double GetIntermediateInFrontFp(int idx)
		{
			double result = 0.0;
			double p = 0.0;
			double oH = WallStructureRef.Reinforcing[idx].Origin.Y;
            double oL = 0.0;
			double fplow = 0.0;
			if (idx == (WallStructureRef.Reinforcing.Count - 2))
			{
				oL = WallStructureRef.Reinforcing[idx].Origin.Y * Math.Tan(WallStructureRef.Geometry.Batter);
				p = WallStructureRef.Reinforcing[idx].Origin.Y / Math.Tan(WallStructureRef.InternalEP.FRho);
			}
			else if (idx < (WallStructureRef.Reinforcing.Count - 2))
			{
				if (WallStructureRef.Reinforcing[idx + 2].IsOnBlockLayer)
				{
					oL = (WallStructureRef.Reinforcing[idx].Origin.Y - WallStructureRef.Reinforcing[idx + 2].Origin.Y)
						* Math.Tan(WallStructureRef.Geometry.Batter);
					p = (WallStructureRef.Reinforcing[idx].Origin.Y - WallStructureRef.Reinforcing[idx + 2].Origin.Y)
						/ Math.Tan(WallStructureRef.InternalEP.FRho);
				}
				else
				    if (idx < (WallStructureRef.Reinforcing.Count - 3))
					{
						oL = (WallStructureRef.Reinforcing[idx].Origin.Y - WallStructureRef.Reinforcing[idx + 3].Origin.Y)
							* Math.Tan(WallStructureRef.Geometry.Batter);
						p = (WallStructureRef.Reinforcing[idx].Origin.Y - WallStructureRef.Reinforcing[idx + 3].Origin.Y)
							/ Math.Tan(WallStructureRef.InternalEP.FRho);
                    }
                    else
                    {
                        oL = WallStructureRef.Reinforcing[idx].Origin.Y * Math.Tan(WallStructureRef.Geometry.Batter);
                        p = WallStructureRef.Reinforcing[idx].Origin.Y / Math.Tan(WallStructureRef.InternalEP.FRho) + WallStructureRef.GeoPts.BottomBack.X;
                    }
			}
			else
			{
				p = WallStructureRef.Reinforcing[idx].Origin.Y / Math.Tan(WallStructureRef.InternalEP.FRho) + WallStructureRef.GeoPts.BottomBack.X;
			}
			fplow = p - oL;
			result = fplow;
			return result;
		}

		/// <summary>
		/// Vertical load over the layer's Le: the overburden depth times Gamma times Le. "PC" top
		/// layers use a depth of at least Util.ft_mt(1.0).
		/// </summary>
		public virtual double GetConfinement(int idx)
		{
			double result;
			double rho = WallStructureRef.InternalEP.FRho;
			double fptop;
            if ((Routines.Routines.CheckName(GlobalVar.BlocksAvailable[0].Vendor.CompanyName, (int)TVendorID.VDR_PMC, "PC")) && (idx == 0))        
                fptop = Math.Max(Util.ft_mt(1.0), GetDepth((WallStructureRef.Reinforcing[idx].Origin.Y)));
            else
                fptop = GetDepth(WallStructureRef.Reinforcing[idx].Origin.Y);
            result = fptop * WallStructureRef.InternalSoil.Gamma * WallStructureRef.Reinforcing[idx].Le;
			// Below the water level, the wet height is swapped from Gamma to buoyant weight,
			// floored at zero in between. For example, depth 6, Gamma 120 and Le 5 give 3600. With
			// wetS 3 and Y 1, subtracting 1200 gives 2400, and adding 2·(125 − 62.4)·5 gives 3026
			// if GammaSat is 125 and GammaWater is 62.4.
			if (WallStructureRef.Geometry.Water)
			{
				double wetS = WallStructureRef.GeoPts.W_ElevMSEBack.Y;
				if (WallStructureRef.Reinforcing[idx].Origin.Y < wetS)
				{
					result -= (wetS - WallStructureRef.Reinforcing[idx].Origin.Y) * WallStructureRef.InternalSoil.Gamma * WallStructureRef.Reinforcing[idx].Le;
					if (result < 0)
						result = 0;
					result += (wetS - WallStructureRef.Reinforcing[idx].Origin.Y) * (WallStructureRef.InternalSoil.GammaSat - GlobalVar.GammaWater)
						* WallStructureRef.Reinforcing[idx].Le;
				}
			}
			double oH = WallStructureRef.Reinforcing[idx].Origin.Y;
			double fpbot = (oH / Math.Tan(rho) + WallStructureRef.GeoPts.BottomBack.X);
			double oL = WallStructureRef.Reinforcing[idx].Origin.X + WallStructureRef.Reinforcing[idx].Lngth;
			// A sloping backfill adds a trapezoid between fpbot and the grid end. Its side heights
			// are h1 and h2 above the slope toe, with h2 capped at the slope's full rise past
			// SlopeOff. h1 is zero when fpbot lies before the toe.
			if (WallStructureRef.GeoPts.SlopeToe.X < WallStructureRef.GeoPts.CalcReinEndTop.X)
			{
				if (WallStructureRef.Geometry.SlopeAngle != 0)
				{
					double h1 = 0;
					if (fpbot > WallStructureRef.GeoPts.SlopeToe.X)
						h1 = (fpbot - WallStructureRef.GeoPts.SlopeToe.X) * Math.Tan(WallStructureRef.Geometry.SlopeAngle);
					double h2;
					if (oL < WallStructureRef.GeoPts.SlopeOff.X)
						h2 = (oL - WallStructureRef.GeoPts.SlopeToe.X) * Math.Tan(WallStructureRef.Geometry.SlopeAngle);
					else
						h2 = WallStructureRef.GeoPts.SlopeOff.Y - WallStructureRef.GeoPts.SlopeToe.Y;
					result += (h1 + h2) / 2 * (oL - fpbot) * WallStructureRef.ExternalSoil.Gamma;
				}
			}
			// Each dead load counts only over the overlap of [fpbot, oL] with its strip. For
			// example, fpbot 3, oL 9 and a strip from 5 with width 10 give 4 × DeadLoad, and no
			// overlap adds nothing.
			double l = (WallStructureRef.GeoPts.DLOffset.X < fpbot) ? fpbot : WallStructureRef.GeoPts.DLOffset.X;
			double r = (oL > WallStructureRef.GeoPts.DLOffset.X + WallStructureRef.Geometry.DeadWidth) ?
				WallStructureRef.GeoPts.DLOffset.X + WallStructureRef.Geometry.DeadWidth : oL;
			if (r - l > 0)
				result += (r - l) * WallStructureRef.Geometry.DeadLoad;
			l = (WallStructureRef.GeoPts.DL2Offset.X < fpbot) ? fpbot : WallStructureRef.GeoPts.DL2Offset.X;
			r = (oL > WallStructureRef.GeoPts.DL2Offset.X + WallStructureRef.Geometry.Dead2Width) ?
				WallStructureRef.GeoPts.DL2Offset.X + WallStructureRef.Geometry.Dead2Width : oL;
			if (r - l > 0)
				result += (r - l) * WallStructureRef.Geometry.DeadLoad2;
			return result;
		}

		/// <summary>
		/// Same build-up as GetConfinement but on LeLocal, with fpbot measured from the next lower
		/// layer. Layers not on a block layer take the smaller of the LeLocal and LeLocalInFront
		/// overburden terms. The water and surcharge terms always use LeLocal and the same fpbot.
		/// </summary>
		public virtual double GetintermediateConfinement(WallStructure wallStructure, int idx)
		{
			double result;
			double rho = wallStructure.InternalEP.FRho;
			if (wallStructure.Reinforcing[idx].IsOnBlockLayer)
				result = GetDepth(wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocal;
			else
			    result = Math.Min(GetDepth(wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocal,
						GetDepth(wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocalInFront);

			if (wallStructure.Geometry.Water)
			{
				double wetS = wallStructure.GeoPts.W_ElevMSEBack.Y;
				if (wallStructure.Reinforcing[idx].Origin.Y < wetS)
				{
					result -= (wetS - wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocal;
					if (result < 0)
						result = 0;
					result += (wetS - wallStructure.Reinforcing[idx].Origin.Y) * (wallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater)
						* wallStructure.Reinforcing[idx].LeLocal;
				}
			}
			double oH;
			double fpbot;
			if (idx < (wallStructure.Reinforcing.Count - 1))
			{
				oH = wallStructure.Reinforcing[idx].Origin.Y - wallStructure.Reinforcing[idx + 1].Origin.Y;
				fpbot = (oH / Math.Tan(rho) + wallStructure.GeoPts.BottomBack.X);
			}
			else
			{
				oH = wallStructure.Reinforcing[idx].Origin.Y;
				fpbot = (oH / Math.Tan(rho) + wallStructure.GeoPts.BottomBack.X);
			}
			double oL = wallStructure.Reinforcing[idx].Origin.X + wallStructure.Reinforcing[idx].Lngth;
			if (wallStructure.GeoPts.SlopeToe.X < wallStructure.GeoPts.CalcReinEndTop.X)
			{
				if (wallStructure.Geometry.SlopeAngle != 0)
				{
					double h1 = (fpbot - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);
					double h2;
					if (oL < wallStructure.GeoPts.SlopeOff.X)
						h2 = (oL - wallStructure.GeoPts.SlopeToe.X)
							* Math.Tan(wallStructure.Geometry.SlopeAngle);
					else
						h2 = wallStructure.GeoPts.SlopeOff.Y - wallStructure.GeoPts.SlopeToe.Y;
					result += (h1 + h2) / 2 * (oL - fpbot) * wallStructure.ExternalSoil.Gamma;
				}
			}

			double l = (wallStructure.GeoPts.DLOffset.X < fpbot) ? fpbot : wallStructure.GeoPts.DLOffset.X;
			double r = (oL > wallStructure.GeoPts.DLOffset.X + wallStructure.Geometry.DeadWidth) ?
				wallStructure.GeoPts.DLOffset.X + wallStructure.Geometry.DeadWidth : oL;
			if (r - l > 0)
				result += (r - l) * wallStructure.Geometry.DeadLoad;
			l = (wallStructure.GeoPts.DL2Offset.X < fpbot) ? fpbot : wallStructure.GeoPts.DL2Offset.X;
			r = (oL > wallStructure.GeoPts.DL2Offset.X + wallStructure.Geometry.Dead2Width) ?
				wallStructure.GeoPts.DL2Offset.X + wallStructure.Geometry.Dead2Width : oL;
			if (r - l > 0)
				result += (r - l) * wallStructure.Geometry.DeadLoad2;
			return result;
		}

        /// <summary>
        /// Mirrors GetintermediateConfinement but uses LeLocalInFront for the overburden and water
        /// terms, with no minimum. The slope and dead-load terms use the same fpbot from the next
        /// lower layer.
        /// </summary>
        public virtual double GetintermediateConfinementInFront(WallStructure wallStructure, int idx)
        {
            double result;
            double rho = wallStructure.InternalEP.FRho;

            result = GetDepth(wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocalInFront;

            if (wallStructure.Geometry.Water)
            {
                double wetS = wallStructure.GeoPts.W_ElevMSEBack.Y;
                if (wallStructure.Reinforcing[idx].Origin.Y < wetS)
                {
                    result -= (wetS - wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocalInFront;
                    if (result < 0)
                        result = 0;
                    result += (wetS - wallStructure.Reinforcing[idx].Origin.Y) * (wallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater)
                        * wallStructure.Reinforcing[idx].LeLocalInFront;
                }
            }
            double oH;
            double fpbot;
            if (idx < (wallStructure.Reinforcing.Count - 1))
            {
                oH = wallStructure.Reinforcing[idx].Origin.Y - wallStructure.Reinforcing[idx + 1].Origin.Y;
                fpbot = (oH / Math.Tan(rho) + wallStructure.GeoPts.BottomBack.X);
            }
            else
            {
                oH = wallStructure.Reinforcing[idx].Origin.Y;
                fpbot = (oH / Math.Tan(rho) + wallStructure.GeoPts.BottomBack.X);
            }
            double oL = wallStructure.Reinforcing[idx].Origin.X + wallStructure.Reinforcing[idx].Lngth;
            if (wallStructure.GeoPts.SlopeToe.X < wallStructure.GeoPts.CalcReinEndTop.X)
            {
                if (wallStructure.Geometry.SlopeAngle != 0)
                {
                    double h1 = (fpbot - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);
                    double h2;
                    if (oL < wallStructure.GeoPts.SlopeOff.X)
                        h2 = (oL - wallStructure.GeoPts.SlopeToe.X)
                            * Math.Tan(wallStructure.Geometry.SlopeAngle);
                    else
                        h2 = wallStructure.GeoPts.SlopeOff.Y - wallStructure.GeoPts.SlopeToe.Y;
                    result += (h1 + h2) / 2 * (oL - fpbot) * wallStructure.ExternalSoil.Gamma;
                }
            }

            double l = (wallStructure.GeoPts.DLOffset.X < fpbot) ? fpbot : wallStructure.GeoPts.DLOffset.X;
            double r = (oL > wallStructure.GeoPts.DLOffset.X + wallStructure.Geometry.DeadWidth) ?
                wallStructure.GeoPts.DLOffset.X + wallStructure.Geometry.DeadWidth : oL;
            if (r - l > 0)
                result += (r - l) * wallStructure.Geometry.DeadLoad;
            l = (wallStructure.GeoPts.DL2Offset.X < fpbot) ? fpbot : wallStructure.GeoPts.DL2Offset.X;
            r = (oL > wallStructure.GeoPts.DL2Offset.X + wallStructure.Geometry.Dead2Width) ?
                wallStructure.GeoPts.DL2Offset.X + wallStructure.Geometry.Dead2Width : oL;
            if (r - l > 0)
                result += (r - l) * wallStructure.Geometry.DeadLoad2;
            return result;
        }
    }
}
