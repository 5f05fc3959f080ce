using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.BLE;
using JalvaRel.BLE.Standard;
using PDUnit;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
using PDUnit.Views;
using PDUnitDevice;
using PrpsDX.ViewModels;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.Headless;
using static EmbeddedRobotics.Tests.PDUnitHeadless;

namespace EmbeddedRobotics.Tests.PDUnitApp
{
    /// <summary>
    /// The device list and the live measurement screens, against the PD unit stand-in
    /// (stubs/PDUnitDevice) reached through the app's Bluetooth connection (019) and stubs/Android's
    /// socket on 127.0.0.1.
    /// </summary>
    [Collection("PDUnitDevice")]
    public class DeviceTests : IDisposable
    {
        private readonly PDUnitDeviceServer _device;

        public DeviceTests()
        {
            _device = new PDUnitDeviceServer(MeasurementFile.Parse(new[] { "device PDU", "pulse 45 -42", "pulse 225 -45" }));
            _device.Start();
            Environment.SetEnvironmentVariable("ANDROID_STUB_BT_PORT", _device.Port.ToString());
            Environment.SetEnvironmentVariable("ANDROID_STUB_BT_DEVICES", "PDU-1234=00:11:22:33:44:55;AR7-77=00:11:22:33:44:66");
            Start();
        }

        public void Dispose()
        {
            DeviceController.Current?.Dispose();
            BluetoothConnectionService.Current.Stop().Wait();
            _device.Dispose();
        }

        private static DeviceManagerPage Devices => (DeviceManagerPage)((MainPage)Application.Current.MainPage).DevicePage;

        private static Page Top => Devices.Navigation.NavigationStack.Last();

        private static async Task<ActionPage> OpenDevice(string name)
        {
            while (Devices.Navigation.NavigationStack.Count > 1)
                await Back();
            await Devices.ViewModel.RefreshAsync();
            await Devices.OpenDevice(Devices.ViewModel.VisibleDevices.Single(d => d.Name == name));
            return Assert.IsType<ActionPage>(Top);
        }

        private static async Task<T> Press<T>(Page page, string automationId) where T : Page
        {
            Click(Find<Button>(page, b => b.AutomationId == automationId));
            await Until(() => Top is T);
            ((IPageController)Top).SendAppearing();
            return (T)Top;
        }

        /// <summary>
        /// Goes back, telling the page it disappeared as the platform does.
        /// </summary>
        private static async Task Back()
        {
            var page = await Devices.Navigation.PopAsync();
            ((IPageController)page).SendDisappearing();
        }

        private static void Tap(GainView gain, string name)
        {
            var view = Find<View>(gain.FindByName<View>(name), v => v.GestureRecognizers.Count > 0);
            ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);
        }

        [Fact]
        public async Task DeviceList_ShowsThePairedUnit_AndItsActionsOpenTheirScreens()
        {
            await Devices.ViewModel.RefreshAsync();
            var unit = Devices.ViewModel.VisibleDevices.Single(d => d.Type == "PDU");
            Assert.Equal("1234", unit.UniqueId);

            var actions = await OpenDevice("PDU-1234");
            await Press<UhfPageTabbed>(actions, "UHFRoot");
            await Until(() => _device.IsStreaming && _device.Action == (byte)PDUnit.ViewModels.DeviceActionType.UHFRoot);
            await Back();
            await Until(() => !_device.IsStreaming);
            Assert.Equal(Translate.Get("ACRoot"), (await Press<TevPageTabbed>(actions, "ACRoot")).Title);
            await Back();
            await Press<TevPageTabbed>(actions, "TEVRoot");
            await Back();
            var hf = await Press<HFPageTabbed>(actions, "HFRoot");
            Assert.Equal((Translate.Get("HFRoot"), Translate.Get("Mv")), (hf.Title, hf.Prpd.YaxisUnits));
            // its settings open over it, and their Save closes them and keeps the setting
            ((IMenuItemController)hf.ToolbarItems.Single(t => t.Text == Translate.Get("CommonSettings"))).Activate();
            await Until(() => hf.Navigation.ModalStack.LastOrDefault() is SettingsPage);
            AppSettings.Default.Waveform.CableLength = 321;
            Click(Find<Button>(hf.Navigation.ModalStack.Last()));
            await Until(() => hf.Navigation.ModalStack.Count == 0);
            Assert.Equal(321, AppSettings.FromLocation(FileService.Personal).Waveform.CableLength);
            await Back();
            await Press<FileBrowserTabbedPage>(actions, "Archive");
            await Back();
            var test = await Press<ActionPage>(actions, "TestMode");
            Click(Find<Button>(test, b => b.AutomationId == "SelfCheck"));
            Assert.Equal(Translate.Get("Ok"), (await Accept()).Message);
        }

        [Fact]
        public async Task LivePrpdAndPrps_FillFromTheUnitsData()
        {
            var page = await Press<UhfPageTabbed>(await OpenDevice("PDU-1234"), "UHFRoot");
            var prpd = page.Children.OfType<MatrixPRPDPage>().Single();
            var prps = page.Children.OfType<OnlinePDPage>().Single().Prps;
            prps.Start();
            await Until(() => prpd.Prpd != null && prpd.Prpd.Matrix.Cast<uint>().Sum(c => c) > 0);
            // the strongest pulse
            Assert.Contains("-42", prpd.MessageLabel.Text);

            await Until(() =>
            {
                prps.ViewModel.Append(prps.ViewModel.Buffer.Get(prps.ViewModel.Type, 1000), true);
                return prps.ViewModel.CycleCount > 0;
            });
            // Larger than the 256 × 256 colour map, so each of its cells covers a pixel.
            prps.Init(512, 512);
            prps.RenderScene(prps.ViewModel.Scene);
            var pixels = prps.BufferedBitmap.BackBuffer;
            // Besides the grey background and the white axes, the pulses' colours are drawn.
            Assert.Contains(Enumerable.Range(0, pixels.Length / 4), i => pixels[i * 4] != pixels[i * 4 + 1] || pixels[i * 4 + 1] != pixels[i * 4 + 2]);
            prps.Stop();
        }

        [Fact]
        public async Task GainScaleRecordAndFilter_ChangeTheUnitAndRecordAWaveform()
        {
            var page = await Press<UhfPageTabbed>(await OpenDevice("PDU-1234"), "UHFRoot");
            var gain = page.Children.OfType<MatrixPRPDPage>().Single().Gain;
            await Until(() => _device.IsStreaming);

            var starts = _device.StartCount;
            var before = PDUnitOnlineReader.GainLevel;
            Tap(gain, "gainButtonI");
            await Until(() => _device.StartCount > starts);
            Assert.Equal(before + 10, _device.Gain);

            var band = AppSettings.Default.Uhf.Band.Value;
            Tap(gain, "imageFilter");
            Assert.NotEqual(band, AppSettings.Default.Uhf.Band.Value);

            AppSettings.Default.Uhf.Scale.Max = -37;
            gain.AppendValue(-40, JalvaRel.Data.MeasurementType.UHF);
            Tap(gain, "scaleButton2");
            Assert.Equal(-20, AppSettings.Default.Uhf.Scale.Max);

            Tap(gain, "recButton");
            Assert.True(DeviceController.Current.IsRec);
            var file = DeviceController.Current.LastSavedFile;
            await Task.Delay(500);
            Tap(gain, "recButton");
            await Until(() => Top is FileBrowserTabbedPage);
            Assert.True(File.Exists(Path.ChangeExtension(file, "mswf")));
            using (var player = new JalvaRel.IO.RuntimePlayer(file, true))
                Assert.NotEmpty(player.IndexKeys);
            PDUnitOnlineReader.GainLevel = before;
        }

        [Fact]
        public async Task AcMeasurementAndAcousticLocation_GiveAResult()
        {
            var ac = await Press<TevPageTabbed>(await OpenDevice("PDU-1234"), "ACRoot");
            var levels = ac.Children.OfType<ACPage>().Single();
            _device.Measurement = MeasurementFile.Parse(new[] { "pulse 90 20", "pulse 270 10" });
            var values = ((IElementController)((Grid)levels.Content).Children[1]).LogicalChildren.OfType<Label>().Where(l => l.FontSize == 28).ToList();
            await Until(() => values.Any(l => double.TryParse(l.Text, out var v) && v > 15));

            _device.Measurement = MeasurementFile.Parse(new[] { "device AR7", "pulse 90 120", "source 0.15 0.15 0.1" });
            var ar7 = await Press<AR700MainTabbed>(await OpenDevice("AR7-77"), "ACRoot");
            var location = ar7.Children.OfType<ACLocPage>().Single();
            location.Attach();
            await Until(() => location.ViewModel.FinalPoint != null);
            Assert.StartsWith("L = ", location.ViewModel.Depth);
            Assert.InRange(location.ViewModel.FinalPoint.DistanceTo2D(location.ViewModel.CoordinatesAbsolute.Aggregate(new JalvaRel.Data.SensorPoint(0, 0, 0), (a, s) => new JalvaRel.Data.SensorPoint(a.X + s.X / 4, a.Y + s.Y / 4, 0))), 0, 0.15);
        }
    }
}
