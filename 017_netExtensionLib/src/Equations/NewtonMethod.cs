using System.Linq;

namespace netExtensionLib.Equations
{
    /// <summary>
    /// Newton's method for a system of n equations in n unknowns. The Jacobian is taken by forward
    /// differences with step EpsDer; iteration stops when every |f| is at most Eps. iter is the
    /// number of steps taken, equal to maxIter when it did not converge. A singular Jacobian gives
    /// NaN roots.
    /// </summary>
    public class NewtonMethod
    {
        public static double Eps = 1e-5;

        public static double EpsDer = 1e-5;

        public double[] Solve(NewtonEquation[] equations, double[] x0, int maxIter, out int iter)
        {
            var n = equations.Length;
            var x = (double[])x0.Clone();
            for (iter = 0; iter < maxIter; iter++)
            {
                var f = equations.Select(e => e(x)).ToArray();
                if (f.All(v => System.Math.Abs(v) <= Eps))
                    return x;
                var jacobian = new double[n, n + 1];
                for (var j = 0; j < n; j++)
                {
                    var shifted = (double[])x.Clone();
                    shifted[j] += EpsDer;
                    for (var i = 0; i < n; i++)
                        jacobian[i, j] = (equations[i](shifted) - f[i]) / EpsDer;
                }
                for (var i = 0; i < n; i++)
                    jacobian[i, n] = -f[i];
                var dx = SolveLinear(jacobian, n);
                for (var i = 0; i < n; i++)
                    x[i] += dx[i];
            }
            return x;
        }

        /// <summary>
        /// Gaussian elimination with partial pivoting on the augmented matrix a (n × n+1).
        /// </summary>
        private static double[] SolveLinear(double[,] a, int n)
        {
            for (var col = 0; col < n; col++)
            {
                var pivot = col;
                for (var row = col + 1; row < n; row++)
                    if (System.Math.Abs(a[row, col]) > System.Math.Abs(a[pivot, col]))
                        pivot = row;
                if (pivot != col)
                    for (var k = col; k <= n; k++)
                    {
                        var t = a[col, k];
                        a[col, k] = a[pivot, k];
                        a[pivot, k] = t;
                    }
                for (var row = col + 1; row < n; row++)
                {
                    var factor = a[row, col] / a[col, col];
                    for (var k = col; k <= n; k++)
                        a[row, k] -= factor * a[col, k];
                }
            }
            var result = new double[n];
            for (var row = n - 1; row >= 0; row--)
            {
                var sum = a[row, n];
                for (var k = row + 1; k < n; k++)
                    sum -= a[row, k] * result[k];
                result[row] = sum / a[row, row];
            }
            return result;
        }
    }
}
