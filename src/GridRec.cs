namespace CydaZo
{
    /// <summary>
    /// A grid of the catalogue (GlobalVar.AllGrids).
    /// </summary>
    public class GridRec
    {
    }
}
