// Stands in for LibUsbDotNet.Info (UsbDeviceInfo, UsbConfigInfo, UsbInterfaceInfo, UsbEndpointInfo)
// and the descriptors they carry.
using System.Collections.Generic;

namespace LibUsbDotNet.Info
{
    public class UsbDeviceDescriptor
    {
        public short VendorID { get; set; }
        public short ProductID { get; set; }
        public byte Protocol { get; set; }
    }

    public class UsbEndpointDescriptor
    {
        public byte EndpointID { get; set; }
        public short MaxPacketSize { get; set; }
    }

    public class UsbDeviceInfo
    {
        public UsbDeviceInfo(UsbDeviceDescriptor descriptor) { Descriptor = descriptor; }
        public UsbDeviceDescriptor Descriptor { get; }
    }

    public class UsbEndpointInfo
    {
        public UsbEndpointInfo(UsbEndpointDescriptor descriptor) { Descriptor = descriptor; }
        public UsbEndpointDescriptor Descriptor { get; }
    }

    public class UsbInterfaceInfo
    {
        public UsbInterfaceInfo(IList<UsbEndpointInfo> endpoints) { EndpointInfoList = endpoints; }
        public IList<UsbEndpointInfo> EndpointInfoList { get; }
    }

    public class UsbConfigInfo
    {
        public UsbConfigInfo(IList<UsbInterfaceInfo> interfaces) { InterfaceInfoList = interfaces; }
        public IList<UsbInterfaceInfo> InterfaceInfoList { get; }
    }
}
