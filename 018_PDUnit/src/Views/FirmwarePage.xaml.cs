/*
 * Runs a firmware update of one Bluetooth device from a page. The constructor picks the target
 * firmware entries for the device type and shows the current and target versions. The upload
 * handler walks those entries in order and compares each with the matching slash-separated part of
 * the device's version string. Outdated parts go either through a platform connection service (Mod
 * 1) or as a file transfer over a console interface, optionally staged through a required
 * intermediate version. Between steps, WaitFor polls until the device answers a version query
 * again, and every helper that takes a BluetoothInterface disposes it, so each step opens a fresh
 * one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalvaRel.BLE;
using JalvaRel.BLE.Standard;
using PDUnit.Communication;
using IDevice = JalvaRel.BLE.IDevice;
using Frame = PDUnit.Communication.Frame;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirmwarePage : ContentPage
    {
        readonly IDevice _device;
        /// <summary>
        /// Target entries. Index i pairs with _versionDevice[i], and the order comes from
        /// VendorFilter's grouping.
        /// </summary>
        readonly VersionInfo[] _version;
        readonly string[] _versionDevice;
        /// <summary>
        /// Version strings are parsed with '.' as the decimal separator on any device culture, so
        /// "1.5" reads as 1.5 even where the culture uses a comma.
        /// </summary>
        readonly NumberFormatInfo nfi = new NumberFormatInfo()
        {
            NumberDecimalSeparator = "."
        };

        public FirmwarePage(IDevice device)
        {
            _device = device;
            // If the device type has no entry, _version stays null and the constructor throws. An
            // entry that filters down to nothing gives an empty array, not an exception.
            if (VersionManager.Firmware.TryGetValue(_device.Type, out var forFirmware))
                _version = VendorFilter(forFirmware, device).ToArray();
            if (_version == null)
                throw new Exception("Can't find version info!");
            InitializeComponent();
            // A version such as "1.2/3.4" becomes ["1.2","3.4"], one part per firmware entry.
            _versionDevice = device.Version.Trim().Split(new char[] { '/' });
            versionBox.Text = device.Version + " > " + string.Join("/", _version.Select(i=>i.Version));
        }

        /// <summary>
        /// Picks at most one entry per firmware Type, except when no entry has the vendor. The
        /// method is a lazy iterator, so nothing runs until the caller enumerates it, as ToArray
        /// does in the constructor.
        /// </summary>
        public static IEnumerable<VersionInfo> VendorFilter(IEnumerable<VersionInfo> items, IDevice device)
        {
            const string vendor = "JALVAREL";
            // Groups come out in the order their Type first appears in items.
            var groups = items.GroupBy(i => i.Type);
            foreach (var group in groups)
            {
                var ready = group.ToList();
                if (ready.Count == 1)
                    yield return ready[0];
                else
                {
                    // If none of the group's entries has this vendor, the else branch below passes
                    // every entry of the group through unchanged.
                    var filtered = ready.Where(i => i.Vendor == vendor).ToList();
                    if (filtered.Count == 1)
                        yield return filtered[0];
                    else if (filtered.Count > 1)
                    {
                        // Several vendor matches are resolved only for Type 4, when the
                        // advertising data carries hardware info, by matching Hw to Pfr. In every
                        // other case the group yields nothing, so that firmware part is left out.
                        if (device.AdvertisingInfo is AdData scan && scan.Hadware.IsAvailable && group.Key == 4)
                        {
                            var itemHw = filtered.FirstOrDefault(f => f.Hw == scan.Hadware.Pfr);
                            if (itemHw != null)
                                yield return itemHw;
                        }
                    }
                    else
                        foreach (var i in ready)
                            yield return i;
                }
            }
        }

        /// <summary>
        /// Opens a connection by the device's Bluetooth address. On failure it disposes the
        /// interface and throws, so callers get either a started interface or an exception.
        /// </summary>
        async Task<BluetoothInterface> GetWorkingInterface()
        {
            var iface = new BluetoothInterface();
            if (await iface.Start(BluetoothConnectionArgs.ByAddress(_device.BluetoothAddress())))
                return iface;
            iface.Dispose();
            throw new Exception("Connection error!");
        }

        /// <summary>
        /// Retries connecting once a second until the device answers "VER ?;" or the time runs out,
        /// then returns null. The time is checked only at the top of the loop, so the last attempt
        /// can run past the limit.
        /// </summary>
        async Task<BluetoothInterface> WaitFor(int milliseconds)
        {
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            while (sw.ElapsedMilliseconds < milliseconds)
            {
                BluetoothInterface iface = null;
                try
                {
                    iface = await GetWorkingInterface();
                    using (var console = new BlockingCommandInterface(iface, null))
                    {
                        var frame = await console.Write(Frame.ConsoleCommand("VER ?;"));
                        // Success needs "VER" somewhere in the upper-cased reply. The returned
                        // interface stays open and the caller must dispose it.
                        if (frame != null && Encoding.ASCII.GetString(frame.Payload).ToUpperInvariant().Contains("VER"))
                            return iface;
                    }
                    iface.Dispose();
                }
                catch
                {
                    iface?.Dispose();
                }
                await Task.Delay(1000);
            }
            return null;
        }

        /// <summary>
        /// Sends one console command and returns the reply upper-cased, or null when there is no
        /// frame or anything throws. The interface is disposed in every case.
        /// </summary>
        async Task<string> CommandText(string command, BluetoothInterface iface)
        {
            try
            {
                using (var console = new BlockingCommandInterface(iface, null))
                {
                    var frame = await console.Write(Frame.ConsoleCommand(command));
                    if(frame!=null)
                        return Encoding.ASCII.GetString(frame.Payload).ToUpperInvariant();
                }
                return null;
            }
            catch
            {
                return null;
            }
            finally
            {
                iface?.Dispose();
            }
        }

        /// <summary>
        /// Returns true only when the upper-cased reply contains response. The interface is
        /// disposed in every case, so it cannot be reused.
        /// </summary>
        async Task<bool> Command(string command, string response, BluetoothInterface iface)
        {
            try
            {
                using (var console = new BlockingCommandInterface(iface, null))
                {
                    var frame = await console.Write(Frame.ConsoleCommand(command));
                    if (frame != null && Encoding.ASCII.GetString(frame.Payload).ToUpperInvariant().Contains(response))
                        return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
            finally
            {
                iface?.Dispose();
            }
        }

        async void Upload_Clicked(object sender, EventArgs e)
        {
            try
            {
                upload.IsEnabled = false;
                progress1.Progress = 0;
                progress2.Progress = 0;
                // Each handled entry moves progress1 by an equal share; with 3 entries each adds
                // about 0.333.
                var increment = 1.0 / _version.Length;
                IFileSystemHelper assets = DependencyService.Get<IFileSystemHelper>();
                for (int i = 0; i < _version.Length; i++)
                {
                    var v = _version[i];
                    // If the device version has fewer parts than _version, this throws
                    // IndexOutOfRangeException, which ends up shown by OutError.
                    var current = double.Parse(_versionDevice[i], nfi);
                    var asset = double.Parse(v.Version, nfi);
                    if (asset > current)
                    {
                        // Mod 1 entries go through a platform connection service given the
                        // "BTPAUSE_SET;" console frame, and not through FileTransfer.
                        if (v.Mod == 1)
                        {
                            await Task.Delay(5000);
                            var uploaded = false;
                            using (var connection = DependencyService.Get<IBluetoothConnection>(DependencyFetchTarget.NewInstance))
                            {
                                var pr = connection as IProgress;
                                // Only connections that also implement IProgress feed progress2.
                                if (pr != null)
                                    pr.OperationProgress += Transfer_Progress;
                                if (await connection.UpdateFirmware(BluetoothConnectionArgs.ByAddress(_device.BluetoothAddress()), assets.GetAsset(v.Path), Frame.ConsoleCommand("BTPAUSE_SET;")))
                                    uploaded = true;
                                else
                                    throw new Exception(Translate.Get("UploadError"));
                                if (pr != null)
                                    pr.OperationProgress -= Transfer_Progress;
                            }
                            // The fixed 20 s pause comes before the device is polled again; then
                            // "BTRST;" must be echoed, and the device is awaited once more.
                            await Task.Delay(20000);
                            if (uploaded)
                            {
                                progress1.Progress += increment;
                                var iface = await WaitFor(60000);
                                if (!(await Command("BTRST;", "BTRST", iface)))
                                    throw new Exception(Translate.Get("UploadError"));
                                (await WaitFor(60000))?.Dispose();
                            }
                        }
                        else
                        {
                            // When the device is below VersionCheck, the intermediate image is
                            // uploaded first and the version is read back from the device.
                            if (v.VersionCheck != null)
                            {
                                var check = double.Parse(v.VersionCheck.Version, nfi);
                                if (current < check)
                                {
                                    var iface = await WaitFor(60000);
                                    await UploadOne(assets, v.VersionCheck, iface);
                                    iface = await WaitFor(60000);
                                    var text = await CommandText("VER ?;", iface);

                                    if (string.IsNullOrEmpty(text))
                                        throw new Exception(Translate.Get("UploadError"));

                                    // A reply "VER 1.2, 3.4;" becomes "1.2, 3.4" after stripping,
                                    // and then ["1.2","3.4"]; with i = 1 this parses 3.4. This
                                    // reply is comma-separated, unlike the slash-separated
                                    // device.Version.
                                    current = double.Parse(
                                        text
                                        .ToUpperInvariant()
                                        .Replace("VER", string.Empty)
                                        .TrimEnd(new char[] { ';' })
                                        .Trim()
                                        .Split(new char[] { ',' })
                                        .Select(nv => nv.Trim())
                                        .Where(nv => !string.IsNullOrEmpty(nv)).ToArray()[i], nfi);

                                    // If the staged upload did not raise the version to the check
                                    // value, the update stops here.
                                    if (current < check)
                                        throw new Exception(Translate.Get("UploadError"));
                                }
                            }
                            if (asset > current)
                            {
                                var iface = await WaitFor(60000);
                                if (await UploadOne(assets, v, iface))
                                    progress1.Progress += increment;
                            }
                        }
                    }
                    else
                        progress1.Progress += increment;
                }
                // Records the full target set, including parts skipped because they were not
                // newer.
                _device.Version = string.Join("/", _version.Select(j => j.Version));
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                this.OutError(ex);
            }
            finally
            {
                upload.IsEnabled = true;
            }
        }

        /// <summary>
        /// Sends one asset as a file of type v.Type, with 1024 as the last UploadFile argument. It
        /// returns true or throws, and always unhooks progress and disposes iface.
        /// </summary>
        async Task<bool> UploadOne(IFileSystemHelper assets, VersionInfo v, BluetoothInterface iface)
        {
            FileTransfer transfer = null;
            try
            {
                using (transfer = new FileTransfer(iface, null))
                {
                    var file = assets.GetAsset(v.Path);
                    transfer.Progress += Transfer_Progress;
                    if (await transfer.UploadFile(file, v.Type, 1024))
                    {
                        // Extra wait of v.Delay milliseconds after a successful transfer, before
                        // the next step.
                        if (v.Delay > 0)
                            await Task.Delay(v.Delay);
                        return true;
                    }
                    else
                        throw new Exception(Translate.Get("UploadError"));
                }
            }
            finally
            {
                if (transfer != null)
                    transfer.Progress -= Transfer_Progress;
                iface?.Dispose();
            }
        }

        void Transfer_Progress(object state, FileTransferProgressEventArgs e)
        {
            // Shared by both the FileTransfer and the IProgress events, so progress2 shows the
            // transfer that is running now.
            progress2.Progress = e.Progress;
        }
    }
}
