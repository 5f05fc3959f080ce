// Stands in for Mono.Android's Android.App.Activity (android.app.Activity): its constructors; the lifecycle and
// the calls an activity makes on itself are in Activity.Lifecycle.cs.
using System;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/Activity", DoNotGenerateAcw = true)]
	public partial class Activity : Android.Views.ContextThemeWrapper
	{
		public Activity ()
		{
		}

		protected Activity (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
