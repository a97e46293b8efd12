using System.Reflection;

namespace CydaZo
{
    /// <summary>
    /// Factors of safety of a wall or a grid layer: the required minimums (IFoS, seisIFoS) or the
    /// computed values (OFoS, seisOFoS, a layer's OFoS / SeisOFoS). A new instance holds the NCMA
    /// minimums, 75% of them for seismic. Eccentricity* are limits on e / L; EccLRFD_* are the
    /// computed eccentricities (m); *LRFD_* bearing values are capacity / demand ratios.
    /// </summary>
    public class FactorsOfSafety
    {
        public double Sliding, SlidingFndn, SlidingBase, SlidingRein, SlidingReinPae, SlidingReinPir;
        public double Overturning, Gr_Overturning, Gr_Overturning_Internal, Bearing;
        public double Pullout, ConnPeak, Uncertainty, Bending;
        public double Eccentricity, EccentricityNoSurcharge, Eccentricity_S1a, Eccentricity_S1b, Eccentricity_Service;
        public double EccLRFD_S1a, EccLRFD_S1b, EccLRFD_Service;
        public double BearingLRFD_S1b, BearingLRFD_Service, sBearingLRFD_Service;

        private static readonly FieldInfo[] Members = typeof(FactorsOfSafety).GetFields(BindingFlags.Public | BindingFlags.Instance);

        public FactorsOfSafety() : this(false)
        {
        }

        public FactorsOfSafety(bool seismic)
        {
            double s = seismic ? 0.75 : 1.0;
            Sliding = SlidingFndn = SlidingBase = SlidingRein = SlidingReinPae = SlidingReinPir = 1.5 * s;
            Overturning = Gr_Overturning = Gr_Overturning_Internal = Bearing = 2.0 * s;
            Pullout = ConnPeak = Uncertainty = Bending = 1.5 * s;
            // A limit on e / L: the seismic one is relaxed in the same proportion.
            Eccentricity = EccentricityNoSurcharge = Eccentricity_S1a = Eccentricity_S1b = Eccentricity_Service = 1.0 / 6.0 / s;
            BearingLRFD_S1b = BearingLRFD_Service = sBearingLRFD_Service = 1.0;
        }

        public FactorsOfSafety(FactorsOfSafety source) : this(false)
        {
            Copy(source);
        }

        public FactorsOfSafety(cSaveItems items) : this(false)
        {
            LoadObjectData(items);
        }

        public void Copy(FactorsOfSafety source)
        {
            if (source == null) return;
            foreach (FieldInfo member in Members)
                member.SetValue(this, member.GetValue(source));
        }

        /// <summary>
        /// Each value is saved under its member name; a missing key keeps the current value.
        /// </summary>
        public void LoadObjectData(cSaveItems items)
        {
            if (items == null) return;
            foreach (FieldInfo member in Members)
                member.SetValue(this, items.GetValue(member.Name, (double)member.GetValue(this)));
        }

        public void SaveObjectData(cSaveItems items)
        {
            if (items == null) return;
            foreach (FieldInfo member in Members)
                items.AddValue(member.Name, (double)member.GetValue(this));
        }
    }
}
