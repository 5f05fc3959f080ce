using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using EmbeddedRobotics.Tests.BleGuiDroid;
using GattDevices;
using JalvaRel.BLE.Gui;
using JalvaRel.BLE.Gui.ViewModels;
using JalvaRel.Data;
using OxyPlot.Series;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.BleGui.DevicePages;

namespace EmbeddedRobotics.Tests.BleGui
{
    /// <summary>
    /// The FDM's diagnosis, settings and spectrum pages show the blocks the unit sends;
    /// its settings go back to the unit over GATT.
    /// </summary>
    public class FdmPageTests
    {
        [Fact]
        public async Task InfoSettingsAndSpectrumPagesShowTheUnitsBlocks()
        {
            using var host = new BleDroidHost();
            var device = Device("FDM", "00:1A:7D:DA:73:11");

            var diag = new T_FDM_DiagInfoToBt();
            diag.RotorBarInfo.LeftHz = 49.876f;
            diag.RotorBarInfo.ECSDiagResults = T_ECSDiagResults.ECSDiagRes_RBC;
            diag.BearingInfo.BearingDiagResult = T_ECS_Bearing.ECS_Bear_Bad;
            var info = Show(new FDMInfoPage(device, diag.Serialize()));
            var text = info.ViewModel.Text.ToString();
            Assert.Contains("49.88", text);
            Assert.Contains("Трещина стержня", text);
            Assert.EndsWith("Плохое состояние", text);

            var settings = new T_FDM_Settings
            {
                TechIndex = new byte[FDM_Constants.BT_ID_CMD_Size],
                Reserve = new byte[FDM_Constants.Reserve],
                Nr = 1480,
                Nbals1 = 9
            };
            Encoding.ASCII.GetBytes("M-7").CopyTo(settings.TechIndex, 0);
            var page = Show(new FDMSettingsPage(device, settings.Serialize()));
            Assert.Equal(new[] { "M-7", "1480", "9", "0" }, All(page).OfType<Entry>().Select(e => e.Text));

            // Spectrum block: steps (short, long), ADC factor, reserve, then the lines.
            var coef = new T_FDM_BT_Coef { HSpectrStep = 0.5f, LSpectrStep = 0.1f, ADCToIKoef = 0.01f }.Serialize();
            var lines = new ushort[] { 0, 100, 1000 }.SelectMany(BitConverter.GetBytes);
            var plot = await new SpectrumPageViewModel().GetPlotModel(coef.Concat(lines).ToArray(), 2);
            var points = ((LineSeries)plot.Series.Single()).Points;
            Assert.Equal(1.0, points[2].X, 3);
            Assert.Equal(10.0, points[2].Y, 3);
        }

        [Fact]
        public async Task FdmSettingsAreReadAndWrittenOverGatt()
        {
            using var host = new BleDroidHost();
            var unit = new FdmDevice("00:1A:7D:DA:73:12");
            host.Devices.Add(unit);
            var fdm = new FDMSignalPage(Device("FDM", unit.Address));
            var nav = Show(new NavigationPage(fdm));
            ((IMenuItemController)fdm.ToolbarItems[2]).Activate(); // DeviceSettings
            await Until(() => nav.CurrentPage is FDMSettingsPage);
            var settings = (FDMSettingsPage)Show(nav.CurrentPage);
            Assert.Equal("M-01", settings.ViewModel.Name);
            settings.ViewModel.Rpm = 1500;
            ((IButtonController)Find<Button>(settings)).SendClicked();
            await Until(() => nav.CurrentPage == fdm);
            var written = unit.Settings.Deserialize<T_FDM_Settings>();
            Assert.Equal(1500, written.Nr);
            Assert.Equal("M-01", Encoding.ASCII.GetString(written.TechIndex).TrimEnd('\0'));
        }

        [Fact]
        public async Task FdmWithOlderFirmwareIsUpdatedWithTheShippedImage()
        {
            using var host = new BleDroidHost();
            var unit = new FdmDevice("00:1A:7D:DA:73:13");
            host.Devices.Add(unit);
            // Version 1/3 (address 0, high byte of address 7) against the shipped 1/4.
            var fdm = new FDMSignalPage(Device("FDM", unit.Address, (0, 1, ""), (7, 0x0300, "")));
            var current = new FDMSignalPage(Device("FDM", "00:1A:7D:DA:73:14", (0, 1, ""), (7, 0x0400, "")));
            var nav = Show(new NavigationPage(fdm));
            Appear(current);
            Assert.False(current.viewModel.UpdateVisible);
            Appear(fdm);
            await Until(() => fdm.viewModel.UpdateVisible);
            fdm.Update(null, EventArgs.Empty);
            await Until(() => nav.CurrentPage is FirmwarePage);
            ((IButtonController)Find<Button>(nav.CurrentPage)).SendClicked();
            await Until(() => nav.CurrentPage == fdm);
            Assert.Equal(System.IO.File.ReadAllBytes(Environment.GetEnvironmentVariable("ANDROID_STUB_ASSETS") + "/firmware/fdm.bin"), unit.Firmware);
        }
    }
}
