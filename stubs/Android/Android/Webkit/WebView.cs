// Stands in for Mono.Android's Android.Webkit.WebView, WebSettings and MimeTypeMap. The host draws no page: the
// web view keeps the last URL it was told to load and its settings.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.Webkit
{
	[Register ("android/webkit/WebView", DoNotGenerateAcw = true)]
	public partial class WebView : Android.Views.View
	{
		public WebView (Context context) : base (context)
		{
		}

		public WebSettings Settings { get; } = new WebSettings ();

		public string Url { get; private set; }

		public virtual void LoadUrl (string url) => Url = url;
	}

	[Register ("android/webkit/WebSettings", DoNotGenerateAcw = true)]
	public partial class WebSettings : Java.Lang.Object
	{
		public bool AllowUniversalAccessFromFileURLs { get; set; }
		public bool AllowFileAccess { get; set; }
		public bool JavaScriptEnabled { get; set; }
		public bool BuiltInZoomControls { get; set; }
		public bool DisplayZoomControls { get; set; } = true;
		public ZoomDensity DefaultZoom { get; set; } = ZoomDensity.Medium;

		public enum ZoomDensity
		{
			Far = 0,
			Medium = 1,
			Close = 2,
		}
	}

	[Register ("android/webkit/MimeTypeMap", DoNotGenerateAcw = true)]
	public partial class MimeTypeMap : Java.Lang.Object
	{
		static readonly Dictionary<string, string> types = new Dictionary<string, string> (StringComparer.OrdinalIgnoreCase) {
			["txt"] = "text/plain", ["xml"] = "text/xml", ["html"] = "text/html", ["htm"] = "text/html", ["csv"] = "text/csv",
			["json"] = "application/json", ["pdf"] = "application/pdf", ["zip"] = "application/zip",
			["png"] = "image/png", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["gif"] = "image/gif", ["bmp"] = "image/bmp",
			["wav"] = "audio/x-wav", ["mp3"] = "audio/mpeg", ["mp4"] = "video/mp4",
			["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
		};

		public static MimeTypeMap Singleton { get; } = new MimeTypeMap ();

		public static string GetFileExtensionFromUrl (string url)
		{
			var path = url.Split ('?', '#')[0];
			var name = path.Substring (path.LastIndexOf ('/') + 1);
			var dot = name.LastIndexOf ('.');
			return dot >= 0 ? name.Substring (dot + 1) : "";
		}

		public string GetMimeTypeFromExtension (string extension) => extension != null && types.TryGetValue (extension, out var t) ? t : null;
	}
}
