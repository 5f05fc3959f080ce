using System;
using System.Threading.Tasks;
using netExtensionLib.Dataset;
using Plugin.Firmware;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// A universal sensor's settings as a MultipurposeDataset over GATT (the Android head
    /// implements it); waitBound waits for the PIN pairing.
    /// </summary>
    public interface IUniversalSettingsControl : IDisposable
    {
        bool IsConnected { get; }
        Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token, bool waitBound = false);
        Task Disconnect();
        Task<MultipurposeDataset> ReadUniversalSettings(OperationToken token);
        Task WriteUniversalSettings(MultipurposeDataset dataset, OperationToken token);
    }
}
