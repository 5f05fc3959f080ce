using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalvaRel.BLE;
using JalvaRel.BLE.Gui;
using JalvaRel.Data.Security;
using netExtensionLib.Dataset;
using Plugin.Firmware;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.BleGui.BleAppHarness;

namespace EmbeddedRobotics.Tests.BleGui
{
    /// <summary>
    /// A sensor's firmware, name, AES key and exports, from its pages; the device answers through
    /// the harness's GATT device and settings control.
    /// </summary>
    [Collection("BleGui")]
    public class DeviceJobsTests
    {
        const string Address = "00:1A:7D:DA:71:13";

        static BleDevice Sensor(BleAppHarness h, string version = null)
        {
            h.Scanner.Report(Ad(Address, -60, (1, 1)));
            var device = h.Listed.Single();
            device.Version = version;
            return device;
        }

        static async Task<T> Open<T>(BleAppHarness h, T page) where T : Page
        {
            Xamarin.Forms.Forms.Render(page);
            await h.Main.Navigation.PushAsync(page);
            ((IPageController)page).SendAppearing();
            return page;
        }

        [Fact]
        public async Task FirmwareCheckShowsTheUpdateOnlyForOlderFirmware()
        {
            using var h = new BleAppHarness();
            var device = Sensor(h, "1.0");
            var page = await Open(h, (SignalPage)JalvaRel.BLE.Gui.SignalPages.SignalPageManager.GetPage(device));
            var update = All<Button>(page).First(b => b.Text == "Update firmware");
            await Until(() => update.IsVisible);

            device.Version = "1.2";
            var current = await Open(h, new SignalPage(device));
            await Task.Delay(50);
            Assert.False(All<Button>(current).First(b => b.Text == "Update firmware").IsVisible);
        }

        [Fact]
        public async Task FirmwareUpdateSendsTheShippedImage()
        {
            using var h = new BleAppHarness();
            var image = Enumerable.Range(0, 400).Select(i => (byte)i).ToArray();
            Directory.CreateDirectory(Path.Combine(TempFiles.Assets, "firmware"));
            File.WriteAllBytes(Path.Combine(TempFiles.Assets, "firmware", "tst.bin"), image);
            var page = await Open(h, new FirmwarePage(Sensor(h, "1.0")));
            await Until(() => page.FindByName<Span>("newText").Text == "1.2");

            Tap(page, "Update firmware");
            await Until(() => h.Top == h.Main);

            var writes = GattDevice.Writes;
            Assert.Equal(new byte[] { 1, 144, 1, 0, 0 }, writes.First().value);
            Assert.Equal(image, writes.Where(w => w.characteristic == FirmwareUpdaterImplementation.Data).SelectMany(w => w.value));
            Assert.Equal(new byte[] { 2 }, writes.Last().value);
            Assert.Equal(1.0, page.Token.Progress);
        }

        [Fact]
        public async Task RenameWritesTheNewNameToTheSensor()
        {
            using var h = new BleAppHarness();
            var device = Sensor(h);
            var packet = Ad(Address, -60);
            packet.Payload = new byte[] { 1, (byte)'P', (byte)'u', (byte)'m', (byte)'p', 0, 0 };
            h.Scanner.Report(packet);
            var page = await Open(h, new BTNamePage(device));
            var entry = page.FindByName<Entry>("entry");
            Assert.Equal("Pump", entry.Text);

            entry.Text = "Fan 2";
            Tap(page, "Save");
            await Until(() => h.Top == h.Main);

            Assert.Equal("Fan 2", Encoding.UTF8.GetString(GattDevice.Writes.Single(w => w.characteristic == FirmwareUpdaterImplementation.Name).value));
        }

        /// <summary>Opens the sensor's settings with a PIN and waits for them to be read.</summary>
        static async Task<WS4SettingsPage> Settings(BleAppHarness h)
        {
            DependencyService.Register<IUniversalSettingsControl, SettingsControl>();
            SettingsControl.Written = null;
            var page = new WS4SettingsPage(Sensor(h));
            await Open(h, page);
            await Answer("OK", "1234");
            await Until(() => page.ViewModel.ReadSucess);
            Assert.Equal("1234", PinCodeService.PendingPin);
            return page;
        }

        static async Task CreateKeystorePassword(string password)
        {
            await Answer("OK", password);
            await Answer("OK", password);
        }

        [Fact]
        public async Task GeneratedKeyGoesToTheSensorAndTheKeystore()
        {
            using var h = new BleAppHarness();
            var page = await Settings(h);

            Tap(page, "Generate new");
            await Answer("Yes");
            await CreateKeystorePassword("pw");
            await Answer("OK");
            await Until(() => h.Top == h.Main);

            var key = SettingsControl.Written.GetParameter(0xFFFF, "Ke").Data;
            Assert.Equal(16, key.Length);
            var stored = DeviceEncryptionInfo.FromFile(FileSystemTools.LocalKeyStoragePath, "pw");
            Assert.Equal(key, stored.GetKey("00-1A-7D-DA-71-13", Key).Key);
        }

        [Fact]
        public async Task ResetKeyGivesTheSensorItsTypesDefaultKey()
        {
            using var h = new BleAppHarness();
            var defaults = new DeviceEncryptionInfo();
            defaults.Devices.Add(new DeciceTypeInfo { DeviceType = Key, Key = Enumerable.Repeat((byte)7, 16).ToArray() });
            Directory.CreateDirectory(Path.Combine(TempFiles.Assets, "keys"));
            File.WriteAllBytes(Path.Combine(TempFiles.Assets, FileSystemTools.DefaultKeystoreAsset), defaults.ToEncryptedDataArray("def"));
            await ((BleKeyStorage)BleService.Instance.KeyStorage).InitializeDefaultStorageAsync("def");
            var page = await Settings(h);

            Tap(page, "Reset AES key");
            await Answer("Yes");
            await CreateKeystorePassword("pw");
            await Answer("OK");
            await Until(() => h.Top == h.Main);

            Assert.Equal(defaults.Devices[0].Key, SettingsControl.Written.GetParameter(0xFFFF, "Ke").Data);
            Assert.Equal(defaults.Devices[0].Key, DeviceEncryptionInfo.FromFile(FileSystemTools.LocalKeyStoragePath, "pw").GetKey("00-1A-7D-DA-71-13", Key).Key);
        }

        [Fact]
        public async Task KeystoreIsSharedAsACopyAndDeleted()
        {
            using var h = new BleAppHarness();
            FileSystemTools.SaveUserKeys(new DeviceEncryptionInfo().ToEncryptedDataArray("pw"));

            Tap(h.Main, "Export local keystore");
            var shared = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "share");
            await Until(() => Directory.Exists(shared) && Directory.GetFiles(shared, "*.drksi").Length == 1);

            var before = BleService.Instance.KeyStorage;
            Tap(h.Main, "Delete local");
            await Answer("Yes");
            await Until(() => !FileSystemTools.LocalKeyStorageExists());
            Assert.NotSame(before, BleService.Instance.KeyStorage);
        }

        [Fact]
        public async Task ImportMergesAnExternalKeystore()
        {
            using var h = new BleAppHarness();
            var external = new DeviceEncryptionInfo();
            external.Devices.Add(new DeciceTypeInfo { DeviceId = "00-1A-7D-DA-71-20", DeviceType = Key, Key = Enumerable.Repeat((byte)9, 16).ToArray(), Timestamp = 1 });
            var file = Path.Combine(FileSystemTools.ContentTemp, "keys.drksi");
            File.WriteAllBytes(file, external.ToEncryptedDataArray("ext"));
            FileSystemTools.PendingKeystore = file;

            Reappear(h.Main);
            await Answer("Yes");
            await CreateKeystorePassword("pw");
            await Answer("OK", "wrong");
            Assert.Equal("Wrong password", (await NextDialog()).Message);
            await Answer("OK");
            await Until(() => FileSystemTools.PendingKeystore == null);
            Assert.False(FileSystemTools.LocalKeyStorageExists());

            FileSystemTools.PendingKeystore = file;
            Reappear(h.Main);
            await Answer("Yes");
            await CreateKeystorePassword("pw");
            await Answer("OK", "ext");
            await Until(() => FileSystemTools.LocalKeyStorageExists());
            Assert.Equal(external.Devices[0].Key, DeviceEncryptionInfo.FromFile(FileSystemTools.LocalKeyStoragePath, "pw").GetKey("00-1A-7D-DA-71-20", Key).Key);
        }

        static void Reappear(Page page)
        {
            ((IPageController)page).SendDisappearing();
            ((IPageController)page).SendAppearing();
        }

        [Fact]
        public async Task SpectrumIsDownloadedAndSavedAsCsv()
        {
            using var h = new BleAppHarness();
            var block = new List<byte>();
            block.AddRange(BitConverter.GetBytes(2.5f));
            block.AddRange(BitConverter.GetBytes(1f));
            block.AddRange(BitConverter.GetBytes(1f));
            block.AddRange(BitConverter.GetBytes(0u));
            for (ushort i = 0; i < 8; i++)
                block.AddRange(BitConverter.GetBytes((ushort)(i * 10)));
            GattDevice.Block = block.ToArray();
            var page = await Open(h, new SpectrumPage(Sensor(h, "1.0")));
            foreach (var old in Directory.GetFiles(TempFiles.Storage, "*.csv"))
                File.Delete(old);

            Tap(page, "Refresh");
            await Until(() => All<Button>(page).First(b => b.Text == "Save").IsEnabled);
            Tap(page, "Save");
            await Until(() => Directory.GetFiles(TempFiles.Storage, "*.csv").Length == 1);

            var lines = File.ReadAllLines(Directory.GetFiles(TempFiles.Storage, "*.csv")[0]);
            Assert.NotEmpty(lines);
            Assert.All(lines, l => Assert.Equal(2, l.Split(';').Length));
        }

        [Fact]
        public async Task RawWaveformsAreExportedAsXlsx()
        {
            using var h = new BleAppHarness();
            DependencyService.Register<IViBlockControl, ViBlockDevice>();
            foreach (var old in Directory.GetFiles(TempFiles.Storage, "*.xlsx"))
                File.Delete(old);
            var model = new JalvaRel.BLE.Gui.ViewModels.ViBlockPageViewModel(Sensor(h), null);
            model.CreatePlotModels();
            await model.ReadRaw();

            await model.ExportAsync();

            using var book = new ClosedXML.Excel.XLWorkbook(Directory.GetFiles(TempFiles.Storage, "ViBlock-*.xlsx").Single());
            Assert.Equal(6, book.Worksheets.Count);
        }

        /// <summary>A ViBlock whose raw block holds a 160 Hz sine on each axis.</summary>
        public class ViBlockDevice : IViBlockControl
        {
            public bool IsConnected { get; private set; }
            public Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token) => Task.FromResult(IsConnected = true);
            public Task Disconnect() => Task.FromResult(IsConnected = false);
            public void Dispose() { }
            public Task<stSetupViblock> ReadSetup() => throw new NotSupportedException();
            public Task WriteSetup(stSetupViblock setup) => throw new NotSupportedException();
            public Task<DateTime> ReadTime() => throw new NotSupportedException();
            public Task WriteTime(DateTime time) => throw new NotSupportedException();
            public Task Default() => throw new NotSupportedException();
            public Task<stMeasureViBlock> ReadMeasure(OperationToken token) => throw new NotSupportedException();

            public Task<byte[]> ReadBlock(OperationToken token, int size, byte command)
            {
                var block = new byte[size];
                block[0] = 1; block[1] = 2; block[2] = 3;
                int Offset(string field) => (int)System.Runtime.InteropServices.Marshal.OffsetOf<stSignalViBlock>(field);
                BitConverter.GetBytes(2560f).CopyTo(block, Offset("freq"));
                for (int axis = 0; axis < 3; axis++)
                    BitConverter.GetBytes(0.01f).CopyTo(block, Offset("coeff") + axis * 4);
                for (int i = 0; i < 2048; i++)
                    for (int axis = 0; axis < 3; axis++)
                        BitConverter.GetBytes((short)(1000 * Math.Sin(2 * Math.PI * 160 * i / 2560.0))).CopyTo(block, Offset("measure_buf") + (i * 3 + axis) * 2);
                return Task.FromResult(block);
            }
        }

        /// <summary>The sensor's settings over GATT: a PIN and the Modbus line; keeps what is written.</summary>
        public class SettingsControl : IUniversalSettingsControl
        {
            public static MultipurposeDataset Written { get; set; }
            public bool IsConnected { get; private set; }
            public Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token, bool waitBound = false) => Task.FromResult(IsConnected = true);
            public Task Disconnect() => Task.FromResult(IsConnected = false);
            public void Dispose() { }

            public Task<MultipurposeDataset> ReadUniversalSettings(OperationToken token)
            {
                var set = new MultipurposeDataset();
                set.UpdateDouble(0xFFFF, "Pn", 1234);
                return Task.FromResult(set);
            }

            public Task WriteUniversalSettings(MultipurposeDataset dataset, OperationToken token)
            {
                Written = dataset;
                return Task.CompletedTask;
            }
        }
    }
}
