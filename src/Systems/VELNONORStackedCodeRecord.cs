using System.Collections.Generic;

namespace CydaZo.Systems
{
    /// <summary>
    /// One column of a VELNONOR wall: unit sizes and top option, the top and base heights at the
    /// column's sides, its corners, and the stack code and layouts built for it. Heights in stack
    /// units (Util.ConvertUnits_ft_in). Fields, as members are passed by ref.
    /// </summary>
    public struct VELNONORStackedCodeRecord
    {
        public bool Inches, Millimeters;
        public double BlockHeight, BlockWidth, CapBlockHeight, TopBlockHeight, TopBlockOffset;
        public VELNONORStackedTopOptionType TopOption;
        public bool TopFull, TopHalf;
        public double VerticalOffset, MinBase, Bottom, PrevY;
        public double LeftX, RightX;
        public double LeftYTop, RightYTop, CenterYTop, LeftYTop2, RightYTop2, LeftYTop3, RightYTop3;
        public double LeftYBase, RightYBase, LeftYBase2, RightYBase2;
        public double SHeight, LeftSHeight, RightSHeight, DesignHeight, TopStackY, BottomStackY;
        public bool Spacer, First, Last, Column;
        public bool InsideCornerLeft, InsideCornerRight, OutsideCornerLeft, OutsideCornerRight;
        public bool NextOutsideCornerLeft, PrevOutsideCornerRight;
        public int Index, ElevationIndex;
        public string StackCode;
        public List<BlockLayout> BlockLayouts;
    }
}
