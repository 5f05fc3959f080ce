// Stands in for Mono.Android's Java.Lang.Thread (java.lang.Thread): Sleep blocks the calling thread.
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Thread", DoNotGenerateAcw = true)]
	public partial class Thread : Object
	{
		public static void Sleep (long millis)
		{
			System.Threading.Thread.Sleep ((int) millis);
		}
	}
}
