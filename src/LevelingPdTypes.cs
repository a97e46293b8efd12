namespace CydaZo
{
    /// <summary>
    /// Values are pinned explicitly: gravel is 0, concrete is 1.
    /// </summary>
    public enum LevelingPdTypes
    {
        lpGravel = 0,
        lpConcrete = 1,
    }
}
