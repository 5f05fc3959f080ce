// Stands in for NModbus4's Modbus.Device.ModbusSerialMaster (RTU framing over any link).
using System.IO.Ports;
using System.Net.Sockets;
using Modbus.IO;

namespace Modbus.Device
{
    public class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(IStreamResource resource) : base(new ModbusRtuTransport(resource)) { }

        public static ModbusSerialMaster CreateRtu(IStreamResource streamResource) => new ModbusSerialMaster(streamResource);
        public static ModbusSerialMaster CreateRtu(SerialPort serialPort) => new ModbusSerialMaster(new SerialPortAdapter(serialPort));
        public static ModbusSerialMaster CreateRtu(TcpClient tcpClient) => new ModbusSerialMaster(new TcpClientAdapter(tcpClient));
        public static ModbusSerialMaster CreateRtu(UdpClient udpClient) => new ModbusSerialMaster(new UdpClientAdapter(udpClient));
    }
}
