// Stands in for Mono.Android's Android.Util.DisplayMetrics (android.util.DisplayMetrics). Named so far only by
// using lines; callers add the members they read.
using System;
using Android.Runtime;

namespace Android.Util
{
	[Register ("android/util/DisplayMetrics", DoNotGenerateAcw = true)]
	public partial class DisplayMetrics : Java.Lang.Object
	{
		public DisplayMetrics ()
		{
		}
	}
}
