// Stands in for Mono.Android's Java.Net.SocketException (java.net.SocketException).
using System;
using Android.Runtime;

namespace Java.Net
{
	[Register ("java/net/SocketException", DoNotGenerateAcw = true)]
	public class SocketException : Java.IO.IOException
	{
		protected SocketException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
