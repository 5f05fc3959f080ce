/*
 * Splits a phase/amplitude matrix of pulse counts into clusters of power. The public
 * SubdevideMatrix entry first weights every cell in place by its distance from the zero-amplitude
 * row. The recursive overload then repeatedly takes the highest remaining cell and grows a cluster
 * around it through GetSurround and TryGetNeighbour, zeroing taken cells in the shared matrix so
 * the next peak search skips them. Each cluster gets its centroid and total from Calculate.
 * Clusters close in amplitude, or for high-frequency sources also in phase, are merged into the
 * larger one, and the caller's matrix is left modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
    /// <summary>
    /// Holds the one switch that both SubdevideMatrix overloads read: with IsHf set, the peak and
    /// size thresholds become 0.01 and the merge step also joins clusters close in phase.
    /// </summary>
    public class PDMatrixSlicerSettings
    {
        private bool _isHf;

        /// <summary>
        /// Источник является высокочастотным. Тогда сегментация будет отличаться.
        /// </summary>
        public bool IsHf {
            get {
                return this._isHf;
            }
            set {
                this._isHf = value;
            }
        }
    }

    /// <summary>
    /// Сегментация матрицы.
    /// </summary>
    public static class PDMatrixSlicer
    {
        /// <summary>
        /// One matrix position with its value, built by TryGetNeighbour and handed to the cell
        /// selector in GetSurround.
        /// </summary>
        public struct Cell
        {
            public int X;
            public int Y;
            public uint Count;

            public Cell(int x, int y, uint count)
            {
                this.X = x;
                this.Y = y;
                this.Count = count;
            }
        }

        /// <summary>
        /// Holds one cluster as a full-size matrix that is zero outside its cells; Calculate must
        /// run before AX, AY and AXY hold values, and CompareTo orders by descending AXY.
        /// </summary>
        public class Cluster : IComparable<Cluster>
        {
            public Cluster(int mx, int my) {
                this.Matrix = new uint[mx, my];
            }

            public uint[,] Matrix { get; private set; }

            /// <summary>
            /// Computes power-weighted means: AX is the mean x index mapped linearly from 0..mx-1
            /// onto 0..360, AY the mean distance |y - zero| from the zero row, and AXY the cell
            /// total. Example with mx 31: weights of 1 at x 10 and x 20 give mean 15, which maps to
            /// 180. The seeded peak cell keeps sump above zero for clusters from the recursive
            /// overload.
            /// </summary>
            public void Calculate(int mx, int my, int zero) {
                double sumx = 0;
                double sumd = 0;
                uint sump = 0u;

                for (int x = 0; x < mx; x++) {
                    for (int y = 0; y < my; y++) {
                        uint i = this.Matrix[x, y];
                        if (i == 0) {
                            continue;
                        }
                        sump += i;
                        sumx += x * (long) i;
                        sumd += (Math.Abs(y - zero)) * (long) i; // the absolute amplitude
                    }
                }

                this.AX = PDMatrixSlicer.Scale(sumx/sump, 0, mx - 1, 0, 360);
                this.AY = sumd/sump;
                this.AXY = sump;
            }

            public double AY { get; private set; }

            public double AX { get; private set; }

            public double AXY { get; private set; }

            private bool _isJoined;

            public bool IsJoined {
                get {
                    return this._isJoined;
                }
                internal set {
                    this._isJoined = value;
                }
            }

            /// <summary>
            /// Adds the other cluster's cells and AXY into this one and marks both as joined; AX
            /// and AY keep this cluster's values, because Calculate is not run again.
            /// </summary>
            public void Join(Cluster other, int mx, int my) {
                other._isJoined = true;
                this._isJoined = true;
                this.AXY += other.AXY;
                for (int i = 0; i < mx; i++) {
                    for (int j = 0; j < my; j++) {
                        this.Matrix[i, j] += other.Matrix[i, j];
                    }
                }
            }

            /// <summary>
            /// Negated so that List.Sort puts the largest AXY first.
            /// </summary>
            public int CompareTo(Cluster other) {
                return -this.AXY.CompareTo(other.AXY);
            }

        }

        /// <summary>
        /// Neighbour offsets that GetSurround tries in this order: the eight adjacent cells, then
        /// eight cells two steps away, which let a cluster bridge a one-cell gap.
        /// </summary>
        private static readonly int[][] directions = new[]
                                                  {
                                                               new[]{-1, -1},
                                                               new[]{-1,  0},
                                                               new[]{-1,  1},
                                                               new[]{ 0,  1},
                                                               new[]{ 1,  1},
                                                               new[]{ 1,  0},
                                                               new[]{ 1, -1},
                                                               new[]{ 0, -1},

                                                               new[]{-2, -2},
                                                               new[]{-2,  0},
                                                               new[]{-2,  2},
                                                               new[]{ 0,  2},
                                                               new[]{ 2,  2},
                                                               new[]{ 2,  0},
                                                               new[]{ 2, -2},
                                                               new[]{ 0, -2},
                                                  };

        /// <summary>
        /// Turns pulse counts into power weights in place by multiplying each cell by |y - zero|,
        /// so the zero row becomes 0; a count of 5 three rows from zero becomes 15.
        /// </summary>
        public static void ToPowerMatrix(this uint[,] matrix, int zero, int mx, int my)
        {
            for (int x = 0; x < mx; x++) {
                for (int y = 0; y < my; y++) {
                    matrix[x, y] = (uint)(matrix[x, y] * Math.Abs(y - zero));
                }
            }
        }

        /// <summary>
        /// Reverses ToPowerMatrix by integer division by |y - zero|, so 15 three rows from zero
        /// returns to 5; empty cells and cells on the zero row stay as they are.
        /// </summary>
        public static void FromPowerMatrix(this uint[,] matrix, int zero, int mx, int my)
        {
            int z = 0;
            for (int x = 0; x < mx; x++) {
                for (int y = 0; y < my; y++) {
                    if (matrix[x, y] == 0) {
                        continue;
                    }
                    z = Math.Abs(y - zero);
                    if (z > 0) {
                        matrix[x, y] = (uint)(matrix[x, y] / z);
                    }
                }
            }
        }

        /// <summary>
        /// Divides the matrix into segments. The matrix cell is a count of pulses.
        /// </summary>
        /// <param name="matrix">A matrix phase/amplitude, cell=count of pulses.</param>
        /// <param name="zero">Zero amplitude.</param>
        /// <param name="limit">Max count of segments.</param>
        /// <returns></returns>
        public static List<Cluster> SubdevideMatrix(uint[,] matrix, int zero, PDMatrixSlicerSettings settings, int limit = int.MaxValue)
        {
            List<Cluster> result = new List<Cluster>();
            int mx = matrix.GetLength(0);
            int my = matrix.GetLength(1);

            // From here on the caller's array holds power weights, and clustering later zeros
            // every cell it takes.
            matrix.ToPowerMatrix(zero, mx, my);

            // The whole-matrix total, summed as long before any cell is removed, is the reference
            // for the minimum cluster size. The recursive overload receives 0 as zero, which it
            // only passes along.
            SubdevideMatrix(matrix,
                            result,
                            mx, my,
                            0,
                            matrix.Cast<uint>().Sum(i => (long)i),
                            settings);

            // Each cluster reads only its own matrix here, so centroids are computed in parallel
            // before the merge step needs them.
            Parallel.ForEach(result, c => c.Calculate(mx, my, zero));

            List<Cluster> filtered = new List<Cluster>();

            // Largest clusters are visited first, so each absorbs smaller ones before they can
            // form their own entry. A candidate must hold more than a tenth of this cluster's
            // power and lie within 20% of my in mean amplitude; with my 96 that is 19.2 rows, so a
            // 1000-power cluster takes a 150-power one but not a 90-power one.
            foreach (Cluster c in result.OrderByDescending(r => r.AXY))
            {
                if (!c.IsJoined)
                {
                    var neighbors = result.Where(i => (i != c && !i.IsJoined && i.AXY/c.AXY > 0.1));
                    neighbors = neighbors.Where(i => Math.Abs(c.AY - i.AY) < my*0.2);
                    if (settings.IsHf) {
                        // These filters run lazily while Join marks clusters, so a cluster already
                        // absorbed through the first sequence fails the !IsJoined test in this
                        // phase-based sequence and is not joined twice.
                        neighbors = neighbors.Concat(result.Where(i => (i != c && !i.IsJoined && Math.Abs(i.AX - c.AX) < 20)));
                    }
                    foreach (var cluster in neighbors)
                    {
                        c.Join(cluster, mx, my);
                    }
                    // Set even when nothing was absorbed, so later iterations cannot take this
                    // cluster as a neighbour.
                    c.IsJoined = true;
                    filtered.Add(c);
                    // Clusters still unvisited when the limit is reached are left out of the
                    // result.
                    if (filtered.Count >= limit) {
                        break;
                    }
                }

            }

            // Join raised the AXY of absorbing clusters, so the list is sorted again by descending
            // AXY.
            filtered.Sort();
            return filtered;
        }

        /// <summary>
        /// Each call extracts at most one cluster and then recurses for the next. The peak cell
        /// seeds the cluster, and neighbours above threshold0 of the peak value are grown into it.
        /// The cluster is kept only if its grown total exceeds threshold1 of the whole-matrix sum,
        /// and the first cluster that fails, or an all-zero matrix, ends the recursion. Example
        /// without IsHf: sum 10000 and peak 500 admit cells above 30 and need a grown total above
        /// 10.
        /// </summary>
        public static void SubdevideMatrix(uint[,] matrix, List<Cluster> result, int mx, int my, int zero, double sum, PDMatrixSlicerSettings settings)
        {
            double threshold0 = 0.06;
            double threshold1 = 1e-3;

            if (settings.IsHf) {
                threshold0 = 0.01;
                threshold1 = 0.01;
            }

            // A fresh map for each cluster, so cells examined and rejected here stay available to
            // later clusters.
            bool[,] used = new bool[mx, my];

            int x, y;
            uint count;
            GetMatrixPeak(matrix, mx, my, out x, out y, out count);
            if (count > 0) {
                double countThreshold = count * threshold0;
                var cluster = new Cluster(mx, my);
                cluster.Matrix[x, y] = count;

                double s = 0;
                int depth = 0;
                // s counts only cells accepted during the walk; the peak cell enters s only if the
                // walk comes back to it from a neighbour, which also zeros it in the matrix.
                GetSurround(matrix, x, y, mx, my, c => c.Count > countThreshold, used, cluster.Matrix, ref s, ref depth);

                if (s > sum * threshold1) {
                    result.Add(cluster);
                    SubdevideMatrix(matrix, result, mx, my, zero, sum, settings);
                }
            }
        }

        /// <summary>
        /// Largest cell value, or 0 for an all-zero matrix.
        /// </summary>
        private static uint Max(this uint[,] matrix, int mx, int my) {
            uint max = 0;
            for (int x = 0; x < mx; x++) {
                for (int y = 0; y < my; y++) {
                    uint count = matrix[x, y];
                    if (count > max) {
                        max = count;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// Returns the first cell holding the maximum, scanning x before y, so ties go to the
        /// lowest x and then the lowest y; an all-zero matrix gives 0, 0 and 0.
        /// </summary>
        private static void GetMatrixPeak(uint[,] matrix, int mx, int my,out int x, out int y, out uint count)
        {
            // find pick
            x = 0;
            y = 0;
            count = Max(matrix, mx, my);
            for (int i = 0; i < mx; i++) {
                for (int j = 0; j < my; j++) {
                    if (matrix[i,j] == count) {
                        x = i;
                        y = j;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Walks outward from (x, y) depth-first with an explicit stack of frames {x, y, next
        /// direction index}. Each accepted cell is copied into result, added to sum and pushed as a
        /// new frame. An in-range cell seen for the first time but rejected, being empty or failing
        /// the selector, is pushed as well, so the walk can cross a single gap; depth counts these
        /// misses and is reset by the next accepted cell.
        /// </summary>
        public static void GetSurround(uint[,] matrix, int x, int y, int mx, int my, Func<Cell, bool> cellSelector, bool[,] used, uint[,] result, ref double sum, ref int depth)
        {
            if (depth > 1) {
                return;
            }
            
            var stack = new Stack<int[]>();
            stack.Push(new[] { x, y, 0 });
            while (stack.Count > 0) {
                int[] frame = stack.Peek();
                if (frame[2] >= directions.Length) {
                    stack.Pop();
                    continue;
                }
                int i = frame[2]++;
                // Offsets with a y step of -2 are skipped, so two-step jumps go only toward the
                // same or a higher y.
                if (Math.Abs(directions[i][1]) == 2 && directions[i][1] < 0) {
                    continue;
                }
                Cell cell;
                bool search;
                if (TryGetNeighbour(matrix, (frame[0] + directions[i][0]), (frame[1] + directions[i][1]), mx, my, out cell, cellSelector, out search, used)) {
                    depth = 0;
                    result[cell.X, cell.Y] = cell.Count;

                    sum += cell.Count;
                    stack.Push(new[] { cell.X, cell.Y, 0 });
                }
                else if (search) {
                    // Once two rejected cells have been met with no accepted cell since, further
                    // rejected cells are no longer entered.
                    depth++;
                    if (depth <= 1) {
                        stack.Push(new[] { cell.X, cell.Y, 0 });
                    }
                }
            }
        }

        /// <summary>
        /// Visits each in-range cell at most once per used map. search is true for every in-range
        /// first visit, even when the cell is empty or rejected. Zeroing an accepted cell in the
        /// source matrix is what removes it from later peak searches; out-of-range positions return
        /// a default Cell.
        /// </summary>
        private static bool TryGetNeighbour(uint[,] matrix, int x, int y, int xl, int yl, out Cell item, Func<Cell, bool> cellSelector, out bool search, bool[,] used)
        {
            search = false;
            item = new Cell();
            if (x >= 0 && y >= 0 && x <= xl - 1 && y <= yl - 1) {
                if (used[x,y]) {
                    return false;
                }
                used[x, y] = true;
                item = new Cell(x, y, matrix[x,y]);
                search = true;
                if (matrix[x, y] == 0) {
                    return false;
                }
                bool result = cellSelector(item);
                if (result)
                {
                    // конвертируем маску в матрицу кластера
                    matrix[x, y] = 0;
                }
                return result;
            }
            return false;
        }

        /// <summary>
        /// Maps value linearly from [min, max] onto [minScale, maxScale] and clamps the result; NaN
        /// or infinity, as when max equals min, yields minScale. Example: 15 on 0..30 onto 0..360
        /// gives 180.
        /// </summary>
        public static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            double newVal = minScale + ((value - min) / (max - min) * (maxScale - minScale));

            if (double.IsNaN(newVal) || double.IsInfinity(newVal)) return minScale;
            if (newVal < minScale) return minScale;
            if (newVal > maxScale) return maxScale;

            return newVal;
        }
    }
}
