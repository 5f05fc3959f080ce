using System;
using System.IO;

namespace netExtensionLib.BitStreams
{
    /// <summary>
    /// Reads and writes values of any bit width over a byte buffer. Values go least significant
    /// bit first; within a byte bits run from bit 0 up, or from bit 7 down when msb is set.
    /// </summary>
    public class BitStream
    {
        private readonly byte[] _buffer;
        private readonly bool _msb;
        private long _bitPosition;

        private BitStream(byte[] buffer, bool msb)
        {
            _buffer = buffer;
            _msb = msb;
        }

        public static BitStream Create(byte[] buffer, bool msb) => new BitStream(buffer, msb);

        private int Shift(long pos) => _msb ? 7 - (int)(pos % 8) : (int)(pos % 8);

        private int ReadBit()
        {
            if (_bitPosition >= _buffer.Length * 8L)
                throw new EndOfStreamException();
            int bit = (_buffer[_bitPosition / 8] >> Shift(_bitPosition)) & 1;
            _bitPosition++;
            return bit;
        }

        private void WriteBit(int bit)
        {
            if (_bitPosition >= _buffer.Length * 8L)
                throw new EndOfStreamException();
            int mask = 1 << Shift(_bitPosition);
            if (bit != 0)
                _buffer[_bitPosition / 8] |= (byte)mask;
            else
                _buffer[_bitPosition / 8] &= (byte)~mask;
            _bitPosition++;
        }

        public byte ReadByte(int bits)
        {
            int value = 0;
            for (int i = 0; i < bits; i++)
                value |= ReadBit() << i;
            return (byte)value;
        }

        public void WriteByte(byte value, int bits)
        {
            for (int i = 0; i < bits; i++)
                WriteBit((value >> i) & 1);
        }

        public void WriteBoolAsOneBit(bool value) => WriteBit(value ? 1 : 0);

        public byte[] GetStreamData() => _buffer;
    }
}
