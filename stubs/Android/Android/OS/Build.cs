// Stands in for Mono.Android's Android.OS.Build and BuildVersionCodes: the host reports API level 30 (Android 11).
namespace Android.OS
{
	public static partial class Build
	{
		public const string Manufacturer = "host";
		public const string Model = "AndroidHost";

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
			public static string Release => "11";
		}
	}

	public enum BuildVersionCodes
	{
		Lollipop = 21,
		M = 23,
		N = 24,
		O = 26,
		P = 28,
		Q = 29,
		R = 30,
	}
}
