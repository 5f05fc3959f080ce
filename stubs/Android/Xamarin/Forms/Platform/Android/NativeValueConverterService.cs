// Stands in for Xamarin.Forms.Platform.Android's NativeValueConverterService: the XAML loader asks it to turn an
// Android view set on a Forms property (such as ContentView.Content) into a NativeViewWrapper.
using System;
using Xamarin.Forms.Xaml.Internals;

[assembly: Xamarin.Forms.Dependency (typeof (Xamarin.Forms.Platform.Android.NativeValueConverterService))]

namespace Xamarin.Forms.Platform.Android
{
	public class NativeValueConverterService : INativeValueConverterService
	{
		public bool ConvertTo (object value, Type toType, out object nativeValue)
		{
			nativeValue = null;
			if (value is global::Android.Views.View view && toType.IsAssignableFrom (typeof (View))) {
				nativeValue = new NativeViewWrapper (view);
				return true;
			}
			return false;
		}
	}
}
