namespace CydaZo
{
    /// <summary>
    /// A point in double precision (m); a class, so its X and Y can be set through a property.
    /// </summary>
    public class PointD
    {
        public double X { get; set; }
        public double Y { get; set; }

        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
