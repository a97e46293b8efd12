namespace CydaZo
{
    /// <summary>
    /// A drawing layer of the design drawing (GlobalVar.LayerData).
    /// </summary>
    public class DSNLayerData
    {
    }
}
