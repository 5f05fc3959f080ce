using System;
using System.Threading.Tasks;
using Plugin.Firmware;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The ViPen over GATT (the Android head implements it).
    /// </summary>
    public interface IVPenControl : IDisposable
    {
        bool IsConnected { get; }
        bool IsDownloading { get; }
        Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token);
        Task Disconnect();
        Task<ViPenControl.stUser_DataViPen> ReadUserData(DeviceConnectionInfo connection, OperationToken token);
        Task<bool> StartMeasurementAsync(DeviceConnectionInfo connection, OperationToken token);
        Task<VPenData> Download(DeviceConnectionInfo connection, OperationToken token);
        Task<bool> CustomCommand(DeviceConnectionInfo connection, string serviceId, string charId, byte[] payload);
        Task Idle(DeviceConnectionInfo connection);
    }
}
