namespace CydaZo
{
    /// <summary>
    /// Connection strength test data of a grid with a unit (Reinforcing.ConnRec).
    /// </summary>
    public class ConnectionRec
    {
    }
}
