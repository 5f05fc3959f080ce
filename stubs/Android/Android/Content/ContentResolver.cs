// Stands in for Mono.Android's Android.Content.ContentResolver: "file" and "content" URIs both name a file on
// the host (a content URI's path is taken as the file's path).
using System.IO;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/ContentResolver", DoNotGenerateAcw = true)]
	public partial class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver ();

		public Stream OpenInputStream (Android.Net.Uri uri) => System.IO.File.OpenRead (uri.Path);

		public Stream OpenOutputStream (Android.Net.Uri uri) => new FileStream (uri.Path, FileMode.Create, FileAccess.Write);

		public ParcelFileDescriptor OpenFileDescriptor (Android.Net.Uri uri, string mode)
		{
			var stream = mode.Contains ("w")
				? new FileStream (uri.Path, mode.Contains ("a") ? FileMode.Append : FileMode.Create, FileAccess.Write)
				: new FileStream (uri.Path, FileMode.Open, FileAccess.Read);
			return new ParcelFileDescriptor (stream);
		}

		public string GetType (Android.Net.Uri uri)
		{
			return Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension (Path.GetExtension (uri.Path).TrimStart ('.').ToLowerInvariant ());
		}
	}
}
