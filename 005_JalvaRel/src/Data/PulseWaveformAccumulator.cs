/*
 * Groups pulses that arrive close together in time into RelativePulseGroup objects, then pads
 * their combined waveforms to a common length. The time window comes from the line length and a
 * factor that divides light speed. Pulses are taken strongest first. Each unclaimed pulse seeds a
 * group and claims the unclaimed neighbours inside the window, which are found through a lookup
 * bucketed by rounded arrival time. Arrival times act as identity: a pulse whose exact time is
 * already used is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;


namespace JalvaRel.Data
{
    public static class PulseWaveformAccumulator
    {
        private static readonly double msfactor = Math.Pow(10, 6);

        /// <summary>
        /// Returns nanoseconds per metre at light speed divided by shortFactor. Factor 1 gives
        /// about 3.336 ns/m, and factor 2 gives about 6.671 ns/m.
        /// </summary>
        public static double GetNsPerMeter(double shortFactor)
        {
            return (1 / (LIGHT_SPEED / shortFactor)) * (Math.Pow(10, 9));
        }

        /// <summary>
        /// Divides delay by the round-trip light time over lenght metres. Example: for 100 m, c is
        /// about 667.1, so a delay of 1000 gives about 1.5.
        /// </summary>
        public static double CalculateVOP(double lenght, double delay)
        {
            var c = GetNsPerMeter(1) * lenght * 2.0;
            return delay / c;
        }

        /// <summary>
        /// Walks each integer bucket from Math.Round(min) to Math.Round(max) and yields the pulses
        /// strictly inside (min, max). Rounding preserves order, so no pulse inside the window sits
        /// in a bucket outside that range. The single-bucket branch does the same work for one key.
        /// </summary>
        private static IEnumerable<IComplexPulse> Find(ILookup<double, IComplexPulse> lookup, double min, double max)
        {
            var x = Math.Round(min);
            var kMax = Math.Round(max);
            if (x == kMax)
            {
                if (lookup.Contains(x))
                {
                    foreach (var item in lookup[x])
                    {
                        if (item.ActualTimeOfArrival > min && item.ActualTimeOfArrival < max)
                        {
                            yield return item;
                        }
                    }
                }
            }
            else
            {
                for (var i = x; i <= kMax; i++)
                {
                    if (lookup.Contains(i))
                    {
                        foreach (var item in lookup[i])
                        {
                            if (item.ActualTimeOfArrival > min && item.ActualTimeOfArrival < max)
                            {
                                yield return item;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares ten times the point count of the first pulse source that has points against
        /// lineLenght × ns per metre × lenghtMultiplier. Example: 1000 m at factor 1 with
        /// multiplier 2 gives about 6671, so 667 points or fewer return true. At least one pulse
        /// source with points is required.
        /// </summary>
        public static bool AccumulationNeeded(IEnumerable<IComplexPulse> pulses, double shortFactor, double lineLenght, double lenghtMultiplier = 2.0)
        {
            var nsm = GetNsPerMeter(shortFactor);
            var distance = lineLenght * nsm * lenghtMultiplier;
            var source = pulses.OfType<IPulseSource>().FirstOrDefault(s => s.Points.Count > 0);
            if (source.Points.Count * 10 < distance)
            {
                return true;
            }
            return false;
        }

        private const double LIGHT_SPEED = 299792458;

        /// <summary>
        /// The window half-width is ns per metre × lineLenght × 2 divided by 10^6, which is
        /// nanoseconds converted to milliseconds. Example: 1000 m at factor 1 gives about 0.00667.
        /// </summary>
        public static List<RelativePulseGroup> GetComparableGroups(IEnumerable<IComplexPulse> pulses, double shortFactor, double lineLenght)
        {
            var groups = new List<RelativePulseGroup>();

            var nsm = GetNsPerMeter(shortFactor);
            var distance = lineLenght * nsm / msfactor * 2.0;
            double min = 0;
            double max = 0;

            var lookup = pulses.ToLookup(i => Math.Round(i.ActualTimeOfArrival));

            // Keyed by exact arrival time, so among pulses with equal times only the first one
            // seen, which is the strongest, is used.
            var usedTimes = new Dictionary<double, IComplexPulse>();

            foreach (var pulse in pulses.OrderByDescending(p => Math.Abs(p.ActualAmplitude)))
            {
                if (!usedTimes.ContainsKey(pulse.ActualTimeOfArrival))
                {
                    usedTimes.Add(pulse.ActualTimeOfArrival, pulse);
                    var group = RelativePulseGroup.FromPulse(pulse);
                    groups.Add(group);
                    min = pulse.ActualTimeOfArrival - distance;
                    max = pulse.ActualTimeOfArrival + distance;

                    // A neighbour already claimed by an earlier, stronger group stays with that
                    // group. Relatives are added as leaf groups, so membership is one level deep.
                    foreach (var neighbour in Find(lookup, min, max))
                    {
                        if (neighbour != pulse && !usedTimes.ContainsKey(neighbour.ActualTimeOfArrival))
                        {
                            usedTimes.Add(neighbour.ActualTimeOfArrival, neighbour);
                            group.Relatives.Add(RelativePulseGroup.FromPulse(neighbour));
                        }
                    }

                }
            }

            // Builds and caches each group's combined waveform in parallel; each call writes only
            // its own group's cache.
            Parallel.ForEach(groups, r => r.CheckSumSource());

            // Max throws InvalidOperationException on an empty list, so at least one pulse is
            // required.
            var maxLength = groups.Max(r => r.SourceSum.Length);

            // Zero-pads shorter sums at the end so that every group's SourceSum has the same
            // length.
            Parallel.ForEach(groups.Where(r => r.SourceSum.Length != maxLength), r =>
            {
                var correct = new double[maxLength];
                r.SourceSum.CopyTo(correct, 0);
                r.SourceSum = correct;
            });

            return groups;
        }
    }
}
