using System;

namespace PDUnit.Communication
{
    /// <summary>
    /// Bytes received by an <see cref="ICommunicationInterface"/>.
    /// </summary>
    public class CommunicationInterfaceEventArgs : EventArgs
    {
        public CommunicationInterfaceEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
