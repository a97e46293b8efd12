using System;

namespace CydaZo
{
    /// <summary>
    /// LRFD load factors (Gd*) and resistance factors (Rf*). Load factor index: [0] Strength Ib
    /// (maximum), [1] Strength Ia (minimum), [2] extreme event maximum, [3] extreme event minimum,
    /// [4] service.
    /// </summary>
    public class Factors
    {
        public double[] GdEv = { 1.35, 1.00, 1.00, 1.00, 1.00 };
        public double[] GdDc = { 1.25, 0.90, 1.00, 1.00, 1.00 };
        public double[] GdEh = { 1.50, 0.90, 1.00, 1.00, 1.00 };
        public double[] GdEs = { 1.50, 0.75, 1.00, 1.00, 1.00 };
        public double[] GdLl = { 1.75, 1.75, 1.00, 1.00, 1.00 };
        /// <summary>Bearing: [0] strength (the seismic check uses it too), [1] extreme event, [2] service.</summary>
        public double[] RfBr = { 0.65, 1.00, 1.00 };
        /// <summary>Pullout: [0] static, [1] seismic.</summary>
        public double[] RfPo = { 0.90, 1.20 };
        /// <summary>Sliding of the reinforced mass on its base.</summary>
        public double[] RfSl = { 1.00 };
        /// <summary>Sliding along a reinforcement layer (face shear): [0] static, [1] seismic.</summary>
        public double[] RfSlRein = { 1.00, 1.00 };

        public Factors()
        {
        }

        public Factors(Factors source)
        {
            Copy(source);
        }

        public Factors(cSaveItems items)
        {
            LoadObjectData(items);
        }

        public void Copy(Factors source)
        {
            if (source == null) return;
            (string Key, double[] Values)[] from = source.All, to = All;
            for (int f = 0; f < to.Length; f++)
                Array.Copy(from[f].Values, to[f].Values, Math.Min(from[f].Values.Length, to[f].Values.Length));
        }

        public void LoadObjectData(cSaveItems items)
        {
            if (items == null) return;
            foreach ((string key, double[] values) in All)
            {
                // Entries not saved keep their default.
                int count = Math.Min(items.GetValue(key, 0), values.Length);
                for (int i = 0; i < count; i++)
                    values[i] = items.GetValue(key + "_" + i, values[i]);
            }
        }

        public void SaveObjectData(cSaveItems items)
        {
            if (items == null) return;
            foreach ((string key, double[] values) in All)
            {
                items.AddValue(key, values.Length);
                for (int i = 0; i < values.Length; i++)
                    items.AddValue(key + "_" + i, values[i]);
            }
        }

        private (string Key, double[] Values)[] All => new[] { ("GdEv", GdEv), ("GdDc", GdDc), ("GdEh", GdEh),
            ("GdEs", GdEs), ("GdLl", GdLl), ("RfBr", RfBr), ("RfPo", RfPo), ("RfSl", RfSl), ("RfSlRein", RfSlRein) };
    }
}
