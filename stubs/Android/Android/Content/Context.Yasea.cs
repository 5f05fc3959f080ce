// Stands in for Mono.Android's Android.Content.Context (android.content.Context): the system service lookup the
// streaming view calls. A plain Context gives only the camera; ContextWrapper adds the others (Bluetooth, USB,
// storage, vibrator).
using Android.Hardware.Camera2;

namespace Android.Content
{
	public partial class Context : Java.Lang.Object
	{
		public const string CameraService = "camera";

		public virtual Java.Lang.Object GetSystemService (string name)
		{
			return name == CameraService ? new CameraManager () : null;
		}
	}
}
