using System;
using System.Threading.Tasks;
using Plugin.Firmware;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The ViBlock over GATT (the Android head implements it).
    /// </summary>
    public interface IViBlockControl : IDisposable
    {
        bool IsConnected { get; }
        Task<bool> ConnectAsync(DeviceConnectionInfo connection, OperationToken token);
        Task Disconnect();
        Task<stSetupViblock> ReadSetup();
        Task WriteSetup(stSetupViblock setup);
        Task<DateTime> ReadTime();
        Task WriteTime(DateTime time);
        Task Default();
        Task<stMeasureViBlock> ReadMeasure(OperationToken token);
        Task<byte[]> ReadBlock(OperationToken token, int size, byte command);
    }
}
