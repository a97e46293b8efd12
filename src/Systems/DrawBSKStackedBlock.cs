namespace CydaZo.Systems
{
    /// <summary>
    /// Draws one placed unit of a BSK layout: insertion point, rotation, drawing and layer name,
    /// label text height and label kind.
    /// </summary>
    public delegate void DrawBSKStackedBlock(PointD location, double rotation, string drawingName, string layerName, double textHeight, int label);
}
