namespace CydaZo
{
    /// <summary>
    /// Reinforced wall design by CSA S6 (2012): the rules of ReinDesignAASHTOLRFD, which
    /// branch on the section's method.
    /// </summary>
    public class ReinDesignCSA2012LRFD : ReinDesignAASHTOLRFD
    {
        public ReinDesignCSA2012LRFD(Section section)
            : base(section)
        {
            // ReinDesignAASHTOLRFD stamps AASHTO LRFD first; the code branches on this method.
            Section.DesignMethod = TDesignMethod.CAN_CSA_S6;
        }
    }
}
