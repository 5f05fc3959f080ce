// Stands in for Mono.Android's Android.App.Application (android.app.Application): the one app object;
// Application.Context is the app's context.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/Application", DoNotGenerateAcw = true)]
	public partial class Application : ContextWrapper
	{
		static Application instance;

		public Application ()
		{
			instance ??= this;
		}

		protected Application (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
			instance ??= this;
		}

		internal static Application Instance => instance ??= new Application ();

		public static Context Context => Instance;

		public virtual void OnCreate ()
		{
		}
	}
}
