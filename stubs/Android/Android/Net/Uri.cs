// Stands in for Mono.Android's Android.Net.Uri (android.net.Uri): a parsed URI; "file" URIs name host paths.
using Android.Runtime;

namespace Android.Net
{
	[Register ("android/net/Uri", DoNotGenerateAcw = true)]
	public partial class Uri : Java.Lang.Object, Android.OS.IParcelable
	{
		readonly string text;

		Uri (string text)
		{
			this.text = text;
		}

		public static Uri Parse (string uriString) => new Uri (uriString);

		public static Uri FromFile (Java.IO.File file) => new Uri (new System.Uri (file.AbsolutePath).AbsoluteUri);

		public string Scheme {
			get {
				var i = text.IndexOf (':');
				return i > 0 ? text.Substring (0, i) : null;
			}
		}

		public string Path {
			get {
				if (System.Uri.TryCreate (text, System.UriKind.Absolute, out var uri))
					return System.Uri.UnescapeDataString (uri.AbsolutePath);
				return text;
			}
		}

		public string LastPathSegment => System.IO.Path.GetFileName (Path);

		public override string ToString () => text;
	}
}
