// Stands in for NModbus4's Modbus.IO.SerialPortAdapter over System.IO.Ports.SerialPort.
using System.IO.Ports;

namespace Modbus.IO
{
    public class SerialPortAdapter : IStreamResource
    {
        private readonly SerialPort _port;

        public SerialPortAdapter(SerialPort port)
        {
            _port = port;
        }

        public int InfiniteTimeout => SerialPort.InfiniteTimeout;
        public int ReadTimeout { get => _port.ReadTimeout; set => _port.ReadTimeout = value; }
        public int WriteTimeout { get => _port.WriteTimeout; set => _port.WriteTimeout = value; }
        public int? FrameLimit => null;
        public void DiscardInBuffer() => _port.DiscardInBuffer();
        public int Read(byte[] buffer, int offset, int count) => _port.Read(buffer, offset, count);
        public void Write(byte[] buffer, int offset, int count) => _port.Write(buffer, offset, count);
        public void Dispose() => _port.Dispose();
    }
}
