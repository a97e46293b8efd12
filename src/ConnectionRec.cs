namespace CydaZo
{
    /// <summary>
    /// Connection strength test data of a grid with a unit (Reinforcing.ConnRec): the peak
    /// capacity envelope over the normal load, a first line (slope in radians, intercept kN/m) up
    /// to PeakBreak_M and a second line beyond it, capped at MaxNormal_M (kN/m). TLot and
    /// ConnCreep are reduction factors; RuptureConn: the connection fails by grid rupture.
    /// </summary>
    public class ConnectionRec
    {
        /// <summary>
        /// Name of the catalogue grid the record belongs to.
        /// </summary>
        public string Grid;
        public double PeakSlope1, PeakIntercept1_M, PeakBreak_M, PeakSlope2, PeakIntercept2_M, MaxNormal_M;
        public double TLot, ConnCreep;
        public bool RuptureConn;

        public ConnectionRec(cSaveItems items)
        {
            Grid = items.GetValue("Grid", "");
            PeakSlope1 = items.GetValue("PeakSlope1", 0.0);
            PeakIntercept1_M = items.GetValue("PeakIntercept1_M", 0.0);
            PeakBreak_M = items.GetValue("PeakBreak_M", 0.0);
            PeakSlope2 = items.GetValue("PeakSlope2", 0.0);
            PeakIntercept2_M = items.GetValue("PeakIntercept2_M", 0.0);
            MaxNormal_M = items.GetValue("MaxNormal_M", 0.0);
            TLot = items.GetValue("TLot", 1.0);
            ConnCreep = items.GetValue("ConnCreep", 1.0);
            RuptureConn = items.GetValue("RuptureConn", false);
        }//End Create
    }
}
