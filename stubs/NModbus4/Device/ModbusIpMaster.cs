// Stands in for NModbus4's Modbus.Device.ModbusIpMaster (Modbus TCP framing over any link).
using System.IO.Ports;
using System.Net.Sockets;
using Modbus.IO;

namespace Modbus.Device
{
    public class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(IStreamResource resource) : base(new ModbusIpTransport(resource)) { }

        public static ModbusIpMaster CreateIp(IStreamResource streamResource) => new ModbusIpMaster(streamResource);
        public static ModbusIpMaster CreateIp(TcpClient tcpClient) => new ModbusIpMaster(new TcpClientAdapter(tcpClient));
        public static ModbusIpMaster CreateIp(UdpClient udpClient) => new ModbusIpMaster(new UdpClientAdapter(udpClient));
        public static ModbusIpMaster CreateIp(SerialPort serialPort) => new ModbusIpMaster(new SerialPortAdapter(serialPort));
    }
}
