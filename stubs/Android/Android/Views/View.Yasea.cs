// Stands in for Mono.Android's Android.Views.View (android.view.View): the context it was made with, its parent
// and the detach hook. No JVM keeps them, so the view keeps them itself.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	public partial class View : Java.Lang.Object
	{
		Context context;

		public View (Context context)
		{
			this.context = context;
		}

		protected View (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public Context Context => context;

		public IViewParent Parent { get; internal set; }

		protected virtual void OnDetachedFromWindow ()
		{
		}
	}
}
