// Stands in for Android's activity manager (system side): keeps the back stack of activities and runs each one's
// lifecycle in Android's order. StartActivity creates the named activity class; Finish or back returns to the
// one below. An activity marked NoHistory is finished when another one starts over it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;

namespace Android.App
{
	public static partial class ActivityManager
	{
		static readonly List<Activity> stack = new List<Activity> ();

		/// <summary>Raised after the activity on top changes (null when the stack is empty).</summary>
		public static event Action<Activity> TopChanged;

		public static Activity Top => stack.LastOrDefault ();

		public static IReadOnlyList<Activity> Stack => stack;

		/// <summary>The activity class an (explicit) intent names.</summary>
		public static Type Resolve (Intent intent) => intent.ComponentType;

		/// <summary>Finds the class marked [Activity(MainLauncher = true)] in the assembly.</summary>
		public static Type FindLauncher (Assembly assembly)
		{
			return assembly.GetTypes ().FirstOrDefault (t => typeof (Activity).IsAssignableFrom (t) && t.GetCustomAttribute<ActivityAttribute> ()?.MainLauncher == true);
		}

		public static Activity Start (Intent intent) => Start (intent, null, -1);

		internal static Activity Start (Intent intent, Activity caller, int requestCode)
		{
			var type = Resolve (intent) ?? throw new ActivityNotFoundException ("No activity for " + intent.Action);
			var attribute = type.GetCustomAttribute<ActivityAttribute> ();
			var previous = Top;
			if (previous != null && previous.GetType () == type && (intent.Flags & ActivityFlags.SingleTop) != 0) {
				previous.Intent = intent;
				previous.PerformNewIntent (intent);
				return previous;
			}
			var activity = (Activity) Activator.CreateInstance (type);
			activity.Intent = intent;
			activity.Caller = caller;
			activity.RequestCode = requestCode;
			activity.NoHistory = attribute?.NoHistory == true || (intent.Flags & ActivityFlags.NoHistory) != 0;
			if (previous != null)
				previous.PerformPause ();
			stack.Add (activity);
			activity.PerformCreate (null);
			if (activity.IsFinishing) {
				Destroy (activity);
				if (previous != null && Top == previous)
					previous.PerformResume ();
				TopChanged?.Invoke (Top);
				return activity;
			}
			activity.PerformStart ();
			activity.PerformResume ();
			activity.Resumed = true;
			if (previous != null && stack.Contains (previous) && previous != Top) {
				previous.PerformStop ();
				if (previous.NoHistory)
					Destroy (previous);
			}
			TopChanged?.Invoke (Top);
			return activity;
		}

		public static void Finish (Activity activity)
		{
			if (activity.IsFinishing || !stack.Contains (activity))
				return;
			activity.IsFinishing = true;
			// Finished inside OnCreate: Start destroys it once OnCreate returns.
			if (!activity.Resumed)
				return;
			if (activity != Top) {
				Destroy (activity);
				return;
			}
			activity.PerformPause ();
			stack.Remove (activity);
			var next = Top;
			if (next != null) {
				if (activity.Caller == next && activity.RequestCode >= 0)
					next.PerformActivityResult (activity.RequestCode, activity.ResultCode, activity.ResultData);
				next.PerformRestart ();
				next.PerformStart ();
				next.PerformResume ();
			}
			activity.PerformStop ();
			activity.PerformDestroy ();
			activity.IsDestroyed = true;
			TopChanged?.Invoke (Top);
		}

		public static void FinishAll ()
		{
			foreach (var activity in stack.AsEnumerable ().Reverse ().ToArray ())
				Finish (activity);
		}

		static void Destroy (Activity activity)
		{
			activity.IsFinishing = true;
			stack.Remove (activity);
			activity.PerformDestroy ();
			activity.IsDestroyed = true;
		}
	}

	public partial class Activity
	{
		internal Activity Caller { get; set; }
		internal int RequestCode { get; set; } = -1;
		internal bool NoHistory { get; set; }
		internal bool Resumed { get; set; }
	}

	[Android.Runtime.Register ("android/content/ActivityNotFoundException", DoNotGenerateAcw = true)]
	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException (string message) : base (message)
		{
		}
	}
}
