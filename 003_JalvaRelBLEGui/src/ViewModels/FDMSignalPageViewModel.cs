/*
 * View model for one device's page that turns its signal values into a serial number, a current
 * reading, a version string and a list of alarm values. SyncNewValues is the entry point for
 * incoming data. A payload whose first byte is zero stamps the refresh time into Title and runs
 * UpdateDeviceValues. Other payloads can only rename the device. UpdateDeviceValues walks the
 * values by address, and it fills Alarms only on its first pass, while the list is still empty.
 */
using JalvaRel.BLE.Mapping;
using netExtensionLib.Collections;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalvaRel.BLE.Gui.ViewModels
{
    public class FDMSignalPageViewModel : BaseViewModel
    {
        public FDMSignalPageViewModel(BleDevice device)
        {
            Device = device;
        }

        public BleDevice Device { get; }
        bool _updateVisible;


        public bool UpdateVisible
        {
            get => _updateVisible;
            set
            {
                _updateVisible = value;
                OnPropertyChanged(nameof(UpdateVisible));
            }
        }


        public ObservableCollection<SignalValue> Alarms { get; } = new ObservableCollection<SignalValue>();


        string _current;

        public string Current
        {
            get => _current;
            set
            {
                _current = value;
                OnPropertyChanged(nameof(Current));
            }
        }


        /// <summary>
        /// Update all device values
        /// </summary>
        public void UpdateDeviceValues()
        {
            Device.Invalidate();

            // Alarms is filled only on a call that finds it empty, so repeated refreshes never add
            // the same alarm values twice.
            var needaccept = Alarms.Count == 0;

            var versions = new System.Collections.Generic.List<double>();

            // Sorting by address makes the version parts come out in a fixed order: first the
            // value at address 0, then the byte taken from address 7. For example, values 3 and
            // 0x0205 give "3/2".
            foreach (var item in Device.Values.OrderBy(i => i.SourceSignal.Address))
            { 
                switch (item.SourceSignal.Address)
                { 
                    case 0:
                        versions.Add(item.Value);
                        break;
                    case 7:
                        // The double is cast to a 16-bit value first. GetBytes follows machine
                        // byte order, so on a little-endian machine b[1] is the upper byte: 0x0205
                        // yields 2.
                        var b = BitConverter.GetBytes((UInt16)item.Value);
                        versions.Add(b[1]);
                        break;
                    case 1:
                        // Pads to five digits, so 42 becomes "00042".
                        Serial = ((int)item.Value).ToString("D5");
                        break;
                    case 2:
                        // Rounds to one decimal and appends the signal's units. For example, 12.34
                        // with units "A" shows "12.3 A".
                        Current = string.Format("{0} {1}", Math.Round(item.Value, 1), item.SourceSignal.Units);
                        break;
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        if (needaccept)
                            Alarms.Add(item);
                        break;
                }
                // Every value, including those not handled by the switch, gets its state image
                // refreshed and is invalidated on each pass.
                item.Tag = Utils.GetStateImage(item.State, false);
                item.Invalidate();

            }
            // Handed on to the device first: a change of Version starts the firmware check, which
            // reads the device's version.
            var version = string.Join("/", versions);
            Device.Version = version;
            Version = version;

          
        }


        #region Сериувй номер


        string _serial;

        public string Serial
        {
            get => _serial;
            set
            {
                // The equality guard stops repeated refreshes from raising PropertyChanged when
                // the serial has not changed.
                if (_serial == value)
                    return;
                _serial = value;
                OnPropertyChanged(nameof(Serial));
            }
        }

        #endregion

        #region Версия


        string _version;

        public string Version
        {
            get => _version;
            set
            {
                if (_version == value)
                    return;
                _version = value;
                OnPropertyChanged(nameof(Version));
            }
        }

        #endregion

        #region Заголовок


        string _title;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        #endregion

        #region Синхронизация

        /// <summary>
        /// Синхронизация новых данных в виду
        /// </summary>
        /// <param name="e"></param>
        public void SyncNewValues(BleDeviceValuesChangedEventArgs e)
        {
            try
            {
                // An empty payload throws here, and the catch below swallows it, so nothing on the
                // page changes.
                if (e.BleData.Payload[0] == byte.MinValue)
                {
                    Title = Translate.Get("Refreshed") + Device.Updated.ToLongTimeString();
                    UpdateDeviceValues();
                    return;
                }

                var sspl = new byte[10];
                // A payload shorter than 11 bytes makes this copy throw, so the rename step below
                // is skipped for it.
                Buffer.BlockCopy(e.BleData.Payload, 1, sspl, 0, sspl.Length);

                // The name is overwritten only when GetInternalName reports success through its
                // return value.
                if (SignalPages.SignalPageManager.GetInternalName(e.Device, e.BleData, out string newname))
                {
                    e.Device.InternalName = newname;
                }
            }
            catch
            {
            }
        }

        #endregion
    }

}
