// Stands in for Mono.Android's Android.OS.Build and BuildVersionCodes: the host reports API level 30 (Android 11).
namespace Android.OS
{
	public static partial class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
		}
	}

	public enum BuildVersionCodes
	{
		R = 30,
	}
}
