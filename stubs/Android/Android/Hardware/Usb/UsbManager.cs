// Stands in for Mono.Android's Android.Hardware.Usb.UsbManager and UsbDevice: the one USB device is the stick of
// ANDROID_STUB_USB_STORAGE (none without it); the host grants the permission when it is asked for.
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

		static readonly UsbDevice stick = new UsbDevice { DeviceName = "/dev/bus/usb/001/002" };

		public IDictionary<string, UsbDevice> DeviceList => string.IsNullOrEmpty (HostSettings.UsbStorage)
			? new Dictionary<string, UsbDevice> () : new Dictionary<string, UsbDevice> { [stick.DeviceName] = stick };

		public bool HasPermission (UsbDevice device) => device.Granted;

		public void RequestPermission (UsbDevice device, PendingIntent pi)
		{
			device.Granted = true;
		}
	}

	[Register ("android/hardware/usb/UsbDevice", DoNotGenerateAcw = true)]
	public partial class UsbDevice : Java.Lang.Object, Android.OS.IParcelable
	{
		public string DeviceName { get; internal set; }
		public int VendorId { get; internal set; }
		public int ProductId { get; internal set; }
		internal bool Granted { get; set; }
	}
}
