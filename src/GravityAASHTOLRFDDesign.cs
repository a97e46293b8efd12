namespace CydaZo
{
    /// <summary>
    /// Gravity wall check by AASHTO LRFD: the AASHTO 2002 rules, with the LRFD method kept
    /// on the section.
    /// </summary>
    public class GravityAASHTOLRFDDesign : GravityAASHTO96
    {
        public GravityAASHTOLRFDDesign(Section section)
            : base(section)
        {
            // GravityAASHTO96 stamps AASHTO 2002 first; the section keeps this method.
            Section.DesignMethod = TDesignMethod.AASHTO_LRFD;
        }
    }
}
