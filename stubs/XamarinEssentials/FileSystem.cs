// Stands in for Xamarin.Essentials.FileSystem: the app's data folder, under a settable root
// (Root; default: the user's local application data folder).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string Root { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public static string AppDataDirectory
        {
            get
            {
                var path = Path.Combine(Root, "files");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
