/*
 * Models one discovered BLE device as a bindable object whose setters raise PropertyChanged both
 * for themselves and for the display properties derived from them, so that bound views refresh.
 * Every Rssi write feeds a rolling average. Together with the creation time, that average drives
 * CompareTo, and the static ByRssi switch picks which of the two is used. UpdateValues passes the
 * device, its SignalSet and the Updated timestamp to SignalValueProcessor.SetValues. Invalidate
 * re-raises notifications for computed and plain auto-properties that never notify on their own.
 * XmlIgnore keeps runtime-only state out of XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using JalvaRel.BLE.Mapping;
using PDUnit.Communication;
using JalvaRel.Data;

namespace JalvaRel.BLE
{
    public class BleDevice : System.ComponentModel.INotifyPropertyChanged, IDevice, IComparable
    {
        /// <summary>
        /// Text that DisplayDesc falls back to when no internal name, Name or Template is
        /// available.
        /// </summary>
        public static string SENSOR_UNDEFINED = "N/A";

        private string _internalName;
        private string _comment;
        private string _displayText;
        private bool _displayVisible;
        private bool _addressResolved;
        private byte? _modbus;
        private object _tag;
        private int _rssi;
        private bool _isDemo = false;

        public BleAddress Address { get; set; }
        [XmlIgnore]
        public bool IsPending { get; set; }
        [XmlIgnore]
        public object AdvertisingInfo { get; set; }
        [XmlIgnore]
        public string CustomDescription { get; set; }
        public SignalGroup Template { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Returns the backing list itself rather than a copy, so callers see and change the same
        /// instance.
        /// </summary>
        public List<SignalValue> Values => _values;
        /// <summary>
        /// Static, so one setting governs the ordering of every BleDevice.
        /// </summary>
        public static bool ByRssi { get; set; } = false;
        public bool IsEncrypted => Template != null && Template.IsEncrypted;

        public string DisplayName
        {
            get
            {
                // For example, Modbus 5 gives the address followed by "(Modbus: 5)".
                if (Modbus.HasValue)
                    return $"{Address.Address} (Modbus: {Modbus})";
                return Address.Address;
            }
        }

        public string InternalName
        {
            get => _internalName;
            set
            {
                if (_internalName == value) return;

                _internalName = value;
                // DisplayDesc reads _internalName, so it is announced as well.
                OnPropertyChanged(nameof(DisplayDesc));
                OnPropertyChanged(nameof(InternalName));
            }
        }

        public string Comment
        {
            get => _comment;
            set
            {
                _comment = value;
                OnPropertyChanged(nameof(Comment));
            }
        }

        public string DisplayDesc
        {
            get
            {
                // Precedence: internal name with template, then Name with or without template,
                // then template name alone. An internal name without a Template is skipped and
                // falls through to Name.
                if (!string.IsNullOrEmpty(_internalName) && Template != null)
                {
                    return $"{_internalName} ({Template.Name})";
                }
                if (!string.IsNullOrEmpty(Name))
                {
                    if (Template != null)
                        return $"{Name} ({Template.Name})";
                    return Name;
                }
                if (Template != null)
                    return Template.Name;

                return SENSOR_UNDEFINED;
            }
        }

        public string DisplayText
        {
            get => _displayText;
            set
            {
                if (_displayText == value) return;

                _displayText = value;
                OnPropertyChanged(nameof(DisplayText));
                // DisplayVisible has a private setter and changes only here, tracking whether the
                // text is null or empty.
                DisplayVisible = !string.IsNullOrEmpty(_displayText);
            }
        }

        public bool DisplayVisible
        {
            get => _displayVisible;
            private set
            {
                if (_displayVisible == value) return;

                _displayVisible = value;
                OnPropertyChanged(nameof(DisplayVisible));
            }
        }

        public bool AddressResolved
        {
            get => _addressResolved;
            set
            {
                if (value == _addressResolved) return;

                _addressResolved = value;
                OnPropertyChanged(nameof(AddressResolved));
                // AddressNotResolved is computed and has no setter of its own, so its change is
                // raised here.
                OnPropertyChanged(nameof(AddressNotResolved));
            }
        }
        public bool AddressNotResolved => !AddressResolved;

        public byte? Modbus
        {
            get => _modbus;
            set
            {
                if (_modbus == value) return;

                _modbus = value;
                OnPropertyChanged(nameof(Modbus));
                // DisplayName embeds the Modbus value, so it is refreshed too.
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public bool IsVisible { get; set; }

        public BleSignalSet SignalSet { get; set; }

        public DateTime Updated { get; set; }

        /// <summary>
        /// Raises no notification itself; Invalidate announces it.
        /// </summary>
        public string UpdatedString => $"{Updated.ToString()} (RSSI={Rssi} dBm)";

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private readonly List<SignalValue> _values = new List<SignalValue>();

        private double _opacity = 1.0d;

        public double Opacity
        {
            get => _opacity;
            set
            {
                if (_opacity == value) return;

                _opacity = value;
                OnPropertyChanged(nameof(Opacity));
            }
        }

        public void SetOpacity(DateTime time)
        {
            // The caller supplies the reference time. For example, Updated at 12:00:00 and time at
            // 12:00:11 gives 11 seconds, so the opacity is dimmed to 0.6. At exactly 10 seconds it
            // stays 1.0.
            if ((time - this.Updated).TotalSeconds > 10.0d)
            {
                this.Opacity = 0.6d;
            }
            else
            {
                this.Opacity = 1.0d;
            }
        }

        public void UpdateValues()
        {
            // Without both SignalSet and Template the call does nothing.
            if (this.SignalSet != null && this.Template != null)
                SignalValueProcessor.SetValues(this, this.SignalSet, Updated);
        }

        public object Tag
        {
            get => _tag;
            set
            {
                if (_tag == value) return;

                _tag = value;
                OnPropertyChanged(nameof(Tag));
            }
        }

        public int Rssi
        {
            get => _rssi;
            set
            {
                // Raises no PropertyChanged. Every assignment adds a sample to the average, even
                // when the value repeats.
                _rssi = value;
                RssiAverage.AddOne(value);
            }
        }

        [XmlIgnore]
        public DateTime Created { get; } = DateTime.Now;
        [XmlIgnore]
        public RollingAverage RssiAverage { get; } = new RollingAverage(10, -70);

        public string Type => Template?.TemplateKey;

        public string Title => Template.Name;

        public string Description
        {
            get
            {
                // A non-empty CustomDescription overrides everything. A "PDU" type shows only the
                // RSSI, and any other type shows the colon-separated address plus the RSSI.
                if (!string.IsNullOrEmpty(CustomDescription))
                    return CustomDescription;
                if (Type == "PDU")
                {
                    return $"RSSI = {Rssi} dBm";
                }
                return $"{Address.ToString(":")} (RSSI={Rssi.ToString()} dBm)";
            }
        }

        public string UniqueId { get; set; }

        public bool IsDemo
        {
            get => _isDemo;
            set
            {
                _isDemo = value;
                OnPropertyChanged(nameof(IsDemo));
            }
        }

        public string Version { get; set; }

        public bool ShowBleInfo { get; set; } = true;

        public int Battery { get; set; } = 100;

        [XmlIgnore]
        public DeviceSensor Sensor { get; set; }

        public int SoftVersion { get; set; }

        public void Invalidate()
        {
            // These properties are either computed or plain auto-properties that never notify, so
            // views see their new values only when this is called.
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(DisplayDesc));
            OnPropertyChanged(nameof(DisplayName));
            OnPropertyChanged(nameof(UpdatedString));

            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(Version));
            OnPropertyChanged(nameof(UniqueId));
            OnPropertyChanged(nameof(Battery));
        }

        public override string ToString()
        {
            return DisplayDesc;
        }

        public int CompareTo(object obj)
        {
            if (obj is BleDevice bleDevice)
            {
                if (ByRssi)
                {
                    // Negated so that a stronger signal sorts first. For example, averages of -50
                    // and -80 compare as 1, and the negation gives -1, which puts the -50 device
                    // ahead.
                    return RssiAverage.Value.CompareTo(bleDevice.RssiAverage.Value) * (-1);
                }
                else
                {
                    // Without ByRssi, devices keep their discovery order, with the earliest
                    // Created first.
                    return this.Created.CompareTo(bleDevice.Created);
                }
            }
            else
            {
                // Any object that is not a BleDevice ranks after this device.
                return -1;
            }
        }
    }
}
