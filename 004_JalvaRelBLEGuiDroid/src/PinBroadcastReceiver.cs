/*
 * Answers Android Bluetooth pairing requests with the PIN held in PinCodeService, but only while a
 * PIN is pending and only for the device whose address matches PendingDevice.
 */
using System;
using System.Text;
using Android.App;
using Android.Bluetooth;
using Android.Content;

namespace JalvaRel.BLE.Gui.Droid
{
  [BroadcastReceiver(Enabled = true)]
  [IntentFilter(new[] {BluetoothDevice.ActionPairingRequest})]
  public class PinBroadcastReceiver : BroadcastReceiver
  {
    public override void OnReceive (Context context, Intent intent)
    {
      if ( String.IsNullOrEmpty(PinCodeService.PendingPin) )
        return;
      if ( intent.Action == BluetoothDevice.ActionPairingRequest ) {
        try {
          var device = intent.GetParcelableExtra(BluetoothDevice.ExtraDevice) as BluetoothDevice;
          if (device.Address!=PinCodeService.PendingDevice)
            return;
          // Sent as UTF-8 bytes; errors, such as a missing device extra, are swallowed and the
          // request is left to the system.
          device.SetPin(Encoding.UTF8.GetBytes(PinCodeService.PendingPin));
        }
        catch{}

      }
    }
  }
}
