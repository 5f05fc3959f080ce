using System;
using System.Linq;
using JalvaRel.BLE.Mapping;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui.ViewModels
{
    /// <summary>
    /// The ViBlock's live readings from its advertisements: the velocity of each axis (addresses 5
    /// to 7 by vpo slot, as calibration reads them), its state (0) and temperature (1). The frame
    /// border flashes when new values arrive.
    /// </summary>
    public class ViBlockReadingsModel : BaseViewModel
    {
        public const int StateAddress = 0;
        public const int TemperatureAddress = 1;
        public const int VelocityAddress = 5;

        private Color _borderBrush = Color.Gray;
        private bool _slowModeEnabled;

        public ViBlockReadingsModel(ViBlockPageViewModel parent)
        {
            Parent = parent;
        }

        public ViBlockPageViewModel Parent { get; }

        public double Warning { get; set; } = double.NaN;

        public double Alarm { get; set; } = double.NaN;

        public bool SlowModeEnabled
        {
            get => _slowModeEnabled;
            set
            {
                _slowModeEnabled = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Band));
            }
        }

        public string Band => Translate.Get(SlowModeEnabled ? "VB_MEASURE_SLOW" : "VB_MEASURE_FAST");

        public Color BorderBrush
        {
            get => _borderBrush;
            set
            {
                _borderBrush = value;
                OnPropertyChanged();
            }
        }

        public void ResetBorderColor()
        {
            if (BorderBrush != Color.Gray)
                BorderBrush = Color.Gray;
        }

        public string VT { get; private set; }
        public string PT { get; private set; }
        public string OT { get; private set; }
        public string SV { get; private set; }
        public string SP { get; private set; }
        public string SO { get; private set; }
        public string TT { get; private set; }
        public string BT { get; private set; }
        public string Status { get; private set; }

        /// <summary>
        /// Reads the device's values again; fromDevice marks them as just received.
        /// </summary>
        public void Refresh(bool fromDevice)
        {
            var device = Parent.Device;
            VT = Velocity(0, out var sv);
            PT = Velocity(1, out var sp);
            OT = Velocity(2, out var so);
            SV = sv;
            SP = sp;
            SO = so;
            TT = Format(GetValue(TemperatureAddress), "0.0", "°C");
            BT = Parent.Device.Values.FirstOrDefault(i => i.SourceSignal.Address == StateAddress)?.DisplayValue ?? "~";
            Status = device.Updated == default ? string.Empty : Translate.Get("Refreshed") + " " + device.Updated.ToLongTimeString();
            foreach (var name in new[] { nameof(VT), nameof(PT), nameof(OT), nameof(SV), nameof(SP), nameof(SO), nameof(TT), nameof(BT), nameof(Status) })
                OnPropertyChanged(name);
            if (fromDevice)
                BorderBrush = Color.Green;
        }

        private string Velocity(int slot, out string state)
        {
            var v = GetValue(VelocityAddress + slot);
            state = Utils.GetStateImage(GetState(v), false);
            return ChannelInfo.GetPosition((ChannelPosition)(slot + 1)) + ": " + Format(v, "0.00", Translate.Get("MMpS"));
        }

        private ThresholdState GetState(double v)
        {
            if (double.IsNaN(v))
                return ThresholdState.Undefined;
            if (!double.IsNaN(Alarm) && v >= Alarm)
                return ThresholdState.Alarm;
            if (!double.IsNaN(Warning) && v >= Warning)
                return ThresholdState.Warning;
            return ThresholdState.Ok;
        }

        private static string Format(double v, string format, string units) => double.IsNaN(v) ? "~" : v.ToString(format) + " " + units;

        private double GetValue(int address)
        {
            var val = Parent.Device.Values.FirstOrDefault(i => i.SourceSignal.Address == address);
            return val != null ? val.Value : double.NaN;
        }
    }
}
