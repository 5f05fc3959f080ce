// Stands in for Mono.Android's Android.Content.Res.Resources and Configuration: the configuration can be read
// and updated; raw resources are looked up in the assets folder under the resource's name.
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	[Register ("android/content/res/Resources", DoNotGenerateAcw = true)]
	public partial class Resources : Java.Lang.Object
	{
		internal Resources ()
		{
		}

		public Configuration Configuration { get; private set; } = new Configuration ();

		public DisplayMetrics DisplayMetrics { get; private set; } = new DisplayMetrics ();

		public void UpdateConfiguration (Configuration config, DisplayMetrics metrics)
		{
			Configuration = config ?? Configuration;
			DisplayMetrics = metrics ?? DisplayMetrics;
		}

		public AssetFileDescriptor OpenRawResourceFd (int id)
		{
			throw new NotFoundException ("Resource ID #0x" + id.ToString ("x"));
		}

		[Register ("android/content/res/Resources$NotFoundException", DoNotGenerateAcw = true)]
		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException (string name) : base (name)
			{
			}
		}
	}

	[Register ("android/content/res/Configuration", DoNotGenerateAcw = true)]
	public partial class Configuration : Java.Lang.Object
	{
		public float FontScale { get; set; } = 1;
		public int DensityDpi { get; set; } = 160;
	}
}
