/*
 * Names block systems; None is zero, so it is the default value.
 */
namespace CydaZo
{
    public enum TBlockSystemName
    {
        None = 0,
        Gravix = 1,
        Optima = 2,
    }
}
