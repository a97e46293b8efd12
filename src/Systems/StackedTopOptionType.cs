namespace CydaZo.Systems
{
    /// <summary>
    /// How a stacked wall is finished at the top (StackSystem.TopOption): the cap options of the
    /// SRW panel and the full or half-end top blocks.
    /// </summary>
    public enum StackedTopOptionType
    {
        NoneCap = 0,
        FullCap = 1,
        HalfOpenCap = 2,
        HalfClosedCap = 3,
        DoubleCap = 4,
        DualSteppedCap = 5,
        FullTop = 6,
        HalfEndTop = 7,
    }
}
