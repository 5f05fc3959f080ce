/*
 * Broadcast receiver that acts only on the USB permission action string also used by
 * FileSystemHelper.GetUsb. For that action it reads the device and the granted flag from the
 * intent extras, under a lock on this receiver instance.
 */
using Android.Content;
using Xamarin.Forms;
using Android.Hardware.Usb;
using Android.Content.Res;
using System;
using Android.OS.Storage;
using Android.OS;
using Android.App;
using PDUnit.Droid;

namespace PDUnit.Droid
{
    [BroadcastReceiver]
    public class UsbReciever : BroadcastReceiver
    {
        const string ACTION_USB_PERMISSION = "com.glb.smartpd.USB_PERMISSION";

        public override void OnReceive(Context context, Intent intent)
        {            
            String action = intent.Action;
            if (ACTION_USB_PERMISSION.Equals(action))
            {
                lock (this)
                {
                    UsbDevice usbDevice = (UsbDevice)intent.GetParcelableExtra(UsbManager.ExtraDevice);
                    // The flag defaults to false when the extra is absent.
                    if (intent.GetBooleanExtra(UsbManager.ExtraPermissionGranted, false))
                    {
                    }
                }
            }
        }
    }
}
