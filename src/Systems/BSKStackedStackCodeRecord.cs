using System.Collections.Generic;

namespace CydaZo.Systems
{
    /// <summary>
    /// One column of a BSK wall: unit sizes, the top and base heights at the column's sides (and
    /// the break points of a sloping top or base between them), its corners, and the stack code
    /// and layouts built for it. Heights in stack units (Util.ConvertUnits_ft_in).
    /// </summary>
    public class BSKStackedStackCodeRecord
    {
        public bool Inches, Millimeters;
        public double BlockHeight, BlockWidth, TopBlockHeight, TopBlockOffset;
        public double VerticalOffset, MinBase, Bottom, PrevY;
        public double LeftX, RightX;
        public double LeftYTop, RightYTop, CenterYTop, LeftYTop2, RightYTop2;
        public double LeftYBase, RightYBase, LeftYBase2, RightYBase2;
        public double SHeight, LeftSHeight, RightSHeight, DesignHeight, TopStackY, BottomStackY;
        public bool Spacer, First, Last, Column;
        public bool InsideCornerLeft, InsideCornerRight, OutsideCornerLeft, OutsideCornerRight;
        public int Index;
        public string StackCode;
        public List<BlockLayout> BlockLayouts;
        public List<PointD> TopPoints = new List<PointD>();
        public List<PointD> BottomPoints = new List<PointD>();
    }
}
