#pragma warning disable 1591

namespace OxyPlot.Xamarin.Forms.Platform.Android
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.2.0.155")]
	public partial class Resource
	{
		
		public partial class Style
		{
			
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
