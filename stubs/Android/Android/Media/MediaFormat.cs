// Stands in for Mono.Android's Android.Media.MediaFormat (android.media.MediaFormat); its handle stays empty.
using System;
using Android.Runtime;

namespace Android.Media
{
	[Register ("android/media/MediaFormat", DoNotGenerateAcw = true)]
	public sealed class MediaFormat : Java.Lang.Object
	{
		MediaFormat (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
