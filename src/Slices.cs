namespace CydaZo
{
    /// <summary>
    /// A slice of a slip circle in the global and compound stability checks.
    /// </summary>
    public class Slices
    {
    }
}
