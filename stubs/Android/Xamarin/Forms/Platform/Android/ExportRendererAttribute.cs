// Stands in for Xamarin.Forms.Platform.Android's Xamarin.Forms.ExportRendererAttribute ([assembly: ExportRenderer]):
// Forms.Init registers the renderers it names with the Registrar, as on Android.
using System;

namespace Xamarin.Forms
{
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed partial class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute (Type handler, Type target) : base (handler, target)
		{
		}

		public ExportRendererAttribute (Type handler, Type target, Type[] supportedVisuals) : base (handler, target, supportedVisuals)
		{
		}
	}
}
