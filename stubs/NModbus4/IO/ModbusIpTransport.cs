// Stands in for NModbus4's Modbus.IO.ModbusIpTransport: MBAP header (transaction, protocol 0, length) + unit + PDU.
using System;
using System.IO;
using Modbus.Message;

namespace Modbus.IO
{
    public class ModbusIpTransport : ModbusTransport
    {
        private ushort _transactionId;

        internal ModbusIpTransport(IStreamResource streamResource) : base(streamResource) { }

        internal override void WriteFrame(IModbusMessage request)
        {
            request.TransactionId = unchecked(++_transactionId);
            byte[] frame = request.MessageFrame;
            var packet = new byte[frame.Length + 6];
            packet[0] = (byte)(request.TransactionId >> 8);
            packet[1] = (byte)request.TransactionId;
            packet[4] = (byte)(frame.Length >> 8);
            packet[5] = (byte)frame.Length;
            Buffer.BlockCopy(frame, 0, packet, 6, frame.Length);
            StreamResource.Write(packet, 0, packet.Length);
        }

        internal override byte[] ReadFrame(IModbusMessage request)
        {
            while (true)
            {
                byte[] header = ReadExactly(6);
                int length = (header[4] << 8) | header[5];
                if (header[2] != 0 || header[3] != 0 || length < 2) throw new IOException("Bad MBAP header.");
                byte[] frame = ReadExactly(length);
                ushort transactionId = (ushort)((header[0] << 8) | header[1]);
                // An answer to an earlier, timed-out request is skipped.
                if (transactionId == request.TransactionId) return frame;
            }
        }
    }
}
