namespace CydaZo
{
    /// <summary>
    /// The critical slip circle of a global stability check (GlobalVar.arc).
    /// </summary>
    public class FailurePointData
    {
    }
}
