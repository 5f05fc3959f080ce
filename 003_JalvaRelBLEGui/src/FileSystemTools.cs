using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The app's folders and files: exports under the shared storage root (RootPath), the user's
    /// keystore in the app's data folder, the default keystore among the assets, demo files, and
    /// content handed in by other apps.
    /// </summary>
    public static class FileSystemTools
    {
        public const string UserKeystoreName = "user-keystore.drksi";
        public const string DefaultKeystoreAsset = "keys/default-keystore.drksi";

        /// <summary>The platform's file services (DependencyService).</summary>
        public static IFileSystemHelper Instance => DependencyService.Get<IFileSystemHelper>();

        public static string RootPath
        {
            get
            {
                var path = Instance?.GetStorageRoot() ?? FileSystem.AppDataDirectory;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>A keystore file (.drksi) handed to the app, waiting to be imported.</summary>
        public static string PendingKeystore { get; set; }

        public static string LocalKeyStoragePath => Path.Combine(FileSystem.AppDataDirectory, UserKeystoreName);

        public static bool LocalKeyStorageExists() => File.Exists(LocalKeyStoragePath);

        public static void SaveUserKeys(byte[] data) => File.WriteAllBytes(LocalKeyStoragePath, data);

        /// <summary>The user's keystore, or null when there is none.</summary>
        public static byte[] GetUserKeys() => LocalKeyStorageExists() ? File.ReadAllBytes(LocalKeyStoragePath) : null;

        /// <summary>The keystore shipped with the app, or null when it has none.</summary>
        public static byte[] GetDefaultKeys()
        {
            try
            {
                return Instance?.GetAsset(DefaultKeystoreAsset);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A copy of the user's keystore, named with the time, to share; null when there is none.
        /// </summary>
        public static async Task<string> CretaeTempKeyStorageCopy()
        {
            if (!LocalKeyStorageExists())
                return null;
            var folder = Path.Combine(FileSystem.AppDataDirectory, "share");
            Directory.CreateDirectory(folder);
            foreach (var old in Directory.GetFiles(folder, "*.drksi"))
                File.Delete(old);
            var path = Path.Combine(folder, $"keystore_{DateTime.Now:yyyyMMdd_HHmmss}.drksi");
            var data = await File.ReadAllBytesAsync(LocalKeyStoragePath);
            await File.WriteAllBytesAsync(path, data);
            return path;
        }

        public static string Demo
        {
            get
            {
                var path = Path.Combine(RootPath, "demo");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string ContentTemp
        {
            get
            {
                var path = Path.Combine(FileSystem.AppDataDirectory, "content");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void ClearContentTemp()
        {
            foreach (var file in Directory.GetFiles(ContentTemp))
                File.Delete(file);
        }
    }
}
