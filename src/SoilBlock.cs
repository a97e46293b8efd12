namespace CydaZo
{
    /// <summary>
    /// The soil resting on one course behind the face: its bottom width and height (m), unit
    /// weight (kN/m3) and cross-section area (m2).
    /// </summary>
    public class SoilBlock
    {
        public double BottomWidth;
        public double Height;
        public double Density;
        public double Area;

        public SoilBlock()
        {
        }//End Create

        public SoilBlock(SoilBlock source)
        {
            BottomWidth = source.BottomWidth;
            Height = source.Height;
            Density = source.Density;
            Area = source.Area;
        }//End Create

        public SoilBlock(cSaveItems items)
        {
            if (items == null) return;
            BottomWidth = items.GetValue("BottomWidth", 0.0);
            Height = items.GetValue("Height", 0.0);
            Density = items.GetValue("Density", 0.0);
            Area = items.GetValue("Area", 0.0);
        }//End Create

        public void SaveObjectData(cSaveItems items)
        {
            if (items == null) return;
            items.AddValue("BottomWidth", BottomWidth);
            items.AddValue("Height", Height);
            items.AddValue("Density", Density);
            items.AddValue("Area", Area);
        }//End save object data
    }
}
