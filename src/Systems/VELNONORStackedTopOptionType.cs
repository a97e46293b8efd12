namespace CydaZo.Systems
{
    /// <summary>
    /// Top of a VELNONOR wall: a cap, top blocks, or the Full / Half top the single-column stack
    /// code picks from the ticked top blocks.
    /// </summary>
    public enum VELNONORStackedTopOptionType
    {
        None = 0,
        TopCap = 1,
        TopBlock24 = 2,
        TopBlock2412 = 3,
        Full = 4,
        Half = 5,
    }
}
