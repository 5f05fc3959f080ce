using System.Collections.Generic;
using System.Linq;
using JalvaRel.Wdm.Plugins;
using netExtensionLib.Dataset;

namespace JalvaRel.Wdm.DataModel
{
    /// <summary>
    /// A host device (hub) of a type described in host-device-info.xml, with its settings dataset
    /// and the slave sensors that dataset holds.
    /// </summary>
    public class HostDeviceBase : BaseModel
    {
        private MultipurposeDataset _currentSettings;
        private bool _hasSettingsChanges;

        public string Type { get; set; }

        /// <summary>
        /// Setting a dataset reads the slaves from it through the type's description; without one
        /// the list is empty.
        /// </summary>
        public MultipurposeDataset CurrentSettings
        {
            get => _currentSettings;
            set
            {
                _currentSettings = value;
                Slaves.Clear();
                if (value != null && this.GetTemplate(out HostDeviceInfo info))
                    Slaves.AddRange(info.GetSlaves(this, value));
                ValidateSlaveAddresses(false);
                HasSettingsChanges = false;
                OnPropertyChanged(nameof(CurrentSettings));
                OnPropertyChanged(nameof(Slaves));
            }
        }

        public List<SlaveDevice> Slaves { get; } = new List<SlaveDevice>();

        public bool HasSettingsChanges
        {
            get => _hasSettingsChanges;
            set
            {
                if (_hasSettingsChanges == value)
                    return;
                _hasSettingsChanges = value;
                OnPropertyChanged(nameof(HasSettingsChanges));
            }
        }

        public bool HasSelectedSlaves => Slaves.Any(s => s.IsChecked);

        public void UpdateSlavesSelected()
        {
            OnPropertyChanged(nameof(HasSelectedSlaves));
        }

        /// <summary>
        /// Marks slaves whose register maps (start address to start + 99) overlap another's; with
        /// throwIfInvalid an overlap throws. Returns true when none overlap.
        /// </summary>
        public bool ValidateSlaveAddresses(bool throwIfInvalid)
        {
            bool valid = true;
            foreach (var slave in Slaves)
            {
                slave.IsInvalidSettings = Slaves.Any(o => o != slave
                    && o.StartAddressModbus <= slave.StartAddressModbus + 99
                    && slave.StartAddressModbus <= o.StartAddressModbus + 99);
                valid &= !slave.IsInvalidSettings;
            }
            if (!valid && throwIfInvalid)
                throw new System.InvalidOperationException("Modbus address ranges of slaves overlap");
            return valid;
        }
    }
}
