/*
 * Base IDetails descriptor for devices that offer only a settings screen: settings are visible,
 * data and name are hidden, GetDataPage throws NotSupportedException, and GetSettingsPage builds a
 * UniversalSettingsPage for the given device.
 */
using JalvaRel.Vibration.Client;
using System;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public abstract class UniversaDetails : IDetails
    {
        public abstract string DeviceType { get; }
        public bool SettingsVisible => true;

        public bool DataVisible => false;

        public bool NameVisible => false;

        public Page GetDataPage(BleDevice device)
        {
            throw new NotSupportedException();
        }

        public virtual Page GetSettingsPage(BleDevice device)
        {
            return new UniversalSettingsPage(device);
        }
    }
}
