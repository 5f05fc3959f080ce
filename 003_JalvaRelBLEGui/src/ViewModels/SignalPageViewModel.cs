/*
 * View model for one device's detail page, listing its visible signal values. CheckSignals adds
 * each visible value whose address is not yet listed and gives it a unit icon and a state image
 * through SetValueImage, so calling it again picks up newly arrived signals without duplicates.
 * Three panel flags (update, settings, data) feed the derived ButtonsVisible, and every flag
 * setter raises its change.
 */
using JalvaRel.BLE.Mapping;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalvaRel.BLE.Gui.ViewModels
{
    public class SignalPageViewModel : BaseViewModel
    {
        public Plugin.Firmware.OperationToken Token { get; } = new Plugin.Firmware.OperationToken();

        public ObservableCollection<SignalValue> Values { get; } = new ObservableCollection<SignalValue>();

        readonly BleDevice _selectedDevice;

        public BleDevice SelectedDevice => _selectedDevice;

        public SignalPageViewModel(BleDevice device)
        {
            _selectedDevice = device;
            // The list is filled as soon as the page model is created.
            CheckSignals();
        }

        public void CheckSignals()
        {
           
            foreach (var v in SelectedDevice.Values)
            {
                // Duplicates are detected by address, not by reference, so a value already listed
                // is neither replaced nor refreshed here.
                if (v.SourceSignal.IsVisible && !Values.Any(i => i.SourceSignal.Address == v.SourceSignal.Address))
                {
                    SetValueImage(v);
                    Values.Add(v);
                }
            }
        }

        #region Отображение блоков

        bool _updateVisible;

        /// <summary>
        /// Отображения области обновления
        /// </summary>
        public bool UpdateVisible
        {
            get => _updateVisible;
            set
            {
                _updateVisible = value;
                OnPropertyChanged(nameof(UpdateVisible));
                // ButtonsVisible is computed, so each panel flag must raise its change for bound
                // views to update.
                OnPropertyChanged(nameof(ButtonsVisible));
            }
        }


        bool _settingsVisible;
        public bool SettingsVisible
        {
            get => _settingsVisible;
            set
            {
                _settingsVisible = value;
                OnPropertyChanged(nameof(SettingsVisible));
                OnPropertyChanged(nameof(ButtonsVisible));
            }
        }

        bool _dataVisible;
        public bool DataVisible
        {
            get => _dataVisible;
            set
            {
                _dataVisible = value;
                OnPropertyChanged(nameof(DataVisible));
                OnPropertyChanged(nameof(ButtonsVisible));
            }
        }

        /// <summary>
        /// True when at least one of the three panels is shown.
        /// </summary>
        public bool ButtonsVisible => DataVisible || UpdateVisible || SettingsVisible;

        #endregion


        bool _nameVisible = true;
        public bool NameVisible
        {
            get => _nameVisible;
            set
            {
                _nameVisible = value;
                OnPropertyChanged(nameof(NameVisible));
            }
        }

        /// <summary>
        /// Known unit keys map to "&lt;key&gt;.png". Any other key, null included, falls to
        /// "signal.png". For example, "amp" gives "amp.png" and "volt" gives "signal.png".
        /// </summary>
        public static void SetValueImage(SignalValue v)
        {

            switch (v.SourceSignal.UnitImage)
            {
                case "tem":
                    v.UnitImage = "tem.png";
                    break;
                case "hum":
                    v.UnitImage = "hum.png";
                    break;
                case "vbr":
                    v.UnitImage = "vbr.png";
                    break;
                case "pd":
                    v.UnitImage = "pd.png";
                    break;
                case "alm":
                    v.UnitImage = "alm.png";
                    break;
                case "bat":
                    v.UnitImage = "bat.png";
                    break;
                case "sin":
                    v.UnitImage = "sin.png";
                    break;
                case "amp":
                    v.UnitImage = "amp.png";
                    break;
                default:
                    v.UnitImage = "signal.png";
                    break;
            }
            // The state image is set together with the icon, so a value added to the list already
            // shows its current state.
            v.Tag = Utils.GetStateImage(v.State, false);
        }

    }
}
