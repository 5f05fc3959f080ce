using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PDUnit.DataModel
{
    /// <summary>
    /// The app's folders, all under the storage root the platform gives (IFileSystemHelper), or
    /// under the app data folder when there is none; and the media scan of written files.
    /// </summary>
    public static class FileService
    {
        private static IFileSystemHelper Helper
        {
            get
            {
                try
                {
                    return DependencyService.Get<IFileSystemHelper>();
                }
                catch
                {
                    return null;
                }
            }
        }

        public static string Root
        {
            get
            {
                string root;
                try
                {
                    root = Helper?.GetStorageRoot();
                }
                catch
                {
                    root = null;
                }
                if (string.IsNullOrEmpty(root))
                    root = Xamarin.Essentials.FileSystem.AppDataDirectory;
                return root;
            }
        }

        private static string Folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The stored measurements (the file browser's root).
        /// </summary>
        public static string Path => Folder(System.IO.Path.Combine(Root, "Data"));

        /// <summary>
        /// The app's private folder.
        /// </summary>
        public static string Personal => Xamarin.Essentials.FileSystem.AppDataDirectory;

        public static string Settings => Folder(System.IO.Path.Combine(Root, "Settings"));
        public static string TaskPath => Folder(System.IO.Path.Combine(Root, "Tasks"));
        public static string Backup => Folder(System.IO.Path.Combine(Root, "Backup"));
        public static string Broadcast => Folder(System.IO.Path.Combine(Root, "Broadcast"));
        public static string TempPath => Folder(System.IO.Path.Combine(Root, "Temp"));

        /// <summary>
        /// Application update packages.
        /// </summary>
        public static string Patch => Folder(System.IO.Path.Combine(Root, "Patch"));

        /// <summary>
        /// Creates the folder of a new folder entry under its parent.
        /// </summary>
        public static void Create(StorageEntry item)
        {
            if (item.Type != StorageEntryType.Folder)
                return;
            if (string.IsNullOrEmpty(item.Path) || System.IO.Path.GetFileName(item.Path) != item.Name)
                item.Path = System.IO.Path.Combine(item.Parent?.Path ?? Path, item.Name);
            Directory.CreateDirectory(item.Path);
        }

        /// <summary>
        /// Lets the platform's media index know of new, changed or removed files.
        /// </summary>
        public static void FileScan(IEnumerable<string> paths)
        {
            try
            {
                Helper?.FileScan(paths);
            }
            catch
            {
            }
        }

        public static Task FileScanAsync(IEnumerable<string> paths) => Task.Run(() => FileScan(paths));

        private static void Clear(string path)
        {
            foreach (var d in Directory.GetDirectories(path))
                Directory.Delete(d, true);
            foreach (var f in Directory.GetFiles(path))
                File.Delete(f);
        }

        public static Task ClearTempAsync() => Task.Run(() => Clear(TempPath));

        public static Task ClearBroadcastAsync() => Task.Run(() => Clear(Broadcast));
    }
}
