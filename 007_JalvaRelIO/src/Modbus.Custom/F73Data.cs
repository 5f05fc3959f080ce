using System;

namespace Modbus.Custom
{
    /// <summary>
    /// The payload of one F73 exchange (Modbus function 73 = 0x49), the same in both directions:
    /// Command, RecNum (record, parameter or configuration ID), Offset into the record, RecvSize
    /// (bytes asked for; 0 leaves it to the device), Errors (a device code in an answer; 0x41 marks
    /// the last chunk of a request) and Senddata (bytes sent, or bytes answered).
    /// </summary>
    public class F73Data
    {
        public F73Data(uint command, uint recNum, uint offset, uint recvSize, byte[] senddata)
        {
            Command = command;
            RecNum = recNum;
            Offset = offset;
            RecvSize = recvSize;
            Senddata = senddata ?? new byte[0];
        }

        public uint Command { get; set; }

        public uint RecNum { get; set; }

        public uint Offset { get; set; }

        public uint RecvSize { get; set; }

        public ushort Errors { get; set; }

        public byte[] Senddata { get; set; }

        /// <summary>
        /// Copies the header; the copy gets its own Senddata array.
        /// </summary>
        public F73Data Clone()
        {
            return new F73Data(Command, RecNum, Offset, RecvSize, (byte[])Senddata.Clone()) { Errors = Errors };
        }
    }
}
