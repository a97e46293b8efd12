namespace CydaZo
{
    /// <summary>
    /// Gravity wall check by AASHTO LRFD 2014: the AASHTO 2002 rules, with the 2014 method
    /// kept on the section.
    /// </summary>
    public class GravityLrfd2014Design : GravityAASHTO96
    {
        public GravityLrfd2014Design(Section section)
            : base(section)
        {
            // GravityAASHTO96 stamps AASHTO 2002 first; the section keeps this method.
            Section.DesignMethod = TDesignMethod.AASHTO_LRFD_2014;
        }
    }
}
