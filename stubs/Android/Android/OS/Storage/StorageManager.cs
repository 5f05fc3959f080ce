// Stands in for Mono.Android's Android.OS.Storage.StorageManager and StorageVolume: a volume is the folder holding
// a path; asking for access to it gives an intent that the host grants at once (Activity.StartActivityForResult).
using Android.Content;
using Android.Runtime;

namespace Android.OS.Storage
{
	[Register ("android/os/storage/StorageManager", DoNotGenerateAcw = true)]
	public partial class StorageManager : Java.Lang.Object
	{
		internal static readonly StorageManager Instance = new StorageManager ();

		public StorageVolume GetStorageVolume (Java.IO.File file) => file.Exists () ? new StorageVolume (file.AbsolutePath) : null;
	}

	[Register ("android/os/storage/StorageVolume", DoNotGenerateAcw = true)]
	public sealed partial class StorageVolume : Java.Lang.Object, IParcelable
	{
		readonly string path;

		internal StorageVolume (string path)
		{
			this.path = path;
		}

		internal const string ActionOpenExternalDirectory = "android.os.storage.action.OPEN_EXTERNAL_DIRECTORY";

		public Intent CreateAccessIntent (string directoryName)
		{
			return new Intent (ActionOpenExternalDirectory, Android.Net.Uri.Parse ("file://" + path));
		}
	}
}
