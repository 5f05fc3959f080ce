using System.Collections.Generic;
using System.Net.Sockets;
using LibUsbDotNet;
using LibUsbDotNet.Info;
using LibUsbDotNet.Main;

namespace EmbeddedRobotics.Tests.Usb
{
    /// <summary>
    /// A USB instrument for tests: its bulk OUT endpoint (0x02) sends to, and its IN endpoint (0x81)
    /// receives from, a Modbus RTU slave on 127.0.0.1, so the instrument answers Modbus RTU over USB.
    /// </summary>
    internal sealed class ModbusBridgeUsbDevice : UsbDevice, IUsbDevice
    {
        private readonly TcpClient _link = new TcpClient();

        public ModbusBridgeUsbDevice(int slavePort, byte protocol)
            : base(new UsbDeviceInfo(new UsbDeviceDescriptor { VendorID = 1089, ProductID = 20937, Protocol = protocol }),
                   new List<UsbConfigInfo> { new UsbConfigInfo(new List<UsbInterfaceInfo> { new UsbInterfaceInfo(new List<UsbEndpointInfo>
                   {
                       new UsbEndpointInfo(new UsbEndpointDescriptor { EndpointID = (byte)ReadEndpointID.Ep01, MaxPacketSize = 64 }),
                       new UsbEndpointInfo(new UsbEndpointDescriptor { EndpointID = (byte)WriteEndpointID.Ep02, MaxPacketSize = 64 }),
                   }) }) })
        {
            _link.Connect("127.0.0.1", slavePort);
        }

        public int Resets;

        protected override ErrorCode Transfer(byte endpointID, byte[] buffer, int offset, int length, int timeout, out int transferLength)
        {
            transferLength = 0;
            var socket = _link.Client;
            if (endpointID == (byte)WriteEndpointID.Ep02)
            {
                transferLength = socket.Send(buffer, offset, length, SocketFlags.None);
                return ErrorCode.None;
            }
            if (!socket.Poll(timeout * 1000, SelectMode.SelectRead)) return ErrorCode.IoTimedOut;
            transferLength = socket.Receive(buffer, offset, length, SocketFlags.None);
            return ErrorCode.None;
        }

        public bool SetConfiguration(byte config) => true;
        public bool ClaimInterface(int interfaceID) => true;
        public bool ReleaseInterface(int interfaceID) => true;
        public bool ResetDevice() { Resets++; return true; }

        public override void Dispose()
        {
            base.Dispose();
            _link.Dispose();
        }
    }
}
