/*
 * Follows the same accept and discard flow as EnvelModelSimilarPattern, but decides similarity by
 * correlating normalized, sorted envelope samples instead of pattern phases. Process stores each
 * channel's sample array from the first device with current data in CurrentDataResult. It then
 * builds every device's Result from previous data, runs CheckSimilar on all pairs in parallel and
 * groups the recorded matches to choose the accepted device channel. GetEnvels scales every
 * envelope to 0..1 and sorts its samples, so correlations compare value distributions, not
 * positions in time. CheckSimilar appends under a shared lock because pairs run concurrently.
 */
using JalvaRel.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.PdExpert
{
    public class EnvelModelSimilarPatternSorted
    {
        /// <summary>
        /// Serializes appends to Similarities lists, which concurrent CheckSimilar calls may make
        /// on the same envelope.
        /// </summary>
        private readonly object _similaritiesLock = new object();

        public EnvelModelSimilarPatternSorted(IEnumerable<EnvelModelDevice> devices)
        {
            Devices = devices.ToList();
        }
        public List<EnvelModelDevice> Devices { get; }
        public Dictionary<int, float[]> CurrentDataResult { get; } = new Dictionary<int, float[]>();
        /// <summary>
        /// Assigned from a float literal, so the stored double is slightly above 0.98. Both
        /// correlations in CheckSimilar must exceed it strictly.
        /// </summary>
        public double FactorThreshold { get; set; } = 0.98f;
        /// <summary>
        /// Largest allowed absolute difference between the two envelopes' matrix amplitudes; the
        /// test is strict.
        /// </summary>
        public double AmpDifferenceThreshold { get; set; } = 10;

        public EnvelModelSimilarPatternResult Process()
        {
            CurrentDataResult.Clear();
            var sourceDevice = Devices.FirstOrDefault(d => d.CurrentData != null);
            if (sourceDevice != null)
            {
                var envel = GetEnvels(sourceDevice.CurrentData);
                if (envel != null)
                {
                    var sourceEnvels = envel.Select(i => new EnvelModelDeviceEnvel(i, sourceDevice));
                    foreach (var source in sourceEnvels)
                    {
                        // Only the first envelope seen for a channel is stored, and later ones on
                        // that channel are skipped. The stored array is the envelope's own Data,
                        // already normalized and sorted by GetEnvels.
                        if (!CurrentDataResult.TryGetValue(source.Source.Channel, out var data))
                        {
                            CurrentDataResult.Add(source.Source.Channel, source.Source.Data);
                        }
                    }
                }
            }

            Parallel.ForEach(Devices, device =>
            {
                device.Result.Clear();
                var previous = device.PreviousData;
                var envel = previous.Matrix != null && previous.Matrix.Count > 0
                            ? GetEnvels(device.PreviousData) : null;
                if (envel != null)
                {
                    if (device.AllowedChannels.Count > 0)
                    {
                        device.Result.AddRange(
                            envel.Where(e => device.AllowedChannels.Contains(e.Channel))
                                 .Select(e => new EnvelModelDeviceEnvel(e, device)));
                    }
                    else
                    {
                        device.Result.AddRange(envel.Select(e => new EnvelModelDeviceEnvel(e, device)));
                    }
                }
            });

            var pairs = Devices.SelectMany(d => d.Result).AllCombinations();
            // Pairs run concurrently. CheckSimilar only reads CurrentDataResult, and all of its
            // writes go through _similaritiesLock.
            Parallel.ForEach(pairs, pair =>
            {
                CheckSimilar(pair[0], pair[1]);
            });

            // Matches created in this class never set Group, so they all keep 0 and form one
            // group. The loop below then accepts the match with the highest amplitude and discards
            // the others by device and channel.
            var allPatterns = Devices.SelectMany(d => d.Result).SelectMany(r => r.Similarities)
                                     .Where(s => s != null)
                                     .GroupBy(s => s.Group).ToList();

            var result = new EnvelModelSimilarPatternResult();
            foreach (var group in allPatterns)
            {

                var maxInGroup = group.OrderByDescending(i => i.Amplitude).FirstOrDefault();
                if (result.Accept == null || result.Accept.Amplitude < maxInGroup.Amplitude)
                {
                    if (result.Accept != null && result.Accept.Group != maxInGroup.Group)
                    {
                        result.Discard.Clear();
                    }

                    result.Accept = EnvelModelSimilarPatternResult.DeviceChannel.FromPattern(maxInGroup);
                }

                foreach (var p in group.Where(j => j != maxInGroup))
                {
                    var candidate = EnvelModelSimilarPatternResult.DeviceChannel.FromPattern(p);
                    if (candidate.Device != result.Accept.Device || candidate.Channel != result.Accept.Channel)
                    {
                        if (!result.Discard.Any(f => f.Channel == candidate.Channel && f.Device == candidate.Device))
                        {
                            result.Discard.Add(candidate);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Maps value linearly from min..max onto minScale..maxScale and clamps it: 5 in 0..10
        /// mapped to 0..1 gives 0.5, and 12 clamps to 1. When min equals max, the division gives
        /// NaN or infinity and minScale is returned.
        /// </summary>
        public static float Scale(float value, float min, float max, float minScale, float maxScale)
        {
            var result = minScale + (value - min) / (max - min) * (maxScale - minScale);
            if (float.IsNaN(result) || float.IsInfinity(result))
            {
                return minScale;
            }

            if (result < minScale)
            {
                return minScale;
            }

            return result > maxScale ? maxScale : result;
        }

        /// <summary>
        /// Rewrites Data in place. A flat envelope becomes all zeros. Sorting after scaling
        /// replaces time order with ascending order, so [4,0,2] becomes [0,0.5,1].
        /// </summary>
        private static void NormalizeEnvel(Envel data)
        {
            if (data?.Data != null)
            {
                var min = float.MaxValue;
                var max = float.MinValue;
                for (int i = 0; i < data.Data.Length; i++)
                {
                    min = Math.Min(data.Data[i], min);
                    max = Math.Max(data.Data[i], max);
                }

                for (int i = 0; i < data.Data.Length; i++)
                {
                    data.Data[i] = Scale(data.Data[i], min, max, 0, 1);
                }

                Array.Sort(data.Data);
            }
        }

        private static Envel[] GetEnvels(IPdDevice<IComplexPulse> device)
        {
            var computed = device.Matrix.Where(o => o.IsEnabled).OrderBy(o => o.Channel)
                                 .Select(e => e.GetEnvel())
                                 .Where(i => i != null)
                                 .ToArray();

            // Each envelope's Data is changed independently, so normalizing runs in parallel
            // without locking.
            Parallel.ForEach(computed, e =>
            {
                NormalizeEnvel(e);
            });

            return computed;
        }

        /// <summary>
        /// Pearson correlation, the covariance divided by the product of the deviations, in -1..1;
        /// [1,2,3] against [2,4,6] gives 1. A constant or empty input yields 0/0 = NaN, which fails
        /// every threshold test in CheckSimilar. Unequal lengths throw ArgumentException, which
        /// inside Process's Parallel.ForEach surfaces as an AggregateException.
        /// </summary>
        public static double ComputeCoeff(float[] values1, float[] values2)
        {
            if (values1.Length != values2.Length)
            {
                throw new ArgumentException("values must be the same length");
            }

            var avg1 = 0.0;
            var avg2 = 0.0;

            var sum1 = 0.0;
            var sum2 = 0.0;

            var sumSqr = 0.0;

            for (int i = 0; i < values1.Length; i++)
            {
                avg1 += values1[i];
                avg2 += values2[i];
            }

            avg1 /= values1.Length;
            avg2 /= values2.Length;

            for (int i = 0; i < values1.Length; i++)
            {
                var v1 = values1[i];
                var v2 = values2[i];

                sumSqr += (v1 - avg1) * (v2 - avg2);

                var d1 = v1 - avg1;
                var d2 = v2 - avg2;

                sum1 += d1 * d1;
                sum2 += d2 * d2;
            }

            return sumSqr / Math.Sqrt(sum1 * sum2);
        }

        /// <summary>
        /// NaN unless the envelope's source is an IPdMatrix; a NaN amplitude makes the difference
        /// test in CheckSimilar false.
        /// </summary>
        private double GetAmplitude(Envel env) => (env?.Source as IPdMatrix)?.Amplitude ?? double.NaN;

        /// <summary>
        /// Three tests must pass in turn: a must correlate with the current data on its own
        /// channel, b must correlate with a, and the amplitudes must be close. b's channel is not
        /// checked against the current data. The record stored on a points to b but holds a's
        /// amplitude, and the reverse holds for b. Both records carry the a-b correlation as
        /// Factor, have a null source and keep Angle at 0.
        /// </summary>
        public void CheckSimilar(EnvelModelDeviceEnvel a, EnvelModelDeviceEnvel b)
        {
            if (CurrentDataResult.TryGetValue(a.Source.Channel, out var data))
            {
                var factor = ComputeCoeff(a.Source.Data, data);
                if (factor > FactorThreshold)
                {
                    var corr = ComputeCoeff(a.Source.Data, b.Source.Data);
                    if (corr > FactorThreshold)
                    {
                        var aAmp = GetAmplitude(a.Source);
                        var bAmp = GetAmplitude(b.Source);
                        if (Math.Abs(aAmp - bAmp) < AmpDifferenceThreshold)
                        {
                            lock (_similaritiesLock)
                            {
                                a.Similarities.Add(new EnvelModelDeviceEnvelPattern(b, null)
                                {
                                    Amplitude = aAmp,
                                    Factor = corr
                                });

                                b.Similarities.Add(new EnvelModelDeviceEnvelPattern(a, null)
                                {
                                    Amplitude = bAmp,
                                    Factor = corr
                                });
                            }
                        }
                    }
                }
            }
        }
    }
}
