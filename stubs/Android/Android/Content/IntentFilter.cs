// Stands in for Mono.Android's Android.Content.IntentFilter (android.content.IntentFilter): the actions a
// registered receiver takes.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/IntentFilter", DoNotGenerateAcw = true)]
	public partial class IntentFilter : Java.Lang.Object
	{
		readonly List<string> actions = new List<string> ();

		public IntentFilter ()
		{
		}

		public IntentFilter (string action)
		{
			actions.Add (action);
		}

		public void AddAction (string action) => actions.Add (action);

		public bool HasAction (string action) => actions.Contains (action);
	}
}
