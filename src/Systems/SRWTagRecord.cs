namespace CydaZo.Systems
{
    /// <summary>
    /// Positions in GlobalVar.BlocksAvailable of the units ticked in the SRW panel, one per role;
    /// -1 when the role has no unit.
    /// </summary>
    public struct SRWTagRecord
    {
        public int C00, C0D, CH0, C0H, CHH;
        public int F00, FH0, FH01;
        public int FLC, FLC1, FRC, FRC1;
        public int FQ1, FQ2, FQ3;
    }
}
