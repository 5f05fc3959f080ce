using System;
using System.Linq;
using System.Threading.Tasks;
using EmbeddedRobotics.Tests.BleGuiDroid;
using GattDevices;
using JalvaRel.BLE;
using JalvaRel.BLE.Gui;
using JalvaRel.BLE.Gui.ViewModels;
using OxyPlot.Series;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.BleGui.DevicePages;

namespace EmbeddedRobotics.Tests.BleGui
{
    /// <summary>
    /// The device pages that talk to their sensor over GATT (004's controllers against
    /// the GATT device stand-in on 127.0.0.1).
    /// </summary>
    public class GattPageTests
    {
        static T Serve<T>(BleDroidHost host, T device) where T : GattDevice
        {
            host.Devices.Add(device);
            return device;
        }

        [Fact]
        public async Task ViPenViPen2ToolsAndGti7DriveTheirDevices()
        {
            using var host = new BleDroidHost();
            var pen = Serve(host, new ViPenDevice("00:1A:7D:DA:74:01"));
            var page = Show(new ViPenSiglalPage(Device("VPN", pen.Address)));
            var plot = await page.viewModel.ReadData(true);
            Assert.Equal(1600, ((LineSeries)plot.Series.Single()).Points.Count);
            Assert.Equal("V=2.83", page.viewModel.V);
            var left = page.viewModel.ReadData(true);
            Appear(page);
            ((IPageController)page).SendDisappearing();
            Assert.Null(await left);

            var pen2 = Serve(host, new ViPen2Device("00:1A:7D:DA:74:02"));
            var page2 = Show(new ViPen2SiglalPage(Device("VP2", pen2.Address, (0, 77, ""), (7, 80, ""))));
            var vm = (ViPen2ViewModel)page2.BindingContext;
            await vm.ReloadSettings();
            await vm.Operation();
            Assert.NotNull(page2.Plot.Model);
            var tools = Show(new ViPen2ToolsPage(vm));
            Appear(tools);
            await Until(() => tools.ViewModel != null);
            ((IMenuItemController)tools.ToolbarItems[0]).Activate(); // OFF
            await Until(() => pen2.LastCommand == (uint)VIPEN2_BT_COMMAND.OFF && !tools.ViewModel.IsBusy);

            var gti = Serve(host, new Gti7Device("00:1A:7D:DA:74:08"));
            var gpage = Show(new GTI7Page(Device("GT7", gti.Address)));
            await gpage.ViewModel.SetVoltageValue(120);
            await Until(() => gti.Voltage == 120);
        }

        [Fact]
        public async Task ViBlockPagesReadAndCalibrateTheUnit()
        {
            using var host = new BleDroidHost();
            var unit = Serve(host, new ViBlockDevice("00:1A:7D:DA:74:03"));
            var tabs = (TabbedPage)Show(new ViBlockDetails().GetDataPage(Device(ViBlockDetails.KEY, unit.Address)));
            var main = (ViBlockPageMainPage)tabs.Children[0];
            var model = main.ViewModel;
            await model.ReadSetup();
            Assert.True(model.SetupExists);
            Assert.EndsWith("\"" + model.Setup.Name + "\"", model.DeviceTitle);

            await model.ReadMeasure();
            Assert.NotNull(model.Diagnostic.State);
            Assert.NotEmpty(model.HarmonicsModel.Series);

            await model.ReadRaw();
            Assert.Equal(3, model.RawModel.Series.Count);
            Assert.Equal(2048, model.SourceSignals[0].SourceSignal.Length);
            // The raw block is acceleration: its velocity spectrum shows the diagnosis' 1st harmonic (mm/s).
            var raw = model.SourceSignals[0];
            var h = model.CurrentMeasure.Value.harmonics[0];
            Assert.InRange(raw.Spectrum.Skip((int)(h.Frequency / raw.SpectrumStep) - 1).Take(3).Max(), 0.5 * h.Amplitude, 2 * h.Amplitude);

            // Calibration: channel 0's readings come from the unit's advertisements while it runs
            // (velocity of vpo slot n at address 5 + n, 0.01 mm/s).
            var slot = model.Setup.Setup.vpo.ToList().IndexOf(1);
            var ad = new BleData { Address = model.Device.Address.Data, DeviceName = ViBlockDetails.KEY, Payload = new byte[] { 0, 1, 0, 0, 0, 1, (byte)(5 + slot), 0xF4, 0x01 } };
            Show(new ViBlockPageCalibration(model));
            var calibration = model.Calibrate(0, 1);
            await Until(() => model.CurrentItem != null);
            for (var i = 0; i < 8; i++)
                BleService.Instance.Receive(ad, false);
            await calibration;
            Assert.True(model.Cal0.Good);
            Assert.Equal(2f, model.Setup.NewCoeff[0], 3);
        }

        [Fact]
        public async Task UniversalAndWs4SettingsAreWrittenOverGattAfterThePin()
        {
            using var host = new BleDroidHost();
            var ws = Serve(host, new UniversalDevice("00:1A:7D:DA:74:04"));
            var nav = Show(new NavigationPage(new ContentPage()));
            var page = new WS4SettingsPage(Device("WS4", ws.Address));
            await PushWithPin(nav, page, "1234");
            await Until(() => page.ViewModel.ReadSucess);
            page.ViewModel.Pin = 4321;
            await page.ViewModel.WriteSetup(null);
            Assert.Equal(4321, ws.Settings.GetLong(0xFFFF, "Pn"));

            var universal = Serve(host, new UniversalDevice("00:1A:7D:DA:74:05"));
            var m10 = Device("M10", universal.Address);
            m10.Template = BleService.Instance.AllTempales.Single(t => t.TemplateKey == "M10");
            var upage = new UniversalSettingsPage(m10);
            await PushWithPin(nav, upage, "1234");
            await Until(() => upage.ViewModel.ReadSucess);
            upage.ViewModel.ModbusAddress = 9;
            upage.ViewModel.Baudrate.Value = UniversalSettingsBaudrate.B9600;
            await upage.ViewModel.WriteSetup(null);
            Assert.Equal(9, universal.Settings.GetLong(0xFFFF, "Ma"));
            Assert.Equal((long)UniversalSettingsBaudrate.B9600, universal.Settings.GetLong(0xFFFF, "Mb"));
            // A read started while one runs is refused and leaves the running one in charge.
            var reading = upage.ViewModel.ReadSetup();
            Assert.Null(await upage.ViewModel.ReadSetup());
            Assert.True(upage.ViewModel.IsReading);
            await reading;
            var again = new UniversalSettingsPage(m10);
            await PushWithPin(nav, again, "1234");
            await Until(() => Find<Entry>(again, e => e.Text == "9") != null);
        }

        [Fact]
        public async Task Vs3AndDb2SettingsAreWrittenOverGatt()
        {
            using var host = new BleDroidHost();
            var nav = Show(new NavigationPage(new ContentPage()));
            var vs3 = Serve(host, new UniversalDevice("00:1A:7D:DA:74:06"));
            var vpage = new VS3Page(Device("VS3", vs3.Address), false);
            await nav.PushAsync(Show(vpage));
            Appear(vpage);
            await Until(() => vpage.ViewModel.ReadSucess);
            var vsettings = new VS3SettingsPage(vpage.ViewModel);
            vpage.ViewModel.ModbusAddress = 12;
            await vsettings.ViewModel.WriteSetup(null);
            Assert.Equal(12, vs3.Settings.GetLong(0xFFFF, "Ma"));

            var db2 = Serve(host, new DB2Device("00:1A:7D:DA:74:07"));
            var dpage = new DB2SettingsPage(Device("DB2", db2.Address));
            await Until(() => dpage.ViewModel.CanWrite);
            Assert.Equal("DB2", dpage.ViewModel.EquipmentId);
            dpage.ViewModel.EquipmentId = "Pump 4";
            dpage.ViewModel.WarningThreshold = 2.5;
            await dpage.ViewModel.WriteSetup();
            var written = db2.Writes.Last().Value;
            Assert.Equal("Pump 4", System.Text.Encoding.ASCII.GetString(written, 23, 6));
            Assert.Equal(2.5f, BitConverter.ToSingle(written, 15));
        }

        /// <summary>Opens a settings page and answers its PIN prompt.</summary>
        static async Task PushWithPin(NavigationPage nav, Page page, string pin)
        {
            var before = Forms.Dialogs.Count(d => d.IsPrompt);
            await nav.PushAsync(Show(page));
            await Until(() => Forms.Dialogs.Count(d => d.IsPrompt) > before);
            var prompt = Forms.Dialogs.Last(d => d.IsPrompt);
            prompt.Answer(prompt.Buttons[0], pin);
        }
    }
}
