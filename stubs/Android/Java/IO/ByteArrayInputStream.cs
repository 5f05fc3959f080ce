// Stands in for Mono.Android's Java.IO.ByteArrayInputStream (java.io.ByteArrayInputStream); its handle stays empty.
using System;
using Android.Runtime;

namespace Java.IO
{
	[Register ("java/io/ByteArrayInputStream", DoNotGenerateAcw = true)]
	public class ByteArrayInputStream : InputStream
	{
		protected ByteArrayInputStream (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
