using System.IO;
using System.Threading.Tasks;
using netExtensionLib.Xml;
using PDUnit.DataModel;
using PDUnit.Droid;
using UpdateInstaller;
using Xunit;
using static EmbeddedRobotics.Tests.Headless;
using static EmbeddedRobotics.Tests.PDUnitHeadless;

namespace EmbeddedRobotics.Tests.PDUnitApp
{
    /// <summary>
    /// The application update check against the update server stand-in (stubs/UpdateServer).
    /// </summary>
    public class UpdaterTests
    {
        [Fact]
        public async Task ApplicationUpdater_ReadsProductInfoAndDownloadsTheNewerPackage()
        {
            Start();
            var root = Directory.CreateTempSubdirectory("pdunit-update").FullName;
            using var host = new UpdateServer.FileHost(root);
            var package = new byte[] { 0x50, 0x4B, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(root, "pdunit-99.apk"), package);
            var info = new UpdateInfo();
            info.Products.Add(new ProductInfo { Key = "OTHER", Version = "100.0.1", Path = host.Address + "missing.apk" });
            info.Products.Add(new ProductInfo { Key = "PDU", Version = "99.0.1", Path = host.Address + "pdunit-99.apk" });
            info.FileSerializeAs(Path.Combine(root, "productinfo.xml"));
            ApplicationUpdater.UPDATE_URI = new[] { "http://127.0.0.1:1/productinfo.xml", host.Address + "productinfo.xml" };

            // the app's own updater, once the check it started with is over
            var updater = Main.Updater;
            await Until(() => !updater.IsProcessing);
            ApplicationUpdaterEventArgs found = null;
            updater.NewVersionAvailable += (s, e) => found = e;
            updater.StartCheck();
            await Until(() => found != null);

            Assert.Equal("99.0.1", found.Version);
            Assert.StartsWith(FileService.Patch, found.Path);
            Assert.Equal(package, File.ReadAllBytes(found.Path));
        }
    }
}
