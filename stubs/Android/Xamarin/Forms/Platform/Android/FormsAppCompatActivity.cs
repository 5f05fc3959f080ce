// Stands in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and FormsApplicationActivity: the
// activity that hosts a Xamarin.Forms Application. LoadApplication makes it the current application, "renders"
// its pages (Forms.Render), modal ones too, and runs its Start / Sleep / Resume with the activity's lifecycle; back goes
// to the top modal page (closing it) or else the app's navigation first, as on Android.
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Xamarin.Forms.Platform.Android
{
	[Register ("crc64/FormsAppCompatActivity", DoNotGenerateAcw = true)]
	public partial class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
	{
		readonly FormsHost host = new FormsHost ();

		public FormsAppCompatActivity ()
		{
		}

		protected FormsAppCompatActivity (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public static int TabLayoutResource { get; set; }

		public static int ToolbarResource { get; set; }

		/// <summary>The application this activity hosts (null until LoadApplication).</summary>
		public Application FormsApplication => host.Application;

		protected void LoadApplication (Application application) => host.Load (application);

		protected override void OnStart ()
		{
			base.OnStart ();
			host.Start ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			host.Resume ();
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			host.Pause ();
		}

		public override void OnBackPressed ()
		{
			if (!host.Back ())
				base.OnBackPressed ();
		}
	}

	[Register ("crc64/FormsApplicationActivity", DoNotGenerateAcw = true)]
	public partial class FormsApplicationActivity : global::Android.App.Activity
	{
		readonly FormsHost host = new FormsHost ();

		public FormsApplicationActivity ()
		{
		}

		protected FormsApplicationActivity (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public Application FormsApplication => host.Application;

		protected void LoadApplication (Application application) => host.Load (application);

		protected override void OnStart ()
		{
			base.OnStart ();
			host.Start ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			host.Resume ();
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			host.Pause ();
		}

		public override void OnBackPressed ()
		{
			if (!host.Back ())
				base.OnBackPressed ();
		}
	}

	/// <summary>What both Forms activities do for their application.</summary>
	sealed class FormsHost
	{
		bool started, sleeping;

		public Application Application { get; private set; }

		public void Load (Application application)
		{
			if (application == null)
				throw new ArgumentNullException (nameof (application));
			if (!Forms.IsInitialized)
				throw new InvalidOperationException ("Call Forms.Init() before LoadApplication");
			Application = application;
			Xamarin.Forms.Application.Current = application;
			Forms.Render (application.MainPage);
			application.DescendantAdded += (s, e) => Forms.Render (e.Element);
			application.ModalPushing += (s, e) => Forms.Render (e.Modal);
			application.PropertyChanged += (s, e) => {
				if (e.PropertyName == nameof (Xamarin.Forms.Application.MainPage))
					Forms.Render (application.MainPage);
			};
		}

		public void Start ()
		{
			if (Application == null || started)
				return;
			started = true;
			Application.SendStart ();
		}

		public void Resume ()
		{
			if (Application == null)
				return;
			if (!started)
				Start ();
			else if (sleeping)
				Application.SendResume ();
			sleeping = false;
		}

		public void Pause ()
		{
			if (Application == null || sleeping)
				return;
			sleeping = true;
			Application.SendSleep ();
		}

		/// <summary>Back goes to the top modal page first and closes it when the page does not take it, as Android's platform does.</summary>
		public bool Back ()
		{
			var modal = Application?.NavigationProxy.ModalStack.LastOrDefault ();
			if (modal == null)
				return Application?.MainPage?.SendBackButtonPressed () == true;
			if (!modal.SendBackButtonPressed ())
				Application.NavigationProxy.PopModalAsync ();
			return true;
		}
	}
}
