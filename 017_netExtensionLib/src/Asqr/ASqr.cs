using System;

namespace netExtensionLib.Asqr
{
    /// <summary>
    /// Least-squares polynomial fit y = Tx[0] + Tx[1]·x + … + Tx[m-1]·x^(m-1) of n points given as
    /// data[0, i] = x, data[1, i] = y. With m = 2 it is the straight line, Tx[1] its slope.
    /// </summary>
    public class ASqr
    {
        /// <summary>
        /// Coefficients, lowest power first.
        /// </summary>
        public double[] Tx { get; }

        /// <param name="data">x in row 0, y in row 1</param>
        /// <param name="n">number of points used</param>
        /// <param name="kx">scale of x (every caller passes 1)</param>
        /// <param name="ky">scale of y (every caller passes 1)</param>
        /// <param name="w">weight of each point (every caller passes 1)</param>
        /// <param name="m">number of coefficients, polynomial degree + 1</param>
        public ASqr(double[,] data, int n, double kx, double ky, double w, int m)
        {
            // Normal equations A·Tx = b with A[j,k] = Σ w·x^(j+k), b[j] = Σ w·y·x^j.
            var a = new double[m, m + 1];
            for (int i = 0; i < n; i++)
            {
                double x = data[0, i] * kx, y = data[1, i] * ky;
                double xj = 1;
                for (int j = 0; j < m; j++)
                {
                    double xjk = xj;
                    for (int k = 0; k < m; k++)
                    {
                        a[j, k] += w * xjk;
                        xjk *= x;
                    }
                    a[j, m] += w * y * xj;
                    xj *= x;
                }
            }
            Tx = Solve(a, m);
        }

        /// <summary>
        /// Gauss elimination with partial pivoting; a singular system gives NaN coefficients.
        /// </summary>
        private static double[] Solve(double[,] a, int m)
        {
            for (int c = 0; c < m; c++)
            {
                int p = c;
                for (int r = c + 1; r < m; r++)
                    if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                for (int k = c; k <= m; k++)
                {
                    var t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
                }
                for (int r = c + 1; r < m; r++)
                {
                    double f = a[r, c] / a[c, c];
                    for (int k = c; k <= m; k++)
                        a[r, k] -= f * a[c, k];
                }
            }
            var result = new double[m];
            for (int r = m - 1; r >= 0; r--)
            {
                double s = a[r, m];
                for (int k = r + 1; k < m; k++)
                    s -= a[r, k] * result[k];
                result[r] = s / a[r, r];
            }
            return result;
        }

        /// <summary>
        /// The fitted y at x.
        /// </summary>
        public double Fi(double x)
        {
            double result = 0;
            for (int k = Tx.Length - 1; k >= 0; k--)
                result = result * x + Tx[k];
            return result;
        }
    }
}
