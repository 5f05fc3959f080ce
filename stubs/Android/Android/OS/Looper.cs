// Stands in for Mono.Android's Android.OS.Looper (the main thread's message loop). The host calls
// PrepareMainLooper on its main thread, then Loop, which runs posted actions until Quit. Until a loop runs,
// posted actions wait in the queue. The main looper also serves as that thread's SynchronizationContext, so
// awaits in UI code come back to it as on Android.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/Looper", DoNotGenerateAcw = true)]
	public sealed partial class Looper : Java.Lang.Object
	{
		static Looper main;

		readonly BlockingCollection<Action> queue = new BlockingCollection<Action> ();

		Looper ()
		{
		}

		public Thread Thread { get; private set; }

		public static Looper MainLooper => main ??= new Looper ();

		public bool IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

		public static void PrepareMainLooper ()
		{
			MainLooper.Thread = System.Threading.Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext (new LooperSynchronizationContext (MainLooper));
		}

		/// <summary>Runs posted actions on the calling thread until Quit. An action's exception is printed, not raised.</summary>
		public static void Loop ()
		{
			foreach (var action in MainLooper.queue.GetConsumingEnumerable ()) {
				try {
					action ();
				} catch (Exception e) {
					Console.Error.WriteLine ("[looper] " + e);
				}
			}
		}

		/// <summary>Runs the actions already posted, then returns (for a caller that pumps the queue itself).</summary>
		public void RunPending ()
		{
			while (queue.TryTake (out var action)) {
				try {
					action ();
				} catch (Exception e) {
					Console.Error.WriteLine ("[looper] " + e);
				}
			}
		}

		public void Quit () => queue.CompleteAdding ();

		/// <summary>Queues the action; after Quit it is dropped.</summary>
		internal void Post (Action action)
		{
			try {
				queue.Add (action);
			} catch (InvalidOperationException) {
			}
		}

		sealed class LooperSynchronizationContext : SynchronizationContext
		{
			readonly Looper looper;

			public LooperSynchronizationContext (Looper looper)
			{
				this.looper = looper;
			}

			public override void Post (SendOrPostCallback d, object state) => looper.Post (() => d (state));

			public override void Send (SendOrPostCallback d, object state)
			{
				if (looper.IsCurrentThread) {
					d (state);
					return;
				}
				using (var done = new ManualResetEventSlim ()) {
					looper.Post (() => { try { d (state); } finally { done.Set (); } });
					done.Wait ();
				}
			}

			public override SynchronizationContext CreateCopy () => this;
		}
	}
}
