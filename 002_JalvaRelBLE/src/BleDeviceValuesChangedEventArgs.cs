using System;

namespace JalvaRel.BLE
{
    /// <summary>
    /// A device whose values were updated, with the advertisement that updated it (null when no
    /// advertisement was involved).
    /// </summary>
    public class BleDeviceValuesChangedEventArgs : EventArgs
    {
        public BleDeviceValuesChangedEventArgs(BleDevice device, BleData bleData)
        {
            Device = device;
            BleData = bleData;
        }

        public BleDevice Device { get; }
        public BleData BleData { get; }
    }
}
