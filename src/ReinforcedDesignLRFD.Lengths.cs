/*
 * Computes the x and y lever-arm positions of each load component of the LRFD reinforced wall
 * design from the wall's geometry points and angles, storing them by slot index in the ResultData
 * arrays. CalcLengths writes positions in the geometry's own coordinates to LenX and LenY.
 * CalcLengthsCenter first runs the base version, then writes horizontal distances from half the
 * base width, dx / 2, to LenXC and LenYC. Most slots use the same x expression in both methods, so
 * a change to one usually needs the matching change in the other. Some slots are written only when
 * a geometric condition holds, and some copy other slots, so the assignment order matters.
 */
using System;
using System.Drawing;
using System.Linq;

namespace CydaZo
{
    public partial class ReinforcedDesignLRFD : ReinforcedDesign
    {
        /// <summary>
        /// Fills LenX and LenY with one position per load slot, reading GeoPts, Geometry and the
        /// centres of mass from WallStructure as they stand, so those must hold the current
        /// geometry. Slots 4, 5 and 6 are skipped when their conditions fail and then keep whatever
        /// they held before.
        /// </summary>
        public override void CalcLengths()
        {
            // This is the vertical rise from the bottom back corner to the top of grade. Slots 2
            // and 3 use fractions of it as they are, without adding BottomBack.Y back.
            Double dY = WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y;

            // Infill and units at their centres of mass, as in the gravity design.
            WallStructure.ResultData.LenX[0] = WallStructure.CenterOfMassSoil.X;
            WallStructure.ResultData.LenY[0] = WallStructure.CenterOfMassSoil.Y;
            WallStructure.ResultData.LenX[1] = WallStructure.CenterOfMassBlocks.X;
            WallStructure.ResultData.LenY[1] = WallStructure.CenterOfMassBlocks.Y;

            //Forces and Moments from the weight of the soil wedge
            WallStructure.ResultData.LenX[2] = ((WallStructure.GeoPts.GradeTop.X - WallStructure.GeoPts.BottomBack.X) * (Single)2 / (Single)3) + WallStructure.GeoPts.BottomBack.X;
            // X sits two thirds of the way from BottomBack.X to GradeTop.X, and y is a third of
            // the rise. With BottomBack at (0, 0) and GradeTop at (6, 9), slot 2 is (4, 3).
            WallStructure.ResultData.LenY[2] = Convert.ToSingle(1.0f / 3.0f * dY);

            //Forces and Moments from the weight of the Backfill Blocks (Top section of Soil Wedge)
            WallStructure.ResultData.LenX[3] = ((WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.GradeTop.X) / (Single)2.0) + WallStructure.GeoPts.GradeTop.X;
            // Slot 3 is the midpoint between GradeTop.X and CalcReinEndBottom.X, at half the rise.
            // With GradeTop.X = 6, CalcReinEndBottom.X = 10 and a rise of 9, slot 3 is (8, 4.5).
            WallStructure.ResultData.LenY[3] = Convert.ToSingle(dY / 2.0d);

            // Dead Restaining Wall
            if (WallStructure.GeoPts.CalcReinEndTop.X > WallStructure.GeoPts.CalcReinEndBottom.X)
            {
                // Slot 4 gets a position only when the top end lies further out than the bottom
                // end. The point is a third of the way across and two thirds of the way up between
                // the two ends, so a bottom of (10, 0) and a top of (13, 9) give (11, 6).
                WallStructure.ResultData.LenX[4] = (Single)(1.0d / 3.0d) * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.CalcReinEndBottom.X) + WallStructure.GeoPts.CalcReinEndBottom.X;
                WallStructure.ResultData.LenY[4] = (Single)(2.0d / 3.0d) * (WallStructure.GeoPts.CalcReinEndTop.Y - WallStructure.GeoPts.CalcReinEndBottom.Y) + WallStructure.GeoPts.CalcReinEndBottom.Y;
            }

            //Slope
            if (WallStructure.GeoPts.SlopeOff.Y != WallStructure.GeoPts.GradeTop.Y)
            {
                // The three angles passed sum to π, since SlopeAngle + (π − SlopeAngle − Alpha) +
                // Alpha = π, matching a triangle's interior angles. The centroid is computed for
                // every sloped case because its y is used whichever x branch is taken.
                PointF centroid = Util.FindCentroid(WallStructure.GeoPts.SlopeToe, WallStructure.GeoPts.CalcSlopeInt, WallStructure.GeoPts.ReinEndTop, 
                    WallStructure.Geometry.SlopeAngle, Math.PI - WallStructure.Geometry.SlopeAngle - WallStructure.Geometry.Alpha, WallStructure.Geometry.Alpha);
                if (WallStructure.GeoPts.SlopeOff.X < WallStructure.GeoPts.ReinEndTop.X)
                {
                    // When the slope break lies before ReinEndTop.X, x is taken two thirds of the
                    // way from SlopeToe.X to SlopeOff.X instead of from the centroid. SlopeToe.X =
                    // 0 and SlopeOff.X = 6 give 4.
                    WallStructure.ResultData.LenX[5] = (Single)(2.0d / 3.0d) * (WallStructure.GeoPts.SlopeOff.X - WallStructure.GeoPts.SlopeToe.X) + WallStructure.GeoPts.SlopeToe.X;
                }
                else
                {
                    WallStructure.ResultData.LenX[5] = centroid.X;
                }

                // Y always comes from the centroid. If SlopeOff.Y equals GradeTop.Y, the whole
                // block is skipped and slot 5 keeps its earlier value.
                WallStructure.ResultData.LenY[5] = centroid.Y;
            }
            //Triangle
            if (WallStructure.Geometry.SlopeAngle != 0 && WallStructure.GeoPts.SlopeOff.X < WallStructure.GeoPts.CalcSlopeInt.X)
            {
                // X is halfway from SlopeOff.X to the average of CalcReinEndTop.X and
                // CalcSlopeInt.X. With 10 and 14 averaging 12 and SlopeOff.X = 8, slot 6 x is 10.
                // The block runs only for a non-zero slope angle whose break lies left of
                // CalcSlopeInt.X.
                WallStructure.ResultData.LenX[6] = 0.5f * (((WallStructure.GeoPts.CalcReinEndTop.X + WallStructure.GeoPts.CalcSlopeInt.X) / 2.0f) - WallStructure.GeoPts.SlopeOff.X) + WallStructure.GeoPts.SlopeOff.X;
                // Y is midway between the top of the reinforced zone and the slope intersection,
                // and slots 7, 8 and 26 below use the same y.
                WallStructure.ResultData.LenY[6] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }
            //If the Live load is in the Soil Wedge.
            if (WallStructure.GeoPts.LLWidth.X >= WallStructure.GeoPts.CalcReinEndTop.X)
            {
                // When the load's far edge reaches CalcReinEndTop.X, the load is cut off there and
                // x is the midpoint of LLOffset.X and CalcReinEndTop.X. An offset of 2, a width of
                // 12 and a top of 10 give 6.
                WallStructure.ResultData.LenX[7] = 0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) + WallStructure.GeoPts.LLOffset.X;
                WallStructure.ResultData.LenY[7] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }
            else // The live load is in the Counterfort.
            {
                // Otherwise the whole load strip is used and x is its midpoint, so an offset of 2
                // and a width of 8 give 5. The y matches the other branch, so only x depends on
                // where the load ends.
                WallStructure.ResultData.LenX[7] = (WallStructure.GeoPts.LLWidth.X + WallStructure.GeoPts.LLOffset.X) / 2.0f;
                WallStructure.ResultData.LenY[7] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }

            //If the Live load is in the Soil Wedge.
            if (WallStructure.GeoPts.LL2Width.X >= WallStructure.GeoPts.CalcReinEndTop.X)
            {
                // Slot 26 applies the same split to the second live load, with LL2Offset and
                // LL2Width in place of LLOffset and LLWidth.
                WallStructure.ResultData.LenX[26] = 0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) + WallStructure.GeoPts.LL2Offset.X;
                WallStructure.ResultData.LenY[26] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }
            else // The live load is in the Counterfort.
            {
                WallStructure.ResultData.LenX[26] = (WallStructure.GeoPts.LL2Width.X + WallStructure.GeoPts.LL2Offset.X) / 2.0f;
                WallStructure.ResultData.LenY[26] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }

            //If the Dead load is in the Soil Wedge.
            if (WallStructure.GeoPts.DLWidth.X >= WallStructure.GeoPts.CalcReinEndTop.X)
            {
                // Slot 8 applies the same split to the dead load strip from DLOffset to DLWidth,
                // clipped at CalcReinEndTop.X.
                WallStructure.ResultData.LenX[8] = 0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.DLOffset.X) + WallStructure.GeoPts.DLOffset.X;
                WallStructure.ResultData.LenY[8] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }
            else // The Dead load is in the Counterfort.
            {
                WallStructure.ResultData.LenX[8] = (WallStructure.GeoPts.DLWidth.X + WallStructure.GeoPts.DLOffset.X) / 2.0f;
                WallStructure.ResultData.LenY[8] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }
            // X is half the span from UniformOffset.X to CalcReinEndTop.X, measured from
            // GradeTop.X. GradeTop.X = 6, UniformOffset.X = 4 and CalcReinEndTop.X = 10 give 9.
            WallStructure.ResultData.LenX[20] = ((WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.UniformOffset.X) / 2.0f) + WallStructure.GeoPts.GradeTop.X;
            // Slot 20 copies slot 8's y, so slot 8 must be assigned first; moving this line above
            // the dead load block would pick up a stale value.
            WallStructure.ResultData.LenY[20] = WallStructure.ResultData.LenY[8];

            //Pressure Prism acting at base of structure
            WallStructure.ResultData.LenX[9] = WallStructure.GeoPts.CalcReinEndBottom.X + (WallStructure.GeoPts.CalcSlopeInt.Y / 3.0f) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt);
            // Slot 9 sits a third of the way up CalcSlopeInt.Y, shifted from CalcReinEndBottom.X
            // along the line tilted by Batter + Tilt, in radians as Math.Tan expects. With
            // CalcSlopeInt.Y = 9 and a tangent of 0.1, x moves 0.3 from the bottom end at y = 3.
            WallStructure.ResultData.LenY[9] = WallStructure.GeoPts.CalcSlopeInt.Y / 3.0f;
            //For stability calcs
            WallStructure.ResultData.LenX[10] = WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0f);
            // Slots 10, 11 and 25 share the same x, the midpoint of ReinEndBottom.X and
            // CalcSlopeInt.X. Slots 10 and 25 also share a y of half CalcSlopeInt.Y.
            WallStructure.ResultData.LenY[10] = WallStructure.GeoPts.CalcSlopeInt.Y / 2.0f;

            // Earth on Heel
            WallStructure.ResultData.LenX[11] = WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0f);
            // Unlike slot 10, slot 11's y first removes DeadLoadEmbedment from CalcSlopeInt.Y, so
            // 9 and an embedment of 1 give 4.
            WallStructure.ResultData.LenY[11] = 0.5d * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.Geometry.DeadLoadEmbedment);

            //Lines representing the center of mass for Forces and Moments in the Correct Locations
            WallStructure.ResultData.LenX[12] = WallStructure.GetMechanicalHt() / 2.0d / 2.0d;                           // Vertical Design Height Line
            // Slots 12 and 13 both use a quarter of the mechanical height as x. Slot 12's y is
            // half the design height, while slot 13's is half the mechanical height.
            WallStructure.ResultData.LenY[12] = 0.5d * WallStructure.Geometry.DesignHt;
            WallStructure.ResultData.LenX[13] = WallStructure.GetMechanicalHt() / 2.0d / 2.0d;                           // Pressure Prism Acting at the Surcharge
            WallStructure.ResultData.LenY[13] = 0.5d * WallStructure.GetMechanicalHt();
            // Slot 14's x is 0.3 of the mechanical height (0.6 of half of it). Its y is the design
            // height plus a sixth of the mechanical height times tan(SlopeAngle), so a height of
            // 6, a design height of 5 and a flat slope give (1.8, 5).
            WallStructure.ResultData.LenX[14] = 0.6f * (0.5d * WallStructure.GetMechanicalHt());                                                        // Force of the Surcharge
            WallStructure.ResultData.LenY[14] = 1.0f / 3.0f * (0.5d * WallStructure.GetMechanicalHt()) * Math.Tan(WallStructure.Geometry.SlopeAngle) + WallStructure.Geometry.DesignHt;
            // Slot 15 sits half the mechanical height across and the full mechanical height up.
            WallStructure.ResultData.LenX[15] = 0.5d * WallStructure.GetMechanicalHt();                                                     // Distance across Compressible Material
            WallStructure.ResultData.LenY[15] = WallStructure.GetMechanicalHt();
            // Seismic thrust FPae: on the back of the reinforced zone along the batter, as slot 9,
            // at half the height it is computed over.
            WallStructure.ResultData.LenY[16] = 0.5d * WallStructure.GetMechanicalHt();
            // LenY[16] is read here, so it has to be assigned on the line above before this x is
            // computed.
            WallStructure.ResultData.LenX[16] = WallStructure.GeoPts.CalcReinEndBottom.X + WallStructure.ResultData.LenY[16] * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt);

            // Slot 18 is the midpoint of the UniformOffset and UniformWidth points in both x and
            // y.
            WallStructure.ResultData.LenX[18] = (this.WallStructure.GeoPts.UniformOffset.X + this.WallStructure.GeoPts.UniformWidth.X) / 2f;
            WallStructure.ResultData.LenY[18] = (this.WallStructure.GeoPts.UniformOffset.Y + this.WallStructure.GeoPts.UniformWidth.Y) / 2f;

            // Slot 19 reuses slot 9's x and slot 10's y, so both of those must already be set.
            WallStructure.ResultData.LenX[19] = WallStructure.ResultData.LenX[9];
            WallStructure.ResultData.LenY[19] = WallStructure.ResultData.LenY[10];

            // Slot 25 gets the same x and y as slot 10 but is kept as its own slot.
            WallStructure.ResultData.LenX[25] = WallStructure.GeoPts.ReinEndBottom.X + (WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0f;   //For the purpose of Stability
            WallStructure.ResultData.LenY[25] = WallStructure.GeoPts.CalcSlopeInt.Y / 2.0f;
        }

        /// <summary>
        /// Recomputes each slot's horizontal position as a distance from the middle of the base, dx
        /// / 2, and stores it in LenXC and LenYC. It uses the same WallStructure geometry as
        /// CalcLengths but does not read the LenX or LenY results.
        /// </summary>
        public override void CalcLengthsCenter()
        {
            // This is the base width from the front bottom corner to the bottom end of the
            // reinforcement, and every x below is compared against its half. With BottomFront.X =
            // 0 and CalcReinEndBottom.X = 4, the centre is at 2. The width is read before the base
            // call.
            Double dx = WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.BottomFront.X;
            // The base version runs first. Any slot it fills that this method does not assign
            // afterwards, such as 16, keeps the base value, while the slots assigned below
            // overwrite it.
            base.CalcLengthsCenter();

            // This is the same rise as dY in CalcLengths and is used for slots 0 to 3.
            Double rise = WallStructure.GeoPts.GradeTop.Y - WallStructure.GeoPts.BottomBack.Y;

            //soil wedge
            WallStructure.ResultData.LenXC[0] = WallStructure.CenterOfMassSoilWedge.X > dx / 2.0d ? WallStructure.CenterOfMassSoilWedge.X - dx / 2.0d : dx / 2.0d - WallStructure.CenterOfMassSoilWedge.X;
            WallStructure.ResultData.LenYC[0] = Convert.ToSingle(1.0d / 2.0d * rise);

            //uniform j block
            WallStructure.ResultData.LenXC[1] = WallStructure.CenterOfMassBlocks.X > dx / 2.0d ? WallStructure.CenterOfMassBlocks.X - dx / 2.0d : dx / 2.0d - WallStructure.CenterOfMassBlocks.X;
            // For slots 0, 1 and 2, the two branches give the absolute distance from the centre:
            // with dx = 4, a centre of mass at x = 5 or at x = −1 both give 3. Unlike CalcLengths,
            // the y of slots 0 and 1 is half the rise rather than the centre-of-mass y, and slot 0
            // uses CenterOfMassSoilWedge.
            WallStructure.ResultData.LenYC[1] = Convert.ToSingle(1.0d / 2.0d * rise);

            //restraining wall top
            WallStructure.ResultData.LenXC[2] = ((WallStructure.GeoPts.GradeTop.X - WallStructure.GeoPts.BottomBack.X) * 2.0d / 3.0d) + WallStructure.GeoPts.BottomBack.X > dx / 2.0d ? ((WallStructure.GeoPts.GradeTop.X - WallStructure.GeoPts.BottomBack.X) * 2.0d / 3.0d) + WallStructure.GeoPts.BottomBack.X - dx / 2.0d : dx / 2.0d - (((WallStructure.GeoPts.GradeTop.X - WallStructure.GeoPts.BottomBack.X) * 2.0d / 3.0d) + WallStructure.GeoPts.BottomBack.X);
            // Y is a third of the rise, as in CalcLengths.
            WallStructure.ResultData.LenYC[2] = Convert.ToSingle(1.0d / 3.0d * rise);
            //restraining wall bottom
            WallStructure.ResultData.LenXC[3] = ((WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.GradeTop.X) / 2.0f) + WallStructure.GeoPts.GradeTop.X > dx / 2.0d ? dx / 2.0d - (((WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.GradeTop.X) / 2.0f) + WallStructure.GeoPts.GradeTop.X) : ((WallStructure.GeoPts.CalcReinEndBottom.X - WallStructure.GeoPts.GradeTop.X) / 2.0d) + WallStructure.GeoPts.GradeTop.X - dx / 2.0d;
            // For slot 3 and every LenXC slot assigned after it, both branches give minus the
            // distance from the centre. With dx = 4, a point at 3 gives 2 − 3 = −1 and a point at
            // 1 gives 1 − 2 = −1, so the result is never positive.
            WallStructure.ResultData.LenYC[3] = Convert.ToSingle(rise / 2.0d);

            //dead load on top of uniform part of b
            if (WallStructure.GeoPts.CalcReinEndTop.X > WallStructure.GeoPts.CalcReinEndBottom.X)
            {
                // Slot 4 is only reassigned when CalcReinEndTop.X exceeds CalcReinEndBottom.X;
                // otherwise it keeps whatever it held after the base call.
                WallStructure.ResultData.LenXC[4] = (Single)(1.0d / 3.0d * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.CalcReinEndBottom.X)) + WallStructure.GeoPts.CalcReinEndBottom.X > dx / 2.0d ? dx / 2.0d - ((Single)(1.0d / 3.0d * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.CalcReinEndBottom.X)) + WallStructure.GeoPts.CalcReinEndBottom.X) : (Single)(1.0d / 3.0d * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.CalcReinEndBottom.X)) + WallStructure.GeoPts.CalcReinEndBottom.X - dx / 2.0d;
                // Y is the absolute two-thirds height between the two ends, as in CalcLengths, not
                // measured from any centre.
                WallStructure.ResultData.LenYC[4] = (Single)(2.0d / 3.0d * (WallStructure.GeoPts.CalcReinEndTop.Y - WallStructure.GeoPts.CalcReinEndBottom.Y)) + WallStructure.GeoPts.CalcReinEndBottom.Y;
            }
            //slope
            if (WallStructure.GeoPts.SlopeOff.Y != WallStructure.GeoPts.GradeTop.Y)
            {
                // This is the same centroid as in CalcLengths. Its y is stored unchanged, and its
                // x feeds the else branch.
                PointF centroid = Util.FindCentroid(WallStructure.GeoPts.SlopeToe, WallStructure.GeoPts.CalcSlopeInt, WallStructure.GeoPts.ReinEndTop,
                    WallStructure.Geometry.SlopeAngle, Math.PI - WallStructure.Geometry.SlopeAngle - WallStructure.Geometry.Alpha, WallStructure.Geometry.Alpha);
                if (WallStructure.GeoPts.SlopeOff.X < WallStructure.GeoPts.ReinEndTop.X)
                {
                    // With SlopeToe.X = 0, SlopeOff.X = 6 and dx = 4, the two-thirds point 4 gives
                    // −2.
                    WallStructure.ResultData.LenXC[5] = (Single)(2.0d / 3.0d * (WallStructure.GeoPts.SlopeOff.X - WallStructure.GeoPts.SlopeToe.X)) + WallStructure.GeoPts.SlopeToe.X > dx / 2.0d ? dx / 2.0d - ((Single)(2.0d / 3.0d * (WallStructure.GeoPts.SlopeOff.X - WallStructure.GeoPts.SlopeToe.X)) + WallStructure.GeoPts.SlopeToe.X) : (Single)(2.0d / 3.0d * (WallStructure.GeoPts.SlopeOff.X - WallStructure.GeoPts.SlopeToe.X)) + WallStructure.GeoPts.SlopeToe.X - dx / 2.0d;
                }
                else
                {
                    WallStructure.ResultData.LenXC[5] = centroid.X > dx / 2.0d ? dx / 2.0d - centroid.X : centroid.X - dx / 2.0d;
                }

                // If SlopeOff.Y equals GradeTop.Y, slot 5 keeps what it held after the base call.
                WallStructure.ResultData.LenYC[5] = centroid.Y;
            }
            //SlopeOff - SlopeInt Triangle
            if (WallStructure.Geometry.SlopeAngle != 0 && WallStructure.GeoPts.SlopeOff.X < WallStructure.GeoPts.CalcSlopeInt.X)
            {
                //Right
                WallStructure.ResultData.LenXC[6] = 0.5f * (((WallStructure.GeoPts.CalcReinEndTop.X + WallStructure.GeoPts.CalcSlopeInt.X) / 2.0f) - WallStructure.GeoPts.SlopeOff.X) + WallStructure.GeoPts.SlopeOff.X > dx / 2.0d ? dx / 2.0d - (0.5f * (((WallStructure.GeoPts.CalcReinEndTop.X + WallStructure.GeoPts.CalcSlopeInt.X) / 2.0f) - WallStructure.GeoPts.SlopeOff.X) + WallStructure.GeoPts.SlopeOff.X) : 0.5f * (((WallStructure.GeoPts.CalcReinEndTop.X + WallStructure.GeoPts.CalcSlopeInt.X) / 2.0f) - WallStructure.GeoPts.SlopeOff.X) + WallStructure.GeoPts.SlopeOff.X - dx / 2.0d;
                // X uses slot 6's point from CalcLengths; with that point at 10 and dx = 4, the
                // stored value is −8.
                WallStructure.ResultData.LenYC[6] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }

            //If the Live load Visible is in the Soil Wedge.
            if (WallStructure.GeoPts.LLWidth.X >= WallStructure.GeoPts.CalcReinEndTop.X)
            {
                // Slot 7's x is the clipped load midpoint from CalcLengths measured from the
                // centre, so a midpoint of 6 with dx = 4 gives −4.
                WallStructure.ResultData.LenXC[7] = 0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) + WallStructure.GeoPts.LLOffset.X > dx / 2.0d ? dx / 2.0d - (0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) + WallStructure.GeoPts.LLOffset.X) : 0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LLOffset.X) + WallStructure.GeoPts.LLOffset.X - dx / 2.0d;
                WallStructure.ResultData.LenYC[7] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }
            else //The Live load Visible is in the Counterfort.
            {
                // The unclipped strip midpoint is used here: an offset of 2 and a width of 8 give
                // 5, stored as −3 with dx = 4.
                WallStructure.ResultData.LenXC[7] = (WallStructure.GeoPts.LLWidth.X + WallStructure.GeoPts.LLOffset.X) / 2.0d > dx / 2.0d ? dx / 2.0d - (WallStructure.GeoPts.LLWidth.X + WallStructure.GeoPts.LLOffset.X) / 2.0d : (WallStructure.GeoPts.LLWidth.X + WallStructure.GeoPts.LLOffset.X) / 2.0d - dx / 2.0d;
                WallStructure.ResultData.LenYC[7] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }

            //If the Live load2 Visible is in the Soil Wedge.
            if (WallStructure.GeoPts.LL2Width.X >= WallStructure.GeoPts.CalcReinEndTop.X)
            {
                // Slot 26 repeats the slot 7 logic for the second live load.
                WallStructure.ResultData.LenXC[26] = 0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) + WallStructure.GeoPts.LL2Offset.X > dx / 2.0d ? dx / 2.0d - (0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) + WallStructure.GeoPts.LL2Offset.X) : 0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.LL2Offset.X) + WallStructure.GeoPts.LL2Offset.X - dx / 2.0d;
                WallStructure.ResultData.LenYC[26] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }
            else //The LiveLoad2 Visible is in the Counterfort.
            {
                WallStructure.ResultData.LenXC[26] = (WallStructure.GeoPts.LL2Width.X + WallStructure.GeoPts.LL2Offset.X) / 2.0d > dx / 2.0d ? dx / 2.0d - (WallStructure.GeoPts.LL2Width.X + WallStructure.GeoPts.LL2Offset.X) / 2.0d : (WallStructure.GeoPts.LL2Width.X + WallStructure.GeoPts.LL2Offset.X) / 2.0d - dx / 2.0d;
                WallStructure.ResultData.LenYC[26] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }

            //If the Dead load Visible is in the Soil Wedge.
            if (WallStructure.GeoPts.DLWidth.X >= WallStructure.GeoPts.CalcReinEndTop.X)
            {
                // Slot 8 repeats the same logic for the dead load strip.
                WallStructure.ResultData.LenXC[8] = 0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.DLOffset.X) + WallStructure.GeoPts.DLOffset.X > dx / 2.0d ? dx / 2.0d - (0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.DLOffset.X) + WallStructure.GeoPts.DLOffset.X) : 0.5f * (WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.DLOffset.X) + WallStructure.GeoPts.DLOffset.X - dx / 2.0d;
                WallStructure.ResultData.LenYC[8] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }
            else //The Dead load Visible is in the Counterfort.
            {
                WallStructure.ResultData.LenXC[8] = (WallStructure.GeoPts.DLWidth.X + WallStructure.GeoPts.DLOffset.X) / 2.0d > dx / 2.0d ? dx / 2.0d - (WallStructure.GeoPts.DLWidth.X + WallStructure.GeoPts.DLOffset.X) / 2.0d : (WallStructure.GeoPts.DLWidth.X + WallStructure.GeoPts.DLOffset.X) / 2.0d - dx / 2.0d;
                WallStructure.ResultData.LenYC[8] = 0.5f * (WallStructure.GeoPts.CalcSlopeInt.Y - WallStructure.GeoPts.CalcReinEndTop.Y) + WallStructure.GeoPts.CalcReinEndTop.Y;
            }

            // Slot 20 keeps the GradeTop.X-based x from CalcLengths, measured from the centre.
            WallStructure.ResultData.LenXC[20] = ((WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.UniformOffset.X) / 2.0f) + WallStructure.GeoPts.GradeTop.X > dx / 2.0d ? dx / 2.0d - (((WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.UniformOffset.X) / 2.0f) + WallStructure.GeoPts.GradeTop.X) : ((WallStructure.GeoPts.CalcReinEndTop.X - WallStructure.GeoPts.UniformOffset.X) / 2.0f) + WallStructure.GeoPts.GradeTop.X - dx / 2.0d;
            // This copies slot 8's y, so slot 8 must be set in the branch above first.
            WallStructure.ResultData.LenYC[20] = WallStructure.ResultData.LenYC[8];

            //pressure prism acting at base of structure
            WallStructure.ResultData.LenXC[9] = WallStructure.GeoPts.CalcReinEndBottom.X + (WallStructure.GeoPts.CalcSlopeInt.Y / 3.0f) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) > dx / 2.0d ? dx / 2.0d - (WallStructure.GeoPts.CalcReinEndBottom.X + (WallStructure.GeoPts.CalcSlopeInt.Y / 3.0f) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt)) : WallStructure.GeoPts.CalcReinEndBottom.X + (WallStructure.GeoPts.CalcSlopeInt.Y / 3.0f) * Math.Tan(WallStructure.Geometry.Batter + WallStructure.Geometry.Tilt) - dx / 2.0d;
            // Slot 9's x is the batter-shifted point a third of the way up, and slot 19 copies it
            // below.
            WallStructure.ResultData.LenYC[9] = WallStructure.GeoPts.CalcSlopeInt.Y / 3.0f;
            //for stability calcs
            WallStructure.ResultData.LenXC[10] = WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0d) > dx / 2.0d ? dx / 2.0d - (WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0d)) : WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0d) - dx / 2.0d;
            WallStructure.ResultData.LenYC[10] = WallStructure.GeoPts.CalcSlopeInt.Y / 2.0f;

            //For the resisting force earth on heel (dead load)
            WallStructure.ResultData.LenXC[11] = WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0d) > dx / 2.0d ? dx / 2.0d - (WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0d)) : WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0d) - dx / 2.0d;
            // Unlike LenY[11], this y is half of CalcSlopeInt.Y with no DeadLoadEmbedment removed,
            // so it equals the y of slots 10 and 25.
            WallStructure.ResultData.LenYC[11] = 0.5f * WallStructure.GeoPts.CalcSlopeInt.Y;

            // center of design height line. Vertical Design Height Line.
            WallStructure.ResultData.LenXC[12] = WallStructure.GetMechanicalHt() / 2.0d / 2.0d > dx / 2.0d ? dx / 2.0d - (WallStructure.GetMechanicalHt() / 2 / 2.0d) : (WallStructure.GetMechanicalHt() / 2 / 2.0d) - dx / 2.0d;
            // Slots 12 and 13 share the quarter-mechanical-height x, so their LenXC values are
            // equal and only their y differs.
            WallStructure.ResultData.LenYC[12] = 0.5d * WallStructure.Geometry.DesignHt;
            // Pressure Prism Acting A Surcharge
            WallStructure.ResultData.LenXC[13] = WallStructure.GetMechanicalHt() / 2.0d / 2.0d > dx / 2.0d ? dx / 2.0d - (WallStructure.GetMechanicalHt() / 2 / 2.0d) : (WallStructure.GetMechanicalHt() / 2 / 2.0d) - dx / 2.0d;
            WallStructure.ResultData.LenYC[13] = 0.5d * WallStructure.GetMechanicalHt();
            //center of surcharge force
            WallStructure.ResultData.LenXC[14] = (0.6f * (0.5d * WallStructure.GetMechanicalHt())) > dx / 2.0d ? dx / 2.0d - (0.6f * (0.5d * WallStructure.GetMechanicalHt())) : (0.6f * (0.5d * WallStructure.GetMechanicalHt())) - dx / 2.0d;
            // This is the same y as slot 14 in CalcLengths, stored as an absolute height.
            WallStructure.ResultData.LenYC[14] = (1.0f / 3.0f * (0.5d * WallStructure.GetMechanicalHt()) * Math.Tan(WallStructure.Geometry.SlopeAngle)) + WallStructure.Geometry.DesignHt;
            //line to center of compressible foam
            WallStructure.ResultData.LenXC[15] = 0.5d * WallStructure.GetMechanicalHt() > dx / 2.0d ? dx / 2.0d - (0.5d * WallStructure.GetMechanicalHt()) : 0.5d * WallStructure.GetMechanicalHt() - dx / 2.0d;
            // Slot 15's y is the full mechanical height, unchanged from CalcLengths.
            WallStructure.ResultData.LenYC[15] = WallStructure.GetMechanicalHt();


            WallStructure.ResultData.LenXC[18] = (WallStructure.GeoPts.UniformOffset.X + WallStructure.GeoPts.UniformWidth.X) / 2.0f > dx / 2.0d ? dx / 2.0d - (WallStructure.GeoPts.UniformOffset.X + WallStructure.GeoPts.UniformWidth.X) / 2.0f : (WallStructure.GeoPts.UniformOffset.X + WallStructure.GeoPts.UniformWidth.X) / 2.0f - dx / 2.0d;
            // Y is the midpoint of the UniformOffset and UniformWidth points, not shifted.
            WallStructure.ResultData.LenYC[18] = (WallStructure.GeoPts.UniformOffset.Y + WallStructure.GeoPts.UniformWidth.Y) / 2.0f;

            // This reuses LenXC[9], which was already measured from the base centre above, so slot
            // 9 must be assigned first.
            WallStructure.ResultData.LenXC[19] = WallStructure.ResultData.LenXC[9];
            // Y comes from slot 10, which is set above.
            WallStructure.ResultData.LenYC[19] = WallStructure.ResultData.LenYC[10];

            WallStructure.ResultData.LenXC[25] = WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0d) > dx / 2.0d ? dx / 2.0d - (WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0d)) : WallStructure.GeoPts.ReinEndBottom.X + ((WallStructure.GeoPts.CalcSlopeInt.X - WallStructure.GeoPts.ReinEndBottom.X) / 2.0d) - dx / 2.0d;
            // Slot 25 repeats slot 10's x and y.
            WallStructure.ResultData.LenYC[25] = WallStructure.GeoPts.CalcSlopeInt.Y / 2.0f;
        }
    }
}
