namespace CydaZo.Systems
{
    /// <summary>
    /// Drawing layer a placed unit goes on; Default keeps the unit's own layer.
    /// </summary>
    public enum SRWLayer
    {
        Default = 0,
        Cap = 1,
        Top = 2,
        Wall = 3,
        Base = 4,
        Half = 5,
        End = 6,
        Corner = 7,
    }
}
