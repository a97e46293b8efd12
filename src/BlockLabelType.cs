namespace CydaZo
{
    /// <summary>
    /// Which drawing of a unit a layout uses: the plain one, a corner or end-cap variant (a unit's
    /// LabelOptions), or Special for an outside corner drawn from an option.
    /// </summary>
    public enum BlockLabelType
    {
        Normal = 0,
        Special = 1,
        InsideCornerLeft = 2,
        InsideCornerRight = 3,
        InsideCornerLeftSB = 4,
        InsideCornerRightSB = 5,
        SpecialOutsideCornerLeft = 6,
        SpecialOutsideCornerRight = 7,
        LeftEndCap = 8,
        RightEndCap = 9,
    }
}
