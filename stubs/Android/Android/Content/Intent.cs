// Stands in for Mono.Android's Android.Content.Intent (android.content.Intent): action, data, flags, extras and
// the activity class it names.
using System;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/Intent", DoNotGenerateAcw = true)]
	public partial class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionQuickView = "android.intent.action.QUICK_VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";

		public Intent ()
		{
		}

		public Intent (string action)
		{
			Action = action;
		}

		public Intent (string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent (Context packageContext, Type type)
		{
			ComponentType = type;
		}

		/// <summary>The activity class the intent names (an explicit intent), or null.</summary>
		public Type ComponentType { get; set; }

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public string DataString => Data?.ToString ();

		public ActivityFlags Flags { get; set; }

		public Bundle Extras { get; private set; }

		public Intent SetAction (string action) { Action = action; return this; }

		public Intent SetData (Android.Net.Uri data) { Data = data; return this; }

		public Intent SetFlags (ActivityFlags flags) { Flags = flags; return this; }

		public Intent AddFlags (ActivityFlags flags) { Flags |= flags; return this; }

		Bundle Ensure () => Extras ??= new Bundle ();

		public Intent PutExtra (string name, string value) { Ensure ().Put (name, value); return this; }
		public Intent PutExtra (string name, bool value) { Ensure ().Put (name, value); return this; }
		public Intent PutExtra (string name, int value) { Ensure ().Put (name, value); return this; }
		public Intent PutExtra (string name, long value) { Ensure ().Put (name, value); return this; }
		public Intent PutExtra (string name, IParcelable value) { Ensure ().Put (name, value); return this; }

		public string GetStringExtra (string name) => Extras?.GetString (name);

		public bool GetBooleanExtra (string name, bool defaultValue) => Extras == null ? defaultValue : Extras.GetBoolean (name, defaultValue);

		public int GetIntExtra (string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt (name, defaultValue);

		public Java.Lang.Object GetParcelableExtra (string name) => Extras?.GetParcelable (name) as Java.Lang.Object;

		public bool HasExtra (string name) => Extras != null && Extras.ContainsKey (name);
	}

	[Flags]
	public enum ActivityFlags
	{
		NoHistory = 0x40000000,
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		ClearTop = 0x04000000,
		GrantReadUriPermission = 0x00000001,
		GrantWriteUriPermission = 0x00000002,
		ClearTask = 0x00008000,
	}
}
