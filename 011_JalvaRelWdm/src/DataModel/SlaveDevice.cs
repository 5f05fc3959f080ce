/*
 * Models one slave device attached to a host device, with bindable properties for its identity,
 * Modbus placement, encryption state and radio state, plus the six-byte SlaveDeviceAddress it
 * owns. Most setters go through an overridden OnPropertyChanged that also flags the Parent host as
 * having unsaved settings. CurrentValue, CurrentState and IsChecked instead use
 * OnPropertyChangedBase, which notifies without setting that flag. Edits inside the owned address
 * reach the same flag through a PropertyChanged subscription, which the Address setter moves from
 * the old object to the new one. Status is derived from IsNew, IsPending and EncryptionStatus, and
 * Opacity, DisplayName and DisplayType are computed from the status and from the Parent's plugin.
 */
using JalvaRel.BLE;
using JalvaRel.BLE.Mapping;
using JalvaRel.Wdm.Plugins;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;

namespace JalvaRel.Wdm.DataModel
{
    public class SlaveDevice : BaseModel, IDeviceBase
    {
        private int _currentState = -1;
        private byte? _singleValueAddress;
        private ushort? _singleValue;
        /// <summary>
        /// Read back through StartAddressModbusOne as 10001.
        /// </summary>
        private ushort _startAddressModbus = 10000;
        private byte _group;
        private ushort? _adInterval;
        private string _currentValue;
        private bool _isChecked;
        private string _type;
        private ushort _channel;
        private string _name;
        private uint _serial;
        private bool _isPending;
        private bool _isDecoded;
        private bool _isNew;
        private bool _isInvalidSettings;
        /// <summary>
        /// A new device counts as Unencrypted, which Status maps to Ok unless IsNew or IsPending is
        /// set.
        /// </summary>
        private SlaveDeviceEncryptionState _encryptionStatus = SlaveDeviceEncryptionState.Unencrypted;
        private SlaveDeviceAddress _address = new SlaveDeviceAddress(new byte[6]);
        private double? _rssi;
        private byte[] _aesKey = new byte[16];

        public SlaveDevice()
        {
            // Hooks the field-initialised address so edits to it also flag the parent. The handler
            // checks Parent when the event fires, so a null Parent here does no harm.
            Address.PropertyChanged += Address_PropertyChanged;
        }

        /// <summary>
        /// Address of the signal whose raw value SingleValue holds; UpdateSingleValueText needs
        /// both of them set.
        /// </summary>
        [XmlIgnore]
        public byte? SingleValueAddress
        {
            get
            {
                return _singleValueAddress;
            }
            set
            {
                _singleValueAddress = value;
                OnPropertyChanged(nameof(SingleValueAddress));
            }
        }

        [XmlIgnore]
        public ushort? SingleValue
        {
            get
            {
                return _singleValue;
            }
            set
            {
                _singleValue = value;
                OnPropertyChanged(nameof(SingleValue));
            }
        }

        [XmlIgnore]
        public string SingleValueText { get; set; }

        /// <summary>
        /// Turns the raw SingleValue into display text by running it through the same path as live
        /// data. A throwaway BleDevice built from the template found for Type receives a one-signal
        /// set, and SignalValueProcessor applies it. The processed value whose source signal has
        /// SingleValueAddress then supplies DisplayValue.
        /// </summary>
        public void UpdateSingleValueText()
        {
            try
            {
                // Cleared first, so it stays null when the address, value, template or matching
                // signal is missing, or when an exception is swallowed below. A notification is
                // raised only on success.
                SingleValueText = null;
                if (SingleValueAddress.HasValue)
                {
                    if (SingleValue.HasValue)
                    {
                        if (TemplateHelper.ByType(Type, out var template))
                        {
                            var tmpDevice = new BleDevice() { Template = template };
                            var tmpUpadte = new BleSignalSet();

                            tmpUpadte.Signals.Add(new BleSignal() { Address = SingleValueAddress.Value, Value = SingleValue.Value });

                            SignalValueProcessor.SetValues(tmpDevice, tmpUpadte, DateTime.Now);

                            var signalValue = tmpDevice.Values.FirstOrDefault(v => v.SourceSignal != null && v.SourceSignal.Address == SingleValueAddress.Value);

                            if (signalValue == null)
                                return;

                            SingleValueText = signalValue.DisplayValue;
                            OnPropertyChanged(nameof(SingleValueText));
                        }
                    }
                }
            }
            catch { }
        }

        [XmlIgnore]
        public byte Group
        {
            get
            {
                return _group;
            }
            set
            {
                _group = value;
                OnPropertyChanged(nameof(Group));
            }
        }

        [XmlIgnore]
        public string CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                _currentValue = value;
                // Uses the base notification, so live readings do not mark the host's settings as
                // changed.
                OnPropertyChangedBase(nameof(CurrentValue));
            }
        }

        [XmlIgnore]
        public int CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                _currentState = value;
                OnPropertyChangedBase(nameof(CurrentState));
            }
        }

        [XmlIgnore]
        public ushort? AdInterval
        {
            get
            {
                return _adInterval;
            }
            set
            {
                _adInterval = value;
                OnPropertyChanged(nameof(AdInterval));
            }
        }

        [XmlIgnore]
        public ushort StartAddressModbus
        {
            get
            {
                return _startAddressModbus;
            }
            set
            {
                // Returning on an equal value avoids rerunning the parent's address validation
                // when nothing changed.
                if (_startAddressModbus == value)
                    return;
                _startAddressModbus = value;
                OnPropertyChanged(nameof(StartAddressModbus));
                // Lets the host recheck slave address ranges after every change; this is skipped
                // while Parent is null.
                Parent?.ValidateSlaveAddresses(false);
            }
        }

        /// <summary>
        /// One-based view: a stored 10000 reads as 10001, and setting 10001 stores 10000. Setting 0
        /// wraps the ushort to 65535 in the default unchecked context.
        /// </summary>
        [XmlIgnore]
        public ushort StartAddressModbusOne
        {
            get
            {
                return (ushort)(StartAddressModbus + 1);
            }
            set
            {
                StartAddressModbus = (ushort)(value - 1);
                OnPropertyChanged(nameof(StartAddressModbusOne));
            }
        }

        [XmlIgnore]
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked == value)
                    return;
                _isChecked = value;
                // Ticking a device does not count as a settings change; afterwards the parent
                // recomputes its selection.
                OnPropertyChangedBase("IsChecked");

                Parent?.UpdateSlavesSelected();
            }
        }

        [XmlIgnore]
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
                OnPropertyChanged(nameof(DisplayType));
            }
        }

        [XmlIgnore]
        public string DisplayType
        {
            get
            {
                // Asks the plugin registered for the parent's Type for a subtype name. With no
                // parent, or no plugin for that Type, the raw Type is shown.
                if (Parent != null && HostDevicePluginManager.Get(Parent.Type, out var model))
                {
                    return model.GetSubtypeName(Type);
                }
                return Type;
            }
        }

        public double Opacity
        {
            get
            {
                // Any status other than Ok, including Added and Discovered, dims the device to
                // half opacity.
                if (Status != SlaveDeviceStatus.Ok)
                    return 0.5;
                else
                    return 1;
            }
        }

        [XmlIgnore]
        public string DisplayName
        {
            get
            {
                // A name of Pump gives "Pump (" followed by DisplayType and ")"; an empty name
                // shows DisplayType alone.
                if (!string.IsNullOrEmpty(Name))
                    return Name + " (" + DisplayType + ")";
                else
                    return DisplayType;
            }
        }

        /// <summary>
        /// Returns false when the key is null or every byte is zero, and true otherwise.
        /// </summary>
        public bool IsKeyValid()
        {
            if (AesKey == null)
                return false;

            return !AesKey.All(i => i == 0);
        }

        /// <summary>
        /// The host that owns this device. It receives settings-change flags, selection updates and
        /// address validation requests, and each of these is skipped while Parent is null.
        /// </summary>
        public HostDeviceBase Parent { get; set; }

        public ushort Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
                OnPropertyChanged(nameof(Channel));
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        [XmlIgnore]
        public bool IsPending
        {
            get
            {
                return _isPending;
            }
            set
            {
                _isPending = value;
                OnPropertyChanged(nameof(IsPending));
                // Status and IsStatic both derive from IsPending, so bindings to them are
                // refreshed as well.
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(IsStatic));
            }
        }

        [XmlIgnore]
        public bool IsStatic => !IsPending;

        [XmlIgnore]
        public SlaveDeviceEncryptionState EncryptionStatus
        {
            get
            {
                return _encryptionStatus;
            }
            set
            {
                _encryptionStatus = value;
                OnPropertyChanged(nameof(EncryptionStatus));
                OnPropertyChanged(nameof(Status));
            }
        }

        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                _isNew = value;
                OnPropertyChanged(nameof(IsNew));
                OnPropertyChanged(nameof(Status));
                OnPropertyChanged(nameof(IsNotNew));
            }
        }

        public bool IsNotNew => !IsNew;

        [XmlIgnore]
        public bool IsInvalidSettings
        {
            get
            {
                return _isInvalidSettings;
            }
            set
            {
                if (_isInvalidSettings == value)
                    return;
                _isInvalidSettings = value;
                OnPropertyChanged(nameof(IsInvalidSettings));
            }
        }

        [XmlIgnore]
        public SlaveDeviceStatus Status
        {
            get
            {
                // Checked in priority order: IsNew gives Added, then IsPending gives Discovered,
                // then EncryptionStatus decides. An Unknown encryption state falls through to
                // Unknown.
                if (IsNew)
                    return SlaveDeviceStatus.Added;

                if (IsPending)
                    return SlaveDeviceStatus.Discovered;

                switch (EncryptionStatus)
                {
                    case SlaveDeviceEncryptionState.Decrypted:
                    case SlaveDeviceEncryptionState.Unencrypted:
                        return SlaveDeviceStatus.Ok;
                    case SlaveDeviceEncryptionState.FaultedToDecrypt:
                        return SlaveDeviceStatus.EncryptionFaulted;
                }
                return SlaveDeviceStatus.Unknown;
            }
        }

        [XmlIgnore]
        public double? Rssi
        {
            get
            {
                return _rssi;
            }

            set
            {
                _rssi = value;
                OnPropertyChanged(nameof(Rssi));
                OnPropertyChanged(nameof(RssiVisible));
            }
        }

        [XmlIgnore]
        public bool RssiVisible => Rssi.HasValue;

        public uint Serial
        {
            get
            {
                return _serial;
            }
            set
            {
                _serial = value;
                OnPropertyChanged(nameof(Serial));
            }
        }

        public SlaveDeviceAddress Address
        {
            get
            {
                return _address;
            }
            set
            {
                // Detaches from the old object first, so its later edits no longer flag this
                // device's parent. Assigning null leaves the device without a subscription.
                if (_address != null)
                {
                    Address.PropertyChanged -= Address_PropertyChanged;
                }
                _address = value;
                OnPropertyChanged(nameof(Address));
                if (_address != null)
                {
                    Address.PropertyChanged += Address_PropertyChanged;
                }
            }
        }

        [XmlIgnore]
        public string Mac => Address.Address;

        private void Address_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Parent != null)
                Parent.HasSettingsChanges = true;
        }

        public byte[] AesKey
        {
            get
            {
                return _aesKey;
            }
            set
            {
                _aesKey = value;
                OnPropertyChanged(nameof(AesKey));
            }
        }

        /// <summary>
        /// Resolved once for the process: code page 1251, or ASCII if that code page cannot be
        /// obtained.
        /// </summary>
        public static Encoding NameEncoding { get; } = GetNameEncoding();

        private static Encoding GetNameEncoding()
        {
            try
            {
                var res = Encoding.GetEncoding(1251);
                if (res == null)
                    res = Encoding.ASCII;
                return res;
            }
            catch
            {
                return Encoding.ASCII;
            }
        }

        /// <summary>
        /// Decodes a fixed-size name buffer, dropping trailing zero padding and then trailing
        /// whitespace; it reverses GetNameBytes.
        /// </summary>
        public static string GetName(byte[] name)
        {
            return NameEncoding.GetString(name).TrimEnd('\0').TrimEnd();
        }

        /// <summary>
        /// Always returns exactly maxNameSize bytes: shorter names are zero-padded and longer ones
        /// are truncated. With size 8, a 4-byte name gives 4 name bytes followed by 4 zeros, and a
        /// null or empty name gives 8 zeros.
        /// </summary>
        public static byte[] GetNameBytes(int maxNameSize, string name)
        {
            byte[] data = new byte[maxNameSize];

            if (!string.IsNullOrEmpty(name))
            {
                var nameBytes = NameEncoding.GetBytes(name);
                System.Buffer.BlockCopy(nameBytes, 0, data, 0, Math.Min(data.Length, nameBytes.Length));
            }

            return data;
        }

        /// <summary>
        /// Raises the notification without touching Parent.HasSettingsChanges, for runtime state
        /// that should not count as an edit.
        /// </summary>
        protected void OnPropertyChangedBase([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Every property routed through here marks the host as having unsaved settings before
            // the notification goes out.
            if (Parent != null)
                Parent.HasSettingsChanges = true;
            base.OnPropertyChanged(propertyName);
        }

        public override string ToString()
        {
            return DisplayType + "; S/N: " + Serial;
        }
    }

    /// <summary>
    /// Holds a six-byte address as raw Data and exposes it as hyphen-separated two-digit uppercase
    /// hex. XML serialization stores the Address string, since Data is marked XmlIgnore.
    /// </summary>
    public class SlaveDeviceAddress : BaseModel
    {
        public SlaveDeviceAddress()
        { }

        public SlaveDeviceAddress(byte[] data)
        {
            Data = data;
        }

        public string ToString(string separator)
        {
            if (Data == null)
                return string.Empty;

            return string.Join(separator, Data.Select(i => i.ToString("X2")));
        }

        public string Address
        {
            get
            {
                return ToString("-");
            }
            set
            {
                // Empty input is ignored, and the text is trimmed and split on hyphens. With
                // exactly six parts, each is parsed as hex and Data is replaced. With any other
                // count, Data is kept but a change is still raised. A part that fails to parse
                // leaves Data unchanged and raises no notification.
                if (string.IsNullOrEmpty(value))
                    return;
                try
                {
                    var parts = value.Trim().Split('-');
                    if (parts.Length == 6)
                    {
                        var bytes = new byte[6];
                        for (int i = 0; i < parts.Length; i++)
                        {
                            bytes[i] = Convert.ToByte(parts[i], 16);
                        }
                        Data = bytes;
                    }
                }
                catch
                {
                    return;
                }
                OnPropertyChanged(nameof(Address));
            }
        }

        /// <summary>
        /// Unlike the Address setter, this takes a caller-chosen separator and does not catch
        /// errors, so a non-hex part throws. A part count other than six returns an address whose
        /// Data is null, which ToString renders as an empty string.
        /// </summary>
        public static SlaveDeviceAddress Parse(string text, char separator)
        {
            var data = new SlaveDeviceAddress();
            var parts = text.Trim().Split(separator);
            if (parts.Length == 6)
            {
                data.Data = new byte[6];
                for (int i = 0; i < parts.Length; i++)
                {
                    data.Data[i] = Convert.ToByte(parts[i], 16);
                }
            }
            return data;
        }

        [XmlIgnore]
        public byte[] Data { get; set; }

        /// <summary>
        /// Byte-by-byte comparison that returns false when either side or its Data is null, so two
        /// addresses with null Data are not equal.
        /// </summary>
        public bool IsEqyals(SlaveDeviceAddress other)
        {
            if (other == null)
                return false;
            if (other.Data == null || Data == null)
                return false;
            return Data.SequenceEqual(other.Data);
        }

        public override string ToString()
        {
            return Address;
        }
    }
}
