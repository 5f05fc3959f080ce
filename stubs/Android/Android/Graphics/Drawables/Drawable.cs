// Stands in for Mono.Android's Android.Graphics.Drawables.Drawable (android.graphics.drawable.Drawable). Named only
// by a using line.
namespace Android.Graphics.Drawables
{
	public abstract partial class Drawable : Java.Lang.Object
	{
	}
}
