// Stands in for LibUsbDotNet.Main.UsbDeviceFinder: matches a device by vendor and product id.
namespace LibUsbDotNet.Main
{
    public class UsbDeviceFinder
    {
        public UsbDeviceFinder(int vid, int pid)
        {
            Vid = vid;
            Pid = pid;
        }

        public int Vid { get; }
        public int Pid { get; }

        public virtual bool Check(UsbDevice device)
            => device.Info.Descriptor.VendorID == Vid && device.Info.Descriptor.ProductID == Pid;
    }
}
