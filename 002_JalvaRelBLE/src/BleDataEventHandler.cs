/*
 * Declares delegate signatures for BLE data arrival and device value-change notifications.
 */
namespace JalvaRel.BLE {
    public delegate void BleDataEventHandler(object sender, BleDataEventArgs e);
    public delegate void BleDeviceValuesChangedEventHandler(object sender, BleDeviceValuesChangedEventArgs e);
}
