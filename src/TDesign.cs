namespace CydaZo
{
    /// <summary>
    /// Family of a design method (Section.DesignType): NCMA, AASHTO 2002 (allowable stress) or
    /// the LRFD methods (AASHTO LRFD and CSA S6).
    /// </summary>
    public enum TDesign
    {
        NCMA = 0,
        AASHTO = 1,
        LRFD = 2,
    }
}
