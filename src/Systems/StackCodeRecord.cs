using System.Collections.Generic;

namespace CydaZo.Systems
{
    /// <summary>
    /// One column of a stacked wall for StackSystem: its sizes, the top and base heights at its
    /// left (L), right (R) and centre (C), and the stack code and layouts built for it. Heights in
    /// stack units (Util.ConvertUnits_ft_in).
    /// </summary>
    public struct StackCodeRecord
    {
        public double LeftX, BlkWidth, BlkHeight;
        public double CapHeight, CapTop, CapOffset, TopHeight;
        public double Bottom, TopYL, TopYR, TopYL2, TopYR2, TopYC, BaseYL, BaseYR;
        public bool LeftEnd, RightEnd, Spacer;
        public bool InsideCornerLeft, InsideCornerRight, OutsideCornerLeft, OutsideCornerRight;
        public int ElevIndex, StackCount;
        public string StackCode;
        public List<BlockLayout> BlockLayouts;
    }
}
