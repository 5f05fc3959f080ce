using System;
using System.Buffers.Binary;
using Modbus.Message;

namespace Modbus.Custom
{
    /// <summary>
    /// The F73 message (function 73 = 0x49). Its PDU is the function code, then an 18-byte header
    /// in little-endian order: Command (4), RecNum (4), Offset (4), RecvSize (4), Errors (2), then
    /// Senddata to the end of the frame. With the slave address in front an answer's fixed part is
    /// 20 bytes, the ResponseFrameStartLength the readers set for it.
    /// </summary>
    public class F73Command : IModbusMessage
    {
        public const byte F73Function = 73;
        public const int HeaderSize = 18;

        public F73Command()
        {
        }

        public F73Command(byte slaveAddress, F73Data data)
        {
            SlaveAddress = slaveAddress;
            Data = data;
        }

        public F73Data Data { get; private set; }

        public byte FunctionCode { get; set; } = F73Function;

        public byte SlaveAddress { get; set; }

        public ushort TransactionId { get; set; }

        public byte[] ProtocolDataUnit
        {
            get
            {
                var senddata = Data.Senddata ?? new byte[0];
                var pdu = new byte[1 + HeaderSize + senddata.Length];
                pdu[0] = FunctionCode;
                BinaryPrimitives.WriteUInt32LittleEndian(new Span<byte>(pdu, 1, 4), Data.Command);
                BinaryPrimitives.WriteUInt32LittleEndian(new Span<byte>(pdu, 5, 4), Data.RecNum);
                BinaryPrimitives.WriteUInt32LittleEndian(new Span<byte>(pdu, 9, 4), Data.Offset);
                BinaryPrimitives.WriteUInt32LittleEndian(new Span<byte>(pdu, 13, 4), Data.RecvSize);
                BinaryPrimitives.WriteUInt16LittleEndian(new Span<byte>(pdu, 17, 2), Data.Errors);
                Buffer.BlockCopy(senddata, 0, pdu, 1 + HeaderSize, senddata.Length);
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
            if (frame.Length < 2 + HeaderSize) throw new FormatException("F73 frame too short.");
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            var senddata = new byte[frame.Length - 2 - HeaderSize];
            Buffer.BlockCopy(frame, 2 + HeaderSize, senddata, 0, senddata.Length);
            Data = new F73Data(BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(frame, 2, 4)), BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(frame, 6, 4)),
                               BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(frame, 10, 4)), BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(frame, 14, 4)), senddata)
            {
                Errors = BinaryPrimitives.ReadUInt16LittleEndian(new ReadOnlySpan<byte>(frame, 18, 2))
            };
        }
    }
}
