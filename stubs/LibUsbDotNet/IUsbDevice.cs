// Stands in for LibUsbDotNet.IUsbDevice: a whole device (configuration, interfaces, reset).
namespace LibUsbDotNet
{
    public interface IUsbDevice
    {
        bool SetConfiguration(byte config);
        bool ClaimInterface(int interfaceID);
        bool ReleaseInterface(int interfaceID);
        bool ResetDevice();
    }
}
