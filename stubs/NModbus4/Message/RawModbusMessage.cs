// Stands in for the request/response message classes inside NModbus4: a frame built from slave, function and data.
using System;

namespace Modbus.Message
{
    internal class RawModbusMessage : IModbusMessage
    {
        public RawModbusMessage() { }

        public RawModbusMessage(byte slaveAddress, byte functionCode, byte[] data)
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            Data = data;
        }

        public byte FunctionCode { get; set; }
        public byte SlaveAddress { get; set; }
        public ushort TransactionId { get; set; }
        public byte[] Data { get; private set; } = new byte[0];

        public byte[] ProtocolDataUnit
        {
            get
            {
                var pdu = new byte[Data.Length + 1];
                pdu[0] = FunctionCode;
                Buffer.BlockCopy(Data, 0, pdu, 1, Data.Length);
                return pdu;
            }
        }

        public byte[] MessageFrame
        {
            get
            {
                var pdu = ProtocolDataUnit;
                var frame = new byte[pdu.Length + 1];
                frame[0] = SlaveAddress;
                Buffer.BlockCopy(pdu, 0, frame, 1, pdu.Length);
                return frame;
            }
        }

        public void Initialize(byte[] frame)
        {
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            Data = new byte[frame.Length - 2];
            Buffer.BlockCopy(frame, 2, Data, 0, Data.Length);
        }
    }
}
