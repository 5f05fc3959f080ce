// Stands in for Mono.Android's Android.OS.Bundle and IParcelable: a map of named values.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/Bundle", DoNotGenerateAcw = true)]
	public sealed partial class Bundle : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public Bundle ()
		{
		}

		internal void Put (string key, object value) => values[key] = value;

		T Get<T> (string key, T defaultValue) => values.TryGetValue (key, out var v) && v is T t ? t : defaultValue;

		public bool ContainsKey (string key) => values.ContainsKey (key);

		public ICollection<string> KeySet () => values.Keys;

		public void PutString (string key, string value) => Put (key, value);
		public void PutInt (string key, int value) => Put (key, value);
		public void PutBoolean (string key, bool value) => Put (key, value);
		public void PutLong (string key, long value) => Put (key, value);

		public string GetString (string key) => Get<string> (key, null);
		public string GetString (string key, string defaultValue) => Get (key, defaultValue);
		public int GetInt (string key, int defaultValue = 0) => Get (key, defaultValue);
		public bool GetBoolean (string key, bool defaultValue = false) => Get (key, defaultValue);
		public long GetLong (string key, long defaultValue = 0) => Get (key, defaultValue);
		public IParcelable GetParcelable (string key) => Get<IParcelable> (key, null);
	}

	public partial interface IParcelable : IJavaObject
	{
	}
}
