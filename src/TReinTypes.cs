namespace CydaZo
{
    /// <summary>
    /// Which of the section's grids a reinforcing layer uses.
    /// </summary>
    public enum TReinTypes
    {
        rfprimary = 0,
        rfsecondary = 1,
        rfthird = 2,
        rfforth = 3,
        rffifth = 4,
    }
}
