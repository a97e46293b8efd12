namespace CydaZo.Systems
{
    /// <summary>
    /// Draws one placed unit of a VELNONOR layout: insertion point, rotation, drawing and layer
    /// name, label text height and label kind.
    /// </summary>
    public delegate void DrawVELNONORStackedBlock(PointD location, double rotation, string drawingName, string layerName, double textHeight, int label);
}
