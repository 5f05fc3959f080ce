// Stands in for Mono.Android's Android.App.PendingIntent: an intent to be broadcast later, on Send.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/PendingIntent", DoNotGenerateAcw = true)]
	public sealed partial class PendingIntent : Java.Lang.Object, Android.OS.IParcelable
	{
		readonly Context context;
		readonly Intent intent;

		PendingIntent (Context context, Intent intent)
		{
			this.context = context;
			this.intent = intent;
		}

		public static PendingIntent GetBroadcast (Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			return new PendingIntent (context, intent);
		}

		public void Send () => context.SendBroadcast (intent);
	}

	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 0x40000000,
		NoCreate = 0x20000000,
		CancelCurrent = 0x10000000,
		UpdateCurrent = 0x08000000,
		Immutable = 0x04000000,
		Mutable = 0x02000000,
	}
}
