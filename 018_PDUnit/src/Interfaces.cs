/*
 * Declares the contracts the shared code uses to reach platform services: alerts, closing the app,
 * localization, file and asset access, login storage, media and streamed audio, broadcasts, image
 * resizing, plot scaling and vibration. It also declares the Bluetooth side. An IConnectionService
 * connects by device name, writes raw bytes, and reports frames, errors and disconnection through
 * events. An IDeviceController supplies a connection service, starts work and creates online data
 * readers from a DeviceControllerContext, and lists the actions offered for a device. The file
 * holds only declarations and enums, with no behavior of its own.
 */
using JalvaRel.BLE;
using JalvaRel.BLE.Standard;
using JalvaRel.Data;
using JalvaRel.IO.F73;
using PDUnit.Communication;
using PDUnit.DataModel;
using PDUnit.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using IDevice = JalvaRel.BLE.IDevice;

namespace PDUnit
{
    public interface IMessage
    {
        void LongAlert(string message);
        void ShortAlert(string message);
    }

    public interface ICloseApplication
    {
        void Close();
        void SetNoHistoryEnabled(bool value);
    }

    public interface ILocalize
    {
        System.Globalization.CultureInfo GetCurrentCultureInfo();
        void SetLocale(System.Globalization.CultureInfo ci);
        string ThaiBuddhistCalendar(DateTime time);
    }

    public interface IFileSystemHelper
    {
        byte[] GetAsset(string path);
        string GetAssetText(string path);
        JalvaRel.PdExpert.PdExpertSettings LoadSettings();
        string GetStorageRoot();
        void FileScan(IEnumerable<string> paths);
        string GetRoot();
        void WriteDFile(string root, string path, byte[] data, string name);
        List<string> ReadDFile(string root, string searchPattern);
        void CloseDFile();
    }

    public interface ILoginStoreService
    {
        void SaveLogin(string userName, string password);
        string GetUserName();
        string GetPassword();
        bool LoginExists();
    }

    public interface IMediaPlayer
    {
        System.Threading.Tasks.Task PlayAsync(string file);
        System.Threading.Tasks.Task StopAsync();
    }

    public interface IAudioService : IDisposable
    {
        Task PlayFile(string path);
        void Start();
        void Append(AudioChunk chunk);
        int BPS { get; }
        int FREQ { get; }
        bool IsEnabled { get; }
    }

    public interface IBroadcast
    {
        void Send(string path, Dictionary<string, string> extras);
    }

    public interface ICustomAlert : IDisposable
    {
        void Dismiss();
    }

    public interface ICustomAlertManager
    {
        ICustomAlert ShowAlert(string title, string message, string positiveButton);
        void Dismiss();
    }

    public interface IImageProcessor
    {
        byte[] ResizeImage(byte[] imageData, float height);
    }

    public interface IPlotScale
    {
        double Min { get; set; }
        double Max { get; set; }
        bool IsEnabled { get; set; }
    }

    public interface IVibration
    {
        void Vibrate(int milliseconds);
    }

    /// <summary>
    /// Handler shape for complex LE data notifications; the parameter name is kept as declared.
    /// </summary>
    public delegate void ComplexLEDataEventHandler(object selder, ComplexLEDataEventArgs e);

    public enum FirFilterType
    {
        None,
        BandPass,
        BandStop,
        HighPass,
        LowPass
    }

    /// <summary>
    /// Handler raised through IConnectionService.FramesReceiced when frames arrive; its odd
    /// spelling must match the args type.
    /// </summary>
    public delegate void FremeReceicedEventHandler(object sender, FremeReceicedEventArgs e);
    public interface IConnectionService : IDisposable
    {
        event EventHandler Disconnected;
        event BluetoothErrorEventHandler Error;
        event FremeReceicedEventHandler FramesReceiced;

        bool DeviceExists(string deviceAddress);
        /// <summary>
        /// Only to send simple non-PDUnit commands (ex. ATZ)
        /// </summary>
        Task<string> Console(string command);
        /// <summary>
        /// The result reports whether the connection to the named device was established.
        /// </summary>
        Task<bool> Connect(string deviceName);
        Task Stop();
        Task WriteAsync(byte[] data);
        IBluetoothConnection Connection { get; }
    }

    public interface IConnectionServiceOwner
    {
        IConnectionService ConnectionService
        {
            get;
        }
    }

    public interface IDeviceController
    {
        bool QuickStart { get; }
        string DeviceType { get; }

        /// <summary>
        /// The same context type is given to CreateOnlineDataReader, so a controller's start and
        /// its readers share one configuration.
        /// </summary>
        Task Start(DeviceControllerContext context);
        IMonitoringDataReader CreateOnlineDataReader(DeviceControllerContext context);
        IConnectionService GetConnectionService();

        AdData GetAdData(byte[] data);

        /// <summary>
        /// Compares the version string reported by the device against the versions bundled as
        /// assets.
        /// </summary>
        bool UpdateNeeded(string deviceVersion, VersionInfo[] assetVersion);

        bool Exists(IDevice device);

        /// <summary>
        /// Performs self-test, updates supplied device if tested engine have versions available
        /// </summary>
        Task<SelfTestResult> SelfTest(IDevice device);

        ObservableCollection<DeviceAction> GetActions(bool testMode, IDevice device);

        /// <summary>
        /// The selector turns a DeviceControllerComand into the context to use, so the returned
        /// page can build contexts for whichever command it issues.
        /// </summary>
        Page ActionAlternative(DeviceActionType action, Func<DeviceControllerComand, DeviceControllerContext> contextSelector);

        /// <summary>
        /// Gain limits and step used to bound the gain values offered for this controller.
        /// </summary>
        int MinGain { get; }
        int MaxGain { get; }
        int GainStep { get; }
    }

    public enum PluginType
    {
        EnabledByDefault,
        Optional
    }

    public enum PluginDisplay
    {
        Default,
        DatasetOnly,
        DatasetGroupOnly,

    }


    public interface IPDunitReport
    {
        PluginDisplay Display { get; }
        PluginType Type { get; }
        string Title { get; }
        Task Report(PDUnitReportContext context);
    }

    /// <summary>
    /// Renders a stored entry asynchronously with the given PRPS settings.
    /// </summary>
    public delegate Task<PRPSResult> PrpsRenderCallback(StorageEntry entry, PRPSSettings settings);

    public enum SyncSource
    {
        Internal,
        External
    }

    public enum ThresholdType
    {
        Major,
        Minor
    }

    /// <summary>
    /// Backed by a byte, so the SoftVersion field of the packed stAdvertising struct takes exactly
    /// one byte; changing the base type would shift the marshalled layout.
    /// </summary>
    public enum PDUSoftVersion : byte
    {
        FULL,
        NoUhf,
        NoHf,
        Unknown
    }
}
