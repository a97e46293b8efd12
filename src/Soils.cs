namespace CydaZo
{
    /// <summary>
    /// Properties of one soil zone: Phi and CrushedStoneAngle in radians, unit weights in kN/m3,
    /// cohesion in kPa.
    /// </summary>
    public class Soils
    {
        public double Phi;
        public double Gamma;
        /// <summary>
        /// Saturated unit weight, used below the water level.
        /// </summary>
        public double GammaSat;
        public double Coh;
        /// <summary>
        /// Angle from the horizontal of the back of the crushed stone zone behind the units.
        /// </summary>
        public double CrushedStoneAngle;
        /// <summary>
        /// Width of the crushed stone zone behind the units at the base (m).
        /// </summary>
        public double CrushedStoneOffset;
        /// <summary>
        /// Name of the kind of fill.
        /// </summary>
        public string FillTypes = "";

        public Soils()
        {
        }//End Create

        public Soils(Soils source)
        {
            Copy(source);
        }//End Create

        public Soils(cSaveItems items)
        {
            LoadObjectData(items);
        }//End Create

        public void Copy(Soils source)
        {
            Phi = source.Phi;
            Gamma = source.Gamma;
            GammaSat = source.GammaSat;
            Coh = source.Coh;
            CrushedStoneAngle = source.CrushedStoneAngle;
            CrushedStoneOffset = source.CrushedStoneOffset;
            FillTypes = source.FillTypes;
        }//End Copy

        public void LoadObjectData(cSaveItems items)
        {
            if (items == null) return;
            Phi = items.GetValue("Phi", 0.0);
            Gamma = items.GetValue("Gamma", 0.0);
            GammaSat = items.GetValue("GammaSat", Gamma);
            Coh = items.GetValue("Coh", 0.0);
            CrushedStoneAngle = items.GetValue("CrushedStoneAngle", 0.0);
            CrushedStoneOffset = items.GetValue("CrushedStoneOffset", 0.0);
            FillTypes = items.GetValue("FillTypes", "");
        }//End load object data

        public void SaveObjectData(cSaveItems items)
        {
            if (items == null) return;
            items.AddValue("Phi", Phi);
            items.AddValue("Gamma", Gamma);
            items.AddValue("GammaSat", GammaSat);
            items.AddValue("Coh", Coh);
            items.AddValue("CrushedStoneAngle", CrushedStoneAngle);
            items.AddValue("CrushedStoneOffset", CrushedStoneOffset);
            items.AddValue("FillTypes", FillTypes);
        }//End save object data
    }
}
