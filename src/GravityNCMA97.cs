namespace CydaZo
{
    /// <summary>
    /// Gravity wall check by the NCMA rules that GravityDesign carries.
    /// </summary>
    public class GravityNCMA97 : GravityDesign
    {
        public GravityNCMA97(Section section)
            : base(section)
        {
            Section.DesignMethod = TDesignMethod.NCMA_09_3rd_Ed;
        }
    }
}
