// Stands in for Mono.Android's Android.OS.Environment: external storage is a folder under the host's data root.
using System.IO;

namespace Android.OS
{
	public static partial class Environment
	{
		public const string DirectoryDocuments = "Documents";
		public const string DirectoryDownloads = "Download";
		public const string DirectoryPictures = "Pictures";

		public static Java.IO.File ExternalStorageDirectory => new Java.IO.File (HostSettings.DataPath ("external"));

		public static Java.IO.File GetExternalStoragePublicDirectory (string type)
		{
			return new Java.IO.File (HostSettings.DataPath (Path.Combine ("external", type ?? "")));
		}
	}
}
