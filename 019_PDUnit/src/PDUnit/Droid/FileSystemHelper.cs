/*
 * Android implementation of IFileSystemHelper, registered with the Xamarin.Forms
 * DependencyService. ReadDFile and WriteDFile share the static DFile and call GetUsb again
 * whenever it is null or unreadable. GetUsb asks for USB permission, then for access to an
 * external storage volume, and blocks while polling Main.ResultCode for the activity's answer, so
 * Main must be set before any storage call. The class also reads app assets, starts media scans,
 * returns storage paths and loads localized PD expert settings from assets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using Java.Util;
using Android.Hardware.Usb;
using Android.Content;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.OS.Storage;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Diagnostics.Contracts;
using static Android.Provider.ContactsContract;
using static Android.Icu.Text.IDNA;
using Java.IO;
using Android.Hardware.Biometrics;
using Android.App;
using PDUnit.Droid;
using netExtensionLib.Xml;
using JalvaRel.PdExpert;
using Stream = System.IO.Stream;
[assembly: Dependency(typeof(FileSystemHelper))]
namespace PDUnit.Droid
{
    public class FileSystemHelper : IFileSystemHelper
    {        
        private const int FILE_EXPORT_REQUEST_CODE = 12;
        #region File System
        /// <summary>
        /// Copies the stream in 16 KB chunks until Read returns 0. A 40 KB asset is read as 16 + 16
        /// + 8 KB, then the returned array holds all 40 KB.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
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

        /// <summary>
        /// Static and shared by every instance. ReadDFile and WriteDFile set it to null on any
        /// failure, so the next call acquires storage again.
        /// </summary>
        public static DFileTools DFile { get; set; }
        /// <summary>
        /// Holds the root passed to the most recent ReadDFile or WriteDFile. It is stored before
        /// storage is acquired.
        /// </summary>
        public static string DFileRoot { get; private set; }
        public List<string> ReadDFile(string root, string searchPattern)
        {
            try
            {
                DFileRoot = root;
                // GetUsb only returns a success flag, so DFile is checked again afterwards.
                if ((DFile == null) || !DFile.CanRead())
                    GetUsb();
                if (DFile == null)
                    throw new Exception("No task storage found!");

                return DFile?.SearchAndReadString(searchPattern);
            }
            catch
            {
                // Any exception, including "No task storage found!", clears DFile and is rethrown
                // unchanged.
                DFile = null;
                throw;
            }
        }

        /// <summary>
        /// If Dispose throws, the assignment to null is skipped and the exception is swallowed, so
        /// DFile stays set.
        /// </summary>
        public void CloseDFile()
        {
            try
            {
                DFile?.Root?.Dispose();
                DFile = null;
            }
            catch { }
        }

        public void WriteDFile(string root, string path, byte[] data, string name)
        {
            try
            {
                DFileRoot = root;
                if ((DFile == null) || !DFile.CanRead())
                    GetUsb();
                if (DFile == null)
                    throw new Exception("No task storage found!");
                // Same acquire, check and reset sequence as ReadDFile, but this writes data as the
                // named file under the subdirectory path.
                DFile?.WriteSubdir(path, data, name);
            }
            catch
            {
                DFile = null;
                throw;
            }
        }

        public byte[] GetAsset(string path)
        {
            // Uses the application context rather than an activity, so it works before Main is
            // set.
            using (Stream s = global::Android.App.Application.Context.Assets.Open(path))
            {
                return ReadFully(s);
            }
        }
        public string GetAssetText(string path)
        {
            using (StreamReader s = new StreamReader(global::Android.App.Application.Context.Assets.Open(path)))
            {
                return s.ReadToEnd();
            }
        }
        public void FileScan(IEnumerable<string> paths)
        {
            StartScanFiles(paths);
        }

        private static void StartScanFiles(IEnumerable<string> paths)
        {
            try
            {
                // Paths containing ".__override__" are left out of the scan. No completion
                // callback is passed, and errors are ignored.
                MediaScannerConnection.ScanFile(global::Android.App.Application.Context, paths.Where(f => !f.Contains(".__override__")).ToArray(), null, null);
            }
            catch { }
        }

        public static async Task StartScanFilesAsync(IEnumerable<string> paths)
        {
            await Task.Run(() => StartScanFiles(paths));
        }
        #endregion
        #region Permissions
        /// <summary>
        /// Must be set before GetPermission, TakeCardUriPermission or GetUsb run. They reset and
        /// poll its ResultCode.
        /// </summary>
        public static MainActivity Main { get; set; }
        /// <summary>
        /// Blocks the calling thread. Each attached USB device gets up to 40 seconds of polling
        /// every 200 ms, and the method returns true at the first device with permission. An
        /// exception for one device moves on to the next.
        /// </summary>
        private bool GetPermission(string ACTION_USB_PERMISSION)
        {
            var list = ((UsbManager)global::Android.App.Application.Context.GetSystemService(Context.UsbService)).DeviceList.Values.ToArray();
            // Resets the code so that a stale result from an earlier request cannot end the wait
            // early.
            Main.ResultCode = -1;
            foreach (var dev in list)
            {
                try
                {
                    PendingIntent pendingIntent = PendingIntent.GetBroadcast(global::Android.App.Application.Context, MainActivity.UsbPermissionRequestCode, new Intent(ACTION_USB_PERMISSION), 0);
                    UsbManager manager = (UsbManager)global::Android.App.Application.Context.GetSystemService(Context.UsbService);
                    manager.RequestPermission(dev, null);
                    var hasPermission = manager.HasPermission(dev);
                    if (hasPermission)
                        return hasPermission;
                    var sw = new System.Diagnostics.Stopwatch();
                    sw.Start();
                    while (sw.Elapsed.TotalSeconds < 40)
                    {
                        // The activity storing UsbPermissionRequestCode ends the wait even when
                        // permission is still false.
                        if (Main.ResultCode == MainActivity.UsbPermissionRequestCode) break;
                        hasPermission = manager.HasPermission(dev);
                        if (hasPermission) break;
                        Java.Lang.Thread.Sleep(200);
                    }
                    // A last check catches permission granted just as the result code arrived.
                    if (hasPermission || manager.HasPermission(dev))
                        return true;
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Only runs on API level 24 or higher, where it opens the volume access request for the
        /// given path. The answer comes back through the activity as CardAccessRequestCode. Lower
        /// levels do nothing, and errors are ignored.
        /// </summary>
        public void TakeCardUriPermission(string sdCardRootPath)
        {

            try
            {
                if ((int)Build.VERSION.SdkInt >= 24)
                {
                    var root = new Java.IO.File(sdCardRootPath);
                    var storageManager = (StorageManager)global::Android.App.Application.Context.GetSystemService(Context.StorageService);
                    var volume = storageManager.GetStorageVolume(root);
                    var intent = volume.CreateAccessIntent(null);
                    Main.StartActivityForResult(intent, MainActivity.CardAccessRequestCode);

                }
            }
            catch { }
        }

        /// <summary>
        /// After USB permission is granted, this lists /storage/ through a shell "ls" and takes the
        /// first entry whose lowercased name contains neither "emulated" nor "self", for example
        /// "/storage/usbdisk". Only that entry is tried: success needs Main.ResultCode to reach
        /// CardAccessRequestCode within 40 seconds. A timeout, no matching entry or no USB
        /// permission returns false.
        /// </summary>
        public bool GetUsb()
        {
            string ACTION_USB_PERMISSION = "com.glb.smartpd.USB_PERMISSION";
            if (GetPermission(ACTION_USB_PERMISSION))
            {
                var reader = new BufferedReader(new InputStreamReader(Java.Lang.Runtime.GetRuntime().Exec("ls /storage/").InputStream));
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (!line.ToLowerInvariant().Contains("emulated") && !line.ToLowerInvariant().Contains("self"))
                    {
                        var sdCardRootPath = "/storage/" + line;
                        Main.ResultCode = -1;
                        TakeCardUriPermission(sdCardRootPath);
                        var sw = new System.Diagnostics.Stopwatch();
                        sw.Start();
                        while (sw.Elapsed.TotalSeconds < 40)
                        {
                            if (Main.ResultCode == MainActivity.CardAccessRequestCode) return true; 
                            Java.Lang.Thread.Sleep(200);
                        }
                        return false;
                    }
                }
            }
            return false;            
        }
        #endregion
        public string GetRoot()
        {
            try
            {
                return global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
            }
            catch { return null; }
        }

        public string GetDocuments()
        {
            try
            {
                return global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDocuments).AbsolutePath;
            }
            catch { return null; }
        }

        /// <summary>
        /// Unlike GetRoot and GetDocuments this has no try, so an exception reaches the caller.
        /// </summary>
        public string GetStorageRoot()
        {
            return global::Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath;
        }

        /// <summary>
        /// Returns null when the chosen asset cannot be read or deserialized, whereas LoadTemplates
        /// returns an empty object.
        /// </summary>
        public PdExpertSettings LoadSettings()
        {
            string GetBaseTemplateFileName()
            {
                try
                {
                    var localize = new Localize();
                    var culture = localize.GetCurrentCultureInfo();
                    // Names are lowercased so the matches below ignore case.
                    var names = global::Android.App.Application.Context.Assets.List("pdexpert").Select(n => n.ToLowerInvariant()).ToArray();
                    // First tries the full culture name as converted by Localize.ConvertCulture,
                    // then the two-letter code, then English. For de-DE the second try is "Pd
                    // expert settings.de.pdes".
                    var f = "Pd expert settings." + Localize.ConvertCulture(culture.Name) + ".pdes";
                    if (names.Contains(f.ToLowerInvariant()))
                        return "pdexpert/" + f;
                    f = "Pd expert settings." + culture.TwoLetterISOLanguageName + ".pdes";
                    if (names.Contains(f.ToLowerInvariant()))
                        return "pdexpert/" + f;

                    return "pdexpert/Pd expert settings.en.pdes";
                }
                catch
                {
                    return "pdexpert/Pd expert settings.en.pdes";
                }
            }
            try
            {
                string text;
                using (StreamReader s = new StreamReader(global::Android.App.Application.Context.Assets.Open(GetBaseTemplateFileName())))
                {
                    text = s.ReadToEnd();
                }
                return text.StringDeserializeAs<PdExpertSettings>();
            }
            catch { return null; }
        }
    }
}
