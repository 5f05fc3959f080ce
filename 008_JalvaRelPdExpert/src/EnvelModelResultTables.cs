/*
 * Holds envelope model results: tables of rows that pair patterns across channels, half-open value
 * ranges, difference thresholds, and a similar-pattern outcome with one accepted channel and
 * discarded ones. EnvelRow fills its cells lazily through its indexer. A cell compares the
 * strongest pattern on the row's own channel with the strongest on another channel, and the result
 * is cached in Data. The int.MaxValue key is a totals cell. EnvelModelSimilarPatternResult groups
 * its channels by device to count sensors and measures the amplitude gap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace JalvaRel.PdExpert
{
    #region classes
    /// <summary>
    /// Ties one model result to its tables. The Tables list instance is fixed, but its contents can
    /// change.
    /// </summary>
    public class EnvelModelResultReference
    {
        public EnvelModelResultReference(EnvelModelResult result)
        {
            Result = result;
        }

        public List<EnvelTable> Tables { get; } = new List<EnvelTable>();
        
        public EnvelModelResult Result { get; }
    }

    public class EnvelRange
    {
        public EnvelRange()
        {

        }
        public EnvelRange(double from, double to)
        {
            this.From = from;
            this.To = to;
        }
        public double From { get; set; }
        public double To { get; set; }
        /// <summary>
        /// From is included and To excluded, so [0,10) and [10,20) share no value. When To is not
        /// above From, no value is in range.
        /// </summary>
        public bool IsIn(double value) => value >= From && value < To;
    }

    public class EnvelAbsDiff
    {
        public EnvelAbsDiff()
        {

        }
        public EnvelAbsDiff(double target, double diff)
        {
            this.Target = target;
            this.Diff = diff;
        }
        public double Target { get; set; }
        /// <summary>
        /// 15 applies only with the parameterless constructor; the two-argument constructor
        /// overrides it.
        /// </summary>
        public double Diff { get; set; } = 15;
    }

    #region Results
    public class EnvelTable
    {
        public double Power { get; set; }
        public double MaxAmp { get; set; }
        public double PowerFactor { get; set; }
        public EnvelResultDirection Kind { get; set; }
        public List<EnvelRow> Rows { get; } = new List<EnvelRow>();
        public TransferMatrix Matrix { get; set; }
        public EnvelPattern RelatedPattern { get; set; }
        public int PhaseGroup { get; set; }
        public int Nearby { get; set; } = -1;
    }

    public class EnvelRowData
    {
        public string Text { get; set; }
        public double Sum { get; set; }
        public double SumP { get; set; }
    }

    public class EnvelRow
    {
        public EnvelRow(Tuple<EnvelPattern, EnvelPattern, int, int>[] tuples)
        {
            this.Tuples = tuples;
        }
        public Dictionary<int, EnvelRowData> Data { get; } = new Dictionary<int, EnvelRowData>();
        public int RatioGroup { get; set; }
        public int PhaseGroup { get; set; }
        public Tuple<EnvelPattern, EnvelPattern, int, int>[] Tuples { get; }
        public int Channel { get; set; }
        /// <summary>
        /// One-based label: Channel 0 shows as "1".
        /// </summary>
        public string Name => (Channel + 1).ToString();
        /// <summary>
        /// Yields both patterns of each tuple in order, so n tuples give 2n patterns, repeats
        /// included.
        /// </summary>
        public IEnumerable<EnvelPattern> AllGroups()
        {
            foreach (var i in Tuples)
            {
                yield return i.Item1;
                yield return i.Item2;
            }
        }
        public EnvelPattern ByChannel(int channel)
        {
            if (Tuples == null) return default;
            // Takes the highest-Power pattern whose parent envelope is on the given channel.
            // Returns null when none matches or Tuples is null.
            return Tuples.Select(t => t.Item1).Concat(Tuples.Select(t => t.Item2)).OrderByDescending(i => i.Power).FirstOrDefault(r => r.Parent.Channel == channel);
        }
        /// <summary>
        /// Computed on first read and cached in Data, so later reads return the same object. The
        /// totals cell therefore reflects only the cells computed before it was first read.
        /// </summary>
        public EnvelRowData this[int channel]
        {
            get
            {
                EnvelRowData ret;
                if (!Data.TryGetValue(channel, out ret))
                {
                    // With no cells yet, the totals keep zero sums and a null Text, and that empty
                    // result is cached too.
                    if (channel == int.MaxValue)
                    {
                        ret = new EnvelRowData();
                        if (Data.Count > 0)
                        {
                            ret.Sum = Data.Sum(d => d.Value.Sum);
                            ret.SumP = Data.Sum(d => d.Value.SumP);
                            ret.Text = string.Format("{0:0.00} ({1:0.00})", ret.Sum, ret.SumP);
                        }
                        Data.Add(channel, ret);
                    }
                    else
                    {
                        // The row's own channel has no cell. This null is not cached, so each read
                        // repeats the check.
                        if (channel == Channel)
                            return null;

                        var a = AllGroups().OrderByDescending(g => g.Power).FirstOrDefault(g => g.Parent.Channel == Channel);
                        var b = AllGroups().OrderByDescending(g => g.Power).FirstOrDefault(g => g.Parent.Channel == channel);
                        // Null also when either channel has no pattern or the two strongest
                        // patterns fall in a phase group other than the row's. These nulls are not
                        // cached either.
                        if (a == null || b == null || EnvelPattern.PhaseGroup(a, b) != PhaseGroup) return null;

                        // Sum is the raw power ratio, and SumP first divides each power by its
                        // envelope's SumEnv. With a.Power 8, SumEnv 16 and b.Power 2, SumEnv 8,
                        // Sum is 4 and SumP is 0.5/0.25 = 2.
                        ret = new EnvelRowData() { SumP = (a.Power / a.Parent.SumEnv) / (b.Power / b.Parent.SumEnv), Sum = a.Power / b.Power };

                        // Both percentages come from pattern a, as whole-number shares of its
                        // envelope's SumEnv: PowerA 3 of SumEnv 12 gives 25.
                        var ai = Math.Round(a.PowerA / a.Parent.SumEnv * 100);
                        var bi = Math.Round(a.PowerB / a.Parent.SumEnv * 100);
                        // Placeholders are out of order: {10} is the split group, {8}/{9} are the
                        // minimum phases of a and b, and {11}/{12} are their maximum phases.
                        ret.Text = string.Format("{0}%-{1}%" + Environment.NewLine +
                            "{2:0}/{3:0}" + Environment.NewLine +
                            "{4:0}/{5:0}" + Environment.NewLine +
                            "Group: {10}" + Environment.NewLine +
                            "{6:0.00} ({7:0.00})" + Environment.NewLine +
                            "{8:0}/{9:0}-{11:0}/{12:0}",
                            ai, bi,
                            a.PowerA, a.PowerB,
                            a.AmpA, a.AmpB,
                            ret.Sum, ret.SumP, a.PhaseMin, b.PhaseMin, a.Parent.SplitGroup, a.PhaseMax, b.PhaseMax);
                        Data.Add(channel, ret);
                    }
                }
                return ret;
            }
        }
    }
    #endregion

    #region Similar pattern
    public class EnvelModelSimilarPatternResult
    {
        public class DeviceChannel
        {
            public long Device { get; set; }
            public int Channel { get; set; }
            public double Amplitude { get; set; }
            public int Group { get; set; }
            /// <summary>
            /// Channel comes from the pattern's parent source and Device from the parent's parent,
            /// so both links must be set.
            /// </summary>
            public static DeviceChannel FromPattern(EnvelModelDeviceEnvelPattern pattern)
            {
                return new DeviceChannel()
                {
                    Amplitude = pattern.Amplitude,
                    Group = pattern.Group,
                    Channel = pattern.Parent.Source.Channel,
                    Device = pattern.Parent.Parent.UniqueId
                };
            }
            public override string ToString() => $"C={Channel} (d={Device})";
        }

        public List<DeviceChannel> Discard { get; } = new List<DeviceChannel>();

        public DeviceChannel Accept { get; set; }

        /// <summary>
        /// Accept first, if any, then the discarded channels in list order.
        /// </summary>
        public IEnumerable<DeviceChannel> All
        {
            get
            {
                if (Accept != null)
                {
                    yield return Accept;
                }
                foreach (var i in Discard)
                {
                    yield return i;
                }
            }
        }
        public int GetSensorCount()
        {
            var sensors = 0;
            // Counts distinct channels per device, then adds the counts. Device 1 with channels
            // 0,0,2 and device 2 with channel 0 give 2 + 1 = 3.
            foreach (var i in this.All.GroupBy(j => j.Device))
            {
                sensors += i.Select(k => k.Channel).Distinct().Count();
            }

            return sensors;
        }
        /// <summary>
        /// Разность между максимальной и минимальной амплитудами
        /// </summary>
        public double MinMaxGap
        {
            get
            {
                // NaN when there is no accepted channel or no discarded one to compare against.
                if (Accept == null || Discard.Count == 0)
                {
                    return double.NaN;
                }
                // Measured from the accepted amplitude to the smallest discarded amplitude, taken
                // as an absolute value.
                return Math.Abs(Accept.Amplitude - Discard.Min(d => d.Amplitude));
            }
        }

        public override string ToString()
        {
            if (this.Accept != null)
            {
                // Discarded channels are sorted by device, then channel, and each prints through
                // DeviceChannel.ToString.
                return $"Max: {this.Accept}; fade: {string.Join("; ", this.Discard.OrderBy(i => i.Device).ThenBy(i => i.Channel))}";
            }
            return "N/A";
        }
    }
        #endregion
        #endregion
}
