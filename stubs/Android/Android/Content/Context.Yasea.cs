// Stands in for Mono.Android's Android.Content.Context (android.content.Context): the system service lookup the
// streaming view calls. The host has the services written here and no others.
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
