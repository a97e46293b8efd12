namespace CydaZo
{
    /// <summary>
    /// Interface shear test data of a grid between units (Reinforcing.ShearRec): capacity
    /// Intercept_M + N tan(Slope) in kN/m, the normal load N capped at MaxNormal_M.
    /// </summary>
    public class ShearRec
    {
        /// <summary>
        /// Name of the catalogue grid the record belongs to.
        /// </summary>
        public string Grid;
        public double Slope, Intercept_M, MaxNormal_M;

        public ShearRec(cSaveItems items)
        {
            Grid = items.GetValue("Grid", "");
            Slope = items.GetValue("Slope", 0.0);
            Intercept_M = items.GetValue("Intercept_M", 0.0);
            MaxNormal_M = items.GetValue("MaxNormal_M", 0.0);
        }//End Create
    }
}
