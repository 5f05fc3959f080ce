using System;

namespace PDUnit
{
    /// <summary>
    /// A block of little-endian data received from a device.
    /// </summary>
    public class ComplexLEDataEventArgs : EventArgs
    {
        public ComplexLEDataEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
