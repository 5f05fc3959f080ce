using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalvaRel.BLE;
using JalvaRel.BLE.Gui;
using JalvaRel.BLE.Mapping;
using ILocalize = JalvaRel.Vibration.Client.ILocalize;
using netExtensionLib.Dataset;
using Plugin.Firmware;
using Xamarin.Forms;
using Xunit;

namespace EmbeddedRobotics.Tests.BleGui
{
    /// <summary>
    /// BleService, Application.Current and stubs/Android's dialog list are one per process: these
    /// tests run alone.
    /// </summary>
    [CollectionDefinition("BleGui", DisableParallelization = true)]
    public class BleGuiCollection
    {
    }

    /// <summary>
    /// The BLE app built headless (stubs/Android's Forms.Init) with what the Android head would
    /// give it: a scanner that reports the advertisements a test hands it, the archive and
    /// templates in memory, files under a temporary folder, and one GATT device; afterwards the app's
    /// process-wide state found before is given back (BleAppState), with what the test registered.
    /// </summary>
    public sealed class BleAppHarness : IDisposable
    {
        public const string Key = "TST";
        public static readonly string Root = Directory.CreateTempSubdirectory("bleapp").FullName;

        public ScriptedScanner Scanner { get; } = new ScriptedScanner();
        public MemoryDatabase Database { get; } = new MemoryDatabase();
        public App App { get; }
        public MainPage Main { get; }
        readonly BleAppState _state = new BleAppState();

        static BleAppHarness()
        {
            Plugin.Screenshot.ScreenshotImplementation.Folder = Path.Combine(Root, "shots");
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Root, true); } catch { } };
        }

        public BleAppHarness()
        {
            Xamarin.Essentials.FileSystem.Root = Root;
            DependencyService.RegisterSingleton<ILocalize>(new InvariantLocalize());
            DependencyService.RegisterSingleton<IFileSystemHelper>(new TempFiles());
            DependencyService.Register<IGattLink, GattDevice>();
            foreach (var f in Directory.GetFiles(Xamarin.Essentials.FileSystem.AppDataDirectory))
                File.Delete(f);
            GattDevice.Reset();
            BleService.Instance.BleAdapter = Scanner;
            BleService.Instance.DatabaseAdapter = Database;
            BleService.Instance.KeyStorage = new BleKeyStorage();
            FirmwareUpdaterImplementation.FirmwareInfoLoader = () => new List<FirmwareInfo>
            {
                new FirmwareInfo { DeviceId = Key, Version = "1.2", File = "tst.bin" }
            };
            App = new App();
            Main = (MainPage)((NavigationPage)App.MainPage).RootPage;
            Xamarin.Forms.Forms.Render(App.MainPage);
            ((IPageController)Main).SendAppearing();
        }

        public Page Top => ((NavigationPage)App.MainPage).CurrentPage;

        public IEnumerable<BleDevice> Listed => ((IEnumerable<object>)Main.FindByName<CollectionView>("deviceView").ItemsSource).Cast<BleDevice>();

        /// <summary>
        /// An advertisement with values: kind 0, serial, then (register, UInt16) pairs.
        /// </summary>
        public static BleData Ad(string address, int rssi, params (byte register, ushort value)[] values)
        {
            var payload = new List<byte> { 0 };
            payload.AddRange(BitConverter.GetBytes(7u));
            payload.Add((byte)values.Length);
            foreach (var v in values)
            {
                payload.Add(v.register);
                payload.AddRange(BitConverter.GetBytes(v.value));
            }
            return new BleData { Address = PDUnit.Communication.BleAddress.Parse(address, ':').Data, Rssi = rssi, DeviceName = Key, Payload = payload.ToArray() };
        }

        public static void Tap(Page page, string text)
        {
            var item = page.ToolbarItems.FirstOrDefault(t => t.Text?.Trim() == text);
            if (item != null)
            {
                ((IMenuItemController)item).Activate();
                return;
            }
            var button = All<Button>(page).First(b => b.Text?.Trim() == text);
            ((IButtonController)button).SendClicked();
        }

        public static IEnumerable<T> All<T>(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                if (child is T t)
                    yield return t;
                foreach (var inner in All<T>(child))
                    yield return inner;
            }
        }

        /// <summary>Waits for the next dialog and answers it with a button (and a prompt's text).</summary>
        public static async Task<string> Answer(string button, string text = null)
        {
            var dialog = await NextDialog();
            var message = dialog.Message;
            dialog.Answer(button, text);
            return message;
        }

        public static async Task<Xamarin.Forms.Forms.Dialog> NextDialog()
        {
            for (int i = 0; i < 500; i++)
            {
                lock (Xamarin.Forms.Forms.Dialogs)
                    if (Xamarin.Forms.Forms.Dialogs.Count > 0)
                        return Xamarin.Forms.Forms.Dialogs[0];
                await Task.Delay(10);
            }
            throw new TimeoutException("No dialog");
        }

        public static Task Until(Func<bool> condition) => BleGuiDroid.BleDroidHost.Until(condition);

        public void Dispose()
        {
            ((IPageController)Main).SendDisappearing();
            _state.Dispose();
        }

        public class InvariantLocalize : ILocalize
        {
            public CultureInfo GetCurrentCultureInfo() => CultureInfo.InvariantCulture;
            public void SetLocale(CultureInfo ci) { }
            public string ThaiBuddhistCalendar(DateTime time) => time.ToString();
        }

        public class TempFiles : IFileSystemHelper
        {
            public static string Storage => Directory.CreateDirectory(Path.Combine(Root, "storage")).FullName;
            public static string Assets => Directory.CreateDirectory(Path.Combine(Root, "assets")).FullName;
            public static ConcurrentQueue<string> Alerts { get; } = new ConcurrentQueue<string>();
            public void FileScan(IEnumerable<string> paths) { }
            public byte[] GetAsset(string path) => File.ReadAllBytes(Path.Combine(Assets, path));
            public void LongAlert(string message) => Alerts.Enqueue(message);
            public Task StartScanFilesAsync(IEnumerable<string> paths) => Task.CompletedTask;
            public string GetStorageRoot() => Storage;
        }

        public class ScriptedScanner : IBleDataAdapter
        {
            public bool IsRunning { get; private set; }
            public bool RestertAllowed { get; set; }
            public event BleDataEventHandler NewData;
            public void Start() => IsRunning = true;
            public void Stop() => IsRunning = false;
            public void Restart() => IsRunning = true;
            public void Dispose() { }
            public void Report(BleData data) => NewData?.Invoke(this, new BleDataEventArgs(data));
        }

        public class MemoryDatabase : IDatabaseAdapter
        {
            public DeviceSaveInfoCollection Saved { get; private set; } = new DeviceSaveInfoCollection();
            public List<(string address, DateTime time, double value)> Archive { get; } = new List<(string, DateTime, double)>();

            public SignalGroupCollection LoadTemplates()
            {
                var group = new SignalGroup { TemplateKey = Key, Name = "Test sensor" };
                group.Items.Add(new Signal { Address = 1, Title = "Temperature", A = 0.1f, Units = "C", Display = true });
                var other = new SignalGroup { TemplateKey = "TS2", Name = "Other sensor" };
                other.Items.Add(new Signal { Address = 1, Title = "Level" });
                var encrypted = new SignalGroup { TemplateKey = "ENC", Name = "Encrypted sensor", IsEncrypted = true };
                encrypted.Items.Add(new Signal { Address = 1, Title = "Level", Display = true });
                return new SignalGroupCollection { Items = { group, other, encrypted } };
            }

            public SignalGroupCollection LoadTemplatesOverride() => new SignalGroupCollection();
            public void SaveTemplatesOverride(SignalGroupCollection templates) { }
            public DeviceSaveInfoCollection LoadDeviceInfo() => Saved;
            public void SaveDeviceInfo(DeviceSaveInfoCollection collection) => Saved = collection;

            public List<KeyValuePair<DateTime, double>> SelectValues(BleDevice device, SignalValue signal, DateTime from, DateTime to) =>
                Archive.Where(a => a.address == device.Address.Address && a.time > from && a.time < to).Select(a => new KeyValuePair<DateTime, double>(a.time, a.value)).ToList();

            public void InsertValues(BleDevice device)
            {
                lock (Archive)
                    foreach (var v in device.Values)
                        Archive.Add((device.Address.Address, v.Time, v.Value));
            }

            public void DropArchive()
            {
                lock (Archive)
                    Archive.Clear();
            }
        }

        /// <summary>
        /// One device's GATT server as the firmware service is read and written; keeps what it is
        /// given and answers reads from Block.
        /// </summary>
        public class GattDevice : IGattLink
        {
            public static List<(Guid characteristic, byte[] value)> Writes { get; } = new List<(Guid, byte[])>();
            public static byte[] Block { get; set; } = new byte[0];
            static int _read;

            public static void Reset()
            {
                lock (Writes)
                    Writes.Clear();
                _read = 0;
            }

            public Task<bool> ConnectAsync(string address, TimeSpan timeout) => Task.FromResult(true);

            public Task<byte[]> ReadAsync(Guid service, Guid characteristic, TimeSpan timeout)
            {
                if (characteristic == FirmwareUpdaterImplementation.Size)
                    return Task.FromResult(BitConverter.GetBytes(Block.Length));
                var piece = Block.Skip(_read).Take(20).ToArray();
                _read += piece.Length;
                return Task.FromResult(piece);
            }

            public Task<bool> WriteAsync(Guid service, Guid characteristic, byte[] value, TimeSpan timeout)
            {
                lock (Writes)
                    Writes.Add((characteristic, value));
                return Task.FromResult(true);
            }

            public Task DisconnectAsync() => Task.CompletedTask;
        }
    }
}
