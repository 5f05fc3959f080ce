/*
 * Drives an action menu for a connected device and saves measurement results. ActionViewModel
 * splits the caller's actions into measurement and other groups, and sets the header and layout
 * for normal or test mode. It also runs a self-test under temporary default settings.
 * ActionFileResult moves a recorded file and its same-named companions into a target folder under
 * a timestamp name and writes any waveforms. For TEV, HF and AC roots it then saves settings,
 * converts the dataset and zips recorded audio next to it. Waveform, settings and audio files it
 * writes are passed to FileService for scanning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using JalvaRel.BLE;
using netExtensionLib.Xml;
using PDUnit.DataModel;
using PDUnit.DeviceControllers;
using Xamarin.Forms;
using IDevice = JalvaRel.BLE.IDevice;

namespace PDUnit.ViewModels
{
    class ActionViewModel : BaseViewModel
    {
        public ObservableCollection<DeviceAction> Items { get; } = new ObservableCollection<DeviceAction>();
        public Color TextColor { get; } = Color.FromHex("#2196F3");
        private string sensorTitle = Translate.Get("NoSensorConnected");

        public DeviceAction Update { get; } = new DeviceAction(null, DeviceActionType.FirmwareUpdate)
        {
            Name = Translate.Get("FWName"),
            Icon = "fwupdate.png",
            Desc = Translate.Get("FWDesc"),
            TextColor = Color.Red
        };
        public ActionViewModel(bool testMode, IDevice device, ObservableCollection<DeviceAction> actions)
        {
            TestMode = testMode;
            // Items is the caller's own collection. Other and Measurement are snapshots taken
            // here, so later changes to Items do not reach them.
            Items = actions;
            // Archive, Settings and TestMode actions go to Other. Except then yields every
            // remaining action once, compared with DeviceAction's default equality.
            Other = new ObservableCollection<DeviceAction>(Items
                .Where(i => i.Type == DeviceActionType.Archive ||
                i.Type == DeviceActionType.Settings ||
                i.Type == DeviceActionType.TestMode));
            Measurement = new ObservableCollection<DeviceAction>(Items.Except(Other));
            // Test mode sizes the other-actions row to its content, switches the text to red and
            // returns before the star-sized row and the measurement header are set.
            if (testMode)
            {
                OthersHeight = GridLength.Auto;
                TextColor = Color.Red;
                Header = Translate.Get("TestModeHint");
                return;
            }
            OthersHeight = new GridLength(1, GridUnitType.Star);
            Header = Translate.Get("Measurement");
        }
        private void RemoveAction(DeviceActionType type)
        {
            var action = Items.FirstOrDefault(i => i.Type == type);
            if (action != null)
            {
                Items.Remove(action);
            }
        }
        public string Header { get; }
        public bool TestMode { get; }
        public bool MainVisible => !TestMode;
        public bool TestVisible => TestMode;
        public GridLength OthersHeight { get; }
        public string SensorTitle
        {
            get => sensorTitle;
            set => SetProperty(ref sensorTitle, value);
        }
        private bool _isAutoTest;
        private double _autoTestProgress;
        /// <summary>
        /// This property and AutoTestProgress notify on every assignment, with no equality check.
        /// </summary>
        public bool IsAutoTest
        {
            get => _isAutoTest;
            set
            {
                _isAutoTest = value;
                OnPropertyChanged();
            }
        }
        public double AutoTestProgress
        {
            get => _autoTestProgress;
            set
            {
                _autoTestProgress = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Replaces AppSettings.Default with a fresh instance for the duration of the test, so the
        /// test runs on default settings. The finally block restores the saved instance whether the
        /// test returns, fails or throws. Progress reports from the controller go straight to
        /// AutoTestProgress. The controller is disposed before the finally block runs.
        /// </summary>
        public async Task<bool> StartSelfTest(IDevice device)
        {
            var settings = AppSettings.Default;
            try
            {
                AppSettings.Default = new AppSettings();

                AutoTestProgress = 0;
                IsAutoTest = true;
                IsBusy = true;

                using (var controller = new SelfTestController(device))
                {
                    return await controller.Test((p) =>
                    {
                        AutoTestProgress = p;
                    });
                }
            }
            finally
            {
                AppSettings.Default = settings;
                IsAutoTest = false;
                IsBusy = false;
                AutoTestProgress = 0;
            }
        }
        public ObservableCollection<DeviceAction> Measurement { get; }
        public ObservableCollection<DeviceAction> Other { get; }
    }
    public class ActionFileResult
    {
        /// <summary>
        /// Set once at construction. Its ticks name the files this result saves, so the dataset,
        /// its companions and its waveforms share one base name.
        /// </summary>
        public DateTime Time { get; set; } = DateTime.Now;
        public ActionFileResult(DeviceAction action)
        {
            Action = action;
        }
        public DeviceAction Action { get; }
        public string File { get; set; }
        public List<string> Extras { get; set; }
        public MeasurementTask Task { get; set; }
        public IDevice Device { get; set; }
        public StoredWaveformCollection Waveforms { get; set; }
        public double Amplitude { get; set; }
        /// <summary>
        /// Picks the extension from the action type and moves File into folder under the tick name.
        /// It then moves companions from File's original directory that share its base name,
        /// keeping their own extensions. For example, for an AC root, a.dat with a.idx becomes
        /// &lt;ticks&gt;.msac and &lt;ticks&gt;.idx. Any exception yields null, and files moved
        /// before it stay where they were moved.
        /// </summary>
        private string SaveToFolder(string folder, out string waveformPath)
        {
            waveformPath = null;
            try
            {
                string newFile = null;
                switch (Action.Type)
                {
                    case DeviceActionType.TEVRoot:
                        newFile = System.IO.Path.Combine(folder, $"{Time.Ticks}.{"mste"}");
                        break;
                    case DeviceActionType.HFRoot:
                        newFile = System.IO.Path.Combine(folder, $"{Time.Ticks}.{"mshf"}");
                        break;
                    case DeviceActionType.ACRoot:
                        newFile = System.IO.Path.Combine(folder, $"{Time.Ticks}.{"msac"}");
                        break;
                    default:
                        newFile = System.IO.Path.Combine(folder, $"{Time.Ticks}.{"msrt"}");
                        break;
                }
                System.IO.File.Move(File, newFile);
                // File still holds the old path, which here only supplies the source directory and
                // the base name. The main file is already gone from there, so the loop picks up
                // only companions.
                var fi = new System.IO.FileInfo(File);
                var name = System.IO.Path.GetFileNameWithoutExtension(File);
                //subfiles
                foreach (var p in System.IO.Directory.GetFiles(fi.Directory.FullName))
                {
                    if (System.IO.Path.GetFileNameWithoutExtension(p) == name)
                    {
                        System.IO.File.Move(p, System.IO.Path.Combine(folder, $"{System.IO.Path.GetFileNameWithoutExtension(newFile)}{System.IO.Path.GetExtension(p)}"));
                    }
                }
                // Waveforms are written as <ticks>.mswc only when there is at least one item.
                if (Waveforms != null && Waveforms.Items.Count > 0)
                {
                    waveformPath = System.IO.Path.Combine(folder, $"{Time.Ticks}.{"mswc"}");
                    System.IO.File.WriteAllBytes(waveformPath, Waveforms.ToByteArray());
                }
                return newFile;
            }
            catch
            {
                return null;
            }
        }
        public async Task<string> SaveToFolderAsync(string folder, IDevice device)
        {
            string waveformPath = null;
            // The copy runs on the thread pool. The closure writes waveformPath, which is read
            // only after that task has been awaited.
            var result = await System.Threading.Tasks.Task.Run(() => SaveToFolder(folder, out waveformPath));
            if (!string.IsNullOrEmpty(waveformPath))
            {
                await FileService.FileScanAsync(new string[] { waveformPath });
            }
            if (!string.IsNullOrEmpty(result))
            {
                var settings = await AppSettings.Default.CloneAsync();
                // Only TEV, AC and HF roots are converted. Awaiting the StartNew task waits for
                // TryConvert to finish, using the settings returned by CloneAsync.
                switch (Action.Type)
                {
                    case DeviceActionType.TEVRoot:
                    case DeviceActionType.ACRoot:
                    case DeviceActionType.HFRoot:
                        await System.Threading.Tasks.Task.Factory.StartNew(TryConvert, new Tuple<string, IDevice, AppSettings>(result, device, settings));
                        break;
                }
            }
            return result;
        }
        /// <summary>
        /// Clears FileServer on the passed settings object, then writes it beside the dataset as
        /// &lt;base&gt;.msds. Returns that path, or null if anything throws.
        /// </summary>
        private static string SaveSettings(string path, AppSettings settings)
        {
            try
            {
                settings.FileServer = null;
                var settingsPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileNameWithoutExtension(path) + ".msds");
                settings.FileSerializeAs(settingsPath);
                return settingsPath;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Expects the path, device and settings tuple built by SaveToFolderAsync; any other state
        /// does nothing. The settings are stamped with the device's UniqueId as SN and saved before
        /// conversion. All exceptions are swallowed, so a failed conversion also skips the settings
        /// scan and the audio saving.
        /// </summary>
        private void TryConvert(object state)
        {
            try
            {
                if (state is Tuple<string, IDevice, AppSettings> pair)
                {
                    if (pair.Item2 != null)
                    {
                        pair.Item3.SN = pair.Item2.UniqueId;
                    }
                    var settingsPath = SaveSettings(pair.Item1, pair.Item3);
                    using (var player = new JalvaRel.IO.RuntimePlayer(pair.Item1, false))
                    {
                        player.Convert(int.MaxValue);
                    }
                    if (!string.IsNullOrEmpty(settingsPath))
                    {
                        FileService.FileScan(new string[] { settingsPath });
                    }
                    SaveAudio(pair.Item1);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Prefers the file returned by Filnalize and falls back to the recorder's current file.
        /// Only a file with at least one chunk that exists on disk is zipped to &lt;dataset
        /// base&gt;.zwav beside the dataset. The raw file is deleted and the recorder cleared only
        /// after zipping and scanning succeed. Any exception leaves them in place and is ignored.
        /// </summary>
        private static void SaveAudio(string dataset)
        {
            try
            {
                var audioFile = WavRecorder.Current.Filnalize();
                if (audioFile == null)
                {
                    audioFile = WavRecorder.Current.File;
                }
                if (audioFile != null && audioFile.ChunkCount > 0 && !string.IsNullOrEmpty(audioFile.Path) && System.IO.File.Exists(audioFile.Path))
                {
                    var newPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dataset), System.IO.Path.GetFileNameWithoutExtension(dataset) + ".zwav");
                    ZipTools.Zip(audioFile.Path, newPath);
                    FileService.FileScan(new string[] { newPath });
                    System.IO.File.Delete(audioFile.Path);
                    WavRecorder.Current.File = null;
                }
            }
            catch
            {

            }
        }
    }
}
