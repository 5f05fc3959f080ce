/*
 * Precomputes, for each node of a regular 3-D grid spanning 0..MaxX, 0..MaxY and 0..MaxZ, the
 * byte-encoded pattern of relative distances from that node to a set of sensors. Find then locates
 * a source by matching a measured delay pattern against that table. Init must run before Find,
 * because it fixes MaxCm (the scale EncodeDelay uses) and fills Box (the table Find scans). Find
 * caches each answer in Results, and Init clears that cache because a new grid or a new MaxCm
 * would make old entries wrong.
 */
using System;
using System.Linq;

namespace JalvaRel.Data
{
    public class AEDelayBox
    {
        public float MaxX
        {
            get;
            private set;
        }
        public float MaxY
        {
            get;
            private set;
        }
        public float MaxZ
        {
            get;
            private set;
        }
        /// <summary>
        /// Maps a relative distance linearly from 0..MaxCm onto 0..255 and rounds. With MaxCm = 2,
        /// a value of 1 gives 127.5, which Math.Round's default to-even rounding makes 128.
        /// </summary>
        private byte EncodeDelay(float value)
        {
            return (byte) Math.Round(Scale(value, 0f, MaxCm, 0f, 255f));
        }
        public float MaxCm
        {
            get;
            private set;
        }
        /// <summary>
        /// Makes two identical passes over the grid. The first pass only finds MaxCm, the largest
        /// relative distance at any node. The second pass can then encode every node against that
        /// single scale.
        /// </summary>
        public void Init(SensorPoint[] coords,float maxx, float maxy, float maxz)
        {
            Results.Clear();
            MaxX = maxx;
            MaxY = maxy;
            MaxZ = maxz;
            MaxCm = 0f;
            for (int dx = 0; dx < MX; dx++)
            {
                // Index 0 maps to 0 and index MX-1 maps to MaxX. With MX = 48 and MaxX = 47, each
                // step is exactly 1.
                var x = Scale(dx,0,MX-1,0, MaxX);
                for (int dy = 0; dy < MY; dy++) 
                {
                    var y = Scale(dy, 0, MY - 1, 0, MaxY);
                    for (int dz = 0; dz < MZ; dz++)
                    {
                        var z = Scale(dz, 0, MZ - 1, 0, MaxZ);
                        var dists = new float[coords.Length];
                        float minDist = 32767;
                        for(int i=0;i<coords.Length;i++)
                        {
                            dists[i] = (float) coords[i].DistanceTo(x, y, z);
                            minDist = Math.Min(minDist, dists[i]);
                        }
                        for (int i = 0; i < coords.Length; i++)
                        {
                            // Subtracting the nearest sensor's distance makes the pattern
                            // relative, so the nearest sensor always gets 0.
                            dists[i] -= minDist;
                            MaxCm = Math.Max(MaxCm, dists[i]);
                        }
                    }
                }
            }
            Box = new BoxDelay[MX, MY, MZ];
            for (int dx = 0; dx < MX; dx++)
            {
                var x = Scale(dx, 0, MX - 1, 0, MaxX);
                for (int dy = 0; dy < MY; dy++)
                {
                    var y = Scale(dy, 0, MY - 1, 0, MaxY);
                    for (int dz = 0; dz < MZ; dz++)
                    {
                        var z = Scale(dz, 0, MZ - 1, 0, MaxZ);
                        var dists = new float[coords.Length];
                        float minDist = 32767;
                        for (int i = 0; i < coords.Length; i++)
                        {
                            dists[i] = (float)coords[i].DistanceTo(x, y, z);
                            minDist = Math.Min(minDist, dists[i]);
                        }
                        for (int i = 0; i < coords.Length; i++)
                            dists[i] -= minDist;
                        var node = new BoxDelay() 
                        {
                            Delays = new byte[coords.Length]
                        };
                        for (int i = 0; i < coords.Length; i++)
                            node.Delays[i]= EncodeDelay(dists[i]);
                        Box[dx, dy, dz] = node;
                    }
                }
            }
            // Encoded equivalent of a relative distance of 0.1 on the scale just computed.
            ErrorThresholdMax = EncodeDelay(0.1f);
        }
        public byte ErrorThresholdMax
        {
            get;
            private set;
        }
        /// <summary>
        /// True only for 0 &lt;= index &lt; max.
        /// </summary>
        public static bool IsValid(int index, int max)
        {
            return (index >= 0) && (index < max);
        }
        /// <summary>
        /// Reinterprets the first four bytes of the array as one uint in the platform's byte order.
        /// The cache key is therefore built from the first four encoded delays only.
        /// </summary>
        public static unsafe uint GetKey(byte[] delays)
        {
            fixed (void *ptr = delays)
                return *((uint *)ptr);
        }
        public SensorPoint Find(float[] delays, double speedOfSound= 343.3)
        {
            // Each measured delay is made relative to the earliest one, converted to distance with
            // 0.0000005 and speedOfSound, and encoded on the same 0..255 scale as Box. For
            // example, a difference of 1000 gives 1000 × 0.0000005 × 343.3 ≈ 0.172.
            var de = new byte[delays.Length];
            var min = delays.Min();
            for (int i = 0; i < de.Length; i++)
                de[i] = EncodeDelay((float)(((delays[i]-min) * 0.0000005)*speedOfSound));
            var key = GetKey(de);
            byte[] resultData = null;
            if(Results.TryGetValue(key, out resultData))
            { }
            else
            {
                byte dberrx = 0;
                byte dberry = 0;
                byte dberrz = 0;
                float errp = float.MaxValue;
                float err = 0;
                // Scans z outermost, then x, then y. The first node whose mean absolute byte error
                // is below 5 is taken and cached at once. Since break leaves only the y loop, the
                // resultData checks stop the two outer loops.
                for (byte dz = 0; (dz < MZ); dz++)
                {
                    if (resultData != null)
                        break;
                    for (byte dx = 0; dx < MX; dx++)
                    {
                        if (resultData != null)
                            break;
                        for (byte dy = 0; dy < MY; dy++)
                        {
                            err = 0;
                            for (int i = 0; i < Box[dx, dy, dz].Delays.Length; i++)
                                err += Math.Abs(Box[dx, dy, dz].Delays[i] - de[i]);
                            err/=Box[dx, dy, dz].Delays.Length;
                            if (err < 5f && err < errp)
                            {
                                // найдено уже в подходящей точке
                                resultData = new byte[] { dx, dy, dz };
                                TrimResultsTo();
                                Results.TryAdd(key, resultData);
                                break;
                            }
                            else if(err < errp)
                            {
                                // запоминаем ошибку, если она наименьшая
                                dberrx = dx;
                                dberry = dy;
                                dberrz = dz;
                                errp = err;
                            }
                        }
                    }
                }
                if (resultData == null)
                {
                    // если не найдено в подходящей точке - берем точку с наименьшей ошибкой
                    resultData = new byte[] { dberrx ,dberry, dberrz };
                    TrimResultsTo();
                    Results.TryAdd(key,resultData);
                }
            }
            // Converts the chosen grid indices back to coordinates with the inverse of the Init
            // mapping, so a cached or newly found answer always lands on a grid node.
            return resultData == null ? null : new SensorPoint(
                Scale(resultData[0],0, MX-1, 0, MaxX),
                Scale(resultData[1], 0, MY - 1, 0, MaxY),
                Scale(resultData[2], 0, MZ - 1, 0, MaxZ)
            );
        }
        /// <summary>
        /// Removes entries until at most count remain. ConcurrentDictionary key order is not
        /// insertion order, so which entry goes is not decided by age.
        /// </summary>
        private void TrimResultsTo(int count= 2048)
        {
            while (Results.Count > count)
            {
                byte[] value = null;
                Results.TryRemove(Results.Keys.First(), out value);
            }
        }
        /// <summary>
        /// Linear map of value from min..max onto minScale..maxScale. For example, Scale(24, 0, 47,
        /// 0, 10) ≈ 5.11.
        /// </summary>
        private static float Scale(float value, float min, float max, float minScale, float maxScale)
            => minScale + ((value - min) / (max - min)) * (maxScale - minScale);
        public BoxDelay[,,] Box
        {
            get;
            private set;
        }
        /// <summary>
        /// Grid resolution. If these change after Init, they disagree with the dimensions of Box
        /// until Init runs again.
        /// </summary>
        public int MX { get; set; } = 48;
        public int MY { get; set; } = 48;
        public int MZ { get; set; } = 16;
        /// <summary>
        /// Maps a GetKey value to grid indices (x, y, z). Find trims it to 2048 entries and Init
        /// clears it.
        /// </summary>
        public System.Collections.Concurrent.ConcurrentDictionary<uint, byte[]> Results { get; set; } = new System.Collections.Concurrent.ConcurrentDictionary<uint, byte[]>();
    }
}
