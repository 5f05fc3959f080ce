// Stands in for Mono.Android's Android.App.Activity (android.app.Activity): its lifecycle callbacks, which
// ActivityManager calls in Android's order, and the calls an activity makes on itself.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public partial class Activity
	{
		public virtual Intent Intent { get; set; }

		public Application Application => Application.Instance;

		public Window Window { get; } = new Window ();

		public virtual IWindowManager WindowManager => Android.Views.WindowManager.Instance;

		public bool IsFinishing { get; internal set; }

		public bool IsDestroyed { get; internal set; }

		public virtual string Title { get; set; }

		protected virtual void OnCreate (Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart ()
		{
		}

		protected virtual void OnRestart ()
		{
		}

		protected virtual void OnResume ()
		{
		}

		protected virtual void OnPause ()
		{
		}

		protected virtual void OnStop ()
		{
		}

		protected virtual void OnDestroy ()
		{
		}

		protected virtual void OnNewIntent (Intent intent)
		{
		}

		protected virtual void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
		}

		public virtual void OnRequestPermissionsResult (int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
		}

		public virtual void OnBackPressed ()
		{
			Finish ();
		}

		public override void StartActivity (Intent intent)
		{
			ActivityManager.Start (intent, this, -1);
		}

		public virtual void StartActivityForResult (Intent intent, int requestCode)
		{
			// the system's storage access screen: the host grants the volume (on the main thread once a loop runs); its
			// tree URI is the volume's folder
			if (intent.Action == Android.OS.Storage.StorageVolume.ActionOpenExternalDirectory) {
				Action answer = () => OnActivityResult (requestCode, Result.Ok, new Intent ().SetData (intent.Data));
				if (Looper.MainLooper.Thread == null)
					answer ();
				else
					Looper.MainLooper.Post (answer);
				return;
			}
			ActivityManager.Start (intent, this, requestCode);
		}

		public void SetResult ([GeneratedEnum] Result resultCode, Intent data = null)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		internal Result ResultCode { get; private set; } = Result.Canceled;
		internal Intent ResultData { get; private set; }

		/// <summary>The host grants every permission; the answer arrives through the main looper, as on Android.</summary>
		public void RequestPermissions (string[] permissions, int requestCode)
		{
			var granted = Array.ConvertAll (permissions, p => Permission.Granted);
			Looper.MainLooper.Post (() => OnRequestPermissionsResult (requestCode, permissions, granted));
		}

		public virtual void Finish () => ActivityManager.Finish (this);

		public virtual void FinishAffinity () => ActivityManager.FinishAll ();

		public virtual void RunOnUiThread (Action action) => Looper.MainLooper.Post (action);

		// ActivityManager drives the protected callbacks through these.
		internal void PerformCreate (Bundle b) => OnCreate (b);
		internal void PerformStart () => OnStart ();
		internal void PerformRestart () => OnRestart ();
		internal void PerformResume () => OnResume ();
		internal void PerformPause () => OnPause ();
		internal void PerformStop () => OnStop ();
		internal void PerformDestroy () => OnDestroy ();
		internal void PerformNewIntent (Intent i) => OnNewIntent (i);
		internal void PerformActivityResult (int code, Result result, Intent data) => OnActivityResult (code, result, data);
	}

	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1,
	}
}
