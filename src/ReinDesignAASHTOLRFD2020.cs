namespace CydaZo
{
    /// <summary>
    /// Reinforced wall design by AASHTO LRFD 2020: the rules of ReinDesignAASHTOLRFD, which
    /// branch on the section's method.
    /// </summary>
    public class ReinDesignAASHTOLRFD2020 : ReinDesignAASHTOLRFD
    {
        public ReinDesignAASHTOLRFD2020(Section section)
            : base(section)
        {
            // ReinDesignAASHTOLRFD stamps AASHTO LRFD first; the code branches on this method.
            Section.DesignMethod = TDesignMethod.AASHTO_LRFD_2020;
        }
    }
}
