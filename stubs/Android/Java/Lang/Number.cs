// Stands in for Mono.Android's Java.Lang.Number (java.lang.Number); its handle stays empty.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Number", DoNotGenerateAcw = true)]
	public abstract class Number : Object
	{
		protected Number (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
