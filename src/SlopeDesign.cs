namespace CydaZo
{
    /// <summary>
    /// The global stability design of a section (GlobalVar.SlopeDesign).
    /// </summary>
    public class SlopeDesign
    {
    }
}
