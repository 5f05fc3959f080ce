/*
 * Starts the Xamarin.Forms app on Android and connects the shared BleService to Android adapters.
 * OnCreate pins the font scale, registers this activity with DatabaseAdapter and replaces the BLE,
 * database and key storage adapters, all before base.OnCreate. It then requests missing runtime
 * permissions on API 23 and later, initializes the Forms, barcode and plot renderers, and loads
 * App. View intents for .drksi files, whether they arrive at launch or through OnNewIntent, are
 * resolved to a local path and stored in FileSystemTools.PendingKeystore. A finished permission
 * request restarts the BLE adapter, and firmware metadata is read from a bundled XML asset through
 * a loader delegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Content.PM;
using Xamarin.Forms.Platform.Android;
using ZXing.Mobile;
using JalvaRel.BLE;
using Android;
using Android.Content;
using Plugin.Permissions;
using Android.App;
using Android.Content.Res;
using Android.Provider;
using JalvaRel.Data;
using Android.Util;
using Android.Views;
using Android.Runtime;
using Plugin.Firmware.Android;
using Plugin.Firmware;
using System.IO.Compression;
using SQLite;
using Android.Net;
using netExtensionLib;
using netExtensionLib.Xml;

namespace JalvaRel.BLE.Gui.Droid
{
    /// <summary>
    /// Registers the activity for view, quick-view and send intents on file and content URIs of any
    /// MIME type. The path patterns differ only in how many dot-separated segments come before the
    /// drksi suffix.
    /// </summary>
    [Android.App.IntentFilter(new[] { Intent.ActionView, Intent.ActionQuickView, Intent.ActionSend },
           Categories = new string[] { Intent.CategoryDefault, Intent.CategoryBrowsable, Intent.CategoryOpenable },
           DataSchemes = new string[] { "file", "content" },
           DataHost = "*",
           DataMimeType = "*/*",
           DataPathPatterns = new string[]
           {
               @".*\\..*\\..*\\..*\\..*\\.drksi",
               @".*\\..*\\..*\\..*\\.drksi",
               @".*\\..*\\..*\\.drksi",
               @".*\\..*\\.drksi",
               @".*\\.drksi"
           },
           Icon = "@drawable/icon")]
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsAppCompatActivity
    {
        // Checked one by one on API 23 and later; only the ones not yet granted are requested, in
        // a single batch.
        string[] permissions = new string[]
        {
            Android.Manifest.Permission.AccessFineLocation,
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage,
            Android.Manifest.Permission.Bluetooth,
            Android.Manifest.Permission.BluetoothAdmin,
            Android.Manifest.Permission.BluetoothPrivileged,
            Android.Manifest.Permission.Internet,
            Android.Manifest.Permission.Vibrate,
            Android.Manifest.Permission.WakeLock,
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.Flashlight
        };
        // Request code that identifies this batch in OnRequestPermissionsResult; results carrying
        // any other code are ignored there.
        static int PERMISSION_REQUEST = 10567;
        protected override void OnCreate(Bundle bundle)
        {
            // Runs before base.OnCreate, so the fixed font scale is already in place when the
            // Forms UI is created.
            InitFontScale();
            DatabaseAdapter.MainActivity = this;
            // Adapters are replaced before LoadApplication, so App starts with the Android
            // implementations already in BleService.Instance.
            InitBleService();
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            // Hands the updater a delegate, so firmware info is read from the bundled asset
            // whenever the updater asks for it.
            FirmwareUpdaterImplementation.FirmwareInfoLoader = GetFirmwareInfo;

            // Runtime permission requests exist only from API 23; earlier versions grant manifest
            // permissions at install time.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                // The request is asynchronous: startup continues, and the answer arrives later in
                // OnRequestPermissionsResult.
                ProcessPermissions();
            }
            Xamarin.Forms.Forms.Init(this, bundle);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            MobileBarcodeScanner.Initialize(Application);
            OxyPlot.Xamarin.Forms.Platform.Android.PlotViewRenderer.Init();
            LoadApplication(new App());

            Window.SetFlags(WindowManagerFlags.KeepScreenOn, WindowManagerFlags.KeepScreenOn);
            BleDataAdapter.CanRestart = true;

            // Handles the intent that launched the activity; intents sent while it is running
            // arrive through OnNewIntent.
            CheckIntent(Intent);
            CheckIntent(Intent);

            // Sends Bluetooth pairing-request broadcasts to PinBroadcastReceiver.
            RegisterReceiver(new PinBroadcastReceiver(), new IntentFilter(global::Android.Bluetooth.BluetoothDevice.ActionPairingRequest));
        }

        // Does nothing if demo devices already exist. Otherwise it initializes the default key
        // storage if that is missing and creates demo devices for two models. When the demo folder
        // has no files, it copies both demo databases from the assets. If Start succeeds, it runs
        // a file scan on the two database paths.
        private async void StartDemo()
        {
            if (BleService.Instance.DemoDevices == null)
            {
                var keyStorage = BleService.Instance.KeyStorage as BleKeyStorage;
                if (keyStorage != null && keyStorage.DefaultKeyStorege == null)
                {
                    await keyStorage.InitializeDefaultStorageAsync("<default-keystore-password>");
                }

                BleService.Instance.DemoDevices = new DemoDevices(FileSystemTools.Demo, false, new[] { "VS2", "WS3" });
                if (!BleService.Instance.DemoDevices.HasFiles)
                    BleService.Instance.DemoDevices.CopyFiles(FileSystemTools.Instance.GetAsset("demo/ad.db"), FileSystemTools.Instance.GetAsset("demo/data.db"));
                if (BleService.Instance.DemoDevices.Start())
                    FileSystemTools.Instance.FileScan(new[] { BleService.Instance.DemoDevices.AdPath, BleService.Instance.DemoDevices.DataPath });
            }
        }

        protected override void OnStop()
        {
            // Stops demo devices each time the activity is stopped; the null-conditional calls
            // make this harmless when no demo is running.
            BleService.Instance?.DemoDevices?.Stop();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            try
            {
                // Clears the restart flag before base.OnDestroy; any exception here is only
                // written to the console.
                BleDataAdapter.CanRestart = false;

                base.OnDestroy();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private string GetContentPath(string content)
        {
            try
            {
                if (string.IsNullOrEmpty(content))
                    return null;

                FileSystemTools.ClearContentTemp();
                var path = Path.Combine(FileSystemTools.ContentTemp, Path.GetFileName(content));
                using (FileStream outportStream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                using (Stream inputStream = ContentResolver.OpenInputStream(Android.Net.Uri.Parse(content)))
                {
                    inputStream.CopyTo(outportStream);
                    inputStream.Close();
                }

                return path;
            }
            catch
            {
                return null;
            }
        }

        // Acts only on ActionView intents that carry data. File URIs use their path as given,
        // content URIs are copied locally first, and other schemes leave the path null. The
        // extension check ignores case, so KEY.DRKSI also matches. Errors are swallowed.
        private void CheckIntent(Intent intent)
        {
            try
            {
                var ro = intent;
                if (ro != null && ro.Action == Intent.ActionView && ro.Data != null)
                {
                    string path = null;
                    switch (ro.Data.Scheme?.ToLowerInvariant())
                    {
                        case "file": path = ro.Data.Path; break;
                        case "content": path = GetContentPath(ro.DataString); break;
                    }

                    if (!string.IsNullOrEmpty(path) && Path.GetExtension(path).ToLowerInvariant() == ".drksi")
                        FileSystemTools.PendingKeystore = path;
                }
            }
            catch
            {
            }
        }

        // An intent delivered to the running activity is handled the same way as the launch
        // intent.
        protected override void OnNewIntent(Intent intent)
        {
            CheckIntent(intent);
            base.OnNewIntent(intent);
        }

        // Disposes the previous BLE adapter if it implements IDisposable. The finally block
        // installs fresh adapters even when disposal throws, but that exception still propagates
        // to the caller.
        private static void InitBleService()
        {
            try
            {
                (BleService.Instance.BleAdapter as IDisposable)?.Dispose();
            }
            finally
            {
                BleService.Instance.BleAdapter = new BleDataAdapter();
                BleService.Instance.DatabaseAdapter = new DatabaseAdapter();
                BleService.Instance.KeyStorage = new BleKeyStorage();
            }
        }

        // Forces FontScale to 1 and recomputes ScaledDensity from Density. For example, a density
        // of 2.75 yields a scaled density of 2.75 whatever the system text size setting is. On
        // failure the system scale stays in effect.
        private void InitFontScale()
        {
            try
            {
                var configuration = Resources.Configuration;
                configuration.FontScale = 1;
                DisplayMetrics metrics = new DisplayMetrics();
                WindowManager.DefaultDisplay.GetMetrics(metrics);
                metrics.ScaledDensity = configuration.FontScale * metrics.Density;
                BaseContext.Resources.UpdateConfiguration(configuration, metrics);
            }
            catch
            {
            }
        }

        // Reads a whole asset as text; it throws if the asset does not exist.
        public string GetAssetText(string path)
        {
            string result;
            using (var sr = new StreamReader(Android.App.Application.Context.Assets.Open(path)))
            {
                result = sr.ReadToEnd();
            }

            return result;
        }

        // Deserializes firmware/versioninfo.xml into a list. A missing or malformed file yields an
        // empty list instead of an exception.
        public List<FirmwareInfo> GetFirmwareInfo()
        {
            try
            {
                return GetAssetText("firmware/versioninfo.xml").StringDeserializeAs<List<FirmwareInfo>>();
            }
            catch
            {
                return new List<FirmwareInfo>();
            }
        }

        private void ProcessPermissions()
        {
            var request = new List<string>();
            foreach (var p in permissions)
            {
                if (CheckSelfPermission(p) != Permission.Granted)
                    request.Add(p);
            }

            // When every permission is already granted, nothing is requested, so no result
            // callback follows.
            if (request.Count > 0)
                RequestPermissions(request.ToArray(), PERMISSION_REQUEST);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            try
            {
                if (requestCode == PERMISSION_REQUEST)
                {
                    // Forwards the result to the Permissions plugin, then restarts the BLE adapter
                    // whichever permissions were granted; any exception is swallowed.
                    PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                    BleService.Instance.BleAdapter?.Restart();
                }
            }
            catch { }
        }
    }
}
