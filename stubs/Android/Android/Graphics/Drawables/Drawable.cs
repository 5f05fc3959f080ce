// Stands in for Mono.Android's Android.Graphics.Drawables.Drawable (android.graphics.drawable.Drawable). Named so far
// only by using lines; callers add the members they call.
namespace Android.Graphics.Drawables
{
	public abstract partial class Drawable : Java.Lang.Object
	{
	}
}
