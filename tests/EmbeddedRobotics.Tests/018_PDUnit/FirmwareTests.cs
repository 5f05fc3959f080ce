using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.BLE;
using JalvaRel.BLE.Mapping;
using PDUnit;
using PDUnit.Communication;
using PDUnit.Views;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.Headless;
using static EmbeddedRobotics.Tests.PDUnitHeadless;

namespace EmbeddedRobotics.Tests.PDUnitApp
{
    /// <summary>
    /// The firmware update of the PD unit over Bluetooth, against the device stand-in
    /// (stubs/PDUnitDevice) that the Bluetooth socket reaches on a loopback port.
    /// </summary>
    public class FirmwareTests
    {
        [Fact]
        public async Task Firmware_NewerImageIsUploadedToTheUnitWithProgress()
        {
            Start();
            var assets = Directory.CreateTempSubdirectory("pdunit-assets").FullName;
            var image = Enumerable.Range(0, 3000).Select(i => (byte)(i * 13)).ToArray();
            Directory.CreateDirectory(Path.Combine(assets, "firmware"));
            File.WriteAllBytes(Path.Combine(assets, "firmware", "cpu.bin"), image);
            using var unit = new PDUnitDevice.PDUnitDeviceServer(new PDUnitDevice.MeasurementFile { Version = "1.00/1/1.00/1.00" });
            unit.Start();
            var saved = new[] { "ANDROID_STUB_ASSETS", "ANDROID_STUB_BT_PORT", "ANDROID_STUB_BT_DEVICES" }.ToDictionary(n => n, Environment.GetEnvironmentVariable);
            VersionManager.Firmware.TryGetValue("PDU", out var firmware);
            try
            {
                Environment.SetEnvironmentVariable("ANDROID_STUB_ASSETS", assets);
                Environment.SetEnvironmentVariable("ANDROID_STUB_BT_PORT", unit.Port.ToString());
                Environment.SetEnvironmentVariable("ANDROID_STUB_BT_DEVICES", "PDU-1234=00:11:22:33:44:55");
                VersionManager.Firmware["PDU"] = new[] { new VersionInfo { DeviceType = "PDU", Type = 0, Version = "1.10", Path = "firmware/cpu.bin" } };
                var device = new BleDevice
                {
                    Template = new SignalGroup { TemplateKey = "PDU" },
                    Address = new BleAddress(new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 }),
                    Version = "1.00/1/1.00/1.00"
                };

                var page = new FirmwarePage(device);
                var nav = new NavigationPage(new ContentPage());
                Xamarin.Forms.Forms.Render(nav);
                await nav.PushAsync(page);
                Click(page.FindByName<Button>("upload"));
                await Until(() => nav.CurrentPage != page);

                Assert.Equal(image, unit.Installed[0]);
                Assert.Equal(1.0, page.FindByName<ProgressBar>("progress2").Progress);
                Assert.Equal("1.10", device.Version);
            }
            finally
            {
                foreach (var v in saved)
                    Environment.SetEnvironmentVariable(v.Key, v.Value);
                if (firmware != null)
                    VersionManager.Firmware["PDU"] = firmware;
                else
                    VersionManager.Firmware.Remove("PDU");
            }
        }
    }
}
