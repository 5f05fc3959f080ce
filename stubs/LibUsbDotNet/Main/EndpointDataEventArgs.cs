// Stands in for LibUsbDotNet.Main.EndpointDataEventArgs: bytes a reader received.
using System;

namespace LibUsbDotNet.Main
{
    public class EndpointDataEventArgs : EventArgs
    {
        public EndpointDataEventArgs(byte[] buffer, int count)
        {
            Buffer = buffer;
            Count = count;
        }

        public byte[] Buffer { get; }
        public int Count { get; }
    }
}
