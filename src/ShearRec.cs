namespace CydaZo
{
    /// <summary>
    /// Interface shear test data of a grid on a unit (Reinforcing.ShearRec).
    /// </summary>
    public class ShearRec
    {
    }
}
