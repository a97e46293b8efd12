namespace CydaZo
{
    /// <summary>
    /// Forces, lever arms and moments of one wall check. The arrays are indexed by load item
    /// (0 to 32); the C arrays are taken about the centre of the base. Sum* are the totals of the
    /// design methods: Re resisting, Dr driving, S seismic, C about the centre, LRFD_S1a / S1b /
    /// Service the limit states.
    /// </summary>
    public class Results
    {
        public const int Items = 33;

        public double[] Vert = new double[Items], Horiz = new double[Items], Weight = new double[Items];
        public double[] LenX = new double[Items], LenY = new double[Items], MomX = new double[Items], MomY = new double[Items];
        public double[] LenXC = new double[Items], LenYC = new double[Items], MomXC = new double[Items], MomYC = new double[Items];

        /// <summary>Reinforcement length of the reinforced mass (m).</summary>
        public double FreinLength;
        public double BaseGridReduction;

        public double SumV, SumH, SumVs, SumHs;
        public double SumMr, SumMo, SumMrS, SumMoS, SumMrC, SumMoC, SumMrSC, SumMoSC;
        public double SumMomRe, SumMomDr, SumMomReS, SumMomDrS, SumMomReC, SumMomDrC, SumMomReSC, SumMomDrSC;
        public double SumForcesDr, SumForcesDrS;

        public double SumVLRFD_S1aSldng, SumVLRFD_S1aEcc, SumVLRFD_S1b, SumVLRFD_Service;
        public double SumVsLRFD_S1a, SumVsLRFD_S1b, SumVsLRFD_Service;
        public double SumForcesDrLRFD_S1a, SumForcesDrLRFD_S1b, SumForcesDrLRFD_Service, SumForcesDrSLRFD_S1a, SumForcesDrSLRFD_S1b;
        public double SumForcesReLRFD_S1a, SumForcesReFndnLRFD_S1a, SumForcesReSLRFD_S1a, SumForcesReFndnSLRFD_S1a;
        public double SumMomReCLRFD_S1a, SumMomDrCLRFD_S1a, SumMomReCLRFD_S1b, SumMomDrCLRFD_S1b, SumMomReCLRFD_Service, SumMomDrCLRFD_Service;
        public double SumMomReCSLRFD_S1a, SumMomDrCSLRFD_S1a, SumMomReCSLRFD_S1b, SumMomDrCSLRFD_S1b, SumMomReCSLRFD_Service, SumMomDrCSLRFD_Service;

        /// <summary>Bearing: capacity factors N*, modified factors N*m and groundwater corrections Cw*.</summary>
        public double Nc, Nq, Ng, Ncm, Nqm, Ngm, Cwq, Cwg;
    }
}
