// Stands in for NModbus4's Modbus.Device.ModbusMaster (with the fork's UserStrFunctionCode).
using System;
using System.IO;
using Modbus.IO;
using Modbus.Message;

namespace Modbus.Device
{
    public abstract class ModbusMaster : IDisposable
    {
        internal ModbusMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        public ModbusTransport Transport { get; }

        public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            => ReadBits(slaveAddress, 1, startAddress, numberOfPoints);

        public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            => ReadBits(slaveAddress, 2, startAddress, numberOfPoints);

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            => ReadRegisters(slaveAddress, 3, startAddress, numberOfPoints);

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
            => ReadRegisters(slaveAddress, 4, startAddress, numberOfPoints);

        public void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value)
        {
            var data = new byte[] { Hi(registerAddress), Lo(registerAddress), Hi(value), Lo(value) };
            Execute(slaveAddress, 6, data);
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            var pdu = new byte[5 + data.Length * 2];
            pdu[0] = Hi(startAddress); pdu[1] = Lo(startAddress);
            pdu[2] = Hi((ushort)data.Length); pdu[3] = Lo((ushort)data.Length);
            pdu[4] = (byte)(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                pdu[5 + i * 2] = Hi(data[i]);
                pdu[6 + i * 2] = Lo(data[i]);
            }
            Execute(slaveAddress, 16, pdu);
        }

        public TResponse ExecuteCustomMessage<TResponse>(IModbusMessage request) where TResponse : IModbusMessage, new()
            => Transport.UnicastMessage<TResponse>(request);

        /// <summary>(Fork) Sends an ASCII command with the user string function and returns the text answer.</summary>
        public UserStrFunctionData UserStrFunctionCode(byte slaveAddress, byte[] data)
            => Transport.UnicastMessage<UserStrFunctionData>(new UserStrFunctionData(slaveAddress, data));

        public void Dispose() => Transport?.Dispose();

        private ushort[] ReadRegisters(byte slaveAddress, byte function, ushort startAddress, ushort count)
        {
            byte[] data = Execute(slaveAddress, function, Range(startAddress, count));
            if (data.Length < 1 || data[0] != count * 2 || data.Length < 1 + count * 2)
                throw new IOException("Register answer has the wrong byte count.");
            var result = new ushort[count];
            for (int i = 0; i < count; i++)
                result[i] = (ushort)((data[1 + i * 2] << 8) | data[2 + i * 2]);
            return result;
        }

        private bool[] ReadBits(byte slaveAddress, byte function, ushort startAddress, ushort count)
        {
            byte[] data = Execute(slaveAddress, function, Range(startAddress, count));
            if (data.Length < 1 || data[0] != (count + 7) / 8 || data.Length < 1 + data[0])
                throw new IOException("Bit answer has the wrong byte count.");
            var result = new bool[count];
            for (int i = 0; i < count; i++)
                result[i] = (data[1 + i / 8] & (1 << (i % 8))) != 0;
            return result;
        }

        private byte[] Execute(byte slaveAddress, byte function, byte[] data)
            => Transport.UnicastMessage<RawModbusMessage>(new RawModbusMessage(slaveAddress, function, data)).Data;

        private static byte[] Range(ushort start, ushort count) => new[] { Hi(start), Lo(start), Hi(count), Lo(count) };
        private static byte Hi(ushort v) => (byte)(v >> 8);
        private static byte Lo(ushort v) => (byte)v;
    }
}
