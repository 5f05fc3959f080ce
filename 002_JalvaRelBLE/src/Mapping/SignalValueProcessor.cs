using System;
using System.Linq;

namespace JalvaRel.BLE.Mapping
{
    /// <summary>
    /// Turns the raw registers of an advertisement into the device's signal values through its
    /// template: data type, scale (A * raw + B, A taken to six decimals as the hub does) and
    /// thresholds.
    /// </summary>
    public static class SignalValueProcessor
    {
        public static void SetValues(BleDevice device, BleSignalSet set, DateTime time)
        {
            foreach (var signal in device.Template.Items)
            {
                if (!TryGetRaw(set, signal, out double raw))
                    continue;
                var value = device.Values.FirstOrDefault(v => v.SourceSignal == signal);
                if (value == null)
                {
                    value = new SignalValue(signal);
                    device.Values.Add(value);
                }
                value.Value = (device.Template.ZeroUndefined && raw == 0) ? double.NaN : raw * Math.Round(signal.A, 6) + signal.B;
                value.Time = time;
                value.State = GetState(signal, value.Value);
            }
        }

        private static bool TryGetRaw(BleSignalSet set, Signal signal, out double raw)
        {
            raw = 0;
            var low = set.Signals.FirstOrDefault(s => s.Address == signal.Address);
            if (low == null)
                return false;
            if (signal.DataType == SignalDataType.UInt16)
            {
                raw = low.Value;
                return true;
            }
            if (signal.DataType == SignalDataType.Int16)
            {
                raw = (short)low.Value;
                return true;
            }
            var high = set.Signals.FirstOrDefault(s => s.Address == signal.Address + 1);
            if (high == null)
                return false;
            uint bits = (uint)(low.Value | (high.Value << 16));
            switch (signal.DataType)
            {
                case SignalDataType.Int32:
                    raw = (int)bits;
                    break;
                case SignalDataType.Float:
                    raw = BitConverter.Int32BitsToSingle((int)bits);
                    break;
                default:
                    raw = bits;
                    break;
            }
            return true;
        }

        /// <summary>
        /// The highest enabled threshold reached gives the state; Ok when none is reached,
        /// Undefined without a value or without enabled thresholds.
        /// </summary>
        public static ThresholdState GetState(Signal signal, double value)
        {
            var enabled = signal.Thresholds.Where(t => t.IsEnabled).ToList();
            if (double.IsNaN(value) || enabled.Count == 0)
                return ThresholdState.Undefined;
            var state = ThresholdState.Ok;
            foreach (var threshold in enabled)
            {
                bool reached = signal.IsThresholdsInverted ? value <= threshold.Value : value >= threshold.Value;
                if (reached && threshold.State > state)
                    state = threshold.State;
            }
            return state;
        }
    }
}
