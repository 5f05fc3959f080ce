// Stands in for Mono.Android's Android.Runtime.InputStreamAdapter (a Stream handed to Java as java.io.InputStream).
// The JVM is not there: the stream goes as an empty handle.
using System;
using System.IO;

namespace Android.Runtime
{
	public static class InputStreamAdapter
	{
		public static IntPtr ToLocalJniHandle (Stream stream) => IntPtr.Zero;
	}
}
