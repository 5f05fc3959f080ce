using System;
using System.Threading.Tasks;
using Plugin.Firmware;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The DB2 sensor's setup over GATT (the Android head implements it).
    /// </summary>
    public interface IDB2Control : IDisposable
    {
        bool IsConnected { get; }
        Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token);
        Task Disconnect();
        Task<TDB2Setup> ReadSetup();
        Task WriteSetup(TDB2Setup setup);
    }
}
