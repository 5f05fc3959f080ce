/*
 * Packs a payload together with a target address and port, an optional forward address and port,
 * and a level byte into one byte array, and parses such arrays back into the struct. Create and
 * Parse must agree field by field. Both use BitConverter, so integers are in the machine's byte
 * order, and string lengths are 2-byte counts of UTF-8 bytes.
 */
using System;
using System.IO;
using System.Text;

namespace TCPChannel.Standard
{
    public struct IPPortCarrierFrame
    {
        public String Address;
        public int Port;
        public string ForwardAddress;
        public int ForwardPort;
        public byte Level;
        public Byte[] Data;

        

        /// <summary>
        /// Layout: address length, address, port, forward length, forward address, forward port,
        /// level, data length, data. With address "ab", no forward address and 3 data bytes this is
        /// 2 + 2 + 4 + 2 + 0 + 4 + 1 + 4 + 3 = 22 bytes.
        /// </summary>
        public static byte[] Create(byte[] data, string address, int port, byte level,  string forwardAddress = null, int forwardPort=0)
        {
            using (var ms = new MemoryStream())
            {
                var addressArray = Encoding.UTF8.GetBytes(address);
                ms.Write(BitConverter.GetBytes((ushort)addressArray.Length), 0, 2);
                ms.Write(addressArray, 0, addressArray.Length);
                ms.Write(BitConverter.GetBytes(port), 0, 4);
                // A null or empty forward address is written as length 0 and forward port 0,
                // whatever forwardPort holds.
                if (string.IsNullOrEmpty(forwardAddress))
                {
                    ms.Write(BitConverter.GetBytes((UInt16)0), 0, 2);
                    ms.Write(BitConverter.GetBytes(0), 0, 4);
                }
                else
                {
                    var forwardAddressArray = Encoding.UTF8.GetBytes(forwardAddress);
                    ms.Write(BitConverter.GetBytes((UInt16)forwardAddressArray.Length), 0, 2);
                    ms.Write(forwardAddressArray, 0, forwardAddressArray.Length);
                    ms.Write(BitConverter.GetBytes(forwardPort), 0, 4);
                }

                ms.WriteByte(level);
                // Null data is written with length 0, so it parses back as an empty array, not
                // null.
                var l = data?.Length ?? 0;
                ms.Write(BitConverter.GetBytes(l), 0, 4);
                if (data != null)
                {
                    ms.Write(data, 0, data.Length);
                }

                return ms.ToArray();
            }
        }

        public static IPPortCarrierFrame Parse(byte[] data)
        {
            var r = new IPPortCarrierFrame();
            using (var ms = new MemoryStream(data))
            {
                // One 4-byte buffer serves every integer; 2-byte fields use only its first two
                // bytes.
                var buffer = new Byte[4];

                ms.Read(buffer, 0, 2);
                var i = BitConverter.ToUInt16(buffer, 0);
                var addressArray = new Byte[i];

                ms.Read(addressArray, 0, addressArray.Length);
                r.Address = Encoding.UTF8.GetString(addressArray);

                ms.Read(buffer, 0, buffer.Length);
                r.Port = BitConverter.ToInt32(buffer, 0);

                ms.Read(buffer, 0, 2);
                i = BitConverter.ToUInt16(buffer, 0);
                // A zero length leaves ForwardAddress null, so an empty forward address comes back
                // as null.
                if (i > 0)
                {
                    addressArray = new Byte[i];
                    ms.Read(addressArray, 0, addressArray.Length);
                    r.ForwardAddress = Encoding.UTF8.GetString(addressArray);
                }
                ms.Read(buffer, 0, buffer.Length);
                r.ForwardPort = BitConverter.ToInt32(buffer, 0);

                r.Level = (byte) ms.ReadByte();

                ms.Read(buffer, 0, buffer.Length);
                var length = BitConverter.ToInt32(buffer, 0);
                // The data length must fit the bytes left after the header; a header claiming 10
                // data bytes with only 3 remaining throws InvalidDataException.
                if (length < 0 || length > ms.Length - ms.Position)
                {
                    throw new InvalidDataException("Frame data length is out of range.");
                }
                r.Data = new byte[length];
                ms.Read(r.Data, 0, r.Data.Length);
            }

            return r;
        }
    }
}
