namespace CydaZo.Systems
{
    /// <summary>
    /// Positions in GlobalVar.BlocksAvailable of the units ticked in the VELNONOR panel, one per
    /// role (caps C, faces F, bases B, tops T); -1 when the role has no unit.
    /// </summary>
    public struct VELNONORTagRecord
    {
        public int C00, CH0, C0D, CLR, CLC, CRC;
        public int F00, F0H, FH0, FHH, FLC, FRC, FLR, FOC;
        public int B00, B0H, BH0, BHH;
        public int HCB;
        public int T00, T0H, TH0, THH, TLC, TLH, TRC, TRH, TLR, TRX, TLX;
        public int S00, SH0;
    }
}
