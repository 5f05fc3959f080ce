/*
 * Details plugin for the CBM device type: only the settings page is offered, as a VS3Page built
 * with false, and requesting the data page throws NotSupportedException.
 */
using System;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    public class CBMDetailsPlugin : IDetails
    {
        public string DeviceType => KEY;
        public const string KEY = "CBM";

        public bool SettingsVisible => true;
        public bool DataVisible => false;
        public bool NameVisible => false;
        public Page GetDataPage(BleDevice device)
        {
            throw new NotSupportedException();
        }

        public Page GetSettingsPage(BleDevice device)
        {
            return new VS3Page(device, false);
        }
    }
}
