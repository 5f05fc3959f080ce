// Stands in for Mono.Android's Android.Content.BroadcastReceiver and its [BroadcastReceiver] attribute. A receiver
// registered with Context.RegisterReceiver gets the broadcasts whose action its filter names.
using System;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/BroadcastReceiver", DoNotGenerateAcw = true)]
	public abstract partial class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver ()
		{
		}

		protected BroadcastReceiver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public abstract void OnReceive (Context context, Intent intent);
	}

	[AttributeUsage (AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Name { get; set; }
		public string Label { get; set; }
		public string Permission { get; set; }
	}
}
