// Stands in for LibUsbDotNet.Main's ErrorCode, ReadEndpointID and WriteEndpointID.
namespace LibUsbDotNet.Main
{
    public enum ErrorCode
    {
        None = 0,
        IoTimedOut = -7,
        DeviceNotOpen = -5,
        ObjectDisposed = -14,
        IoEndpointGlobalCancelRedo = -11,
        IoCancelled = -13,
    }

    public enum ReadEndpointID : byte
    {
        Ep01 = 0x81, Ep02 = 0x82, Ep03 = 0x83, Ep04 = 0x84,
    }

    public enum WriteEndpointID : byte
    {
        Ep01 = 0x01, Ep02 = 0x02, Ep03 = 0x03, Ep04 = 0x04,
    }
}
