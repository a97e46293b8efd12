namespace CydaZo
{
    /// <summary>
    /// Gravity wall check by CSA S6: the AASHTO 2002 rules, with the CSA method kept on the
    /// section.
    /// </summary>
    public class GravityCsa2012Design : GravityAASHTO96
    {
        public GravityCsa2012Design(Section section)
            : base(section)
        {
            // GravityAASHTO96 stamps AASHTO 2002 first; the section keeps this method.
            Section.DesignMethod = TDesignMethod.CAN_CSA_S6;
        }
    }
}
