/*
 * Lays out the reinforcing layers of a block wall for the LRFD design and supplies the per-layer
 * values that the design's checks read: failure-plane distances, confinement, normal force, face
 * shear, bending ratio and seismic safety factors. SetGridLayout fills WallStructure.Reinforcing
 * from the top course downward, or re-tests layers that already exist. It keeps its position in
 * the shared Idx and LayerDepth fields and tests each layer through TestLayer. The neighbour-based
 * methods take idx+1 as the layer beneath idx, so they depend on that top-down order.
 * ResultData.FreinLength is the common length that new layers copy and that the lengthening
 * routines raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using CydaZo;

using CydaZo.Routines;

namespace CydaZo
{
  public partial class ReinforcedDesignLRFD : ReinforcedDesign
  {
    /// <summary>
    /// Grid that each added block-layer copy is cloned from. SetGridLayout sets it to the third
    /// grid if present, else the secondary grid, else the primary grid.
    /// </summary>
    public Reinforcing _layerTemplate = null;
    /// <summary>
    /// Initialisation routine
    /// </summary>
    /// <param name="refHeight"></param>
    public virtual void SetGridLayout(double refHeight)
    {

      Abort = false;
      // Zero when the wall has no rows, so a later division by BlockHt would not give a finite
      // spacing.
      BlockHt = WallStructure.WallRows.Count > 0 ? Routines.Routines.GetBlockHeight() : Util.ft_mt(0.0);

      // For block vendor names that pass this seven-character name check, layers go on every
      // course or on a rounded override spacing, with no top offset.
      if (CydaZo.Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS"))
      {
        // With an override, the maximum spacing is rounded to whole blocks. For example,
        // MaxGridSpacing 0.5 with BlockHt 0.2 gives Math.Round(2.5) = 2 under default to-even
        // rounding, so the spacing is 0.4.
        WMaxSpacing = (WallStructure.Geometry.OverrideSpacing ? Math.Round(WallStructure.Geometry.MaxGridSpacing / BlockHt, 0) * BlockHt : BlockHt);
        TopSpacing = 0;
        LayerSpacing = WMaxSpacing;
      }
      else
      {

        // One specific grid vendor and block vendor pairing always uses a single block as the top
        // spacing, whatever the block height.
        if (GlobalVar.GridVendor == "Tensar" && GlobalVar.BlockVendor.CompanyName == "ReCon")
        {
          TopSpacing = BlockHt;
        }
        else
        {
          // Blocks shorter than the converted one-unit threshold need two courses of top spacing.
          // Taller blocks need one.
          if (BlockHt < Util.ft_mt(1d))
          {
            TopSpacing = 2d * BlockHt;
          }
          else
          {
            TopSpacing = BlockHt;
          }
        }

        LayerSpacing = (WMaxSpacing / BlockHt) * BlockHt; //increment block layers
      }


      Idx = 0;

      // A new calculation cannot start without a primary grid, and a recheck cannot start without
      // existing layers. In both cases the method shows a message and returns before touching the
      // layer list.
      if (WallStructure.CalcMode == TCalcMode.cmNewCalc)
      {
        if (PrimGrid == null)
        {

          MessageBox.Show("no primary reinforcing selected");
          return;
        }
      }
      else
      {
        if (WallStructure.Reinforcing.Count == 0)
        {
          MessageBox.Show("No reinforcing exists in design");
          return;
        }
      }


      if (WallStructure.CalcMode == TCalcMode.cmNewCalc)
      {

        // The new calculation discards any earlier layers. Index 0 becomes the top layer, and each
        // later index lies one spacing lower.
        WallStructure.Reinforcing = new List<Reinforcing>();
        if (ThirdGrid != null)
        {
          ThirdGrid.Rc = WallStructure.Geometry.Rc; //assign the wall's reduction coefficient to the reinforcing
          WallStructure.Reinforcing.Add(new Reinforcing(ThirdGrid));
          WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
          _layerTemplate = ThirdGrid;
        }
        else if (SecGrid != null)
        {
          SecGrid.Rc = WallStructure.Geometry.Rc; //assign the wall's reduction coefficient to the reinforcing
          WallStructure.Reinforcing.Add(new Reinforcing(SecGrid));
          WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
          _layerTemplate = SecGrid;
        }
        else if (PrimGrid != null)
        {
          PrimGrid.Rc = WallStructure.Geometry.Rc; //assign the wall's reduction coefficient to the reinforcing
          WallStructure.Reinforcing.Add(new Reinforcing(PrimGrid));
          WallStructure.Reinforcing[WallStructure.Reinforcing.Count - 1].IsOnBlockLayer = true;
          _layerTemplate = PrimGrid;
        }
        // This count can only be zero here if no grid was assigned, because the primary grid was
        // already checked above.
        if (WallStructure.Reinforcing.Count == 0)
        {
          MessageBox.Show("No reinforcing has been added to the list");
        }
        else

        {
          double py;
          // For one block vendor, the top layer sits half a block below the whole course nearest
          // to Ht − TopSpacing. For example, Ht 3.0, BlockHt 0.2 and TopSpacing 0.4 give
          // round(13)·0.2 − 0.1 = 2.5.
          if (GlobalVar.BlockVendor.CompanyName == "LockLoad")
          {
            py = (Math.Round((WallStructure.Geometry.Ht - TopSpacing) / BlockHt, 0) * BlockHt) - BlockHt / 2;
          }
          else
          {
            // Other vendors use one course below the highest whole course. For example, Ht 3.0 and
            // BlockHt 0.2 give ty = 3.0 and py = 2.8.
            double ty = (Math.Truncate(WallStructure.Geometry.Ht / BlockHt) * BlockHt);
            py = ty - BlockHt;
          }

          if (GlobalVar.BlockVendor.CompanyName != "")
          {
            // The Length > 7 guard keeps Substring(7, 1) in range. When the vendor prefix and the
            // grid code's eighth character match, the top layer drops a further half block.
            if (String.Concat(GlobalVar.BlockVendor.CompanyName.Take(5)) == "ReCon" && GlobalVar.GridVendor.Length > 7 && GlobalVar.GridVendor.Substring(7, 1) == "R")
            {
              //recon exception allowance
              py -= BlockHt / 2d;
            }
          }

          // The horizontal origin follows the face line: py·tan(Alpha − π/2) is the offset at that
          // height. Every later layer in the loop below uses the same rule.
          WallStructure.Reinforcing[0].Origin = new PointF((float)(py * Math.Tan(WallStructure.Geometry.Alpha - Math.PI / 2)), (float)py);
          WallStructure.Reinforcing[0].Lngth = WallStructure.ResultData.FreinLength;
          CalcReactions((double)WallStructure.Reinforcing[0].Origin.Y, WallStructure.Reinforcing[0].Lngth);
          LayerDepth = GetDepth((double)WallStructure.Reinforcing[0].Origin.Y);
          // A failed test ends the layout. The layers added so far stay in the list.
          if (!TestLayer()) return;
          LayerDepth += LayerSpacing;

          // Layers are added one LayerSpacing deeper until the next depth would come within a
          // quarter block of the base. Abort, cleared at the start, also ends the loop. Each new
          // layer's Origin.Y is Ht − LayerDepth.
          while (LayerDepth <= WallStructure.Geometry.Ht - 0.25 * BlockHt && !Abort)
          {

            Idx += 1;
            WallStructure.Reinforcing.Add(new Reinforcing(_layerTemplate));
            WallStructure.Reinforcing[Idx].Lngth = WallStructure.ResultData.FreinLength;
            WallStructure.Reinforcing[Idx].Origin = new PointF((float)((WallStructure.Geometry.Ht - LayerDepth) * Math.Tan(WallStructure.Geometry.Alpha - Math.PI / 2)), (float)(WallStructure.Geometry.Ht - LayerDepth));
            WallStructure.Reinforcing[Idx].IsOnBlockLayer = true;
            CalcGeometry(LayerDepth, WallStructure.Reinforcing[Idx].Lngth);

            if (!TestLayer()) return;
            LayerDepth += LayerSpacing;
            // For names passing the vendor check, a depth that reaches the full height adds one
            // more layer at the origin (0, 0), which is the base course.
            if (CydaZo.Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS") && LayerDepth >= WallStructure.Geometry.Ht)
            {
              //basket exception as layerDepth is rounded up due to top spacing for spacing 
              Idx += 1;
              WallStructure.Reinforcing.Add(new Reinforcing(_layerTemplate));
              WallStructure.Reinforcing[Idx].Lngth = WallStructure.ResultData.FreinLength;
              WallStructure.Reinforcing[Idx].Origin = new PointF(0, 0);
              WallStructure.Reinforcing[Idx].Rc = WallStructure.Geometry.Rc;
              WallStructure.Reinforcing[Idx].IsOnBlockLayer = true;
              CalcGeometry(LayerDepth, WallStructure.Reinforcing[Idx].Lngth);
              if (!TestLayer()) return;

            }
          }

          // The method stops here when the remaining height fits within WMaxSpacing and one of
          // these also holds: there is at most one layer, the vendor check passes, or the last
          // layer is already within two blocks of the base.
          if (WallStructure.Geometry.Ht - LayerDepth <= WMaxSpacing && (WallStructure.Reinforcing.Count <= 1 || CydaZo.Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS") || (Math.Round(WallStructure.Reinforcing[Idx].Origin.Y, 2) <= Math.Round(2 * BlockHt, 2)))) return;
          //'at least 2 additional layers are needed

          TmpHt = WallStructure.Reinforcing[Idx].Origin.Y / BlockHt;
          // TmpHt is the last layer's height in blocks. At two blocks or fewer, no extra layer is
          // added.
          if (TmpHt <= 2) return;
          Idx += 1;
          if (Idx > 1)
          {
            // With several layers, the extra layer copies the layer above it and sits one block
            // above the base, offset by tan(Batter + Tilt).
            WallStructure.Reinforcing.Add(new Reinforcing(WallStructure.Reinforcing[Idx - 1]));
            WallStructure.Reinforcing[Idx].Origin = new PointF((float)(Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * BlockHt), (float)BlockHt);
            WallStructure.Reinforcing[Idx].Lngth = WallStructure.ResultData.FreinLength;
            WallStructure.Reinforcing[Idx].Rc = WallStructure.Geometry.Rc;
            WallStructure.Reinforcing[Idx].IsOnBlockLayer = true;
          }
          else
          {
            // With only one earlier layer, the PrimGrid instance itself is added. The origin,
            // length and Rc set below are therefore written onto PrimGrid as well.
            WallStructure.Reinforcing.Add(PrimGrid);
            // The height is two thirds of the wall, rounded to a whole course by Convert.ToInt16.
            // For example, Ht 3.0 and BlockHt 0.2 give 10 courses, so tmpY = 2.0.
            double tmpY = (double)(Convert.ToInt16(2f / 3f * WallStructure.Geometry.Ht / BlockHt)) * BlockHt;
            WallStructure.Reinforcing[Idx].Origin = new PointF((float)(Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * tmpY), (float)tmpY);
            WallStructure.Reinforcing[Idx].Lngth = WallStructure.ResultData.FreinLength;
            WallStructure.Reinforcing[Idx].Rc = WallStructure.Geometry.Rc;
            WallStructure.Reinforcing[Idx].IsOnBlockLayer = true;
          }
          TestLayer();
        }
      }
      else //'otherwise existing reinforcing exist
      {
        // In a recheck, every existing layer is tested at its own depth. The layer list itself is
        // not changed.
        for (Idx = 0; Idx < WallStructure.Reinforcing.Count; Idx++)
        {
          LayerDepth = GetDepth((double)WallStructure.Reinforcing[Idx].Origin.Y);
          TestLayer();

        }
      }
    }


    public override double CalcGridPressure(double height, bool seismic)
    {

      // This LRFD design returns zero grid pressure for both static and seismic cases.
      return 0;
    }

    public override void CalcExtGridPressure(double height, double length)
    {
      // Driving pressures come from CalcReactions at the given height and length. GetDrivingForces
      // uses the same path.
      CalcReactions(height, length);
    }

    public override bool TensionOk(double tens)
    {
      // The comparison is strict, so a tension equal to Design fails.
      return tens < Design;
    }

    public override bool TensionSOk(double tens)
    {
      return (tens < TsDesign);
    }

    /// <summary>
    /// 'Calculation for past ff
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public override double GetIntermediatePastFp(int idx)
    {
      double lPtoFf = 0;
      double xToBot = 0;
      double yHt = WallStructure.Reinforcing[idx].Origin.Y;


      // xToBot is the layer length plus the face offset at that height, the same offset
      // SetGridLayout gives Origin.X.
      xToBot = WallStructure.Reinforcing[idx].Lngth + yHt * Math.Tan(WallStructure.Geometry.Alpha - Math.PI / 2);

      // get critical failure plane at bottom of wall (debonding mode)
      double lFailureToBot = 0;
      // The failure plane rises from BottomBack.X over the vertical gap to the layer beneath. For
      // the lowest layer it rises over the layer's full height. For example, Y 2.0 and 1.6 with
      // tan(FRho) = 1 and BottomBack.X 0.3 give 0.7.
      if (idx < WallStructure.Reinforcing.Count - 1)
      {
        lFailureToBot = (WallStructure.Reinforcing[idx].Origin.Y - WallStructure.Reinforcing[idx + 1].Origin.Y) / Math.Tan(WallStructure.InternalEP.FRho) + WallStructure.GeoPts.BottomBack.X;
      }
      else
      {
        lFailureToBot = WallStructure.Reinforcing[idx].Origin.Y / Math.Tan(WallStructure.InternalEP.FRho) + WallStructure.GeoPts.BottomBack.X;
      }

      // The result is the length of grid beyond the failure plane. It can be negative when the
      // failure plane lies past the grid end.
      lPtoFf = xToBot - lFailureToBot;

      return lPtoFf;
    }


    /// <summary>
    /// Calculation for infront ff
    /// </summary>
    /// <param name="idx"></param>
    /// <returns></returns>
    public override double GetIntermediateInFrontFp(int idx)
    {
      double tmpInFrontFp = 0d;
      double tmpYToFf = 0d;
      double tmpXHt = 0d;


      // The second-lowest layer measures both the batter offset and the failure plane over its
      // full height, without the BottomBack.X term.
      if (idx == (WallStructure.Reinforcing.Count - 2))
      {
        //overlap towards back or stagger
        tmpXHt = WallStructure.Reinforcing[idx].Origin.Y * Math.Tan(WallStructure.Geometry.Batter);
        tmpYToFf = WallStructure.Reinforcing[idx].Origin.Y / Math.Tan(WallStructure.InternalEP.FRho);
      }
      else if (idx < (WallStructure.Reinforcing.Count - 2))
      {
        // Higher layers measure down to the layer two below when that one lies on a block layer.
        // Otherwise they skip to three below while one exists.
        if (WallStructure.Reinforcing[idx + 2].IsOnBlockLayer)
        {
          tmpXHt = (WallStructure.Reinforcing[idx].Origin.Y - WallStructure.Reinforcing[idx + 2].Origin.Y) * Math.Tan(WallStructure.Geometry.Batter);
          tmpYToFf = (WallStructure.Reinforcing[idx].Origin.Y - WallStructure.Reinforcing[idx + 2].Origin.Y) / Math.Tan(WallStructure.InternalEP.FRho);
        }
        else if (idx < (WallStructure.Reinforcing.Count - 3))
        {
          tmpXHt = (WallStructure.Reinforcing[idx].Origin.Y - WallStructure.Reinforcing[idx + 3].Origin.Y) * Math.Tan(WallStructure.Geometry.Batter);
          tmpYToFf = (WallStructure.Reinforcing[idx].Origin.Y - WallStructure.Reinforcing[idx + 3].Origin.Y) / Math.Tan(WallStructure.InternalEP.FRho);
        }
        else
        {
          // If three below does not exist, the full height is used, and the BottomBack.X offset is
          // added to the failure plane.
          tmpXHt = WallStructure.Reinforcing[idx].Origin.Y * Math.Tan(WallStructure.Geometry.Batter);
          tmpYToFf = (WallStructure.Reinforcing[idx].Origin.Y / Math.Tan(WallStructure.InternalEP.FRho) + WallStructure.GeoPts.BottomBack.X);
        }
      }
      else
      {
        // The lowest layer, or any index past the list, gets no batter offset, so only the
        // failure-plane distance is returned.
        tmpYToFf = (WallStructure.Reinforcing[idx].Origin.Y / Math.Tan(WallStructure.InternalEP.FRho) + WallStructure.GeoPts.BottomBack.X);
      }

      // The distance from the face to the failure plane, less the setback of the face batter over
      // the same height.
      tmpInFrontFp = tmpYToFf - tmpXHt;
      return tmpInFrontFp;
    }
    /// <summary>
    /// Get confinement from proper soil, depth, external <br />
    /// is on grid layer?  <br />
    ///   if True, confinement is vert * proper soil * local length <br />
    ///   if False, confinement is minimum of  <br />
    ///     vert * proper soil * local length  <br />
    ///     vert * proper soil * length in front <br />
    /// </summary>
    /// <param name="wallStructure"></param>
    /// <param name="idx"></param>
    /// <returns></returns>
    public override double GetintermediateConfinement(WallStructure wallStructure, int idx)
    {
      //'local normal stress
      double normal;

      double rho = wallStructure.InternalEP.FRho;

      if (wallStructure.Reinforcing[idx].IsOnBlockLayer)
      {
        // A layer on a block course is confined over its local embedded length LeLocal. Other
        // layers take the smaller of the LeLocal and in-front lengths.
        normal = GetDepth((double)wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocal;
      }
      else
      {
        normal = Math.Min(GetDepth((double)wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocal, GetDepth((double)wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocalInFront);
      }

      if (wallStructure.Geometry.Water) // Then ' alter normal stress for water
      {
        double waterY = wallStructure.GeoPts.W_ElevMSEBack.Y;
        if (wallStructure.Reinforcing[idx].Origin.Y < waterY)
        {
          // Below the water line, the dry unit weight over the submerged height is removed,
          // clamped at zero, and replaced by the buoyant weight GammaSat − GammaWater. For
          // example, 1 unit of submerged height with Gamma 18, GammaSat 20, GammaWater 9.81 and
          // LeLocal 2 changes normal by −36 + 20.38.
          normal = normal - ((waterY - wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocal);

          if (normal < 0)
          {
            normal = 0; //'negative normal stress not allowed
          }

          normal = normal + ((waterY - wallStructure.Reinforcing[idx].Origin.Y) * (wallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater) * wallStructure.Reinforcing[idx].LeLocal);

        }

      }


      //Get distance to failure plane at the bottom
      double L_FailureToBot = 0;
      double L_FailurePlane = 0;
      if (idx < wallStructure.Reinforcing.Count - 1)
      {
        // The failure plane at this layer starts from the gap to the layer below, or from the full
        // height for the lowest layer, as in GetIntermediatePastFp.
        L_FailureToBot = wallStructure.Reinforcing[idx].Origin.Y - wallStructure.Reinforcing[idx + 1].Origin.Y;
        L_FailurePlane = (L_FailureToBot / Math.Tan(rho) + wallStructure.GeoPts.BottomBack.X);
      }
      else
      {
        L_FailureToBot = wallStructure.Reinforcing[idx].Origin.Y;
        L_FailurePlane = (L_FailureToBot / Math.Tan(rho) + wallStructure.GeoPts.BottomBack.X);
      }



      double gridEndX = wallStructure.Reinforcing[idx].Origin.X + wallStructure.Reinforcing[idx].Lngth;
      // The slope surcharge applies only on a non-flat slope whose toe lies before
      // CalcReinEndTop.X.
      if (wallStructure.GeoPts.SlopeToe.X < wallStructure.GeoPts.CalcReinEndTop.X && (wallStructure.Geometry.SlopeAngle != 0))
      {
        double tmpyHeightInFront = (L_FailurePlane - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);// 'height of slope in front of critical failure plane

        double tmpyHeightOutFront = 0;//'height of slope in front of confinement length
        if (gridEndX < wallStructure.GeoPts.SlopeOff.X)
        {
          tmpyHeightOutFront = (gridEndX - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);
        }
        else
        {
          // Past the slope crest, the surcharge height is capped at the full slope rise.
          tmpyHeightOutFront = wallStructure.GeoPts.SlopeOff.Y - wallStructure.GeoPts.SlopeToe.Y;
        }

        // The added load is a trapezoid of soil. It averages the slope heights at the failure
        // plane and at the grid end, times the horizontal distance between them, times the
        // external unit weight.
        normal = normal + ((tmpyHeightInFront + tmpyHeightOutFront) / 2) * (gridEndX - L_FailurePlane) * wallStructure.ExternalSoil.Gamma;
      }



      double tmpmin = 0d;
      double tmpmax = 0d;
      // Dead load counts only where its strip [DLOffset.X, DLOffset.X + DeadWidth] overlaps the
      // length from the failure plane to the grid end. For example, with DLOffset.X 1, DeadWidth
      // 2, failure plane 0.7 and grid end 2.5, the overlap is 2.5 − 1 = 1.5.
      if (wallStructure.GeoPts.DLOffset.X < L_FailurePlane)
      {
        tmpmin = L_FailurePlane;
      }
      else
      {
        tmpmin = wallStructure.GeoPts.DLOffset.X;
      }

      if (gridEndX > wallStructure.GeoPts.DLOffset.X + wallStructure.Geometry.DeadWidth)
      {
        tmpmax = wallStructure.GeoPts.DLOffset.X + wallStructure.Geometry.DeadWidth;
      }
      else
      {
        tmpmax = gridEndX;
      }

      // Any non-positive overlap adds nothing.
      if (tmpmax - tmpmin > 0)
      {
        normal = normal + (tmpmax - tmpmin) * wallStructure.Geometry.DeadLoad;
      }

      return normal;
    }


    /// <summary>
    /// Same as GetintermediateConfinement, but every term uses only the in-front length
    /// LeLocalInFront, with no block-layer choice.
    /// </summary>
    public override double GetintermediateConfinementInFront(WallStructure wallStructure, int idx)
    {
      //'local normal stress
      double normal;

      double rho = wallStructure.InternalEP.FRho;


      normal = GetDepth((double)wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocalInFront;

      // '// debond zone is NOT on a grid layer, so be careful here

      if (wallStructure.Geometry.Water) // Then ' alter normal stress for water
      {
        double waterY = wallStructure.GeoPts.W_ElevMSEBack.Y;
        if (wallStructure.Reinforcing[idx].Origin.Y < waterY)
        {
          normal = normal - (waterY - wallStructure.Reinforcing[idx].Origin.Y) * wallStructure.InternalSoil.Gamma * wallStructure.Reinforcing[idx].LeLocalInFront;

          if (normal < 0)
          {
            normal = 0; //'negative normal stress not allowed
          }

          normal = normal + (waterY - wallStructure.Reinforcing[idx].Origin.Y) * (wallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater) * wallStructure.Reinforcing[idx].LeLocalInFront;
        }
      } //'end water


      //Get distance to failure plane at the bottom
      double L_FailureToBot = 0;
      double L_FailurePlane = 0;
      if (idx < wallStructure.Reinforcing.Count - 1)
      {
        L_FailureToBot = wallStructure.Reinforcing[idx].Origin.Y - wallStructure.Reinforcing[idx + 1].Origin.Y;
        L_FailurePlane = (L_FailureToBot / Math.Tan(rho) + wallStructure.GeoPts.BottomBack.X);
      }
      else
      {
        L_FailureToBot = wallStructure.Reinforcing[idx].Origin.Y;
        L_FailurePlane = (L_FailureToBot / Math.Tan(rho) + wallStructure.GeoPts.BottomBack.X);
      }



      double gridEndX = wallStructure.Reinforcing[idx].Origin.X + wallStructure.Reinforcing[idx].Lngth;

      if (wallStructure.GeoPts.SlopeToe.X < wallStructure.GeoPts.CalcReinEndTop.X && (wallStructure.Geometry.SlopeAngle != 0))
      {
        double tmpyHeightInFront = (L_FailurePlane - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);// 'height of slope in front of critical failure plane

        double tmpyHeightOutFront = 0;//'height of slope in front of confinement length
        if (gridEndX < wallStructure.GeoPts.SlopeOff.X)
        {
          tmpyHeightOutFront = (gridEndX - wallStructure.GeoPts.SlopeToe.X) * Math.Tan(wallStructure.Geometry.SlopeAngle);
        }
        else
        {
          tmpyHeightOutFront = wallStructure.GeoPts.SlopeOff.Y - wallStructure.GeoPts.SlopeToe.Y;
        }

        normal = normal + ((tmpyHeightInFront + tmpyHeightOutFront) / 2) * (gridEndX - L_FailurePlane) * wallStructure.ExternalSoil.Gamma;
      }



      double tmpmin = 0;
      double tmpmax = 0;
      if (wallStructure.GeoPts.DLOffset.X < L_FailurePlane)
      {
        tmpmin = L_FailurePlane;
      }
      else
      {
        tmpmin = wallStructure.GeoPts.DLOffset.X;
      }

      if (gridEndX > wallStructure.GeoPts.DLOffset.X + wallStructure.Geometry.DeadWidth)
      {
        tmpmax = wallStructure.GeoPts.DLOffset.X + wallStructure.Geometry.DeadWidth;
      }
      else
      {
        tmpmax = gridEndX;
      }

      if (tmpmax - tmpmin > 0)
      {
        normal = normal + (tmpmax - tmpmin) * wallStructure.Geometry.DeadLoad;
      }



      return normal;
    }



    /// <summary>
    /// Return length from Pa to Ff
    /// </summary>
    /// <returns></returns>
    public override double SetGridPastFp(int idx)
    {
      double tmpTanRho;
      // With seismic analysis on, the seismic failure-plane angle FRho_S replaces the static one.
      if (WallStructure.Seismic.SeismicOn)
      {
        tmpTanRho = Math.Tan(WallStructure.InternalEP.FRho_S);
      }
      else
      {
        tmpTanRho = Math.Tan(WallStructure.InternalEP.FRho);
      }

      double gridEndX = WallStructure.Reinforcing[idx].Lngth + WallStructure.Reinforcing[idx].Origin.Y * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt);
      double failurePlaneX = WallStructure.Reinforcing[idx].Origin.Y / tmpTanRho + WallStructure.GeoPts.BottomBack.X;

      // Lengthening happens only when no fixed length is set, meaning FixedLen is within 0.001 of
      // zero. A fixed length is returned unchanged, even if its embedment is short.
      if (Routines.Routines.LTE(Math.Abs(WallStructure.Geometry.FixedLen), 0.001))
      {

        if ((gridEndX - failurePlaneX) < WallStructure.Geometry.MinEmbedmentLength)
        {
          // Each pass adds Increment to the layer until its embedment past the failure plane
          // reaches MinEmbedmentLength. For example, gridEndX 2.1, failure plane 1.3, minimum 1.0
          // and Increment 0.25 give one pass, ending at 1.05.
          do
          {
            // ' this is done so that initial geomety optimization works properly
            gridEndX = failurePlaneX + WallStructure.Geometry.MinEmbedmentLength;
            WallStructure.Reinforcing[idx].Lngth = WallStructure.Reinforcing[idx].Lngth + WallStructure.Geometry.Increment;
            gridEndX = WallStructure.Reinforcing[idx].Lngth + WallStructure.Reinforcing[idx].Origin.Y * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt);
            // Only the lowest layer writes its new length back to FreinLength, which later layers
            // and methods copy.
            if (idx == WallStructure.Reinforcing.Count - 1)
            {
              WallStructure.ResultData.FreinLength = WallStructure.Reinforcing[idx].Lngth;
            }
          }
          while ((gridEndX - failurePlaneX) < WallStructure.Geometry.MinEmbedmentLength);
        }
      }

      return gridEndX - failurePlaneX;
    }

    /// <summary>
    /// Return values for pullout based off fixed soil data 
    /// </summary>
    /// <param name="i"></param>
    /// <param name="wallStructure"></param>
    /// <param name="n"></param>
    /// <param name="nLocal"></param>
    private void GetPullout(int i, WallStructure wallStructure, double n, double nLocal)
    {
      //actual computations
      if (n <= 0)
      {
        // With no normal force, only Pullout is zeroed. The seismic and local pullouts keep their
        // earlier values.
        wallStructure.Reinforcing[i].Pullout = 0;
      }
      else if (wallStructure.Seismic.SeismicOn)
      {
        //seismic condition
        wallStructure.Reinforcing[i].SPullout = 2.0 * n * Math.Tan(wallStructure.InternalSoil.Phi) * wallStructure.Reinforcing[i].Ci;

        // Seismic intermediate pullout is computed only from the third layer on, meaning index
        // above 1.
        if (i > 1 && wallStructure.Reinforcing[i].Intermediate == true) //intermediate
        {
          wallStructure.Reinforcing[i].SpulloutIntermediate = 2.0 * nLocal * Math.Tan(wallStructure.InternalSoil.Phi) * wallStructure.Reinforcing[i].Ci;
        }
      }
      else
      {
        if (wallStructure.Reinforcing[i].Intermediate == false)
        {  //primary grid 
          wallStructure.Reinforcing[i].Pullout = 2.0 * n * Math.Tan(wallStructure.InternalSoil.Phi) * wallStructure.Reinforcing[i].Ci;
          if (wallStructure.Reinforcing[i].Tmax <= 0)
          {
            // A non-positive Tmax is floored at 1.
            wallStructure.Reinforcing[i].Tmax = 1;
          }
        }
        else  //'intermediate layer 
        {
          wallStructure.Reinforcing[i].LocalPullout = 2.0 * nLocal * Math.Tan(wallStructure.InternalSoil.Phi) * wallStructure.Reinforcing[i].Ci;
          if (wallStructure.Reinforcing[i].LocalPullout <= 0)
          {
            // A non-positive local pullout is floored at 1.
            wallStructure.Reinforcing[i].LocalPullout = 1;
          }
        }
      }
    }

    /// <summary>
    /// Compute normal force from weights, earth pressures and dead load
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public override double GetNormal(int index)
    {
      double Pa = 0;
      double Ps = 0, Pas2 = 0, PaSD = 0, PaSUniform = 0;
      double normal;

      // The normal force sums result weights 2 through 6. Weight 1 joins only when the face-shear
      // preference is set.
      normal = WallStructure.ResultData.Weight[2] + WallStructure.ResultData.Weight[3] + WallStructure.ResultData.Weight[4] + WallStructure.ResultData.Weight[5] + WallStructure.ResultData.Weight[6];

      //Compute Pa horizontals
      if (WallStructure.Geometry.Water && (WallStructure.GeoPts.W_ElevBack.Y > 0))
      {
        Pa = (WallStructure.ExternalEP.FPaw1 + WallStructure.ExternalEP.FPaw2 + WallStructure.ExternalEP.FPaw3) * Math.Sin(WallStructure.ExternalEP.ResultAngle);
      }
      else
      {
        Pa = (WallStructure.ExternalEP.FPa) * Math.Sin(WallStructure.ExternalEP.ResultAngle);
      }
      Ps = WallStructure.ExternalEP.FPqLL * Math.Sin(WallStructure.ExternalEP.ResultAngle);
      Pas2 = WallStructure.ExternalEP.FPqLL2 * Math.Sin(WallStructure.ExternalEP.ResultAngle);
      PaSD = WallStructure.ExternalEP.FPqDL * Math.Sin(WallStructure.ExternalEP.ResultAngle);
      PaSUniform = WallStructure.ExternalEP.FPaSUniform * Math.Sin(WallStructure.ExternalEP.ResultAngle);

      // The earth-pressure vertical components are added unless the section sets
      // NCMAVerticalForceZero.
      if (!Section.NCMAVerticalForceZero)
      {
        normal += Pa + Ps + Pas2 + PaSD + PaSUniform;
      }

      if (GlobalVar.Preferences.ExcludeFaceShear)
      {
        normal += WallStructure.ResultData.Weight[1];

      }

      //'check for deadload
      double tmpHt = WallStructure.Geometry.DesignHt - GetDepth(WallStructure.Geometry.Ht, (double)WallStructure.Reinforcing[index].Origin.Y);
      // tmpLength is the layer length plus the batter offset over the height above its depth.
      double tmpLength = WallStructure.Reinforcing[index].Lngth + tmpHt * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt);
      if (WallStructure.Geometry.DeadLoad <= 0) return normal;

      double tmpmin = 0, tmpmax = 0;
      // The dead load adds over the span from min(DLOffset.X, tmpLength) to min(DLWidth.X,
      // tmpLength). When the grid ends before the dead load starts, both limits equal tmpLength
      // and nothing is added.
      if (WallStructure.GeoPts.DLOffset.X < tmpLength)
      {
        tmpmin = WallStructure.GeoPts.DLOffset.X;
      }
      else
      {
        tmpmin = tmpLength;
      }

      if (tmpLength > WallStructure.GeoPts.DLWidth.X)
      {
        tmpmax = WallStructure.GeoPts.DLWidth.X;
      }
      else
      {
        tmpmax = tmpLength;
      }

      if (tmpmax - tmpmin > 0)
      {
        normal += (tmpmax - tmpmin) * WallStructure.Geometry.DeadLoad;
      }
      return normal;
    }


    /// <summary>
    /// Calculate Driving Forces
    /// </summary>
    /// <param name="depth"></param>
    /// <param name="lngth"></param>
    public override void GetDrivingForces(double depth, double lngth)
    {
      CalcExtGridPressure(depth, lngth);
    }


    /// <summary>
    /// get face shear
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public override double GetShear(int i)
    {
      double shear;

      // Above the normal force MaxNormal_M, tan(0) removes the vertical term. The shear is then
      // fixed at MaxNormal_M·tan(Slope) + Intercept_M. Below it, the shear grows linearly with
      // Vert[0] + Vert[1].
      if (WallStructure.ResultData.Vert[1] > WallStructure.Reinforcing[i].ShearRec.MaxNormal_M)
      {
        shear = (WallStructure.ResultData.Vert[0] +
          WallStructure.ResultData.Vert[1]) * Math.Tan(0) +
          (WallStructure.Reinforcing[i].ShearRec.MaxNormal_M * Math.Tan(WallStructure.Reinforcing[i].ShearRec.Slope)
          + WallStructure.Reinforcing[i].ShearRec.Intercept_M);
      }
      else
      {
        shear = (WallStructure.ResultData.Vert[0] +
          WallStructure.ResultData.Vert[1]) * Math.Tan(WallStructure.Reinforcing[i].ShearRec.Slope)
          + WallStructure.Reinforcing[i].ShearRec.Intercept_M;
      }

      // A shear under 0.001 in size shows a message and returns −1, except for names passing the
      // vendor check, which get the value as computed.
      if (CydaZo.Routines.Routines.CheckName(GlobalVar.BlockVendor.CompanyName.ToUpper(), 0, 7, "BASKETS") || Math.Abs(shear) >= 0.001)
      {
        return shear;
      }
      else
      {
        MessageBox.Show("error in shear");
        return -1; //'shear computed as too small
      }

    }

    /// <summary>
    /// calculate bending
    /// </summary>
    public void CalcBending()
    {
      double avgPressure;
      double disturbingForceHt = 0;

      for (int jdx = 0; jdx < WallStructure.Reinforcing.Count; jdx++)
      {
        double tmpResistForce;
        double Mresist = 0;//'resist Moment
        disturbingForceHt = 0;

        if (jdx == 0)
        {//'first layer
          // For the top layer, the triangular active force acts at a third of the block depth. The
          // uniform surcharges Pas and Pasd act at half of it.
          disturbingForceHt = WallStructure.Reinforcing[jdx].Pa * Routines.Routines.GetBlockDepth() / 3d + (WallStructure.Reinforcing[jdx].Pas + WallStructure.Reinforcing[jdx].Pasd) * Routines.Routines.GetBlockDepth() / 2d;

          tmpResistForce = GetResistForce(jdx, Routines.Routines.GetBlockDepth());
          Mresist = tmpResistForce * (Routines.Routines.GetBlockDepth() / 2d + Routines.Routines.GetBlockDepth() / 2d * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt));
        }
        else
        {

          if (WallStructure.Reinforcing[jdx].Origin.Y > 0)//'exclude the bottom layer
          {
            if (WallStructure.Reinforcing[jdx].VertSection <= 0)
            {
              // VertSection divides the tensions below, so a non-positive value stops the
              // calculation with an exception.
              throw new Exception("error in vertical section");
            }

            // The soil pressure splits into a rectangle at the average of the two layers'
            // Tmax/VertSection and a triangle of the remainder. Their moments over half the layer
            // spacing form the disturbing moment.
            avgPressure = (WallStructure.Reinforcing[jdx - 1].Tmax / WallStructure.Reinforcing[jdx - 1].VertSection + WallStructure.Reinforcing[jdx].Tmax / WallStructure.Reinforcing[jdx].VertSection) / 2; //'average force of tmax/minsection
            double tmpMomentArm = (WallStructure.Reinforcing[jdx - 1].Origin.Y - WallStructure.Reinforcing[jdx].Origin.Y) / 2;
            double soilTmax1To0 = WallStructure.Reinforcing[jdx].Tmax / WallStructure.Reinforcing[jdx].VertSection - avgPressure;
            //'soil force on rectangle of forces concentric with max vertical at magnitude of the minimum vertical  separation of soil force
            //'triangle of forces with magnitude the difference between the average force and the actual maximum vertical soil force              
            disturbingForceHt = avgPressure * tmpMomentArm * tmpMomentArm / 2 + soilTmax1To0 / 2 * tmpMomentArm / 3;

            tmpResistForce = GetResistForce(jdx, Routines.Routines.GetBlockDepth() - tmpMomentArm);

            // The resisting moment adds the block weight over half the section times its arm, and
            // the vertical part of the layer's pressure times the block depth.
            double tmpH1 = WallStructure.Reinforcing[jdx].VertSection / 2 * CydaZo.Routines.Routines.GetBlockDensity() * Routines.Routines.GetBlockDepth();
            double tmpH2 = (Routines.Routines.GetBlockDepth() / 2 + WallStructure.Reinforcing[jdx].VertSection / 2 * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt)); //' moment arm
            double tmpH3 = WallStructure.Reinforcing[jdx].Tmax / WallStructure.Reinforcing[jdx].VertSection * Math.Sin(WallStructure.InternalEP.ResultAngle) * Routines.Routines.GetBlockDepth();
            Mresist = tmpResistForce * 2d / 3d * Routines.Routines.GetBlockDepth() + tmpH1 * tmpH2 + tmpH3;
          }
        }

        // For example, Mresist 3 and disturbing moment 2 give a ratio of 1.5, which replaces a
        // stored 1.8 but not a stored 1.2.
        if (disturbingForceHt > 0)
        {
          // The least ratio over the layers is kept; the bottom layer, left out above, adds none,
          // and -1 marks no disturbing moment.
          if (jdx == 0 || WallStructure.OFoS.Bending < 0 || Mresist / disturbingForceHt < WallStructure.OFoS.Bending)
            WallStructure.OFoS.Bending = Mresist / disturbingForceHt;
        }
        else if (jdx == 0)
        {
          WallStructure.OFoS.Bending = -1;
        }

      } //'per layer


    }


    /// <summary>
    /// calc seismic forces external
    /// </summary>
    public void CalcSeismicExt()
    {

      // Seismic sliding uses the weaker of the foundation and internal friction angles against the
      // sum of seismic driving forces.
      if (WallStructure.FoundationSoil.Phi < WallStructure.InternalSoil.Phi)
      {
        WallStructure.seisOFoS.Sliding = ((WallStructure.ResultData.SumVs * Math.Tan(WallStructure.FoundationSoil.Phi)) / WallStructure.ResultData.SumForcesDrS);
      }
      else
      {
        WallStructure.seisOFoS.Sliding = ((WallStructure.ResultData.SumVs * Math.Tan(WallStructure.InternalSoil.Phi)) / WallStructure.ResultData.SumForcesDrS);
      }

      // Overturning is the size of the resisting-to-driving seismic moment ratio, so the signs of
      // the sums do not matter.
      WallStructure.seisOFoS.Overturning = Math.Abs(WallStructure.ResultData.SumMomReS / WallStructure.ResultData.SumMomDrS);
    }
    private double Inertial_P1(double Acc, double Wt)  //'inertial force calculator
    {
      double tmp;
      // Inertial force is acceleration coefficient times weight.
      tmp = Acc * Wt;
      return tmp;
    }


    /// <summary>
    /// Mechanical Height of the wall
    /// </summary>
    /// <returns></returns>
    public override double GetMechanicalHt()
    {
      // A flat backslope leaves the design height unchanged.
      if (Math.Abs(WallStructure.Geometry.SlopeAngle) < 0.001)
      {
        return WallStructure.Geometry.DesignHt;
      }

      if (WallStructure.Geometry.SlopeLength < 0.5 * WallStructure.Geometry.DesignHt)
      {
        // A slope shorter than half the design height adds its full rise from toe to crest.
        return WallStructure.Geometry.DesignHt + (WallStructure.GeoPts.SlopeOff.X - WallStructure.GeoPts.SlopeToe.X) * Math.Tan(WallStructure.Geometry.SlopeAngle);
      }
      else
      {
        // Longer slopes add the slope rise at half the resulting height, which gives H' = (H −
        // toeX·tan)/(1 − 0.5·tan). For example, H 6, tan 0.5 and toe at 0 give 8, and the rise at
        // x = 4 is 2.
        return WallStructure.Geometry.DesignHt + (Math.Tan(WallStructure.Geometry.SlopeAngle) * 0.5 * WallStructure.Geometry.DesignHt - WallStructure.GeoPts.SlopeToe.X * Math.Tan(WallStructure.Geometry.SlopeAngle)) / (1 - 0.5 * Math.Tan(WallStructure.Geometry.SlopeAngle));
      }
    }

    /// <summary>
    /// calc seismic internal
    /// </summary>
    public void CalcSeismicInt()
    {
      double tmpForce;

      tmpForce = 0.5 * WallStructure.InternalSoil.Gamma * Util.Square(WallStructure.Geometry.DesignHt) * WallStructure.InternalEP.FD_Kae;
    }

    /// <summary>
    /// adjust reinforcing to correct geometric variations from eliminating slope 
    /// via force balances
    /// </summary>
    public override void SetSeismicSlidingLength()
    {
      Double lngth = WallStructure.ResultData.FreinLength;
      // The loop recomputes the external seismic sliding ratio at growing lengths until it reaches
      // 75% of the internal one. Only then is the length stored in FreinLength.
      while (WallStructure.seisOFoS.Sliding < 0.75 * WallStructure.seisIFoS.Sliding)
      { //thus guaranteeing external seismic stability
        // The steps run in this order because each one feeds the next: reactions, weights,
        // verticals, horizontals, lengths, sums, then the sliding ratio.
        CalcReactions(WallStructure.Geometry.DesignHt, lngth);
        CalcWeights();
        CalcVerticals();
        CalcHorizontals();
        CalcLengths();
        CalcLengthsCenter();
        SumForces();
        CalcSeismicExt();

        if (WallStructure.seisOFoS.Sliding < 0.75 * WallStructure.seisIFoS.Sliding)
        {
          lngth += WallStructure.Geometry.Increment;
        }
        else
        {
          WallStructure.ResultData.FreinLength = lngth;
        }

      }
    }

    public override void LengthenReinforcing(double increment)
    {
      // The common length grows by the increment, and every shorter layer is raised to it. For
      // example, FreinLength 3.0, increment 0.5, and layers 3.0 and 4.0 become 3.5 and 4.0.
      WallStructure.ResultData.FreinLength = WallStructure.ResultData.FreinLength + increment;
      foreach (Reinforcing reinforcing in WallStructure.Reinforcing)
      {
        if (reinforcing.Lngth < WallStructure.ResultData.FreinLength)
        {
          reinforcing.Lngth = WallStructure.ResultData.FreinLength;
        }
      }
    }
  }//'class LRFD
}//'namespace
