// Stands in for Mono.Android's Java.Nio.ByteBuffer (java.nio.ByteBuffer); its handle stays empty.
using System;
using Android.Runtime;

namespace Java.Nio
{
	[Register ("java/nio/ByteBuffer", DoNotGenerateAcw = true)]
	public abstract class ByteBuffer : Buffer
	{
		protected ByteBuffer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
