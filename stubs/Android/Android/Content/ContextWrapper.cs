// Stands in for Mono.Android's Android.Content.ContextWrapper and Android.Views.ContextThemeWrapper: a context
// that hands out the host's system services (Bluetooth, USB, storage, vibrator).
using System;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/ContextWrapper", DoNotGenerateAcw = true)]
	public partial class ContextWrapper : Context
	{
		public ContextWrapper ()
		{
		}

		protected ContextWrapper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public virtual Context BaseContext => this;

		public override Java.Lang.Object GetSystemService (string name)
		{
			switch (name) {
			case VibratorService: return Android.OS.Vibrator.Instance;
			case UsbService: return Android.Hardware.Usb.UsbManager.Instance;
			case StorageService: return Android.OS.Storage.StorageManager.Instance;
			case BluetoothService: return Android.Bluetooth.BluetoothManager.Instance;
			default: return base.GetSystemService (name);
			}
		}
	}
}

namespace Android.Views
{
	[Register ("android/view/ContextThemeWrapper", DoNotGenerateAcw = true)]
	public partial class ContextThemeWrapper : Android.Content.ContextWrapper
	{
		public ContextThemeWrapper ()
		{
		}

		protected ContextThemeWrapper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
