/*
 * Downloads and installs product updates. DownloadXml fetches and deserializes the product list,
 * while Download and DownloadProduct save a file under a folder. All three report failures through
 * the Message event instead of throwing. StartInstallProduct copies the UpdateInstaller executable
 * into ROOT, starts it with the product id, the calling executable and the installer path, and
 * then ends the current process. FinishInstallProduct takes those same three values, uninstalls
 * the old MSI product, installs the new package and relaunches the executable. Credentials apply
 * to every download.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Serialization;

namespace UpdateInstaller
{
    public class Updater
    {
        public const string SELFNAME = "UpdateInstaller.exe";
        public const string MAN = "Jalvarel";
        public const string UPDATER_DIR = "Inva update service";

        public readonly string ROOT;

        static Updater()
        {
            // Runs once before first use and sets the allowed protocols on ServicePointManager,
            // which affects every web request in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
      

        /// <summary>
        /// With createDirectories false, ROOT stays null, so CopySelf, DownloadProduct and
        /// StartInstallProduct cannot be used. Otherwise the two nested folders under the common
        /// application data folder are created as needed.
        /// </summary>
        public Updater(bool createDirectories = true)
        {
            if (createDirectories)
            {
                ROOT = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), MAN);

                if (!Directory.Exists(ROOT))
                    Directory.CreateDirectory(ROOT);

                ROOT = Path.Combine(ROOT, UPDATER_DIR);

                if (!Directory.Exists(ROOT))
                    Directory.CreateDirectory(ROOT);
            }
        }

        public static DirectoryInfo GetBaseDir() => new FileInfo(Assembly.GetEntryAssembly().Location).Directory;

        /// <summary>
        /// Finds the first UpdateInstaller.exe anywhere below the entry assembly's folder and
        /// copies it into ROOT, replacing an earlier copy. Returns null when no such file exists.
        /// </summary>
        private string CopySelf()
        {
            // Copy self 
            FileInfo self = GetBaseDir().EnumerateFiles(SELFNAME, SearchOption.AllDirectories).FirstOrDefault();

            if (self == null) 
                return null;

            string newself = Path.Combine(ROOT, self.Name);

            if (File.Exists(newself))
                File.Delete(newself);

            File.Copy(self.FullName, newself);

            return newself;
        }


        public string DownloadProduct(ProductInfo product)
        {
            string path;

            // Each product downloads into its own folder named after the product. Null is returned
            // when the download fails or leaves no file.
            string dst = Path.Combine(ROOT, product.Name);

            if (Download(product.Path, dst, out path) && File.Exists(path))
                return path;

            return null;
        }

        public void FinishInstallProduct(string id, string path, string exe)
        {
            InstallMsi(path, id, exe);
        }

        private void InstallMsi(string filename, string id, string exe)
        {
            if (Guid.TryParse(id, out Guid productId))
            {
                // The triple braces put literal braces around the GUID, so the product code
                // reaches msiexec in braces. An id that is not a GUID skips the uninstall step.
                var startInfo = new ProcessStartInfo("msiexec", $"/passive /x {{{productId}}}"); //uninstall
                // Each msiexec run is awaited, so installation starts only after removal finishes,
                // and the relaunch only after installation.
                Process.Start(startInfo).WaitForExit();
            }

            ProcessStartInfo info = new ProcessStartInfo("msiexec", $" /passive /i \"{filename}\""); //install
            Process.Start(info).WaitForExit();
            if(File.Exists(exe))
                LaunchExe(exe);
        }

        private void LaunchExe(string exepath)
        {
            ProcessStartInfo info = new ProcessStartInfo(exepath);
            // DirectoryInfo.Parent of the executable path is its containing folder, which becomes
            // the working directory.
            info.WorkingDirectory = new DirectoryInfo(exepath).Parent.FullName;
            Process.Start(info);
        }

        /// <summary>
        /// The arguments use the -name="value" form that Arguments splits on '=' and unquotes, e.g.
        /// -id="..." -exe="..." -path="...". The "runas" verb asks for elevation. Environment.Exit
        /// ends this process right after the start, so the call does not return once the copy was
        /// found.
        /// </summary>
        public void StartInstallProduct(string installer, ProductInfo product, bool runAsAdmin = false)
        {
            if (string.IsNullOrEmpty(installer))
                return;

            string self = CopySelf();

            if (string.IsNullOrEmpty(self))
                return;

            string exepath = Assembly.GetEntryAssembly().Location;

            string args = $"-id=\"{product.Id}\" -exe=\"{exepath}\" -path=\"{installer}\"";

            ProcessStartInfo startInfo = new ProcessStartInfo(self, args);

            if (runAsAdmin)
                startInfo.Verb = "runas";

            Process.Start(startInfo);

            Environment.Exit(0);
        }

        public ICredentials Credentials { get; set; }

        public bool DownloadXml<T>(string uri, out T file)
        {
            // On failure, file stays default and the exception text goes to Message.
            file = default(T);

            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Credentials = Credentials;

                    byte[] data = client.DownloadData(uri);

                    file = netExtensionLib.Xml.SerializationExtension.FileDeserializeAs<T>(data); 

                    return true;
                }
            }
            catch (Exception ex)
            {
                OnMessage(ex.Message);

                return false;
            }
        }

        public bool Download(string uri, string root, out string path)
        {
            path = null;

            try
            {
                // A relative or malformed uri throws here and is reported like a download failure.
                Uri link = new Uri(uri);

                if (link.Segments == null || link.Segments.Length == 0)
                    return false;

                if (!Directory.Exists(root))
                    Directory.CreateDirectory(root);

                // The file takes the last path segment as its name; for example, /files/app.apk is
                // saved to root/app.apk. path is set before the download, so it can be non-null
                // after a failed download; only the return value tells success.
                path = Path.Combine(root, link.Segments[link.Segments.Length - 1]);

                using (WebClient client = new WebClient())
                {
                    client.Credentials = Credentials;

                    client.DownloadFile(link, path);

                    return true;
                }
            }
            catch (Exception ex)
            {
                OnMessage(ex.Message);

                return false;
            }
        }

        public event UpdaterMessageEventHandler Message;

        protected virtual void OnMessage(string message)
        {
            Message?.Invoke(this, new UpdaterMessageEventArgs(message));
        }
    }

    public class UpdaterMessageEventArgs : EventArgs
    {
        public UpdaterMessageEventArgs(string message)
        {
            Messaage = message;
        }

        public string Messaage { get; private set; }
    }
}
