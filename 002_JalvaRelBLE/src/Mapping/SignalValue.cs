using System;
using System.ComponentModel;
using JalvaRel.Data;

namespace JalvaRel.BLE.Mapping
{
    /// <summary>
    /// The current value of one template signal of a device, with its threshold state.
    /// </summary>
    public class SignalValue : INotifyPropertyChanged, ISignalValue
    {
        public SignalValue(Signal sourceSignal)
        {
            SourceSignal = sourceSignal;
        }

        public Signal SourceSignal { get; }

        public double Value { get; set; } = double.NaN;

        public DateTime Time { get; set; }

        public ThresholdState State { get; set; } = ThresholdState.Undefined;

        int ISignalValue.State => (int)State;

        /// <summary>
        /// Enum text when the signal has an enum, else the value through ValueFormat, followed by
        /// the units.
        /// </summary>
        public string DisplayValue
        {
            get
            {
                if (double.IsNaN(Value))
                    return BleDevice.SENSOR_UNDEFINED;
                if (SourceSignal.Enum.Count > 0)
                    return SourceSignal.GetEnum(Value);
                var text = string.IsNullOrEmpty(SourceSignal.ValueFormat) ? Value.ToString() : string.Format(SourceSignal.ValueFormat, Value);
                if (string.IsNullOrEmpty(SourceSignal.Units))
                    return text;
                return text + " " + SourceSignal.Units;
            }
        }

        public string UnitImage { get; set; }

        public object Tag { get; set; }

        /// <summary>
        /// Id of the signal in the archive database, once stored.
        /// </summary>
        public int? ExternalID { get; set; }

        /// <summary>
        /// Last value written to the archive.
        /// </summary>
        public float ValuePrevious { get; set; } = float.NaN;

        public event PropertyChangedEventHandler PropertyChanged;

        public void Invalidate()
        {
            OnPropertyChanged(nameof(Value));
            OnPropertyChanged(nameof(DisplayValue));
            OnPropertyChanged(nameof(State));
            OnPropertyChanged(nameof(UnitImage));
            OnPropertyChanged(nameof(Tag));
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return $"{SourceSignal.Title}: {DisplayValue}";
        }
    }
}
