/*
 * Wraps a float matrix of Mx by My allocated in the constructor. Min and Max start at
 * double.MaxValue and double.MinValue, so any finite value lies below Min and above Max.
 */
namespace JalvaRel.Data
{
    public class SimplePDMatrix
    {
        public SimplePDMatrix(int mx, int my)
        {
            this.Mx = mx;
            this.My = my;
            this.Matrix = new float[mx, my];
        }

        public float[,] Matrix { get; }

        public int Mx { get; }

        public int My { get; }

        public double Min { get; set; } = double.MaxValue;

        public double Max { get; set; } = double.MinValue;


        /// <summary>
        /// Clamped linear mapping; NaN or infinite results return minScale. If it is passed the
        /// initial Min and Max, max − min overflows to negative infinity and every value maps to
        /// minScale.
        /// </summary>
        public static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var v = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (double.IsNaN(v) || double.IsInfinity(v))
            {
                return minScale;
            }
            if (v < minScale)
            {
                return minScale;
            }
            if (v > maxScale)
            {
                return maxScale;
            }
            return v;
        }
    }
}
