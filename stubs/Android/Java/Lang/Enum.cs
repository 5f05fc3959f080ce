// Stands in for Mono.Android's Java.Lang.Enum (java.lang.Enum); its handle stays empty.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Enum", DoNotGenerateAcw = true)]
	public abstract class Enum : Object
	{
		protected Enum (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
