namespace CydaZo
{
    /// <summary>
    /// Gravity wall check by AASHTO LRFD 2012: the AASHTO 2002 rules, with the 2012 method
    /// kept on the section.
    /// </summary>
    public class GravityLRFD2012Design : GravityAASHTO96
    {
        public GravityLRFD2012Design(Section section)
            : base(section)
        {
            // GravityAASHTO96 stamps AASHTO 2002 first; the section keeps this method.
            Section.DesignMethod = TDesignMethod.AASHTO_LRFD_2012;
        }
    }
}
