// Stands in for NModbus4's Modbus.IO.ModbusRtuTransport: slave, PDU, CRC16 (low byte first).
using System;
using System.IO;
using System.Linq;
using Modbus.Message;
using Modbus.Utility;

namespace Modbus.IO
{
    public class ModbusRtuTransport : ModbusTransport
    {
        /// <summary>Quiet time that ends an RTU frame whose length the transport can't tell.</summary>
        public const int SilenceMilliseconds = 50;

        internal ModbusRtuTransport(IStreamResource streamResource) : base(streamResource) { }

        internal override void WriteFrame(IModbusMessage request)
        {
            byte[] frame = request.MessageFrame;
            byte[] packet = frame.Concat(ModbusUtility.CalculateCrc(frame)).ToArray();
            StreamResource.Write(packet, 0, packet.Length);
        }

        internal override byte[] ReadFrame(IModbusMessage request)
        {
            byte[] head = ReadExactly(2);
            byte functionCode = head[1];
            byte[] rest;
            if ((functionCode & 0x80) != 0)
                rest = ReadExactly(3);
            else
                switch (functionCode)
                {
                    case 1: case 2: case 3: case 4: case 23:
                        byte[] count = ReadExactly(1);
                        rest = count.Concat(ReadExactly(count[0] + 2)).ToArray();
                        break;
                    case 5: case 6: case 15: case 16:
                        rest = ReadExactly(6);
                        break;
                    case UserStrFunctionData.UserStrFunction:
                        byte[] length = ReadExactly(2);
                        rest = length.Concat(ReadExactly(((length[0] << 8) | length[1]) + 2)).ToArray();
                        break;
                    default:
                        rest = ReadExactly(Math.Max(0, ResponseFrameStartLength - 2)).Concat(ReadToSilence()).ToArray();
                        break;
                }

            byte[] frame = head.Concat(rest).ToArray();
            if (frame.Length < 4) throw new IOException("RTU frame too short.");
            byte[] crc = ModbusUtility.CalculateCrc(frame, 0, frame.Length - 2);
            if (crc[0] != frame[frame.Length - 2] || crc[1] != frame[frame.Length - 1])
                throw new IOException("RTU frame CRC mismatch.");
            return frame.Take(frame.Length - 2).ToArray();
        }

        private byte[] ReadToSilence()
        {
            var data = new MemoryStream();
            var one = new byte[1];
            int saved = StreamResource.ReadTimeout;
            StreamResource.ReadTimeout = SilenceMilliseconds;
            try
            {
                while (true)
                {
                    try
                    {
                        if (StreamResource.Read(one, 0, 1) <= 0) break;
                    }
                    catch (TimeoutException)
                    {
                        break;
                    }
                    data.WriteByte(one[0]);
                }
            }
            finally
            {
                StreamResource.ReadTimeout = saved;
            }
            return data.ToArray();
        }
    }
}
