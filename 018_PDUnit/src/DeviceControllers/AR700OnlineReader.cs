using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.Data.AR700Wireless;
using PDUnit.Communication;
using PDUnit.DataModel;
using PDUnit.Online;

namespace PDUnit.DeviceControllers
{
    /// <summary>
    /// Online data of the AR700 over the same link and frames as the PD unit, with four acoustic
    /// channels. Each channel header carries, in its first four reserve bytes, the arrival delay of
    /// the channel's strongest pulse in microseconds; equal delay sets are accumulated into delay
    /// groups for acoustic location (LocationDataReceived). The header gives each channel's peak
    /// as the ADC value at the gain in effect.
    /// </summary>
    public class AR700OnlineReader : PDUnitOnlineReader
    {
        public new static int GainLevel { get; set; }

        private readonly List<AEDelayGroup> _groups = new List<AEDelayGroup>();

        public AR700OnlineReader(DeviceControllerContext context, IConnectionService service, AppSettings settings)
            : base(context, service, settings)
        {
        }

        protected override int CurrentGainLevel => GainLevel;

        public int MaxGroups { get; set; } = 16;

        public event Action<stHeaderAR700, List<AEDelayGroup>> LocationDataReceived;

        protected override void OnBlocks(OnlineDataHeader header, List<ChannelBlock> blocks)
        {
            if (blocks.Count < 4) return;
            var result = new stHeaderAR700
            {
                Gain = (byte)Math.Max(0, SentGain),
                K1 = 0,
                K2 = 1,
                K3 = 0,
                K4 = 0,
                Amps = blocks.Take(4).Select(b => (ushort)Math.Min(ushort.MaxValue, b.Amplitudes.Select(Math.Abs).DefaultIfEmpty(0).Max() * Math.Pow(10, Math.Max(0, SentGain) / 20.0))).ToArray(),
            };
            var delays = blocks.Take(4).Select(b => b.Header.Reserve == null ? 0f : BitConverter.ToSingle(b.Header.Reserve, 0)).ToArray();
            List<AEDelayGroup> groups;
            lock (_groups)
            {
                var group = _groups.FirstOrDefault(g => g.Delays.Zip(delays, (a, b) => Math.Abs(a - b)).All(d => d < 1f));
                if (group == null)
                {
                    group = new AEDelayGroup { Id = (uint)_groups.Count, Delays = delays };
                    _groups.Add(group);
                    if (_groups.Count > MaxGroups) _groups.RemoveAt(0);
                }
                group.AccumulationCount++;
                groups = _groups.ToList();
            }
            LocationDataReceived?.Invoke(result, groups);
        }

        public static class AmplitudeConverters
        {
            /// <summary>
            /// ADC value to millivolts at the sensor input: the calibration curve
            /// K1 + K2·a + K3·a² + K4·a³, divided by the gain (dB).
            /// </summary>
            public static float AmpInvokerACmVExternalFloat(ushort adc, float k1, float k2, float k3, float k4, byte gain)
            {
                double a = adc;
                var mv = k1 + k2 * a + k3 * a * a + k4 * a * a * a;
                return (float)(mv / Math.Pow(10, gain / 20.0));
            }
        }
    }
}
