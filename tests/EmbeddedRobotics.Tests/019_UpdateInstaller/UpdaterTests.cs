using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UpdateInstaller;
using Xunit;

namespace EmbeddedRobotics.Tests.UpdateInstallerTests
{
    public class UpdaterTests
    {
        [Fact]
        public void Updater_ReadsTheUpdateDescriptionAndDownloadsTheProduct()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var prefix = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var installer = new byte[] { 1, 2, 3, 4 };
            var xml = "<UpdateInfo><Products><ProductInfo><Id>9a1b6f0e-52c8-4c6e-9a56-3c1f2d7e8b10</Id><Name>unit</Name>" +
                      $"<Key>pd</Key><Path>{prefix}files/unit-setup.msi</Path><Size>4</Size></ProductInfo></Products></UpdateInfo>";
            using var http = new HttpListener();
            http.Prefixes.Add(prefix);
            http.Start();
            Task.Run(() =>
            {
                while (http.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = http.GetContext(); } catch { return; }
                    var path = ctx.Request.Url.AbsolutePath;
                    var body = path == "/update.xml" ? Encoding.UTF8.GetBytes(xml) : path == "/files/unit-setup.msi" ? installer : null;
                    if (body == null) { ctx.Response.StatusCode = 404; ctx.Response.Close(); }
                    else ctx.Response.Close(body, false);
                }
            });

            var updater = new Updater(false);
            string message = null;
            updater.Message += (s, e) => message = e.Messaage;
            Assert.True(updater.DownloadXml<UpdateInfo>(prefix + "update.xml", out var info));
            var product = info.GetProduct("9a1b6f0e-52c8-4c6e-9a56-3c1f2d7e8b10", "pd");

            var dir = Directory.CreateTempSubdirectory("upd").FullName;
            Assert.True(updater.Download(product.Path, dir, out var file));
            Assert.Equal(Path.Combine(dir, "unit-setup.msi"), file);
            Assert.Equal(installer, File.ReadAllBytes(file));
            Directory.Delete(dir, true);

            Assert.False(updater.DownloadXml<UpdateInfo>(prefix + "missing.xml", out _));
            Assert.Contains("404", message);
        }
    }
}
