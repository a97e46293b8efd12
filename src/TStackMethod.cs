namespace CydaZo
{
    /// <summary>
    /// How a vendor's blocks stack: SRW units, or the stacked systems (VELNONOR, BSK).
    /// </summary>
    public enum TStackMethod
    {
        SRW = 0,
        Stacked = 1,
    }
}
