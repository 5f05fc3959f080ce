/*
 * Holds one mapped signal: its address, data type, the A and B values, thresholds, enum labels and
 * display settings. Changes to the title, display flag, visibility and threshold inversion raise
 * PropertyChanged so that bound views can refresh. GetEnum turns a numeric value into text by
 * matching it against the Enum list and falls back to the shared EnumDefault when nothing matches.
 * AddThresholds makes sure the two threshold states exist, which the Warning and Alarm lookups
 * then read. Clone builds a separate copy with new child lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace JalvaRel.BLE.Mapping
{
    public class Signal : INotifyPropertyChanged
    {
        public ushort Address { get; set; }
        public SignalSaveMode SaveMode { get; set; }
        private string _title;
        [XmlAttribute("vmin")]
        public string MinVersion { get; set; }
        [XmlAttribute("sn")]
        public bool IsSerial { get; set; }
        public string Title
        {
            get { return _title; }
            set 
            { 
                // Both names are raised because TrimmedTitle is computed from _title and has no
                // setter that could announce its own change.
                _title = value;
                OnPropertyChanged(nameof(Title));
                OnPropertyChanged(nameof(TrimmedTitle));
            }
        }
        /// <summary>
        /// Text shorter than 15 characters comes back unchanged. Longer text keeps its first 14
        /// characters plus a "." mark, so a 20-character title becomes 15 characters.
        /// </summary>
        private static string TrimEnd(string text)
        {
            if (text.Length < 15)
                return text;
            return text.Substring(0, 14) + ".";
        }
        /// <summary>
        /// XmlIgnore keeps this derived text out of serialized output. It is recomputed from _title
        /// on every get.
        /// </summary>
        [XmlIgnore]
        public string TrimmedTitle
        {
            get { return TrimEnd(_title); }
        }
        private bool _display;
        public bool Display
        {
            get { return _display; }
            set 
            {
                // The early return skips the notification when the value does not change. The
                // IsVisible and IsThresholdsInverted setters notify on every assignment.
                if (_display == value)
                    return;
                _display = value; 
                OnPropertyChanged(nameof(Display));
            }
        }
        public string ValueFormat { get; set; }
        public int Virtual { get; set; }
        public string Units { get; set; }
        public string UnitImage { get; set; }
        /// <summary>
        /// A new signal is UInt16 until DataType is assigned.
        /// </summary>
        private SignalDataType _dataType = SignalDataType.UInt16;
        public const string UNIT_TEM = "tem";
        public const string UNIT_HUM = "hum";
        public const string UNIT_VBR = "vbr";
        public const string UNIT_PD = "pd";
        public const string UNIT_ALM = "alm";
        public const string UNIT_BAT = "bat";
        public const string UNIT_SIN = "sin";
        public const string UNIT_AMP = "amp";
        public SignalDataType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
        private bool _isVisible = true;
        public bool IsVisible
        {
            get { return _isVisible; }
            set 
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }
        public List<CalcIn> CalcIns { get; set; } = new List<CalcIn>();
        /// <summary>
        /// A starts at 1 and B at 0, so a new signal has these values unless they are set.
        /// </summary>
        private float _a = 1;
        public float A
        {
            get { return _a; }
            set { _a = value; }
        }
        public float B { get; set; }
        private List<Threshold> _thresholds = new List<Threshold>();
        public List<Threshold> Thresholds
        {
            get { return _thresholds; }
            set { _thresholds = value; }
        }
        /// <summary>
        /// Tests a single bit. For b = 5 (binary 101), bitNumber 2 gives 4 &amp; 5 = 4, which is
        /// true, and bitNumber 1 gives 0, which is false. C# masks an int shift count to its low 5
        /// bits.
        /// </summary>
        public static bool GetBit(int b, int bitNumber)
        {
            return (b & (1 << bitNumber)) != 0;
        }
        /// <summary>
        /// В режиме enum наносит на значение маску хранящутюся в значении перечисления
        /// </summary>
        public string GetEnum(double value)
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even number
            // (2.5 becomes 2). It throws OverflowException for values outside the int range.
            int intValue = Convert.ToInt32(value);
            List<string> items = new List<string>();
            // Every entry is checked, and each one that matches adds its text. A Bit entry treats
            // Value as a bit index. Any other entry matches an exact Value, or the inclusive range
            // Value..To when To is not int.MinValue; for example Value 3, To 5 matches 4.
            foreach (SignalEnum item in Enum)
            {
                if(item.Bit)
                {
                    if (GetBit(intValue, item.Value))
                        items.Add(item.Text);
                }
                else if (item.Value == intValue || (item.To != int.MinValue && intValue >= item.Value && intValue <= item.To))
                    items.Add(item.Text);
            }
            // EnumDefault is returned when no entry matched. It is static, so every Signal shares
            // the same fallback.
            if (items.Count == 0)
                return EnumDefault;
            // Matched texts are joined in Enum list order, for example "Low; Open".
            return string.Join("; ", items);
        }
        private List<SignalEnum> _enum = new List<SignalEnum>();
        public List<SignalEnum> Enum 
        {
            get { return _enum; }
            set { _enum = value; }
        }
        public string CalcKey { get; set; }
        public ushort? SourceAddress { get; set; }
        public ushort? SubAddress { get; set; }
        public int Roll { get; set; }
        public static string EnumDefault { get; set; } = string.Empty;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        [XmlIgnore]
        public Threshold Warning
        {
            get 
            {
                // Returns the first Warning-state threshold, or null if there is none. Any later
                // duplicates are ignored.
                return _thresholds.FirstOrDefault(t => t.State == ThresholdState.Warning);
            }
        }
        [XmlIgnore]
        public Threshold Alarm
        {
            get
            {
                return _thresholds.FirstOrDefault(t => t.State == ThresholdState.Alarm);
            }
        }
        private bool _isThresholdsInverted;
        public bool IsThresholdsInverted
        {
            get { return _isThresholdsInverted; }
            set 
            { 
                _isThresholdsInverted = value; 
                OnPropertyChanged(nameof(IsThresholdsInverted));
            }
        }
        /// <summary>
        /// Adds a disabled threshold with value 0 for each of the states numbered 1 and 2 that is
        /// not already in the list. Calling it again adds nothing.
        /// </summary>
        public void AddThresholds()
        {
            for (int i = 1; i <= 2; i++)
            {
                var s = (ThresholdState)i;
                if (_thresholds.FirstOrDefault(t => t.State == s) == null)
                    _thresholds.Add(new Threshold
                    {
                        IsEnabled = false, 
                        State = (ThresholdState)i,
                        Value = 0
                    });
            }
        }
        /// <summary>
        /// Возвращает копию любого типа сигнала
        /// </summary>
        public Signal Clone()
        {
            // The initializer goes through the setters, so the notifying ones fire on the new
            // object, which has no subscribers yet. Handlers attached to this instance are not
            // carried over.
            var result = new Signal
            {
                SaveMode = SaveMode,
                Display = Display,
                IsVisible = IsVisible,
                A = A,
                B = B,
                Address = Address,
                DataType = DataType,
                Title = Title,
                UnitImage = UnitImage,
                Units = Units,
                Virtual = Virtual,
                CalcKey = CalcKey,
                SourceAddress = SourceAddress,
                SubAddress = SubAddress,
                ValueFormat = ValueFormat,
                IsThresholdsInverted = IsThresholdsInverted,
                MinVersion = MinVersion,
                IsSerial = IsSerial,
                Roll = Roll
            };
            // The child lists are filled with each item's Clone() result, so the copy never shares
            // list instances with the original.
            foreach (var item in CalcIns)
                result.CalcIns.Add(item.Clone());
            foreach (var item in _thresholds)
                result.Thresholds.Add(item.Clone());
            foreach (var item in _enum)
                result.Enum.Add(item.Clone());
            return result;
        }
        /// <summary>
        /// Returns Title, which is null until a title is set.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }
}
