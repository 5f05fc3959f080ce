// Stands in for Mono.Android's Android.Util.DisplayMetrics fields (a headless 1080x1920 screen at density 1).
namespace Android.Util
{
	public partial class DisplayMetrics
	{
		public float Density { get; set; } = 1;
		public float ScaledDensity { get; set; } = 1;
		public int DensityDpi { get; set; } = 160;
		public int WidthPixels { get; set; } = 1080;
		public int HeightPixels { get; set; } = 1920;
	}
}
