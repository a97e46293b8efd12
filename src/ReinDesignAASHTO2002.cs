namespace CydaZo
{
    /// <summary>
    /// Reinforced wall design by AASHTO 2002: the rules of ReinDesignAASHTOLRFD, which
    /// branch on the section's method.
    /// </summary>
    public class ReinDesignAASHTO2002 : ReinDesignAASHTOLRFD
    {
        public ReinDesignAASHTO2002(Section section)
            : base(section)
        {
            // ReinDesignAASHTOLRFD stamps AASHTO LRFD first; the code branches on this method.
            Section.DesignMethod = TDesignMethod.AASHTO_2002;
        }
    }
}
