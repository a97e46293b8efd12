/*
 * Runs the external stability checks for an LRFD reinforced wall and stores every result on
 * WallStructure. Each load row index ties Vert, Horiz, the lever arms LenX/LenY (with C variants
 * measured to the center) and the moment arrays in ResultData together. The flow is: SumForces
 * totals the forces, CalcMoments and CalcMomentsCenter build the resisting and overturning moment
 * sums, and CalcSliding and CalcEccentricity turn these into factors of safety. SetSlidingLength
 * and SetOverturningLength re-run the calculation chain in a fixed order while growing the
 * reinforcement length. GetConnection, the width helpers and CreateBearingFactors supply
 * connection capacity, effective base width and bearing factors.
 */
namespace CydaZo
{
	public partial class ReinforcedDesignLRFD : ReinforcedDesign
	{
		
		/// <summary>
		/// Each row's vertical force times its horizontal arm goes into MomY, and its horizontal
		/// force times its vertical arm goes into MomX. These feed the resisting total SumMr and
		/// the overturning total SumMo, and the seismic totals start from copies of those.
		/// </summary>
		public override void CalcMoments()
		{
			base.CalcMoments();
			WallStructure.ResultData.SumMo = 0;
			WallStructure.ResultData.SumMr = 0;
			WallStructure.ResultData.SumMoS = 0;
			WallStructure.ResultData.SumMrS = 0;
			// This loop fills MomY for rows 0 through 10, but the inner test only lets MomX be set
			// for rows 9 and 10; row 11 is not written here.
			for (int i = 0; i < 11; i++)
			{
				WallStructure.ResultData.MomY[i] = (WallStructure.ResultData.Vert[i]) * (WallStructure.ResultData.LenX[i]);
				if (i > 8 && i < 12)
				{
					WallStructure.ResultData.MomX[i] = (WallStructure.ResultData.Horiz[i]) * (WallStructure.ResultData.LenY[i]);
				}
			}
			WallStructure.ResultData.MomY[19] = (WallStructure.ResultData.Vert[19]) * (WallStructure.ResultData.LenX[19]);
			WallStructure.ResultData.MomX[19] = (WallStructure.ResultData.Horiz[19]) * (WallStructure.ResultData.LenY[19]);
			//  Surcharge
			WallStructure.ResultData.MomY[26] = (WallStructure.ResultData.Vert[26]) * (WallStructure.ResultData.LenX[26]);
			WallStructure.ResultData.MomX[26] = (WallStructure.ResultData.Horiz[26]) * (WallStructure.ResultData.LenY[26]);
			//  Uniform Surchages, Block Surchages
			WallStructure.ResultData.MomY[25] = (WallStructure.ResultData.Vert[25]) * (WallStructure.ResultData.LenX[25]);
			WallStructure.ResultData.MomX[25] = (WallStructure.ResultData.Horiz[25]) * (WallStructure.ResultData.LenY[25]);
			//  Seismic Terms
			if (WallStructure.Seismic.SeismicOn == true)
			{
				// Seismic rows take their horizontal force from the ExternalEP F fields, not from
				// Horiz. Row 16 uses half of FPae times cos(FDelta), with FDelta in radians.
				WallStructure.ResultData.MomX[12] = (WallStructure.ExternalEP.FPir) * (WallStructure.ResultData.LenY[12]);
				WallStructure.ResultData.MomX[13] = (WallStructure.ExternalEP.FPif) * (WallStructure.ResultData.LenY[13]);
				WallStructure.ResultData.MomX[14] = (WallStructure.ExternalEP.FPis) * (WallStructure.ResultData.LenY[14]);
				WallStructure.ResultData.MomX[15] = (WallStructure.ExternalEP.FPib) * (WallStructure.ResultData.LenY[15]);
				WallStructure.ResultData.MomX[16] = (WallStructure.ExternalEP.FPae / 2d) * System.Math.Cos(WallStructure.ExternalEP.FDelta) * (WallStructure.ResultData.LenY[16]); // base
				WallStructure.ResultData.MomX[17] = (WallStructure.ExternalEP.FPidl) * (WallStructure.ResultData.LenY[17]);
				//  Row 18 = Fpiw, is surchage applied in-line below
				//  Row 19 =sum dynamic, used for detailed sum of seismic dynamics, no need to calculate here
			}

			// Summing rows 0 through 11 adds whatever MomY[11] and MomX[11] already hold. Rows 19
			// and 25 are added next, while row 26 is stored but kept out of these totals.
			for (int i = 0; i <= 11; i++)
			{
				WallStructure.ResultData.SumMr += WallStructure.ResultData.MomY[i];
				WallStructure.ResultData.SumMo += WallStructure.ResultData.MomX[i];
			}
			WallStructure.ResultData.SumMr += WallStructure.ResultData.MomY[19];
			WallStructure.ResultData.SumMo += WallStructure.ResultData.MomX[19];
			WallStructure.ResultData.SumMr += WallStructure.ResultData.MomY[25];
			WallStructure.ResultData.SumMo += WallStructure.ResultData.MomX[25];
			if (WallStructure.Seismic.SeismicOn == true)
			{
				WallStructure.ResultData.SumMrS = WallStructure.ResultData.SumMr;
				WallStructure.ResultData.SumMoS = WallStructure.ResultData.SumMo;
				// The seismic totals add rows 12 to 16 on top of the static totals; row 17,
				// computed above, is not included. Example: SumMo 40 plus seismic rows totalling
				// 12 gives SumMoS 52.
				for (int i = 12; i <= 16; i++)
				{
					WallStructure.ResultData.SumMrS += WallStructure.ResultData.MomY[i];
					WallStructure.ResultData.SumMoS += WallStructure.ResultData.MomX[i];
				}
			}
		}
		
		/// <summary>
		/// Follows the same scheme as CalcMoments but uses the C lever arms and C totals, and also
		/// computes horizontal moments for rows 22 and 23.
		/// </summary>
		public override void CalcMomentsCenter()
		{
			base.CalcMomentsCenter();
			WallStructure.ResultData.SumMoC = 0;
			WallStructure.ResultData.SumMrC = 0;
			WallStructure.ResultData.SumMoSC = 0;
			WallStructure.ResultData.SumMrSC = 0;
			for (int i = 0; i < 11; i++)
			{
				WallStructure.ResultData.MomYC[i] = (WallStructure.ResultData.Vert[i]) * (WallStructure.ResultData.LenXC[i]);
				if (i > 8 && i < 12)
				{
					WallStructure.ResultData.MomXC[i] = (WallStructure.ResultData.Horiz[i]) * (WallStructure.ResultData.LenYC[i]);
				}
			}
			WallStructure.ResultData.MomYC[19] = (WallStructure.ResultData.Vert[19]) * (WallStructure.ResultData.LenXC[19]);
			WallStructure.ResultData.MomXC[19] = (WallStructure.ResultData.Horiz[19]) * (WallStructure.ResultData.LenYC[19]);
			WallStructure.ResultData.MomYC[26] = (WallStructure.ResultData.Vert[26]) * (WallStructure.ResultData.LenXC[26]);
			WallStructure.ResultData.MomXC[26] = (WallStructure.ResultData.Horiz[26]) * (WallStructure.ResultData.LenYC[26]);
			WallStructure.ResultData.MomYC[25] = (WallStructure.ResultData.Vert[25]) * (WallStructure.ResultData.LenXC[25]);
			WallStructure.ResultData.MomXC[25] = (WallStructure.ResultData.Horiz[25]) * (WallStructure.ResultData.LenYC[25]);
			WallStructure.ResultData.MomXC[22] = (WallStructure.ResultData.Horiz[22]) * (WallStructure.ResultData.LenYC[22]);
			WallStructure.ResultData.MomXC[23] = (WallStructure.ResultData.Horiz[23]) * (WallStructure.ResultData.LenYC[23]);
			//  Seismic Terms
			if (WallStructure.Seismic.SeismicOn == true)
			{
				WallStructure.ResultData.MomXC[12] = (WallStructure.ExternalEP.FPir) * (WallStructure.ResultData.LenYC[12]);
				WallStructure.ResultData.MomXC[13] = (WallStructure.ExternalEP.FPif) * (WallStructure.ResultData.LenYC[13]);
				WallStructure.ResultData.MomXC[14] = (WallStructure.ExternalEP.FPis) * (WallStructure.ResultData.LenYC[14]);
				WallStructure.ResultData.MomXC[15] = (WallStructure.ExternalEP.FPib) * (WallStructure.ResultData.LenYC[15]);
				WallStructure.ResultData.MomXC[16] = (WallStructure.ExternalEP.FPae / 2d) * System.Math.Cos(WallStructure.ExternalEP.FDelta) * (WallStructure.ResultData.LenYC[16]); // base
				WallStructure.ResultData.MomXC[17] = (WallStructure.ExternalEP.FPidl) * (WallStructure.ResultData.LenYC[17]);
				//  Row 18 = Fpiw, is surchage applied in-line below
				//  Row 19 =sum dynamic, used for detailed sum of seismic dynamics, no need to calculate here
			}
			for (int i = 0; i <= 11; i++)
			{
				WallStructure.ResultData.SumMrC += WallStructure.ResultData.MomYC[i];
				WallStructure.ResultData.SumMoC += WallStructure.ResultData.MomXC[i];
			}
			WallStructure.ResultData.SumMrC += WallStructure.ResultData.MomYC[19];
			WallStructure.ResultData.SumMoC += WallStructure.ResultData.MomXC[19];
			WallStructure.ResultData.SumMrC += WallStructure.ResultData.MomYC[25];
			WallStructure.ResultData.SumMoC += WallStructure.ResultData.MomXC[25];
			// Row 23's horizontal moment counts toward the resisting total, while row 22's counts
			// toward the overturning total.
			WallStructure.ResultData.SumMrC += WallStructure.ResultData.MomXC[23];
			WallStructure.ResultData.SumMoC += WallStructure.ResultData.MomXC[22];
			if (WallStructure.Seismic.SeismicOn == true)
			{
				WallStructure.ResultData.SumMrSC = WallStructure.ResultData.SumMrC;
				WallStructure.ResultData.SumMoSC = WallStructure.ResultData.SumMoC;
				for (int i = 12; i <= 16; i++)
				{
					WallStructure.ResultData.SumMrSC += WallStructure.ResultData.MomYC[i];
					WallStructure.ResultData.SumMoSC += WallStructure.ResultData.MomXC[i];
				}
			}
		}
		
		/// <summary>
		/// Totals vertical rows 0–11, 19, 25 and 26 into SumV and horizontal rows 9–11, 19, 25 and
		/// 22 into SumH. It must run after verticals and horizontals are set and before sliding or
		/// moment checks read these totals.
		/// </summary>
		public override void SumForces()
		{
			WallStructure.ResultData.SumV = 0;
			WallStructure.ResultData.SumH = 0;
			//  Sum vertical forces for all cases
			for (int i = 0; i <= 11; i++)
			{
				WallStructure.ResultData.SumV += WallStructure.ResultData.Vert[i];
			}
			//  Not needed for Sliding and Ecc, but for divide by SumV in CalcOverturning.
			WallStructure.ResultData.SumV += WallStructure.ResultData.Vert[19];
			WallStructure.ResultData.SumV += WallStructure.ResultData.Vert[25];
			WallStructure.ResultData.SumV += WallStructure.ResultData.Vert[26];
			for (int i = 9; i <= 11; i++)
			{
				WallStructure.ResultData.SumH += WallStructure.ResultData.Horiz[i];
			}
			WallStructure.ResultData.SumH += WallStructure.ResultData.Horiz[19] + WallStructure.ResultData.Horiz[25];
			WallStructure.ResultData.SumH += WallStructure.ResultData.Horiz[22];
			//  Sum Horiz, used differently than SumV
			//  Add the somewhat complex Seismic Coulomb Normal terms - providing an increased Normal and Sliding length
			if (WallStructure.Seismic.SeismicOn == true)
			{
				// The seismic vertical total takes SumV, removes rows 7 and 26, adds row 10 and
				// scales by (1 - fKvext), then adds rows 12–15 and half of row 16. Example: SumV
				// 100 with rows 7, 26 and 10 at 10, 5 and 3 and fKvext 0.1 gives 88 × 0.9 = 79.2
				// before the seismic rows are added.
				WallStructure.ResultData.SumVs = (WallStructure.ResultData.SumV - WallStructure.ResultData.Vert[7] - WallStructure.ResultData.Vert[26] + WallStructure.ResultData.Vert[10]) * (1.0 - WallStructure.Seismic.fKvext) + WallStructure.ResultData.Vert[12] + WallStructure.ResultData.Vert[13] + WallStructure.ResultData.Vert[14] + WallStructure.ResultData.Vert[15] + (WallStructure.ResultData.Vert[16] * 0.5);
				// The seismic horizontal total is built row by row rather than from SumH, so rows
				// 10, 19 and 25 are absent and row 18 is included.
				WallStructure.ResultData.SumHs = WallStructure.ResultData.Horiz[9] + WallStructure.ResultData.Horiz[11] + WallStructure.ResultData.Horiz[12] + WallStructure.ResultData.Horiz[13] + WallStructure.ResultData.Horiz[14] + WallStructure.ResultData.Horiz[15] + (WallStructure.ResultData.Horiz[16] * 0.5) + WallStructure.ResultData.Horiz[18] + WallStructure.ResultData.Horiz[22];
			}
			//  Just to be safe
			if (WallStructure.ResultData.SumForcesDr <= 0)
				WallStructure.ResultData.SumForcesDr = .1;
			if (WallStructure.ResultData.SumForcesDrS <= 0)
				WallStructure.ResultData.SumForcesDrS = .1;

			WallStructure.ResultData.SumForcesDr = WallStructure.ResultData.SumH;
			WallStructure.ResultData.SumForcesDrS = WallStructure.ResultData.SumHs;

			// Driving totals at or below zero are stored as 0.1; for example, a SumH of -2 ends up
			// as 0.1.
			if (WallStructure.ResultData.SumForcesDr <= 0)
				WallStructure.ResultData.SumForcesDr = .1;
			if (WallStructure.ResultData.SumForcesDrS <= 0)
				WallStructure.ResultData.SumForcesDrS = .1;
		}
		
		/// <summary>
		/// Resistance is vertical load × tan(phi) + reinforcement length × cohesion, computed once
		/// with the internal soil (base) and once with the foundation soil. The static resistances
		/// are scaled by RfSl[0], and each ratio divides resistance by the LRFD driving force.
		/// Example: load 50, phi 30° (tan 0.577), length 2, cohesion 1 gives 30.9; with RfSl 1.0
		/// and driving 20 the ratio is 1.54.
		/// </summary>
		public override bool CalcSliding()
		{
			WallStructure.OFoS.SlidingFndn = 100;
			
			WallStructure.ResultData.SumForcesReLRFD_S1a = WallStructure.ResultData.SumVLRFD_S1aSldng * System.Math.Tan(WallStructure.InternalSoil.Phi) + WallStructure.ResultData.FreinLength * WallStructure.InternalSoil.Coh;
			WallStructure.ResultData.SumForcesReFndnLRFD_S1a = WallStructure.ResultData.SumVLRFD_S1aSldng * System.Math.Tan(WallStructure.FoundationSoil.Phi) + WallStructure.ResultData.FreinLength * WallStructure.FoundationSoil.Coh;
			
			WallStructure.ResultData.SumForcesReLRFD_S1a *= WallStructure.Factors.RfSl[0];
			WallStructure.ResultData.SumForcesReFndnLRFD_S1a *= WallStructure.Factors.RfSl[0];
			
			WallStructure.OFoS.Sliding = WallStructure.ResultData.SumForcesReLRFD_S1a / WallStructure.ResultData.SumForcesDrLRFD_S1a;
			WallStructure.OFoS.SlidingBase = WallStructure.OFoS.Sliding;
			WallStructure.OFoS.SlidingFndn = WallStructure.ResultData.SumForcesReFndnLRFD_S1a / WallStructure.ResultData.SumForcesDrLRFD_S1a;

			// With seismic on under LRFD, only the seismic ratios, which carry no RfSl factor,
			// decide the result; otherwise the static ratios decide. Ratios are rounded to two
			// decimals first, so 0.996 becomes 1.00 and passes.
			if (WallStructure.Seismic.SeismicOn == true & Section.DesignType == TDesign.LRFD)
			{
				
				WallStructure.ResultData.SumForcesReSLRFD_S1a = WallStructure.ResultData.SumVsLRFD_S1a * System.Math.Tan(WallStructure.InternalSoil.Phi) + WallStructure.ResultData.FreinLength * WallStructure.InternalSoil.Coh;
				WallStructure.ResultData.SumForcesReFndnSLRFD_S1a = WallStructure.ResultData.SumVsLRFD_S1a * System.Math.Tan(WallStructure.FoundationSoil.Phi) + WallStructure.ResultData.FreinLength * WallStructure.FoundationSoil.Coh;
				
				WallStructure.seisOFoS.Sliding = WallStructure.ResultData.SumForcesReSLRFD_S1a / WallStructure.ResultData.SumForcesDrSLRFD_S1a;
				WallStructure.seisOFoS.SlidingBase = WallStructure.seisOFoS.Sliding;
				WallStructure.seisOFoS.SlidingFndn = WallStructure.ResultData.SumForcesReFndnSLRFD_S1a / WallStructure.ResultData.SumForcesDrSLRFD_S1a;

				if (System.Math.Round(WallStructure.seisOFoS.Sliding, 2) >= 1.0 & System.Math.Round(WallStructure.seisOFoS.SlidingFndn, 2) >= 1.0)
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
				if (System.Math.Round(WallStructure.OFoS.Sliding, 2) < 1.0)
				{
					return false;
				}
				else if (System.Math.Round(WallStructure.OFoS.SlidingFndn, 2) < 1.0 )
				{
					return false;
				}
				else if (WallStructure.Seismic.SeismicOn == true & Section.DesignType == TDesign.LRFD)
				{
					if (System.Math.Round(WallStructure.seisOFoS.Sliding, 2) < 1.0)
					{
						return false;
					}
					else if (System.Math.Round(WallStructure.seisOFoS.SlidingFndn, 2) < 1.0)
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
		}
		
		// LRFD.
		public override bool CalcEccentricity()
		{
			// bottomLayer is -1 for an empty list, but the count check below returns before it is
			// used.
			int bottomLayer = WallStructure.Reinforcing.Count - 1;

			// No work if they put in no reinforcements
			if (WallStructure.Reinforcing.Count == 0)
				return false;

			// Eccentricity is the sum of the center-based moment totals divided by SumV. The
			// no-surcharge variant that follows removes the moments and loads of rows 7 and 26.
			WallStructure.OFoS.Eccentricity = (WallStructure.ResultData.SumMomReC + WallStructure.ResultData.SumMomDrC) / WallStructure.ResultData.SumV;
			
			//1-17-12 needed for tensarBlocks
			WallStructure.OFoS.EccentricityNoSurcharge = ((WallStructure.ResultData.SumMomReC - (WallStructure.ResultData.Vert[7] * WallStructure.ResultData.LenXC[7]) - (WallStructure.ResultData.Vert[26] * WallStructure.ResultData.LenXC[26]) + WallStructure.ResultData.SumMomDrC) / (WallStructure.ResultData.SumV - WallStructure.ResultData.Vert[7] - WallStructure.ResultData.Vert[26]));
			
			// 10-5-12 for LRFD Block Bearing
			if (WallStructure.Seismic.SeismicOn)
			{
				try
				{
					// Seismic eccentricity divides the difference of the seismic moment totals by
					// SumVs. A non-negative result is then replaced by the bottom-layer length
					// over |e|, so L 6 and e 0.5 store 12, and a negative result becomes 0. Double
					// division does not throw, so e of 0 yields infinity instead of reaching the
					// catch.
					WallStructure.seisOFoS.Eccentricity = (WallStructure.ResultData.SumMomReSC - WallStructure.ResultData.SumMomDrSC) / WallStructure.ResultData.SumVs;
					WallStructure.seisOFoS.EccentricityNoSurcharge = WallStructure.seisOFoS.Eccentricity;
					if (WallStructure.seisOFoS.Eccentricity >= 0.0)
						WallStructure.seisOFoS.Eccentricity = WallStructure.Reinforcing[bottomLayer].Lngth / System.Math.Abs(WallStructure.seisOFoS.Eccentricity);
					else
						WallStructure.seisOFoS.Eccentricity = 0.0;
				}
				catch
				{
					WallStructure.seisOFoS.Eccentricity = 0;
				}
				if (WallStructure.seisOFoS.Eccentricity < 0.0)
					WallStructure.seisOFoS.Eccentricity = 0.0;
			}
			
			// A negative static eccentricity is clamped to 0 before the check below. Example: e
			// 0.8 with L 6 gives 0.133, which passes against an allowed share of 1/6.
			if (WallStructure.OFoS.Eccentricity < 0.0)
			{
				WallStructure.OFoS.Eccentricity = 0.0;
			}

			// Passes when e / L of the bottom layer is within the allowed share IFoS.Eccentricity.
			return (WallStructure.OFoS.Eccentricity / WallStructure.Reinforcing[bottomLayer].Lngth <= WallStructure.IFoS.Eccentricity);
		}
		
		/// <summary>
		/// Computes the connection capacity of reinforcement layer Idx at the given normal load
		/// from a two-line peak envelope. It returns 0 for a Tensar-R layer that is not on a block
		/// layer and -1 when no connection record exists. Otherwise it stores CRu, CRru, CRcr and
		/// Normal on the layer.
		/// </summary>
		public override double GetConnection(double normal)
		{
			WallStructure.Reinforcing[Idx].IsOnBlockLayer = CheckIfOnBlockLayout(WallStructure, WallStructure.Reinforcing[Idx]);
			if (Routines.Routines.CheckName(WallStructure.Reinforcing[Idx].Vendor.CompanyName, 0, 8, "Tensar-R") == true)
			{
				if (WallStructure.Reinforcing[Idx].IsOnBlockLayer == false)
				{
					return 0;
				}
			}
			
			if (WallStructure.Reinforcing[Idx].ConnRec == null)
			{
				return -1;
			}
			
			double fs;
			double po;
			
			if (WallStructure.Reinforcing[Idx].ConnRec.PeakBreak_M <=  0.0)
			{
				fs = WallStructure.Reinforcing[Idx].ConnRec.PeakSlope1;
				po = WallStructure.Reinforcing[Idx].ConnRec.PeakIntercept1_M;
			}
			else if (normal >= WallStructure.Reinforcing[Idx].ConnRec.PeakBreak_M)
			{
				if (WallStructure.Reinforcing[Idx].ConnRec.PeakIntercept2_M == 0.0 & WallStructure.Reinforcing[Idx].ConnRec.PeakSlope2 == 0.0)
				{
					//GRS doesn't use #2 just a break
					po = WallStructure.Reinforcing[Idx].ConnRec.PeakBreak_M * System.Math.Tan(WallStructure.Reinforcing[Idx].ConnRec.PeakSlope1) + WallStructure.Reinforcing[Idx].ConnRec.PeakIntercept1_M;
					fs = 0;
				}
				else
				{
					fs = WallStructure.Reinforcing[Idx].ConnRec.PeakSlope2;
					po = WallStructure.Reinforcing[Idx].ConnRec.PeakIntercept2_M;
				}
			}
			else
			{
				fs = WallStructure.Reinforcing[Idx].ConnRec.PeakSlope1;
				po = WallStructure.Reinforcing[Idx].ConnRec.PeakIntercept1_M;
			}
			
			double peakFactor = WallStructure.IFoS.ConnPeak;
			
			//  Block Connection Force
			double conn;
			// For a block vendor whose uppercased name matches BASKETS, capacity is the layer's
			// Ltds over the peak factor, whatever the normal load.
			if (Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS") == true)
			{
				conn = WallStructure.Reinforcing[Idx].Ltds / peakFactor;
			}
			else
			{
				// Normal loads above MaxNormal_M are capped at that value. Example: normal 10,
				// slope 30° (tan 0.577) and intercept 5 give 10.77, and a peak factor of 1.5 gives
				// 7.18.
				if (normal <= WallStructure.Reinforcing[Idx].ConnRec.MaxNormal_M)
				{
					if (peakFactor > 0.0)
					{
						conn = ((normal * System.Math.Tan(fs) + po) / (peakFactor));
					}
					else
					{
						// With a zero or negative peak factor, a large value of 10000 stands in
						// for an unlimited ratio.
						conn = 10000;
					}
				}
				else
				{
					if (peakFactor > 0.0)
					{
						conn = ((WallStructure.Reinforcing[Idx].ConnRec.MaxNormal_M * System.Math.Tan(fs) + po) / (peakFactor));
					}
					else
					{
						conn = 10000;
					}
				}
			}
			if (Routines.Routines.EQ(conn, 0))
			{
				// Why would this be? We crashed...
				if (normal > 0)
					System.Windows.Forms.MessageBox.Show("error in connection");
			}
			
			// CRru is CRu over TLot, and CRcr is CRru over ConnCreep. When RuptureConn is set, the
			// returned value becomes Tult_M × CRcr / RF_d, while CRu keeps the envelope value.
			WallStructure.Reinforcing[Idx].CRu = conn;
			WallStructure.Reinforcing[Idx].CRru = WallStructure.Reinforcing[Idx].CRu / WallStructure.Reinforcing[Idx].ConnRec.TLot;
			WallStructure.Reinforcing[Idx].CRcr = WallStructure.Reinforcing[Idx].CRru / WallStructure.Reinforcing[Idx].ConnRec.ConnCreep;
			
			if (WallStructure.Reinforcing[Idx].ConnRec.RuptureConn)
			{
				conn = WallStructure.Reinforcing[Idx].Tult_M * WallStructure.Reinforcing[Idx].CRcr;
				
				conn /= WallStructure.Reinforcing[Idx].RF_d;
			}
			
			
			WallStructure.Reinforcing[Idx].Normal = normal;
			return conn;
		}
		
		/// <summary>
		/// Grows FreinLength by Geometry.Increment until the smaller of the base and foundation
		/// sliding ratios meets IFoS.Sliding and, with seismic on, seismic sliding meets
		/// seisIFoS.Sliding. A fixed length skips the search. Example: start 4, increment 0.5,
		/// first passing at 5 takes three passes.
		/// </summary>
		public override void SetSlidingLength()
		{
			double lgth;
			double Fs = - 1;
			double seismicSliding = 0;

			lgth = WallStructure.ResultData.FreinLength;
			Fs = - 1;
			if (WallStructure.Geometry.FixedLen > 0.0)
				return;
			
			while (Fs < WallStructure.IFoS.Sliding | (WallStructure.Seismic.SeismicOn && seismicSliding < WallStructure.seisIFoS.Sliding))
			{
				// Just want sliding
				CalcReactions(0, lgth);
				CalcWeights();
				CalcVerticals();
				CalcHorizontals();
				CalcLengths();
				CalcLengthsCenter();
				SumForces();
				CalcSliding();
				Fs = System.Math.Min(WallStructure.OFoS.Sliding, WallStructure.OFoS.SlidingFndn);
				if (WallStructure.Seismic.SeismicOn == true)
				{
					// The seismic sliding ratio is read after CalcSeismicExt, so it reflects that
					// call for the current trial length.
					CalcSeismicExt();
					seismicSliding = WallStructure.seisOFoS.Sliding;
					if (Fs < WallStructure.IFoS.Sliding || seismicSliding < WallStructure.seisIFoS.Sliding)
					{
						lgth += WallStructure.Geometry.Increment;
					}
					else
					{
						WallStructure.ResultData.FreinLength = lgth;
					}
				}
				else
				{
					if (Fs < WallStructure.IFoS.Sliding)
					{
						lgth += WallStructure.Geometry.Increment;
					}
					else
					{
						WallStructure.ResultData.FreinLength = lgth;
					}
				}

				// Past three times GradeTop.Y the user is asked; answering Yes sets the global
				// flag so later passes skip the prompt. Either answer lets the length keep
				// growing.
				if (lgth > 3 * WallStructure.GeoPts.GradeTop.Y)
				{
					if (!GlobalVar.NoteOnReinforcementLengths)
					{
						System.Windows.Forms.DialogResult answer = System.Windows.Forms.MessageBox.Show("Reinforcement lengths are > 3x the wall height ", "Override?", System.Windows.Forms.MessageBoxButtons.YesNo);

						switch (answer)
						{
							case System.Windows.Forms.DialogResult.Yes:

								GlobalVar.NoteOnReinforcementLengths = true;
								break;
							case System.Windows.Forms.DialogResult.No:

								break;
						}
					}
					WallStructure.ResultData.FreinLength = lgth;
				}
				


			}
			WallStructure.ResultData.FreinLength = lgth;
		}
		
		/// <summary>
		/// Grows the length the same way, but runs the full moment chain and CalcOverturning on
		/// each pass; a fixed length returns true at once. Overturning is reset to 0 so at least
		/// one pass runs. Example: start 4 with increment 0.5 makes the eleventh and last pass test
		/// 9.
		/// </summary>
		public override bool SetOverturningLength()
		{
			if (WallStructure.Geometry.FixedLen > 0.0)
				return true;
			
			// This local copy is written back to ResultData only when a trial length passes.
			double FreinLength = WallStructure.ResultData.FreinLength;
            WallStructure.OFoS.Overturning = 0;

            int repeats = 0;

			while (WallStructure.OFoS.Overturning < WallStructure.IFoS.Overturning)
			{
				CalcReactions(0, FreinLength);
				CalcWeights();
				CalcVerticals();
				CalcHorizontals();
				CalcLengths();
				CalcLengthsCenter();
				SumForces();
				CalcMoments();
				CalcMomentsCenter();
				SumMoments();
				SumMomentsCenter();
				CalcOverturning();
				
				if (WallStructure.OFoS.Overturning < WallStructure.IFoS.Overturning)
				{
					FreinLength += WallStructure.Geometry.Increment;
				}
				else
				{
					WallStructure.ResultData.FreinLength = FreinLength;
				}
                repeats++;
                // The search gives up after 11 passes and reports failure to the caller.
                if (repeats > 10)
                {
					System.Windows.Forms.MessageBox.Show("Error setting lengths for Overturning");
                    return false;
                }

            }
            // Remember- these are two different lengths for base and overturning... not connections
			return (WallStructure.OFoS.Overturning >= WallStructure.IFoS.Overturning);
		}
		
		/// <summary>
		/// A batter under 10 degrees (radians internally) is treated as a vertical face and returns
		/// 0; otherwise the batter itself is returned. Neither parameter is read.
		/// </summary>
		public override double SetFaceAngle(string method, bool levelingPad)
		{
			if (WallStructure.Geometry.Batter < Util.Radians(10d))
				return 0d;
			else
				return WallStructure.Geometry.Batter;
		}
		
		/// <summary>
		/// Effective width is the bottom-layer length minus twice the no-surcharge eccentricity, so
		/// L 6 and e 0.5 give 5. A negative eccentricity keeps the full length, and gravity walls
		/// or walls without reinforcement use the leveling pad width.
		/// </summary>
		private double CalcBaseWidthNoSurcharge()
		{
			double width = 0;
			if (!GlobalVar.Gravity && WallStructure.Reinforcing.Count > 0)
			{
				if (WallStructure.OFoS.EccentricityNoSurcharge >= 0.0)
				{
					width = WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Lngth - 2 * System.Math.Abs(WallStructure.OFoS.EccentricityNoSurcharge);
				}
				else
				{
					width = WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Lngth;
				}
			}
			else
			{
				width = WallStructure.Geometry.LpWidth;
			}
			return width;
		}
		
		// now just reinforcement length (Routed BaseWidth) because leveling pad is flat and does not "fix" eccentricity as does gravity base
		private double GetFootingWidth()
		{
			// Uses the same L − 2e rule with the overall eccentricity and falls back to LpWidth
			// without reinforcement. A gravity wall on a gravel pad adds the pad thickness.
			double width = 0;
			if (WallStructure.Reinforcing.Count > 0)
			{
				if (WallStructure.OFoS.Eccentricity >= 0.0)
					width = WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Lngth - 2 * System.Math.Abs(WallStructure.OFoS.Eccentricity);
				else
					width = WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].Lngth;
			}
			else
			{
				width = WallStructure.Geometry.LpWidth;
			}

			if (GlobalVar.Gravity)
			{
				if (WallStructure.LevelingPad == LevelingPdTypes.lpGravel)
				{
					width += WallStructure.Geometry.LpThickness;
				}
			}
			return width;
		}
		
		private void CreateBearingFactors()
		{
			// A phi of zero or less gets fixed cohesive factors. Otherwise Nq =
			// e^(π·tanφ)·tan²(45° + φ/2), Nc = (Nq − 1)/tanφ and Nγ = 2(Nq + 1)·tanφ. Example: φ
			// 30° gives Nq 18.4, Nc 30.1 and Nγ 22.4.
			if (WallStructure.FoundationSoil.Phi <= 0.0)
			{
				WallStructure.ResultData.Nc = (float)(5.7); // C1-3/5/12
				WallStructure.ResultData.Nq = 1;
				WallStructure.ResultData.Ng = 0;
			}
			else
			{
				WallStructure.ResultData.Nq = System.Math.Exp(System.Math.PI * System.Math.Tan(WallStructure.FoundationSoil.Phi)) * Util.Square(System.Math.Tan(System.Math.PI / 4d + WallStructure.FoundationSoil.Phi / 2d));
				WallStructure.ResultData.Nc = System.Convert.ToSingle((WallStructure.ResultData.Nq - 1d) / System.Math.Tan(WallStructure.FoundationSoil.Phi));
				WallStructure.ResultData.Ng = System.Convert.ToSingle(2d * (WallStructure.ResultData.Nq + 1d) * System.Math.Tan(WallStructure.FoundationSoil.Phi));
			}
		}
	}	
}
