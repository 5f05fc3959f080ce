// Stands in for Mono.Android's Android.Content.Res.AssetManager and AssetFileDescriptor: the app's assets are
// files under the host's assets folder (HostSettings.AssetsRoot). A missing asset throws Java.IO.FileNotFoundException.
using System;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Android.Content.Res
{
	[Register ("android/content/res/AssetManager", DoNotGenerateAcw = true)]
	public sealed partial class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Instance = new AssetManager ();

		static string Full (string path)
		{
			var full = Path.Combine (HostSettings.AssetsRoot, path.Replace ('\\', '/'));
			if (!System.IO.File.Exists (full))
				throw new Java.IO.FileNotFoundException (path);
			return full;
		}

		public Stream Open (string fileName) => System.IO.File.OpenRead (Full (fileName));

		public AssetFileDescriptor OpenFd (string fileName) => new AssetFileDescriptor (Full (fileName));

		/// <summary>The names (not paths) of the files and folders in an asset folder; empty when there is none.</summary>
		public string[] List (string path)
		{
			var full = Path.Combine (HostSettings.AssetsRoot, path);
			if (!Directory.Exists (full))
				return Array.Empty<string> ();
			return Directory.EnumerateFileSystemEntries (full).Select (Path.GetFileName).OrderBy (n => n, StringComparer.Ordinal).ToArray ();
		}
	}

	[Register ("android/content/res/AssetFileDescriptor", DoNotGenerateAcw = true)]
	public partial class AssetFileDescriptor : Java.Lang.Object
	{
		readonly string path;

		internal AssetFileDescriptor (string path)
		{
			this.path = path;
		}

		public Java.IO.FileDescriptor FileDescriptor => new Java.IO.FileDescriptor (System.IO.File.OpenRead (path));

		public long StartOffset => 0;

		public long Length => new FileInfo (path).Length;

		public Stream CreateInputStream () => System.IO.File.OpenRead (path);

		internal string FilePath => path;
	}
}
