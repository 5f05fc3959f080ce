// Stands in for Mono.Android's Android.Runtime.JavaList<T> (a java.util.List seen as IList<T>). The JVM is not
// there: a list goes to Java as an empty handle and an empty handle comes back as null.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	public static class JavaList<T>
	{
		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer) => null;

		public static IntPtr ToLocalJniHandle (IList<T> items) => IntPtr.Zero;
	}
}
