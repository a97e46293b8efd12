namespace CydaZo
{
    /// <summary>
    /// Reinforced wall design by NCMA, 3rd edition: the rules ReinforcedDesignLRFD carries, with
    /// unfactored loads.
    /// </summary>
    public class ReinDesignNCMA09 : ReinforcedDesignLRFD
    {
        private static readonly int[] DeadVertical = { 0, 1, 2, 3, 4, 5, 6, 8, 9, 11, 19, 20 };
        private static readonly int[] Driving = { 9, 10, 11, 19, 20, 22, 25 };

        public ReinDesignNCMA09(Section section)
            : base(section)
        {
            Section.DesignMethod = TDesignMethod.NCMA_09_3rd_Ed;
        }

        /// <summary>
        /// The base sliding sums that ReinforcedDesignLRFD.CalcSliding reads, unfactored: the dead
        /// vertical loads resist, every horizontal load drives.
        /// </summary>
        public override void SumForces()
        {
            base.SumForces();
            Results rd = WallStructure.ResultData;
            rd.SumVLRFD_S1aSldng = 0;
            foreach (int i in DeadVertical)
                rd.SumVLRFD_S1aSldng += rd.Vert[i];
            rd.SumForcesDrLRFD_S1a = 0;
            foreach (int i in Driving)
                rd.SumForcesDrLRFD_S1a += rd.Horiz[i];
        }
    }
}
