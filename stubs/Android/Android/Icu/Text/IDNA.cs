// Stands in for Mono.Android's Android.Icu.Text.IDNA. Named only by a "using static" line.
namespace Android.Icu.Text
{
	public abstract partial class IDNA : Java.Lang.Object
	{
	}
}
