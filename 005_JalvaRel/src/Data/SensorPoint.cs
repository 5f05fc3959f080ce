namespace JalvaRel.Data
{
    /// <summary>
    /// A sensor or source position in meters.
    /// </summary>
    public partial class SensorPoint
    {
        public SensorPoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        /// <summary>
        /// Straight-line distance to the point (x, y, z).
        /// </summary>
        public double DistanceTo(double x, double y, double z)
        {
            return System.Math.Sqrt((X - x) * (X - x) + (Y - y) * (Y - y) + (Z - z) * (Z - z));
        }
    }
}
