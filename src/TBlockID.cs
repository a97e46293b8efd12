namespace CydaZo
{
    /// <summary>
    /// The block system a vendor's blocks are laid out with (GlobalVar.VendorBlockID).
    /// </summary>
    public enum TBlockID
    {
        None = 0,
        SRW_Stacked = 1,
        VELNONOR_Stacked = 2,
        BSK_Stacked = 3,
    }
}
