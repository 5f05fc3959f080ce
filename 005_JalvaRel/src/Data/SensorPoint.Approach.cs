namespace JalvaRel.Data
{
    /// <summary>
    /// Distances between points and the stepwise approach a display uses to move a shown point
    /// toward a newly found one.
    /// </summary>
    public partial class SensorPoint
    {
        /// <summary>
        /// Share of the remaining distance covered by one approach step.
        /// </summary>
        public const double ApproachStep = 0.25;

        public SensorPoint Clone() => new SensorPoint(X, Y, Z);

        public double DistanceTo(SensorPoint other) => DistanceTo(other.X, other.Y, other.Z);

        /// <summary>
        /// Distance in the sensors' plane (z ignored).
        /// </summary>
        public double DistanceTo2D(SensorPoint other) => System.Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));

        /// <summary>
        /// Moves this point one step toward target.
        /// </summary>
        public void ApproachTo(SensorPoint target)
        {
            X = Approach(X, target.X);
            Y = Approach(Y, target.Y);
            Z = Approach(Z, target.Z);
        }

        /// <summary>
        /// One step from value toward target; an undefined (NaN) value or target gives the target.
        /// </summary>
        public static double Approach(double value, double target)
        {
            if (double.IsNaN(value) || double.IsNaN(target)) return target;
            return value + (target - value) * ApproachStep;
        }
    }
}
