/*
 * Locates an acoustic source from the delays at several sensors by solving distance equations with
 * Newton's method. AcousticLocationTool.Solve turns the delays into extra path lengths and sorts
 * them with OrderedItem, so that sensor order follows arrival order. It then wraps the delays and
 * the sensor points in AEEquations, whose F methods are the residuals handed to the solver. A
 * first solve over three sensors finds X, Y and a common distance in the plane; only if it
 * succeeds does a second solve over four sensors add Z. Square and Pyramid supply ready sensor
 * layouts, and DefaultSensorCoordinates holds the pyramid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Data
{
    /// <summary>
    /// Класс для расчета значений функций системы уравнений AE_Locator.ProgAE
    /// </summary>
    internal class AEEquations
    {
        /// <summary>
        /// Extra path length per sensor in metres, indexed the same way as _coords; Solve passes
        /// both arrays already sorted by arrival.
        /// </summary>
        private readonly double[] _delaysInMeters;
        private readonly SensorPoint[] _coords;
        public AEEquations(double[] delaysInMeters, SensorPoint[] coords)
        {
            _delaysInMeters = delaysInMeters;
            _coords = coords;
        }
        public double[] DelaysInMeters => _delaysInMeters;
        public SensorPoint[] Coords => _coords;

        /// <summary>
        /// Residual for sensor 0 in the plane: its XY distance to the guess (x[0], x[1]) minus the
        /// unknown common distance x[2] plus that sensor's extra path. It is zero when the guess
        /// fits. Rounding to 6 decimals makes differences below 1e-6 m vanish.
        /// </summary>
        public double F1(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[0].X - x[0], 2) + Math.Pow(_coords[0].Y - x[1], 2)) - (x[2] + _delaysInMeters[0]), 6);
        }
        /// <summary>
        /// Same residual as F1, for sensor 1; F3 does the same for sensor 2.
        /// </summary>
        public double F2(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[1].X - x[0], 2) + Math.Pow(_coords[1].Y - x[1], 2)) - (x[2] + _delaysInMeters[1]), 6);
        }
        public double F3(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[2].X - x[0], 2) + Math.Pow(_coords[2].Y - x[1], 2)) - (x[2] + _delaysInMeters[2]), 6);
        }
        /// <summary>
        /// Three-dimensional form for sensor 0: x holds X, Y and Z, and x[3] holds the common
        /// distance. F24 and F34 repeat it for sensors 1 and 2.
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
        /// <summary>
        /// Residual for the fourth sensor, so at least four coordinates and four delays are needed;
        /// unlike the others it rounds to 5 decimals.
        /// </summary>
        public double F44(double[] x)
        {
            return Math.Round(Math.Sqrt(Math.Pow(_coords[3].X - x[0], 2) + Math.Pow(_coords[3].Y - x[1], 2) + Math.Pow(_coords[3].Z - x[2], 2)) - (x[3] + _delaysInMeters[3]), 5);
        }
    }

    /// <summary>
    /// Класс для расчета координат источника частичных разрядов по информации решений системы уравнений AE_Locator.ProgAE
    /// </summary>
    public static class AcousticLocationTool
    {
        /// <summary>
        /// Стандартная схема расположения датчиков в виде квадрата
        /// </summary>
        /// <returns></returns>
        public static SensorPoint[] Square()
        {
            // Four sensors at the corners of a 0.3 m square in the Z=0 plane. After sorting, Solve
            // reads them in the order of arrival, not in the order listed.
            return new SensorPoint[]
            {
                new SensorPoint(0, 0, 0),
                new SensorPoint(0, 0.3, 0),
                new SensorPoint(0.3, 0.3, 0),
                new SensorPoint(0.3, 0, 0)
            };
        }
        /// <summary>
        /// Схема расположения датчиков в виде треугольной пирамиды с основанием 
        /// (0, 0), (0.1, 0.18), (0.2, 0) и вершиной (0.1, 0.08)
        /// </summary>
        /// <returns></returns>
        public static SensorPoint[] Pyramid()
        {
            // All four points have Z=0, which matters for how Solve treats the sign of the height
            // it finds.
            return new SensorPoint[]
            {
                //Основание
                new SensorPoint(0, 0, 0),
                new SensorPoint(0.1, 0.18, 0),
                new SensorPoint(0.2, 0, 0),
                //Вершина
                new SensorPoint(0.1, 0.08, 0)
            };
        }
        /// <summary>
        /// Определение координат источника частичного разряда
        /// </summary>
        public static SensorPoint Solve(
            AEDelayGroup delayGroup, 
            SensorPoint[] coordArray,
            double LX = 2,
            double LY = 2,            
            double LZ = 3,
            double speedOfSound = 343.3)
        {
            // These tolerances are static on NewtonMethod, so setting them here also changes them
            // for every other user of that class. They are reused below as small offsets of the
            // start point.
            netExtensionLib.Equations.NewtonMethod.Eps = 0.001;
            netExtensionLib.Equations.NewtonMethod.EpsDer = 0.001;
            SensorPoint result = null;
            var maxL = Math.Max(Math.Max(LX, LY), LZ);

            var method = new netExtensionLib.Equations.NewtonMethod();
            //Количество шагов расчета
            int maxIter = 25;
            // Delays become relative to the earliest arrival. An empty Delays array makes Min
            // throw.
            var min = delayGroup.Delays.Min();
            var delayMoments = new double[delayGroup.Delays.Length];
            for (int i = 0; i < delayMoments.Length; i++)
            {
                // Delays are taken as microseconds and turned into metres of extra path. For
                // delays 100, 120 and 150 at 343.3 m/s this gives 0, 20e-6*343.3 = 0.006866 m and
                // 0.017165 m.
                delayMoments[i] = ((delayGroup.Delays[i] - min) * 1e-6) * speedOfSound;
            }
            // Ascending order puts the first-hit sensor at index 0 with zero extra path. Reindex
            // moves the sensor points into the same order, so coordArray needs one point per
            // delay, listed in the same order as Delays. OrderBy is stable, so equal delays keep
            // their input order.
            var indexedDelays = OrderedItem<double>.CreateAsc(delayMoments);
            var indexedCoordArray = OrderedItem<double>.Reindex(indexedDelays, coordArray);
            var orderedDelays = indexedDelays.Select(d => d.Item).ToArray();
            var eq = new AEEquations(orderedDelays, indexedCoordArray);
            //Первичный расчет по трем уравнениям
            var approxX = coordArray.Average(c => c.X);
            var approxY = coordArray.Average(c => c.Y);
            var roots = method.Solve(
                new netExtensionLib.Equations.NewtonEquation[]{
                    eq.F1,
                    eq.F2,
                    eq.F3
                },
                new double[] 
                {
                   approxX - netExtensionLib.Equations.NewtonMethod.Eps,
                   approxY - netExtensionLib.Equations.NewtonMethod.Eps,
                   netExtensionLib.Equations.NewtonMethod.Eps
                },
                maxIter,
                out var iter);
                
            //Проверка первичного расчета
            if (CheckRoots(roots, iter, maxIter, LX, LY, LZ))
            {
                //Вторичный расчет по 4 уравнениям с учетом вывода Z первичного расчета
                var solve2 = method.Solve(new netExtensionLib.Equations.NewtonEquation[]
                {
                    eq.F14,
                    eq.F24,
                    eq.F34,
                    eq.F44
                },
                new[]
                { 
                    roots[0],//Величина X первичного расчета
                    roots[1],//Величина Y первичного расчета
                    1d, //Величина Z - фиксированная
                    roots[2] + netExtensionLib.Equations.NewtonMethod.Eps//Величина абсолютной задержки первичного расчета - фиксированная
                },
                maxIter, out iter);

                //Проверка вторичного расчета
                if (CheckRoots(solve2, iter, maxIter, LX, LY, LZ))
                {
                    // Z enters the equations only as (sensor Z - z) squared. With all sensors at
                    // Z=0, as in both built-in layouts, z and -z fit equally, so a negative root
                    // is mirrored to a positive height.
                    if (solve2[2] < 0)
                    {
                        solve2[2] *= -1;
                    }
                    result = new SensorPoint(solve2[0], solve2[1], Math.Abs(solve2[2]));
                }
                else
                {
                    // When the 3D pass fails, the planar X and Y are still returned with Z set to
                    // NaN, so callers must check Z separately.
                    result = new SensorPoint(roots[0], roots[1], double.NaN);
                }
            }
            
            // Null means the planar pass itself did not pass CheckRoots.
            return result;
        }

        /// <summary>
        /// Accepts a solution only if the solver stopped before maxIter steps and every root is a
        /// finite number.
        /// </summary>
        private static bool CheckRoots(double[] roots, int iter, int maxIter, double LX, double LY, double LZ)
        {
            //Если превышено максимальное количество шагов итерации - результат ложный
            if (iter >= maxIter)
            {
                return false;
            }

            //Если нет хотя одного корня системы - результат ложный
            if (roots.Any(r => double.IsNaN(r) || double.IsInfinity(r)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Пирамида
        /// </summary>
        public static SensorPoint[] DefaultSensorCoordinates { get; } = Pyramid();
    }
    /// <summary>
    /// Pairs a value with its position in the input, so that after sorting the original index can
    /// reorder a parallel array.
    /// </summary>
    internal class OrderedItem<T>
    {
        public T Item { get; set; }
        public int OriginalIndex { get; set; }

        public static OrderedItem<T>[] CreateDesc(IEnumerable<T> items)
        {
            return items.Select((e, i) => new OrderedItem<T>
            {
                OriginalIndex = i,
                Item = e
            }).OrderByDescending(i => i.Item).ToArray();
        }

        public static OrderedItem<T>[] CreateAsc(IEnumerable<T> items)
        {
            return items.Select((e, i) => new OrderedItem<T>
            {
                OriginalIndex = i,
                Item = e
            }).OrderBy(i => i.Item).ToArray();
        }


        /// <summary>
        /// Returns the points in the order of items: result[i] is points[items[i].OriginalIndex].
        /// For example, delays 5, 1, 3 sort to original indexes 1, 2, 0, so the result is
        /// points[1], points[2], points[0]. items needs at least as many entries as points.
        /// </summary>
        public static SensorPoint[] Reindex(OrderedItem<T>[] items, SensorPoint[] points)
        {
            var result = new SensorPoint[points.Length];
            for (var i = 0; i < points.Length; i++)
            {
                result[i] = points[items[i].OriginalIndex];
            }
            return result;
        }
    }
}
