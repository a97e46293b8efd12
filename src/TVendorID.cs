namespace CydaZo
{
    /// <summary>
    /// Vendor codes passed to Routines.CheckName as ints; VDR_PMC is the 2 that ReinforcedDesign.cs
    /// passes with "PC" for the same vendor.
    /// </summary>
    public enum TVendorID
    {
        VDR_PMC = 2,
    }
}
