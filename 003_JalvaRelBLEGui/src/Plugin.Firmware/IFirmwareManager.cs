using System.Threading.Tasks;

namespace Plugin.Firmware
{
    public interface IFirmwareManager
    {
        Task<bool> UpdateNeeded(DeviceConnectionInfo info);
        Task<string> UpdateVersion(DeviceConnectionInfo info);
        Task UpdateFirmware(DeviceConnectionInfo info, OperationToken token);
        Task UpdateRawFirmware(DeviceConnectionInfo info, FirmwareInfo firmware, OperationToken token);
        Task<byte[]> Download(DeviceConnectionInfo info, OperationToken token, int type);
        Task<bool> SetName(DeviceConnectionInfo info, string name);
    }
}
