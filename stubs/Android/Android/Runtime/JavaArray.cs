// Stands in for Mono.Android's Android.Runtime.JavaArray<T> (a Java array seen as IList<T>). The JVM is not
// there: an array goes to Java as an empty handle and an empty handle comes back as null.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	public static class JavaArray<T>
	{
		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;

		public static IntPtr ToLocalJniHandle (IList<T> value) => IntPtr.Zero;
	}
}
