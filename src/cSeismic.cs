/*
 * Holds seismic inputs and the coefficients derived from them. Only Acceleration, SeismicOn and
 * Displacement are saved and loaded, so the other coefficients are not restored by loading.
 */
namespace CydaZo
{    
    public class Seismic
     {
        public double Acceleration { set; get; }
        public double fKvint { set; get; }
        public double fKhint { set; get; }
        public double fKvext { set; get; }
        public double fKhext { set; get; }
        public double fKh_global { set; get; }
        public bool SeismicOn { set; get; }
        public double SeismicAm { set; get; }
        public double fKh_d { set; get; }
        public double Displacement { set; get; }
        /// <summary>
        /// Peak seismic coefficient, derived from Acceleration by SetupSeismic; not saved.
        /// </summary>
        public double kmax { set; get; }

        public Seismic()
        {

        }

        /// <summary>
        /// Copies only Acceleration, fKh_global, Displacement and SeismicOn; the remaining
        /// coefficients start at zero, and a null source leaves every value at its default.
        /// </summary>
        public Seismic(Seismic vseismic)
        {
            if (vseismic == null) return;
            Acceleration    = vseismic.Acceleration;
            fKh_global   = vseismic.fKh_global;
            Displacement = vseismic.Displacement;
            SeismicOn    = vseismic.SeismicOn;
        }

        public Seismic(cSaveItems items)
        {
            LoadObjectData(items);
        }

        /// <summary>
        /// Acceleration is stored under the key Acc; missing keys give 0.0, false and 3.0, and a
        /// null store changes nothing.
        /// </summary>
        public void LoadObjectData(cSaveItems items)
        {
            if (items != null)
            {
                Acceleration      = items.GetValue("Acc", 0.0);
                SeismicOn         = items.GetValue("SeismicOn", false);
                Displacement      = items.GetValue("Displacement", 3.0);                
            }
        }
        public void SaveObjectData(cSaveItems items)
        {
            if (items != null)
            {
                items.AddValue("Acc", Acceleration);
                items.AddValue("SeismicOn", SeismicOn);
                items.AddValue("Displacement", Displacement);
            }
        }
        /// <summary>
        /// Copies every property except kmax; source must be non-null.
        /// </summary>
        public void Copy(Seismic source)
        {
            Acceleration = source.Acceleration;
            fKhint = source.fKhint;
            fKvint = source.fKvint;
            SeismicOn = source.SeismicOn;
            SeismicAm = source.SeismicAm;
            fKh_global = source.fKh_global;
            fKh_d = source.fKh_d;
            fKhext = source.fKhext;
            fKvext = source.fKvext;
            Displacement = source.Displacement;            
        }
    }
}
