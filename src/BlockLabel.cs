namespace CydaZo
{
    /// <summary>
    /// A label drawn on a unit of the wall elevation (GlobalVar.Blockslabels).
    /// </summary>
    public class BlockLabel
    {
    }
}
