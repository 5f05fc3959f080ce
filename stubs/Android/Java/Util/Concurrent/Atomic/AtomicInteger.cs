// Stands in for Mono.Android's Java.Util.Concurrent.Atomic.AtomicInteger (java.util.concurrent.atomic.AtomicInteger); its handle stays empty.
using System;
using Android.Runtime;

namespace Java.Util.Concurrent.Atomic
{
	[Register ("java/util/concurrent/atomic/AtomicInteger", DoNotGenerateAcw = true)]
	public class AtomicInteger : Java.Lang.Number
	{
		protected AtomicInteger (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
