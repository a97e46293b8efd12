namespace CydaZo
{
    /// <summary>
    /// Reinforced wall design by AASHTO LRFD 2012: the rules of ReinDesignAASHTOLRFD, which
    /// branch on the section's method.
    /// </summary>
    public class ReinDesignAASHTOLRFD2012 : ReinDesignAASHTOLRFD
    {
        public ReinDesignAASHTOLRFD2012(Section section)
            : base(section)
        {
            // ReinDesignAASHTOLRFD stamps AASHTO LRFD first; the code branches on this method.
            Section.DesignMethod = TDesignMethod.AASHTO_LRFD_2012;
        }
    }
}
