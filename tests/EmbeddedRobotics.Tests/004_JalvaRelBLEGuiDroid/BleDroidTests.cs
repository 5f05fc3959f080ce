using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using GattDevices;
using JalvaRel.BLE.Gui;
using JalvaRel.BLE.Gui.Droid;
using Plugin.Firmware;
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

        static DeviceConnectionInfo Connection(GattDevice device) => new DeviceConnectionInfo { Connection = device.Address.Replace(':', '-') };

        T Serve<T>(T device) where T : GattDevice
        {
            _host.Devices.Add(device);
            return device;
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

        [Fact]
        public async Task DevicePageOpensWithItsValues()
        {
            var device = await Advertise("00:1A:7D:DA:72:08;-60;VS2;000D=00EF0300000300080201920102AC0D");
            var page = JalvaRel.BLE.Gui.SignalPages.SignalPageManager.GetPage(device);
            Xamarin.Forms.Forms.Render(page);
            var values = Assert.IsType<JalvaRel.BLE.Gui.ViewModels.SignalPageViewModel>(Assert.IsType<SignalPage>(page).BindingContext).Values;
            Assert.Equal(5.2, values.Single(v => v.SourceSignal.Title == "Velocity").Value, 3);
        }

        [Fact]
        public async Task ViPen2MeasurementDownloadsItsBlocks()
        {
            var device = Serve(new ViPen2Device("00:1A:7D:DA:72:02"));
            var token = new OperationToken();
            using var pen = VPen2ControlManager.GetController();
            Assert.True(await pen.ConnectAsync(Connection(device), token));
            var setup = new TVipen2MeasureSetup { Command = VIPEN2_BT_COMMAND.START, MeasType = MEAS_TYPE.WAVEFORM, Units = MEAS_UNITS.VELOCITY, Dx = SETUP_DX.DX_640_HZ, AllX = SETUP_ALLX.ALLX_1K };
            Assert.True(await pen.StartMeasurementAsync(Connection(device), token, JalvaRel.Data.Extensions.Serialize(setup)));
            var points = await (await pen.Download(Connection(device), token)).CheckAndConvert();
            Assert.Equal(1024, points.Length);
            Assert.Equal(4.0, points.Max(), 1);
        }

        [Fact]
        public async Task FirmwareRenameReachesTheDevice()
        {
            var device = Serve(new UniversalDevice("00:1A:7D:DA:72:07"));
            Assert.True(await CrossFirmwareManager.Current.SetName(Connection(device), "Pump 4"));
            Assert.Equal("Pump 4", device.Name);
        }
    }
}
