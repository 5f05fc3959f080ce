/*
 * Estimates a position from per-sensor delays in two ways. Solve turns delays into distance
 * offsets from the earliest sensor and sorts sensors by those offsets. It then runs a Newton
 * solver on three planar equations and, if that succeeds, on four equations with height. DelayBox
 * precomputes the rounded relative distances from each node of a grid to each sensor, answers Find
 * by matching normalized delays against that table, and caches the chosen cell per key. Init must
 * run before Find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;
using netExtensionLib.Equations;

namespace PDUnit
{
    public static class AcousticLocationTool
    {
        /// <summary>
        /// Four sensors at the corners of a 0.3 by 0.3 square in the Z 0 plane.
        /// </summary>
        public static SensorPoint[] Square()
        {
            return new[]
            {
                new SensorPoint(0, 0, 0),
                new SensorPoint(0, 0.3, 0),
                new SensorPoint(0.3, 0.3, 0),
                new SensorPoint(0.3, 0, 0)
            };
        }

        /// <summary>
        /// Four sensors in the Z 0 plane: a triangle 0.15 wide and 0.15 high, with the fourth
        /// inside it at (0.075, 0.055).
        /// </summary>
        public static SensorPoint[] Pyramid()
        {
            return new[]
            {
                new SensorPoint(0, 0, 0),
                new SensorPoint(0.075, 0.15, 0),
                new SensorPoint(0.15, 0, 0),
                new SensorPoint(0.075, 0.055, 0)
            };
        }

        /// <summary>
        /// Built once from Pyramid, so every caller gets the same array instance and replacing an
        /// element affects all later readers.
        /// </summary>
        public static SensorPoint[] DefaultSensorCoordinates { get; } = Pyramid();

        /// <summary>
        /// Returns the solved point, a point with NaN Z when only the planar stage succeeds, or
        /// null when the planar stage fails. Needs one delay per coordinate and at least four of
        /// each.
        /// </summary>
        public static SensorPoint Solve(DelayGroup delayGroup, SensorPoint[] coordArray, double LX = 2, double LY = 2, double LZ = 3, double speedOfSound = 343.3)
        {
            // These tolerances are static, so they stay in effect for every NewtonMethod user
            // after Solve runs.
            NewtonMethod.Eps = 0.001;
            NewtonMethod.EpsDer = 0.001;

            SensorPoint locationPoint = null;
            double maxLocationArea = Math.Max(Math.Max(LX, LY), LZ);

            NewtonMethod newton = new NewtonMethod();
            int maxIter = 25;


            // get min delay and calculate new delays
            float minDelay = delayGroup.Delays.Min();
            double[] deltaDelays = new double[delayGroup.Delays.Length];
            for (int i = 0; i < deltaDelays.Length; i++)
            {
                // The earliest sensor becomes 0; for example, a delay 100 above the minimum
                // becomes 100 × 0.000001 × 343.3 = 0.03433.
                deltaDelays[i] = (delayGroup.Delays[i] - minDelay) * 0.000001 * speedOfSound;
            }


            // sort delays and coords ascending (the more delay, the farther from sensor)
            var ascendingDelays = OrderedItem<double>.CreateAsc(deltaDelays);

            // Reindex builds a new array, so the caller's array is not reordered; the planar stage
            // uses the three sensors with the smallest offsets.
            coordArray = OrderedItem<double>.Reindex(ascendingDelays, coordArray);
            Equations equations = new Equations(ascendingDelays.Select(d => d.Item).ToArray(), coordArray);


            // get average position to start search
            double averageX = coordArray.Average(c => c.X);
            double averageY = coordArray.Average(c => c.Y);


            // calculate 2d solution
            double[] roots_2d = newton.Solve(new NewtonEquation[] { equations.F1, equations.F2, equations.F3 },
                new[] { averageX - NewtonMethod.Eps, averageY - NewtonMethod.Eps, NewtonMethod.Eps }, maxIter, out var iter);

            // The planar start is the mean sensor X and Y minus Eps, with the third unknown, a
            // distance shared by all equations, at Eps.
            if (!CheckRoots(roots_2d, iter, maxIter, LX, LY, LZ))
            {
                return null;
            }


            // calculate 3d solution
            double[] roots_3d = newton.Solve(new NewtonEquation[] { equations.F14, equations.F24, equations.F34, equations.F44 },
                new[] { roots_2d[0], roots_2d[1], 1, roots_2d[2] + NewtonMethod.Eps }, maxIter, out iter);

            // The height stage starts from the planar X and Y, height 1, and the planar shared
            // distance plus Eps.
            if (CheckRoots(roots_3d, iter, maxIter, LX, LY, LZ))
            {
                // Height enters the equations only as a squared difference, so with all sensors at
                // Z 0, as in both built-in layouts, z and -z fit equally well.
                if (roots_3d[2] < 0)
                {
                    roots_3d[2] *= -1;
                }

                locationPoint = new SensorPoint(roots_3d[0], roots_3d[1], Math.Abs(roots_3d[2]));
            }
            else
            {
                locationPoint = new SensorPoint(roots_2d[0], roots_2d[1], double.NaN);
            }


            return locationPoint;
        }

        /// <summary>
        /// Fails when the solver used maxIter iterations or any root is NaN or infinite.
        /// </summary>
        private static bool CheckRoots(double[] roots, int iter, int maxIter, double LX, double LY, double LZ)
        {
            return iter < maxIter && roots.All(r => !double.IsNaN(r) && !double.IsInfinity(r));
        }
    }

    /// <summary>
    /// Keeps each value's input position so that, after sorting, another array can be put in the
    /// same order.
    /// </summary>
    class OrderedItem<T>
    {
        public T Item { get; set; }
        public int OriginalIndex { get; set; }

        public static OrderedItem<T>[] CreateDesc(IEnumerable<T> items)
        {
            return items.Select((e, i) => new OrderedItem<T>() { OriginalIndex = i, Item = e })
                .OrderByDescending(i => i.Item).ToArray();
        }

        public static OrderedItem<T>[] CreateAsc(IEnumerable<T> items)
        {
            return items.Select((e, i) => new OrderedItem<T>() { OriginalIndex = i, Item = e })
                .OrderBy(i => i.Item).ToArray();
        }

        /// <summary>
        /// Offsets [0.05, 0, 0.02] sort to OriginalIndex 1, 2, 0, giving [points[1], points[2],
        /// points[0]].
        /// </summary>
        public static SensorPoint[] Reindex(OrderedItem<T>[] items, SensorPoint[] points)
        {
            var result = new SensorPoint[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                result[i] = points[items[i].OriginalIndex];
            }

            return result;
        }
    }

    /// <summary>
    /// Changes to MX, MY or MZ take effect only at the next Init.
    /// </summary>
    public class DelayBox
    {
        public BoxDelay[,,] Box { get; private set; }
        public int MX { get; set; } = 48;
        public int MY { get; set; } = 48;
        public int MZ { get; set; } = 16;

        public float MaxX { get; private set; }

        public float MaxY { get; private set; }

        public float MaxZ { get; private set; }
        public int Size { get; private set; }

        /// <summary>
        /// Maps a GetKey value to three grid indices; Init clears it because old indices refer to
        /// the previous grid.
        /// </summary>
        public System.Collections.Concurrent.ConcurrentDictionary<ulong, byte[]> Results { get; set; } = new System.Collections.Concurrent.ConcurrentDictionary<ulong, byte[]>();

        public void Init(SensorPoint[] coords, float maxx, float maxy, float maxz)
        {
            Results.Clear();
            MaxX = maxx;
            MaxY = maxy;
            MaxZ = maxz;
            Box = new BoxDelay[MX, MY, MZ];

            for (int ix = 0; ix < MX; ix++)
            {
                // With MX 48 and MaxX 2, index 0 maps to 0, index 1 to about 0.0426 and index 47
                // to 2.
                var x = Scale(ix, 0, MX - 1, 0, MaxX);
                for (int iy = 0; iy < MY; iy++)
                {
                    var y = Scale(iy, 0, MY - 1, 0, MaxY);
                    for (int iz = 0; iz < MZ; iz++)
                    {
                        var z = Scale(iz, 0, MZ - 1, 0, MaxZ);

                        ushort[] pdarray = new ushort[coords.Length];
                        ushort minv = ushort.MaxValue;
                        for (int k = 0; k < coords.Length; k++)
                        {
                            // Distances are stored in hundredths, so 0.3433 becomes 34.
                            pdarray[k] = (ushort)Math.Round(coords[k].DistanceTo(x, y, z) * 100);
                            minv = Math.Min(minv, pdarray[k]);
                        }

                        for (int k = 0; k < coords.Length; k++)
                        {
                            // The closest sensor becomes 0, matching the normalization in Find.
                            pdarray[k] -= minv;
                        }

                        Box[ix, iy, iz] = new BoxDelay(pdarray);
                    }
                }
            }

            Size = MX * MY * MZ;
        }

        public static bool IsValid(int index, int max)
        {
            return index >= 0 && index < max;
        }

        /// <summary>
        /// Packs the first four ushort values into one 64-bit key.
        /// </summary>
        public static unsafe ulong GetKey(ushort[] delays)
        {
            fixed (void* ptr = delays)
            {
                return (ulong)*(long*)ptr;
            }
        }



        /// <summary>
        /// delays needs at least as many entries as the coords given to Init.
        /// </summary>
        public SensorPoint Find(float[] delays, double speedOfSound = 343.3)
        {
            ushort[] ldelays = new ushort[delays.Length];
            ushort minv = ushort.MaxValue;
            for (int i = 0; i < ldelays.Length; i++)
            {
                // Same hundredths as Init: 200 × 0.0000005 × 343.3 × 100 = 3.433, rounded to 3.
                ldelays[i] = (ushort)Math.Round(delays[i] * 0.0000005 * speedOfSound * 100);
                minv = Math.Min(ldelays[i], minv);
            }

            for (int i = 0; i < ldelays.Length; i++)
            {
                ldelays[i] -= minv;
            }


            var key = GetKey(ldelays);
            if (!Results.TryGetValue(key, out var result))
            {
                byte lx = 0, ly = 0, lz = 0;
                var lm = float.MaxValue;

                // Scans Z, then X, then Y; the result checks stop the outer loops once a cell is
                // accepted.
                for (byte iz = 0; iz < MZ; iz++)
                {
                    if (result != null)
                    {
                        break;
                    }

                    for (byte ix = 0; ix < MX; ix++)
                    {
                        if (result != null)
                        {
                            break;
                        }

                        for (byte iy = 0; iy < MY; iy++)
                        {
                            float efQ = 0;
                            for (int i = 0; i < Box[ix, iy, iz].Delays.Length; i++)
                            {
                                efQ += Math.Abs(Box[ix, iy, iz].Delays[i] - ldelays[i]);
                            }
                            // Both arrays hold whole numbers, so with up to ten sensors a mean
                            // below 0.1 means an exact match.
                            efQ /= Box[ix, iy, iz].Delays.Length;
                            if (efQ < 0.1 && efQ < lm)
                            {
                                result = new byte[] { ix, iy, iz };
                                Results.TryAdd(key, result);
                                break;
                            }
                            // Ties keep the earlier cell in scan order.
                            if (efQ < lm)
                            {
                                lx = ix;
                                ly = iy;
                                lz = iz;
                                lm = efQ;
                            }
                        }
                    }
                }

                // With no exact match the nearest cell is cached, so a repeated key skips the
                // search.
                if (result == null)
                {
                    result = new byte[]{lx, ly, lz};
                    Results.TryAdd(key, result);
                }
            }


            if (result == null)
            {
                return null;
            }

            return new SensorPoint(Scale(result[0], 0, MX - 1, 0, MaxX), Scale(result[1], 0, MY - 1, 0, MaxY), Scale(result[2], 0, MZ - 1, 0, MaxZ));
        }

        /// <summary>
        /// Example: value 8, range 0 to 16, target 0 to 3 gives 1.5.
        /// </summary>
        private static float Scale(float value, float min, float max, float minScale, float maxScale)
        {
            return minScale + (value - min) / (max - min) * (maxScale - minScale);
        }
    }

    /// <summary>
    /// Copies of this struct share the same array.
    /// </summary>
    public struct BoxDelay
    {
        public ushort[] Delays;

        public BoxDelay(ushort[] delays)
        {
            this.Delays = delays;
        }
    }


}
