/*
 * Checks for and fetches a newer Android package in the background. StartCheck queues Check on a
 * task, and Check downloads the product list from the first address in UPDATE_URI that answers. It
 * then finds the entry keyed by KEY and compares that entry's version with CuurentVesion. When the
 * offer is newer, it reuses a package already stored in a per-version folder under
 * FileService.Patch, or downloads one there after clearing the other version folders. Either way
 * the file is reported through NewVersionAvailable. IsProcessing is true while a check runs, and
 * any failure ends the check quietly.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PDUnit.DataModel;
using PDUnit.Properties;
using UpdateInstaller;

namespace PDUnit.Droid
{
    public class ApplicationUpdater
    {
        private const string KEY = "PDU";
        private const string APK = "com.renvitor.smartpd.apk";

        /// <summary>Where productinfo.xml is looked for, in order: the setting PDUNIT_UPDATE_URI (addresses
        /// separated by ';') when the environment has it.</summary>
        public static string[] UPDATE_URI { get; set; } = Environment.GetEnvironmentVariable("PDUNIT_UPDATE_URI")?.Split(';') ?? new[]
        {
            "http://updates.example/inva/productinfo.xml"
        };

        public string CuurentVesion => CustomVersionInfo.Current.Version.ToString();

        public bool IsProcessing { get; private set; }

        object CheckLock { get; } = new object();


        public UpdateInstaller.Updater Updater { get; } = new UpdateInstaller.Updater();

        public static bool DownloadXml(Updater updater, string[] uri, out UpdateInfo products)
        {
            products = null;

            // Addresses are tried in array order and the first successful download wins. With an
            // empty array, or when every address fails, it returns false and products is null.
            for (int i = 0; i < uri.Length; i++)
            {
                if (updater.DownloadXml(uri[i], out products))
                    return true;
            }

            return false;
        }

        public void StartCheck()
        {
            // This only skips when a check is already marked running; Check repeats the test on
            // the worker thread.
            if (IsProcessing)
                return;

            Task.Factory.StartNew(() => Check());
        }

        /// <summary>
        /// Empties every version folder under FileService.Patch and deletes all of them except
        /// except. Paths are compared as strings, so except must be built with Path.Combine on
        /// FileService.Patch, like the enumerated paths are. Files directly inside except are
        /// deleted too, which is why Check calls this only when the package is not already there.
        /// The first error ends the sweep silently.
        /// </summary>
        private void Cleanup(string except)
        {
            try
            {
                foreach (var d in Directory.GetDirectories(FileService.Patch))
                {
                    foreach (var f in Directory.GetFiles(d))
                        File.Delete(f);

                    if (d != except)
                        Directory.Delete(d, true);
                }
            }
            catch
            {
            }
        }

        public event ApplicationUpdaterEventHandler NewVersionAvailable;

        protected virtual void OnNewVersionAvailable(string path, string version)
        {
            NewVersionAvailable?.Invoke(this, new ApplicationUpdaterEventArgs(path, version));
        }

        private void Check()
        {
            if (IsProcessing)
                return;

            // The lock serializes checks that both passed the IsProcessing test at the same
            // moment.
            lock (CheckLock)
            {
                try
                {
                    IsProcessing = true;

                    if (DownloadXml(Updater, UPDATE_URI, out UpdateInfo products))
                    {
                        var product = products.GetProduct(KEY);

                        if (product == null) return;

                        // Parsing or comparing throws when a version has fewer than three
                        // dot-separated parts or a non-numeric revision. The catch below then ends
                        // the check without raising an event.
                        var current = UpdaterAppInfo.AppVersion.Parse(CuurentVesion);
                        var update = UpdaterAppInfo.AppVersion.Parse(product.Version);

                        if (update.IsHigher(current))
                        {
                            // Each offered version gets its own folder; for example, version
                            // 2.3.15 goes to FileService.Patch/2-3-15.
                            string root = Path.Combine(FileService.Patch, $"{update.Major}-{update.Minor}-{update.Rev}");

                            if (!Directory.Exists(root))
                                Directory.CreateDirectory(root);

                            string pathToApk = Path.Combine(root, APK);

                            // A package already downloaded for this version is reported without
                            // being fetched again.
                            if (File.Exists(pathToApk))
                            {
                                OnNewVersionAvailable(pathToApk, product.Version);
                            }
                            else
                            {
                                Cleanup(root);

                                // The downloaded file is named after the last segment of
                                // product.Path, so the reported path can differ from APK. A later
                                // check only finds the stored file when the two names match.
                                if (Updater.Download(product.Path, root, out string path))
                                {
                                    OnNewVersionAvailable(path, product.Version);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Reset in finally so that a failed check, or one that returned early, does
                    // not block later StartCheck calls.
                    IsProcessing = false;
                }
            }
        }
    }

    public class ApplicationUpdaterEventArgs : EventArgs
    {
        public ApplicationUpdaterEventArgs(string path, string version)
        {
            Path = path;
            Version = version;
        }

        public string Path { get; }

        public string Version { get; }
    }
}
