// Stands in for the maker's NModbus4 fork: the user string function (a console command sent as ASCII
// and its text answer). PDU: function 0x64, byte count (2 bytes, big-endian), the bytes.
using System;

namespace Modbus.Message
{
    public class UserStrFunctionData : IModbusMessage
    {
        public const byte UserStrFunction = 0x64;

        public UserStrFunctionData() { }

        public UserStrFunctionData(byte slaveAddress, byte[] data)
        {
            SlaveAddress = slaveAddress;
            CustomDataArray = data;
        }

        public byte FunctionCode { get; set; } = UserStrFunction;
        public byte SlaveAddress { get; set; }
        public ushort TransactionId { get; set; }

        /// <summary>The text sent, or the text answered.</summary>
        public byte[] CustomDataArray { get; set; }

        public byte[] ProtocolDataUnit
        {
            get
            {
                var data = CustomDataArray ?? new byte[0];
                var pdu = new byte[data.Length + 3];
                pdu[0] = FunctionCode;
                pdu[1] = (byte)(data.Length >> 8);
                pdu[2] = (byte)data.Length;
                Buffer.BlockCopy(data, 0, pdu, 3, data.Length);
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
            if (frame.Length < 4) throw new FormatException("User string frame too short.");
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            int count = (frame[2] << 8) | frame[3];
            if (frame.Length < 4 + count) throw new FormatException("User string frame shorter than its byte count.");
            CustomDataArray = new byte[count];
            Buffer.BlockCopy(frame, 4, CustomDataArray, 0, count);
        }
    }
}
