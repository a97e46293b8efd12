namespace CydaZo
{
    /// <summary>
    /// Reinforced wall design by NCMA, 3rd edition: the rules ReinforcedDesignLRFD carries.
    /// </summary>
    public class ReinDesignNCMA09 : ReinforcedDesignLRFD
    {
        public ReinDesignNCMA09(Section section)
            : base(section)
        {
            Section.DesignMethod = TDesignMethod.NCMA_09_3rd_Ed;
        }
    }
}
