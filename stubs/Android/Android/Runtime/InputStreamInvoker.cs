// Stands in for Mono.Android's Android.Runtime.InputStreamInvoker (a java.io.InputStream seen as a Stream).
// The JVM is not there: an empty handle comes back as null.
using System;
using System.IO;

namespace Android.Runtime
{
	public static class InputStreamInvoker
	{
		public static Stream FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;
	}
}
