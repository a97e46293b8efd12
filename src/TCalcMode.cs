namespace CydaZo
{
    /// <summary>
    /// cmNewCalc lays the wall out again; cmReCalc rechecks the wall already laid out.
    /// </summary>
    public enum TCalcMode
    {
        cmNewCalc = 0,
        cmReCalc = 1,
    }
}
