/*
 * Residual functions for the Newton solver. Each compares a trial point's distance to one sensor
 * with a shared unknown distance plus that sensor's offset. Solve uses the first three for the
 * planar stage and the last four for the height stage.
 */
using System;
using JalvaRel.Data;

namespace PDUnit
{
    class Equations 
    {
        private readonly double[] _delaysInMeters;
        private readonly SensorPoint[] _coords;

        public double[] DelaysInMeters => _delaysInMeters;

        public SensorPoint[] Coords => _coords;

        /// <summary>
        /// Entry i of delaysInMeters pairs with entry i of coords.
        /// </summary>
        public Equations(double[] delaysInMeters, SensorPoint[] coords)
        {
            _delaysInMeters = delaysInMeters;
            _coords = coords;
        }

        #region eq=3

        /// <summary>
        /// x is [X, Y, shared distance]; rounding to six decimals makes residuals under 0.0000005
        /// read as zero.
        /// </summary>
        public double F1(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[0].X - x[0], 2) + Math.Pow(_coords[0].Y - x[1], 2)) - (x[2] + _delaysInMeters[0]), 6);
        }

        public double F2(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[1].X - x[0], 2) + Math.Pow(_coords[1].Y - x[1], 2)) - (x[2] + _delaysInMeters[1]), 6);
        }

        public double F3(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[2].X - x[0], 2) + Math.Pow(_coords[2].Y - x[1], 2)) - (x[2] + _delaysInMeters[2]), 6);
        }
        #endregion

        #region eq=4

        /// <summary>
        /// x is [X, Y, Z, shared distance].
        /// </summary>
        public double F14(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[0].X - x[0], 2) + Math.Pow(_coords[0].Y - x[1], 2) + Math.Pow(_coords[0].Z - x[2], 2)) - (x[3] + _delaysInMeters[0]), 6);
        }

        public double F24(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[1].X - x[0], 2) + Math.Pow(_coords[1].Y - x[1], 2) + Math.Pow(_coords[1].Z - x[2], 2)) - (x[3] + _delaysInMeters[1]), 6);
        }

        public double F34(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[2].X - x[0], 2) + Math.Pow(_coords[2].Y - x[1], 2) + Math.Pow(_coords[2].Z - x[2], 2)) - (x[3] + _delaysInMeters[2]), 6);
        }

        public double F44(double[] x)
        {
            // Rounded to five decimals, so residuals under 0.000005 read as zero.
            return Math.Round(Math.Sqrt(Math.Pow(_coords[3].X - x[0], 2) + Math.Pow(_coords[3].Y - x[1], 2) + Math.Pow(_coords[3].Z - x[2], 2)) - (x[3] + _delaysInMeters[3]), 5);
        }

        #endregion
    }
}
