// Stands in for Xamarin.Forms.Platform.Android's NativeViewWrapper: the Xamarin.Forms view that carries an Android
// view placed in a Forms layout (from XAML, through NativeValueConverterService).
namespace Xamarin.Forms.Platform.Android
{
	public class NativeViewWrapper : View
	{
		public NativeViewWrapper (global::Android.Views.View nativeView)
		{
			NativeView = nativeView;
		}

		public global::Android.Views.View NativeView { get; }
	}
}
