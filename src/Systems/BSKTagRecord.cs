namespace CydaZo.Systems
{
    /// <summary>
    /// Position in GlobalVar.BlocksAvailable of the basket unit ticked in the BSK panel; -1 when
    /// none is.
    /// </summary>
    public struct BSKTagRecord
    {
        public int F00;
    }
}
