// Stands in for Mono.Android's Android.OS.Handler (android.os.Handler): posts actions to a looper.
using System;

namespace Android.OS
{
	public partial class Handler
	{
		readonly Looper looper;

		public Handler (Looper looper)
		{
			this.looper = looper;
		}

		public Looper Looper => looper ?? Looper.MainLooper;

		public bool Post (Action action)
		{
			Looper.Post (action);
			return true;
		}

		public bool PostDelayed (Action action, long delayMillis)
		{
			System.Threading.Tasks.Task.Delay ((int) delayMillis).ContinueWith (_ => Looper.Post (action));
			return true;
		}
	}
}
