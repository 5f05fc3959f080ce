/*
 * Finds a root of a one-variable function by Newton's method, estimating the derivative with a
 * forward difference whose step equals the tolerance.
 */
using System;

namespace netExtensionLib.Equations
{
	/// <summary>
	/// Метод Ньютона с 1й точкой
	/// </summary>
	public class NewtonOne
	{
		const int MaxIters = 50;
        /// <summary>
        /// Поиск производной функции
        /// </summary>
        /// <param name="Eps">Точность</param>
        private static double Derivative(Func<double, double> f, double x, double Eps) => (f.Invoke(x + Eps) - f.Invoke(x)) / Eps;

        public static double? TrySolve(Func<double, double> f, double x, double Eps = 1e-5)
        {
            try
            {
                var result = NewtonMethod(f, x, Eps);
                return double.IsNaN(result) ? (double?) null : result;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Stops when |f(x)| &lt;= Eps. The test is written in negated form so that a NaN f(x)
        /// keeps iterating until MaxIters and then returns NaN; TrySolve turns that NaN, and any
        /// exception, into null.
        /// </summary>
        public static double NewtonMethod(Func<double, double> f,
		double x, double Eps = 1e-5)
		{
			if (f == null)
				throw new ArgumentNullException(nameof(f));

			int Iters = 0;
			double y = f.Invoke(x);

			while (!(Math.Abs(y) <= Eps))
			{
				if (Iters >= MaxIters)
					return double.NaN;


				x -= y / Derivative(f, x, Eps);
			    

				y = f.Invoke(x);
				Iters++;
			}

			return x;
		}
	}
}
