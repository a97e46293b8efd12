using System.Drawing;

namespace CydaZo
{
    /// <summary>
    /// Points of the wall section worked out from its Geometry by the design (CalcGeometry), in m
    /// from the front of the base: X back into the soil, Y up. Water points hold the water
    /// level in Y, negative when there is none.
    /// </summary>
    public class GeometryPoints
    {
        public PointF BottomFront;
        public PointF BottomBack;
        public PointF BottomFrontLvlPd;
        public PointF BottomBackLvlPd;
        /// <summary>
        /// Top of the facing where the parapet wall stands.
        /// </summary>
        public PointF P_Origin;
        /// <summary>
        /// Grade at the back of the top of the wall.
        /// </summary>
        public PointF GradeTop;
        public PointF SlopeToe;
        public PointF SlopeOff;
        public PointF LLOffset;
        public PointF LLWidth;
        public PointF LL2Offset;
        public PointF LL2Width;
        public PointF DLOffset;
        public PointF DLWidth;
        public PointF DL2Offset;
        public PointF DL2Width;
        public PointF ReinEndBottom;
        public PointF ReinEndTop;
        public PointF CalcReinEndBottom;
        public PointF CalcReinEndTop;
        /// <summary>
        /// Where the failure planes meet grade.
        /// </summary>
        public PointF FPLinesExt;
        public PointF FPLinesInt;
        public PointF W_ElevFront;
        public PointF W_ElevBack;
        public PointF W_ElevMSEBack;
        /// <summary>
        /// Water level at the drain behind the units.
        /// </summary>
        public PointF W_ElevDrain;
        /// <summary>
        /// Grade at the back of the top units before the reinforced design moves GradeTop back.
        /// </summary>
        public PointF GradeTopFront;
        /// <summary>
        /// The uniform surcharge on the ground: where it starts and ends.
        /// </summary>
        public PointF UniformOffset;
        public PointF UniformWidth;
        /// <summary>
        /// Where the back of the units meets the ground (gravity) and where the back plane of the
        /// reinforced zone does (reinforced design).
        /// </summary>
        public PointF SlopeInt;
        public PointF CalcSlopeInt;
        /// <summary>
        /// Reinforced design: front of the base of the calculation block and the top of its
        /// vertical back.
        /// </summary>
        public PointF CalcBottomFront;
        public PointF CalcVertBack;

        public void Copy(GeometryPoints source)
        {
            BottomFront = source.BottomFront;
            BottomBack = source.BottomBack;
            BottomFrontLvlPd = source.BottomFrontLvlPd;
            BottomBackLvlPd = source.BottomBackLvlPd;
            P_Origin = source.P_Origin;
            GradeTop = source.GradeTop;
            SlopeToe = source.SlopeToe;
            SlopeOff = source.SlopeOff;
            LLOffset = source.LLOffset;
            LLWidth = source.LLWidth;
            LL2Offset = source.LL2Offset;
            LL2Width = source.LL2Width;
            DLOffset = source.DLOffset;
            DLWidth = source.DLWidth;
            DL2Offset = source.DL2Offset;
            DL2Width = source.DL2Width;
            ReinEndBottom = source.ReinEndBottom;
            ReinEndTop = source.ReinEndTop;
            CalcReinEndBottom = source.CalcReinEndBottom;
            CalcReinEndTop = source.CalcReinEndTop;
            FPLinesExt = source.FPLinesExt;
            FPLinesInt = source.FPLinesInt;
            W_ElevFront = source.W_ElevFront;
            W_ElevBack = source.W_ElevBack;
            W_ElevMSEBack = source.W_ElevMSEBack;
            W_ElevDrain = source.W_ElevDrain;
            GradeTopFront = source.GradeTopFront;
            UniformOffset = source.UniformOffset;
            UniformWidth = source.UniformWidth;
            SlopeInt = source.SlopeInt;
            CalcSlopeInt = source.CalcSlopeInt;
            CalcBottomFront = source.CalcBottomFront;
            CalcVertBack = source.CalcVertBack;
        }//End Copy
    }
}
