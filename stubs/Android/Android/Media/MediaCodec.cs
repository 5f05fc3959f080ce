// Stands in for Mono.Android's Android.Media.MediaCodec (android.media.MediaCodec): only its nested BufferInfo is named.
using System;
using Android.Runtime;

namespace Android.Media
{
	[Register ("android/media/MediaCodec", DoNotGenerateAcw = true)]
	public sealed class MediaCodec : Java.Lang.Object
	{
		MediaCodec (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register ("android/media/MediaCodec$BufferInfo", DoNotGenerateAcw = true)]
		public sealed class BufferInfo : Java.Lang.Object
		{
			BufferInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}
		}
	}
}
