using System;
using System.Threading.Tasks;
using Plugin.Firmware;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The ViPen-2 over GATT (the Android head implements it). StartMeasurementAsync writes a
    /// serialized TVipen2MeasureSetup (or a command with custom data).
    /// </summary>
    public interface IVPen2Control : IDisposable
    {
        bool IsConnected { get; }
        Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token);
        Task<bool> StartMeasurementAsync(DeviceConnectionInfo connection, OperationToken token, byte[] setup);
        Task<VPen2Data> Download(DeviceConnectionInfo connection, OperationToken token);
    }
}
