// Stands in for Mono.Android's Android.Hardware.Camera2.CameraManager (android.hardware.camera2.CameraManager).
// The host has no camera, so the list of camera ids is empty.
using System;

namespace Android.Hardware.Camera2
{
	public partial class CameraManager : Java.Lang.Object
	{
		public string[] GetCameraIdList ()
		{
			return Array.Empty<string> ();
		}
	}
}
