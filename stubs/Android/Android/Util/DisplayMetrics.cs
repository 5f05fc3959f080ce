// Stands in for Mono.Android's Android.Util.DisplayMetrics (android.util.DisplayMetrics); its fields are in
// DisplayMetrics.Values.cs.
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
