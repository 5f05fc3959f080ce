using System;

namespace JalvaRel.BLE
{
    /// <summary>
    /// Bluetooth is unavailable or could not be started.
    /// </summary>
    public class BluetoothExceprion : Exception
    {
    }
}
