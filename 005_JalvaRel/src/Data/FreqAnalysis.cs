/*
 * Builds per-channel spectra of 300 bins from a device's usable pulses. The constructor picks the
 * bin axis (pulse duration, frequency, or frequency divided by duration times 100) and its value
 * range. Each Append call adds one time-stamped FreqAnalysisResult per enabled channel to a
 * collection keyed by channel number. In Power mode each bin sums GetPdi values; in Amplitude mode
 * it keeps the largest amplitude. ConvertBack maps a bin index back to an axis value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Data
{
    public class FreqAnalysis
    {
        private readonly FreqAnalysisSource _source;
        private readonly FreqAnalysisType _type;
        private Func<IComplexPulse, double> _timeSelector;
        private readonly object _lock = new object();
        private readonly Dictionary<int, FreqAnalysisResultCollection> _result = new Dictionary<int, FreqAnalysisResultCollection>();
        public double Min { get; set; }
        public double Max { get; set; }

        private static readonly double SQRT3 = Math.Sqrt(3.0);

        public FreqAnalysis(FreqAnalysisType type = FreqAnalysisType.FrequancyDuration, FreqAnalysisSource source = FreqAnalysisSource.Amplitude)
        {
            _source = source;
            _type = type;

            switch (_type)
            {
                case FreqAnalysisType.Duration:
                    Min = 0;
                    Max = 2001;
                    _timeSelector = p => p.Duration;
                    break;
                case FreqAnalysisType.Frequancy:
                    Min = 0;
                    Max = 641;
                    _timeSelector = p => p.GetFrequency();
                    break;
                case FreqAnalysisType.FrequancyDuration:
                    Min = 0;
                    Max = 100;
                    _timeSelector = p => (p.GetFrequency() / p.Duration) * 100;
                    break;
            }
        }

        public FreqAnalysisSource Source => _source;

        public FreqAnalysisType Type => _type;

        public Func<IComplexPulse, double> TimeSelector
        {
            get => _timeSelector;
            set => _timeSelector = value;
        }

        public Dictionary<int, FreqAnalysisResultCollection> Result => _result;

        public static double GetPdi(IPdChannel<IComplexPulse> owner, double ampSum)
        {
            return ampSum * (owner.IsHF ? ((owner.Sens * owner.RatedVoltage * 0.001) / SQRT3 / owner.MeasureLength) : (1000000.0 / owner.MeasureLength));
        }

        /// <summary>
        /// Converts dBm to watts: 0 dBm gives 0.001 and 30 dBm gives 1.
        /// </summary>
        public static double FromDbmsPwr(double ampInDbm)
        {
            return Math.Pow(10, (ampInDbm - 30.0) / 10.0);
        }

        public void Append(IPdDevice<IComplexPulse> device, DateTime time)
        {
            lock (_lock)
            {
                int index;
                float amp = 0;

                foreach (var channel in device.Where(i => i.IsEnabled))
                {
                    if (!_result.TryGetValue(channel.Number, out var coll))
                    {
                        coll = new FreqAnalysisResultCollection();
                        _result.Add(channel.Number, coll);
                    }

                    var res = new FreqAnalysisResult { Time = time };

                    // Non-HF amplitude results start every bin at -75, so negative readings can
                    // still raise a bin under the max rule below. All other results start at 0.
                    if (!channel.IsHF)
                    {
                        if (_source == FreqAnalysisSource.Amplitude)
                        {
                            res.SetAll(-75);
                        }
                    }

                    foreach (var p in channel.Where(i => ComplexPulseTools.CanUsePulse(i)))
                    {
                        // Scale clamps to 0..299 and the cast truncates. For Duration, 1000 maps
                        // to 1000 / 2001 * 299 = 149.4, which is bin 149. A NaN or infinite
                        // selector value, such as a zero duration under FrequancyDuration, lands
                        // in bin 0.
                        index = (int)Scale(_timeSelector(p), Min, Max, 0, 299);
                        switch (_source)
                        {
                            // Power sums every pulse of a bin. For non-HF channels the amplitude
                            // is first converted from dBm to watts.
                            case FreqAnalysisSource.Power:
                                if (channel.IsHF)
                                {
                                    amp = (float)GetPdi(channel, Math.Abs(p.ActualAmplitude));
                                }
                                else
                                {
                                    amp = (float)GetPdi(channel, FromDbmsPwr(p.ActualAmplitude));
                                }

                                res.Values[index] += amp;
                                break;
                            case FreqAnalysisSource.Amplitude:
                                if (channel.IsHF)
                                {
                                    amp = (float)Math.Abs(p.ActualAmplitude);
                                }
                                else
                                {
                                    amp = (float)p.ActualAmplitude;
                                }

                                if (res.Values[index] < amp)
                                {
                                    res.Values[index] = amp;
                                }

                                break;
                        }
                    }

                    coll.Items.Add(res);
                }
            }
        }

        /// <summary>
        /// Maps a bin index from 0..300 back to Min..Max, so 150 gives the midpoint.
        /// </summary>
        public double ConvertBack(double index)
        {
            return Scale(index, 0, 300, Min, Max);
        }

        private static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            var result = minScale + (((value - min) / (max - min)) * (maxScale - minScale));
            if (double.IsNaN(result) || double.IsInfinity(result))
            {
                return minScale;
            }

            if (result < minScale)
            {
                return minScale;
            }

            if (result > maxScale)
            {
                return maxScale;
            }

            return result;
        }
    }

    public class FreqAnalysisResult
    {
        public const int LENGHT = 300;

        private readonly float[] _values = new float[LENGHT];

        public DateTime Time { get; set; }

        public float[] Values => _values;

        /// <summary>
        /// If any value exceeds v, entries exactly equal to v are replaced with the smallest value
        /// above v; otherwise every entry becomes set. For example, {-75, -60, -40} with v = -75
        /// becomes {-60, -60, -40}.
        /// </summary>
        public void TrimAll(float v, float set)
        {
            if (_values.Any(i => i > v))
            {
                var min = _values.Where(i => i > v).Min();
                for (var i = 0; i < LENGHT; i++)
                {
                    if (_values[i] == v)
                    {
                        _values[i] = min;
                    }
                }
            }
            else
            {
                SetAll(set);
            }
        }

        public void SetAll(float v)
        {
            for (var i = 0; i < LENGHT; i++)
            {
                _values[i] = v;
            }
        }
    }

    public class FreqAnalysisResultCollection
    {
        private readonly List<FreqAnalysisResult> _items = new List<FreqAnalysisResult>();

        public List<FreqAnalysisResult> Items => _items;
    }
}
