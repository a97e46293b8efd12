/*
 * Computes the weights that sit on a reinforced wall section and the vertical and horizontal parts
 * of the external earth-pressure forces, writing them into the shared WallStructure.ResultData
 * arrays. Each override first runs its base version and then overwrites selected slots, so base
 * results remain in any slot this code does not assign. CalcWeights builds Weight slots from wall
 * geometry, water elevations, soil unit weights and surface loads, then clamps negative weights to
 * zero. CalcHorizontals always, and CalcVerticals only with zero external cohesion, split each
 * ExternalEP force by ResultAngle into cosine and sine parts stored under matching indices of
 * Horiz and Vert.
 */
using System;


namespace CydaZo
{
   public partial class ReinforcedDesignLRFD : ReinforcedDesign
   {
      #region Methods

      /// <summary>
      /// Runs the base weight calculation, then always assigns slots 2, 3, 6, 7, 8 and 11, and
      /// assigns slot 9 when VertInterface is off and GlobalVar.Gravity is false. Slot 4 is
      /// assigned only for NCMA_09_3rd_Ed or a combined batter and tilt over 10 degrees, and slot 5
      /// only when the zone end passes SlopeToe; otherwise those slots keep what base left. Each
      /// soil result is an area times a unit weight, and each surface result is a loaded width
      /// times a load.
      /// </summary>
      public override void CalcWeights()
      {
         base.CalcWeights();

         // D1 and D2 are reused: first as the top and bottom widths of the submerged trapezoid for
         // Weight[2], later D1 alone as the horizontal reach of the zone end for Weight[4].
         Double D1, D2;
         // Reinforced soil
         if (WallStructure.Geometry.Water)
         {
            // Water behind the wall above BottomBack splits the wedge into a dry triangle above
            // the water line at Gamma and a submerged trapezoid below it at the buoyant weight
            // GammaSat minus GammaWater.
            if (WallStructure.GeoPts.W_ElevBack.Y > WallStructure.GeoPts.BottomBack.Y)
            {
               double dryHeight=0;
               // With no tilt the first row's Height_M is taken off the dry height; with tilt it
               // is not. Example: GradeTop.Y 5, water 2, Height_M 0.2 gives 2.8 untilted and 3
               // tilted.
               if (WallStructure.Geometry.Tilt == 0)
               {
                  dryHeight = WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.W_ElevBack.Y - WallStructure.WallRows[0].Height_M;
               }
               else
               {
                  dryHeight = WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.W_ElevBack.Y;
               }
               if (dryHeight < 0) dryHeight = 0; // Zero out in case we're below the retained backfill
               // Triangle area 0.5*h^2*tan(angle), a wedge whose width grows by tan(Batter + Tilt)
               // per unit height. Example: h = 2.8 and tan = 0.1 give 0.392 times Gamma.
               WallStructure.ResultData.Weight[2] = 0.5 * Util.Square(dryHeight) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * WallStructure.InternalSoil.Gamma;
               // D1 is the wedge width at the water line and D2 its width at BottomBack, both with
               // Height_M removed from the height.
               D1 = (WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.W_ElevBack.Y - WallStructure.WallRows[0].Height_M) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt);
               D2 = (WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y - WallStructure.WallRows[0].Height_M) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt);
               // The submerged trapezoid uses the mean width over the submerged height. Example:
               // GradeTop.Y 5, Height_M 0.2, water 2, BottomBack 1, tan 0.1 give D1 0.28, D2 0.38,
               // so 0.33 times 1 times the buoyant weight.
               WallStructure.ResultData.Weight[2] += ((D1 + D2) / 2) * (WallStructure.GeoPts.W_ElevBack.Y - WallStructure.GeoPts.BottomBack.Y) * (WallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater);
            }
            else
            {
               // Water at or below BottomBack leaves the whole wedge dry; here Height_M is removed
               // whatever the tilt.
               WallStructure.ResultData.Weight[2] = 0.5 * Util.Square(WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y - WallStructure.WallRows[0].Height_M) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * WallStructure.InternalSoil.Gamma;
            }
         }
         else
         {
            // Without water, the tilt test decides whether Height_M comes off the wedge height, as
            // for the dry part above.
            if (WallStructure.Geometry.Tilt == 0) 
            {
               WallStructure.ResultData.Weight[2] = 0.5 * Util.Square(WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y - WallStructure.WallRows[0].Height_M) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * WallStructure.InternalSoil.Gamma;
            }
            else 
            {
               WallStructure.ResultData.Weight[2] = 0.5 * Util.Square(WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * WallStructure.InternalSoil.Gamma;
            }
         }
         // Wedge weights below 0.1 are set to exactly zero.
         if (WallStructure.ResultData.Weight[2] < 0.1) WallStructure.ResultData.Weight[2] = 0.0;
         // Soil over reinforced fill
         if (WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.GradeTop.X > 0)
         {
            // A rectangle of width CalcReinEndBottom.X minus GradeTop.X and height GradeTop.Y
            // minus BottomBack.Y; a zero or negative width sets Weight[3] to 0 below.
            if (WallStructure.Geometry.Water)
            {
               if (WallStructure.GeoPts.W_ElevDrain.Y > WallStructure.GeoPts.BottomBack.Y)
               {
                  // The water surface inside the reinforced zone is taken as level at the mean of
                  // the MSE-back and drain elevations. Above this level Gamma applies, and below
                  // it the buoyant unit weight. Example: elevations 2 and 1 give waterLevel = 1.5.
                  Double waterLevel = (WallStructure.GeoPts.W_ElevMSEBack.Y + WallStructure.GeoPts.W_ElevDrain.Y) / 2;
                  // Dry part above the averaged water level at Gamma plus submerged part below it
                  // at GammaSat minus GammaWater; the two heights add up to the full rectangle
                  // height.
                  WallStructure.ResultData.Weight[3] = (WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.GradeTop.X) *
                     (WallStructure.GeoPts.GradeTop.Y - waterLevel) * WallStructure.InternalSoil.Gamma;
                  WallStructure.ResultData.Weight[3] += (WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.GradeTop.X) *
                     (waterLevel - WallStructure.GeoPts.BottomBack.Y) * (WallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater);
               }
               else
               {
                  // Drain water at or below BottomBack leaves the whole rectangle dry.
                  WallStructure.ResultData.Weight[3] = (WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.GradeTop.X) *
                     (WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y) * WallStructure.InternalSoil.Gamma;
               }

            }
            else
            {
               WallStructure.ResultData.Weight[3] = (WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.GradeTop.X) *
                  (WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y) * WallStructure.InternalSoil.Gamma;
            }
         }
         else
         {
            WallStructure.ResultData.Weight[3] = 0;
         }
         // Weight of sloped retained soil overhang
         D1 = Math.Max(Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * (WallStructure.GeoPts.CalcReinEndTop.Y - WallStructure.GeoPts.BottomBack.Y),
            (double)(WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.CalcReinEndBottom.X));
         // D1 above is the larger of the batter-and-tilt offset over the zone end's height and the
         // actual X offset between its top and bottom points. Example: tan 0.1 over height 6 gives
         // 0.6; an X offset of 0.8 is larger, so D1 = 0.8. NCMA_09_3rd_Ed always gets an overhang
         // weight; other methods only past 10 degrees.
         if (Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
         {
            if ((WallStructure.Geometry.Water))
            {
               // With water above BottomBack, the overhang splits at W_ElevMSEBack: a dry triangle
               // from Ht down to the water at Gamma, and below it a buoyant triangle plus a
               // rectangle of submerged height and width tan times the height from the water up to
               // GradeTop. This branch uses the angle, not D1.
               if (WallStructure.GeoPts.W_ElevMSEBack.Y > WallStructure.GeoPts.BottomBack.Y)
               {
                  WallStructure.ResultData.Weight[4] = 0.5 * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * Util.Square(WallStructure.Geometry.Ht - WallStructure.GeoPts.W_ElevMSEBack.Y) * WallStructure.InternalSoil.Gamma;
                  WallStructure.ResultData.Weight[4] += (0.5 * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * Util.Square(WallStructure.GeoPts.W_ElevMSEBack.Y - WallStructure.GeoPts.BottomBack.Y)
                     + (WallStructure.GeoPts.W_ElevMSEBack.Y - WallStructure.GeoPts.BottomBack.Y) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * (WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.W_ElevMSEBack.Y)) * (WallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater);
               }
               else
               {
                  // Water at or below BottomBack: the overhang is a dry triangle of base D1 over
                  // the full GradeTop-to-BottomBack height.
                  WallStructure.ResultData.Weight[4] = 0.5 * D1 * (WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y) * WallStructure.InternalSoil.Gamma;
               }
            }
            else 
            {
               WallStructure.ResultData.Weight[4] = 0.5 * D1 * (WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y) * WallStructure.InternalSoil.Gamma;
            }
         }
         else 
         {
            // Util.Radians(10) puts the threshold in radians, the unit Math.Tan takes for the
            // angle sum. At or below 10 degrees this method leaves Weight[4] as base set it.
            if (WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt > Util.Radians(10)) 
            {
               if ((WallStructure.Geometry.Water)) 
               {
                  // The dry triangle on D1 over the full height is computed first, and the buoyant
                  // triangle plus rectangle below W_ElevMSEBack, with the rectangle width taken
                  // from Ht, is then added to it.
                  WallStructure.ResultData.Weight[4] = 0.5 * D1 * (WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y) * WallStructure.InternalSoil.Gamma;
                  WallStructure.ResultData.Weight[4] += (0.5 * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * Util.Square(WallStructure.GeoPts.W_ElevMSEBack.Y - WallStructure.GeoPts.BottomBack.Y)
                     + (WallStructure.GeoPts.W_ElevMSEBack.Y - WallStructure.GeoPts.BottomBack.Y) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) * (WallStructure.Geometry.Ht - WallStructure.GeoPts.W_ElevMSEBack.Y)) * (WallStructure.InternalSoil.GammaSat - GlobalVar.GammaWater);
               }
               else 
               {
                  WallStructure.ResultData.Weight[4] = 0.5 * D1 * (WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y) * WallStructure.InternalSoil.Gamma;
               }
            }
         }
         // Backslope weight
         if (WallStructure.GeoPts.CalcReinEndTop.X > WallStructure.GeoPts.SlopeToe.X)
         {
            // When the zone ends at or before SlopeToe this method does not assign Weight[5].
            if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.SlopeOff.X)
            {
               // Zone end before the crest: the slope soil over the zone is a triangle with run
               // CalcReinEndTop.X minus SlopeToe.X and rise run times tan(SlopeAngle). Example:
               // run 4 and tan 0.5 give 0.5*4*2 = 4 times Gamma.
               WallStructure.ResultData.Weight[5] = 0.5 * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.SlopeToe.X) * Math.Tan(WallStructure.Geometry.SlopeAngle) * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.SlopeToe.X) * WallStructure.InternalSoil.Gamma;
            }
            else 
            {
               // Zone end at or past SlopeOff: the whole slope triangle lies over the zone, using
               // the points' actual rise instead of the angle.
               WallStructure.ResultData.Weight[5] = 0.5 * (WallStructure.GeoPts.SlopeOff.X - WallStructure.GeoPts.SlopeToe.X) * (WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.SlopeToe.Y) * WallStructure.InternalSoil.Gamma;
            }
         }
         // Weight of backslope above backslope breakpoint; none where the zone ends before it
         WallStructure.ResultData.Weight[6] = 0;
         // Past the crest the soil above GradeTop is a rectangle of the zone's remaining width and
         // the full slope height SlopeOff.Y minus GradeTop.Y.
         if (WallStructure.GeoPts.SlopeOff.X < WallStructure.GeoPts.CalcReinEndTop.X)
         {
            WallStructure.ResultData.Weight[6] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.SlopeOff.X) * (WallStructure.GeoPts.SlopeOff.Y - WallStructure.GeoPts.GradeTop.Y) * WallStructure.InternalSoil.Gamma;
         }
         // Slots 7, 11 and 8 are reset on each call, so a branch that assigns nothing, such as a
         // Gravity run without VertInterface, leaves no surface load in them.
         WallStructure.ResultData.Weight[7] = 0;  // Live load on backslope EH-B.4(*p.3-33)EQ 3.11.6.2-1
         WallStructure.ResultData.Weight[11] = 0;  // Vehicle live load on backslope
         WallStructure.ResultData.Weight[8] = 0;  // Dead load on backslope EH-B.4(*p.3-34)EQ 3.11.6.2-1
         // Addition live & dead load
         if (Section.VertInterface)
         {
            // A live load counts only if positive and starting before ReinEndTop.X; its width over
            // the zone runs from LLOffset.X to the nearer of CalcReinEndTop.X and LLWidth.X.
            // Example: offset 1, far edge 4, zone end 3 gives (3 - 1) * LiveLoad.
            if ((WallStructure.Geometry.LiveLoad > 0) && (WallStructure.GeoPts.LLOffset.X < WallStructure.GeoPts.ReinEndTop.X))
            {
               if (WallStructure.Geometry.SlopeAngle != 0)
               {
                  if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.LLWidth.X)
                  {
                     WallStructure.ResultData.Weight[7] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) * WallStructure.Geometry.LiveLoad;
                  }
                  else 
                  {
                     WallStructure.ResultData.Weight[7] = (WallStructure.GeoPts.LLWidth.X - WallStructure.GeoPts.LLOffset.X) * WallStructure.Geometry.LiveLoad;
                  }
               }
               else 
               {
                  if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.LLWidth.X)
                  {
                     WallStructure.ResultData.Weight[7] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) * WallStructure.Geometry.LiveLoad;
                  }
                  else
                  {
                     WallStructure.ResultData.Weight[7] = (WallStructure.GeoPts.LLWidth.X - WallStructure.GeoPts.LLOffset.X) * WallStructure.Geometry.LiveLoad;
                  }
               }
            }
            // The second live load has no positive-load or offset test; an LL2Offset.X beyond the
            // zone end gives a negative width that the final loop clamps to zero, and a zero
            // LiveLoad2 gives zero.
            if (WallStructure.Geometry.SlopeAngle != 0)
            {
               if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.LL2Width.X)
               {
                  WallStructure.ResultData.Weight[11] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) * WallStructure.Geometry.LiveLoad2;
               }
               else 
               {
                  WallStructure.ResultData.Weight[11] = (WallStructure.GeoPts.LL2Width.X - WallStructure.GeoPts.LL2Offset.X) * WallStructure.Geometry.LiveLoad2;
               }
            }
            else 
            {
               if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.LL2Width.X)
               {
                  WallStructure.ResultData.Weight[11] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) * WallStructure.Geometry.LiveLoad2;
               }
               else 
               {
                  WallStructure.ResultData.Weight[11] = (WallStructure.GeoPts.LL2Width.X - WallStructure.GeoPts.LL2Offset.X) * WallStructure.Geometry.LiveLoad2;
               }
            }
            // Dead load uses the same clipping, from DLOffset.X to the nearer of CalcReinEndTop.X
            // and DLWidth.X.
            if ((WallStructure.Geometry.DeadLoad > 0) && (WallStructure.GeoPts.DLOffset.X < WallStructure.GeoPts.ReinEndTop.X))
            {
               if (WallStructure.Geometry.SlopeAngle != 0)
               {
                  if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.DLWidth.X)
                  {
                     WallStructure.ResultData.Weight[8] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.DLOffset.X) * WallStructure.Geometry.DeadLoad;
                  }
                  else 
                  {
                     WallStructure.ResultData.Weight[8] = (WallStructure.GeoPts.DLWidth.X - WallStructure.GeoPts.DLOffset.X) * WallStructure.Geometry.DeadLoad;
                  }
               }
               else 
               {
                  if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.DLWidth.X)
                  {
                     WallStructure.ResultData.Weight[8] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.DLOffset.X) * WallStructure.Geometry.DeadLoad;
                  }
                  else 
                  {
                     WallStructure.ResultData.Weight[8] = (WallStructure.GeoPts.DLWidth.X - WallStructure.GeoPts.DLOffset.X) * WallStructure.Geometry.DeadLoad;
                  }
               }
            }
         }
         else 
         {
            // Without a vertical interface, surface loads are added only when GlobalVar.Gravity is
            // false; otherwise slots 7, 11 and 8 stay 0 and slot 9 is not assigned here.
            if (!GlobalVar.Gravity)
            {
               if ((WallStructure.Geometry.LiveLoad > 0) && (WallStructure.GeoPts.LLOffset.X < WallStructure.GeoPts.ReinEndTop.X))
               {
                  if (WallStructure.Geometry.SlopeAngle != 0)
                  {
                     if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.LLWidth.X)
                     {
                        if (Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
                        {
                           WallStructure.ResultData.Weight[7] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) * WallStructure.Geometry.LiveLoad;
                        }
                        else 
                        {
                           // For methods other than NCMA_09_3rd_Ed on a sloped backfill, the
                           // loaded width is also reduced by GradeTop.Y * tan(Batter + Tilt).
                           // Example: width 2, GradeTop.Y 5, tan 0.1 gives (2 - 0.5) * LiveLoad.
                           WallStructure.ResultData.Weight[7] = ((WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) - WallStructure.GeoPts.GradeTop.Y * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt)) * WallStructure.Geometry.LiveLoad;
                        }
                     }
                     else
                     {
                        // When the load ends before the zone does, its full width LLWidth.X minus
                        // LLOffset.X is used with no reduction.
                        WallStructure.ResultData.Weight[7] = (WallStructure.GeoPts.LLWidth.X - WallStructure.GeoPts.LLOffset.X) * WallStructure.Geometry.LiveLoad;
                     }
                  }
                  else
                  {
                     if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.LLWidth.X)
                     {
                        if (Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
                        {
                           WallStructure.ResultData.Weight[7] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) * WallStructure.Geometry.LiveLoad;
                        }
                        else 
                        {
                           WallStructure.ResultData.Weight[7] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) * WallStructure.Geometry.LiveLoad;
                        }
                     }
                     else
                     {
                        WallStructure.ResultData.Weight[7] = (WallStructure.GeoPts.LLWidth.X - WallStructure.GeoPts.LLOffset.X) * WallStructure.Geometry.LiveLoad;
                     }
                  }
               }
               if (WallStructure.Geometry.SlopeAngle != 0)
               {
                  if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.LL2Width.X)
                  {
                     if (Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
                     {
                        WallStructure.ResultData.Weight[11] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) * WallStructure.Geometry.LiveLoad2;
                     }
                     else 
                     {
                        // Same width reduction as for the first live load, applied to LiveLoad2.
                        WallStructure.ResultData.Weight[11] = ((WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) - WallStructure.GeoPts.GradeTop.Y * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt)) * WallStructure.Geometry.LiveLoad2;
                     }
                  }
                  else 
                  {
                     WallStructure.ResultData.Weight[11] = (WallStructure.GeoPts.LL2Width.X - WallStructure.GeoPts.LL2Offset.X) * WallStructure.Geometry.LiveLoad2;
                  }
               }
               else 
               {
                  if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.LL2Width.X)
                  {
                     if (Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
                     {
                        WallStructure.ResultData.Weight[11] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) * WallStructure.Geometry.LiveLoad2;
                     }
                     else 
                     {
                        WallStructure.ResultData.Weight[11] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) * WallStructure.Geometry.LiveLoad2;
                     }
                  }
                  else 
                  {
                     WallStructure.ResultData.Weight[11] = (WallStructure.GeoPts.LL2Width.X - WallStructure.GeoPts.LL2Offset.X) * WallStructure.Geometry.LiveLoad2;
                  }
               }
               // This block also runs when only a uniform load reaches the zone; each product in
               // it uses DeadLoad, so a zero DeadLoad then gives 0.
               if ((WallStructure.Geometry.DeadLoad > 0 && WallStructure.GeoPts.DLOffset.X < WallStructure.GeoPts.ReinEndTop.X) || (WallStructure.Geometry.UniformLoad > 0 && WallStructure.GeoPts.UniformOffset.X < WallStructure.GeoPts.ReinEndTop.X))
               {
                  if (WallStructure.Geometry.SlopeAngle != 0)
                  {
                     if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.DLWidth.X) 
                     {
                        WallStructure.ResultData.Weight[8] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.DLOffset.X) * WallStructure.Geometry.DeadLoad;
                     }
                     else
                     {
                        WallStructure.ResultData.Weight[8] = (WallStructure.GeoPts.DLWidth.X - WallStructure.GeoPts.DLOffset.X) * WallStructure.Geometry.DeadLoad;
                     }
                  }
                  else 
                  {
                     if (WallStructure.GeoPts.CalcReinEndTop.X < WallStructure.GeoPts.DLWidth.X) 
                     {
                        WallStructure.ResultData.Weight[8] = (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.DLOffset.X) * WallStructure.Geometry.DeadLoad;
                     }
                     else 
                     {
                        WallStructure.ResultData.Weight[8] = (WallStructure.GeoPts.DLWidth.X - WallStructure.GeoPts.DLOffset.X) * WallStructure.Geometry.DeadLoad;
                     }
                  }
               }
               // The uniform load is clipped against CalcReinEndBottom.X, the bottom end of the
               // zone, not the top. Both branches end the loaded width at the nearer of
               // CalcReinEndBottom.X and UniformWidth.X; an offset past that end gives a negative
               // product that the final loop clamps to zero.
               if (WallStructure.Geometry.UniformLoad > 0 && (WallStructure.GeoPts.UniformOffset.X < WallStructure.GeoPts.CalcReinEndBottom.X))
               {
                  if (WallStructure.GeoPts.CalcReinEndBottom.X < WallStructure.GeoPts.UniformWidth.X) 
                  {
                     WallStructure.ResultData.Weight[9] = (WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.UniformOffset.X) *
                        WallStructure.Geometry.UniformLoad;
                  }
                  else 
                  {
                     WallStructure.ResultData.Weight[9] = (WallStructure.GeoPts.UniformWidth.X - WallStructure.GeoPts.UniformOffset.X) * WallStructure.Geometry.UniformLoad;
                  }
               }
               else 
               {
                  if (WallStructure.GeoPts.CalcReinEndBottom.X < WallStructure.GeoPts.UniformWidth.X) 
                  {
                     WallStructure.ResultData.Weight[9] = (WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.UniformOffset.X) * WallStructure.Geometry.UniformLoad;
                  }
                  else 
                  {
                     WallStructure.ResultData.Weight[9] = (WallStructure.GeoPts.UniformWidth.X - WallStructure.GeoPts.UniformOffset.X) * WallStructure.Geometry.UniformLoad;
                  }
               }
            }
         }
         // Clamps every Weight slot, including those left by base.CalcWeights, so a negative width
         // or area from any branch above ends as a weight of 0.
         for (int I = 0; I < WallStructure.ResultData.Weight.Length; I++)
         {
            if (WallStructure.ResultData.Weight[I] < 0) WallStructure.ResultData.Weight[I] = 0;
         }
      } // ReinforcedDesignLRFD.CalcWeights()

      // Overridden because the P value is calculated differently for LRFD than for ASD
      public override void CalcVerticals()
      {
         // Base values come first; only the five earth-pressure slots 9, 10, 25, 11 and 19 are
         // then replaced here.
         base.CalcVerticals();

         double p = WallStructure.ExternalEP.FPa;
         double pS = WallStructure.ExternalEP.FPqLL;
         double pS2 = WallStructure.ExternalEP.FPqLL2;
         double pSUniform = WallStructure.ExternalEP.FPaSUniform;
         double pSD = WallStructure.ExternalEP.FPqDL;
         // Each vertical part is the force times sin(ResultAngle), with the angle in radians as
         // Math.Sin takes it. Example: FPa = 10 at 30 degrees gives Vert[9] = 5.
         double sinA = Math.Sin(WallStructure.ExternalEP.ResultAngle);

         // The base vertical values are replaced only when external cohesion is exactly zero; with
         // any cohesion they stay as base set them.
         if (WallStructure.ExternalSoil.Coh == 0)
         {
            WallStructure.ResultData.Vert[9] = p*sinA;
            WallStructure.ResultData.Vert[10] = pS*sinA;
            WallStructure.ResultData.Vert[25] = pS2*sinA;
            WallStructure.ResultData.Vert[11] = pSD*sinA;
            WallStructure.ResultData.Vert[19] = pSUniform*sinA;
         }

         // This check runs after the cohesion step, so for NCMA_09_3rd_Ed with
         // NCMAVerticalForceZero set and MultiDepth off the five slots end at 0 whatever the
         // cohesion.
         if (Section.DesignMethod == TDesignMethod.NCMA_09_3rd_Ed)
         {
            if (Section.NCMAVerticalForceZero && !Section.MultiDepth)
            {
               WallStructure.ResultData.Vert[9] = 0;
               WallStructure.ResultData.Vert[10] = 0;
               WallStructure.ResultData.Vert[25] = 0;
               WallStructure.ResultData.Vert[11] = 0;
               WallStructure.ResultData.Vert[19] = 0;
            }
         }
      }

      // Overridden because the P value is calculated differently for LRFD than for ASD
      public override void CalcHorizontals()
      {
         // Unlike CalcVerticals, these horizontal parts replace the base values whatever the
         // cohesion, and no design method zeroes them.
         base.CalcHorizontals();

         double p = WallStructure.ExternalEP.FPa;
         double pS = WallStructure.ExternalEP.FPqLL;
         double pS2 = WallStructure.ExternalEP.FPqLL2;
         double pSUniform = WallStructure.ExternalEP.FPaSUniform;
         double pSD = WallStructure.ExternalEP.FPqDL;
         // Each horizontal part is the force times cos(ResultAngle). Example: FPa = 10 at 30
         // degrees gives Horiz[9] of about 8.66, the partner of Vert[9] = 5.
         double cosA = Math.Cos(WallStructure.ExternalEP.ResultAngle);

         // The index map matches CalcVerticals: 9 FPa, 10 FPqLL, 25 FPqLL2, 11 FPqDL, 19
         // FPaSUniform.
         WallStructure.ResultData.Horiz[9] = p * cosA;
         WallStructure.ResultData.Horiz[10] = pS * cosA;
         WallStructure.ResultData.Horiz[25] = pS2 * cosA;
         WallStructure.ResultData.Horiz[11] = pSD * cosA;
         WallStructure.ResultData.Horiz[19] = pSUniform * cosA;
      }
      #endregion
   }
}
