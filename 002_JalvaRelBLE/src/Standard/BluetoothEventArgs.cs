/*
 * Delegates for Bluetooth read and error events, passing a state object as sender.
 */
namespace JalvaRel.BLE.Standard {
    public delegate void BluetoothReadEventHandler(object state, BluetoothReadEventArgs e);
    public delegate void BluetoothErrorEventHandler(object state, BluetoothErrorEventArgs e);
}
