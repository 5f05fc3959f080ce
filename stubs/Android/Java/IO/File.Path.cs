// Stands in for Mono.Android's Java.IO.File (java.io.File): a path on the host's file system (Android's
// /storage mapped by HostSettings.HostPath).
namespace Java.IO
{
	public partial class File
	{
		readonly string path;

		public File (string pathname)
		{
			path = Android.HostSettings.HostPath (pathname);
		}

		public string AbsolutePath => System.IO.Path.GetFullPath (path);

		public string Path => path;

		public string Name => System.IO.Path.GetFileName (path);

		public bool Exists () => System.IO.File.Exists (path) || System.IO.Directory.Exists (path);

		public bool Mkdirs ()
		{
			System.IO.Directory.CreateDirectory (path);
			return true;
		}

		public override string ToString () => path;
	}
}
