/*
 * Provides Android-side file and UI helpers. These build paths in the app's private folder, read
 * packaged assets into byte arrays and ask the media scanner to index files. They also show toast
 * messages and report the app's external files directory. The scan and toast calls swallow every
 * exception, so their failures are never seen by callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace JalvaRel.BLE.Gui.Droid
{
    public static class FileHelper
    {
        public static string GetLocalFilePath(string filename)
        {
            // The app's private files directory (SpecialFolder.Personal on Xamarin.Android, empty elsewhere).
            return Path.Combine(FileSystem.AppDataDirectory, filename);
        }
    }
    public class FileSystemHelper : IFileSystemHelper
    {
        public void FileScan(IEnumerable<string> paths)
        {
            StartScanFiles(paths);
        }

        public byte[] GetAsset(string path)
        {
            using (var stream = Android.App.Application.Context.Assets.Open(path))
            {
                return ReadFully(stream);
            }
        }

        /// <summary>
        /// Copies in 16 KB blocks until Read returns 0, so it works for streams whose length is
        /// unknown, such as asset streams; an empty stream gives an empty array. The input stream
        /// is left open for the caller to close.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            var buffer = new byte[16*1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        private static void StartScanFiles(IEnumerable<string> paths)
        {
            try
            {
                // Null MIME types and a null callback are passed, so nothing reports when indexing
                // finishes.
                Android.Media.MediaScannerConnection.ScanFile(Android.App.Application.Context, paths.ToArray(), null, null);
            }
            catch { }
        }

        public void LongAlert(string message)
        {
            try
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Long)
                    .Show();
            }
            catch { }
        }

        public void ShortAlert(string message)
        {
            try
            {
                Android.Widget.Toast.MakeText(Android.App.Application.Context, message, Android.Widget.ToastLength.Short)
                    .Show();
            }
            catch { }
        }

        /// <summary>
        /// Only moves the ScanFile call onto the thread pool; the task completes once that call
        /// returns.
        /// </summary>
        public async Task StartScanFilesAsync(IEnumerable<string> paths)
        {
            await Task.Run(() =>
            {
                StartScanFiles(paths);
            });
        }

        public string GetStorageRoot()
        {
            return Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath;
        }
    }
}
