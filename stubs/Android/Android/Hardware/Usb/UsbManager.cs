// Stands in for Mono.Android's Android.Hardware.Usb.UsbManager and UsbDevice: the host has no USB devices
// attached to the app, so the device list is empty and no permission is held.
using System.Collections.Generic;
using Android.App;
using Android.Runtime;

namespace Android.Hardware.Usb
{
	[Register ("android/hardware/usb/UsbManager", DoNotGenerateAcw = true)]
	public partial class UsbManager : Java.Lang.Object
	{
		public const string ExtraDevice = "device";
		public const string ExtraPermissionGranted = "permission";

		internal static readonly UsbManager Instance = new UsbManager ();

		public IDictionary<string, UsbDevice> DeviceList { get; } = new Dictionary<string, UsbDevice> ();

		public bool HasPermission (UsbDevice device) => false;

		public void RequestPermission (UsbDevice device, PendingIntent pi)
		{
		}
	}

	[Register ("android/hardware/usb/UsbDevice", DoNotGenerateAcw = true)]
	public partial class UsbDevice : Java.Lang.Object, Android.OS.IParcelable
	{
		public string DeviceName { get; internal set; }
		public int VendorId { get; internal set; }
		public int ProductId { get; internal set; }
	}
}
