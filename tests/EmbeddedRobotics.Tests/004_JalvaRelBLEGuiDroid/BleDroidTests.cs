using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using JalvaRel.BLE.Gui;
using JalvaRel.BLE.Gui.Droid;
using Xunit;

namespace EmbeddedRobotics.Tests.BleGuiDroid
{
    public class BleDroidTests : IClassFixture<BleDroidHost>
    {
        readonly BleDroidHost _host;

        public BleDroidTests(BleDroidHost host)
        {
            _host = host;
        }

        [Fact]
        public void LauncherStartsMainActivityWithTheMainPage()
        {
            var activity = _host.Activity;
            Assert.Same(activity, ActivityManager.Top);
            var navigation = Assert.IsType<Xamarin.Forms.NavigationPage>(activity.FormsApplication.MainPage);
            Assert.IsType<MainPage>(navigation.RootPage);
        }

        [Fact]
        public void KeystoreFileHandedToTheAppWaitsForImport()
        {
            var file = Path.Combine(_host.DataRoot, "keys.drksi");
            File.WriteAllBytes(file, new byte[] { 1 });
            ActivityManager.Start(new Intent(Application.Context, typeof(MainActivity))
            {
                Action = Intent.ActionView,
                Data = Android.Net.Uri.Parse(new Uri(file).AbsoluteUri)
            }.SetFlags(ActivityFlags.SingleTop));
            Assert.Equal(file, FileSystemTools.PendingKeystore);
        }

        async Task<JalvaRel.BLE.BleDevice> Advertise(string line)
        {
            File.AppendAllText(_host.AdsFile, line + "\n");
            var address = line.Split(';')[0];
            JalvaRel.BLE.BleDevice device = null;
            await BleDroidHost.Until(() => (device = BleService.Instance.Devices.FirstOrDefault(d => d.Address.ToString(":") == address))?.Values.Count > 0);
            return device;
        }

        [Fact]
        public async Task AdvertisedSensorAppearsWithItsValues()
        {
            var device = await Advertise("00:1A:7D:DA:72:09;-60;WS3;000D=00F00300000300C9FF01210302480D");
            Assert.Equal("WS3", device.Type);
            Assert.Equal(-5.5, device.Values.Single(v => v.SourceSignal.Title == "Temperature").Value, 3);
            Assert.Equal(80.1, device.Values.Single(v => v.SourceSignal.Title == "Humidity").Value, 3);
        }
    }
}
