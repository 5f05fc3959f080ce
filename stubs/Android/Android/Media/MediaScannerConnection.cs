// Stands in for Mono.Android's Android.Media.MediaScannerConnection: the host has no media index, so a scan
// reports each existing file back as scanned (with its file URI) and does nothing more.
using Android.Content;
using Android.Runtime;

namespace Android.Media
{
	[Register ("android/media/MediaScannerConnection", DoNotGenerateAcw = true)]
	public partial class MediaScannerConnection : Java.Lang.Object
	{
		public static void ScanFile (Context context, string[] paths, string[] mimeTypes, IOnScanCompletedListener callback)
		{
			foreach (var path in paths)
				callback?.OnScanCompleted (path, System.IO.File.Exists (path) ? Android.Net.Uri.FromFile (new Java.IO.File (path)) : null);
		}

		public partial interface IOnScanCompletedListener : IJavaObject
		{
			void OnScanCompleted (string path, Android.Net.Uri uri);
		}
	}
}
