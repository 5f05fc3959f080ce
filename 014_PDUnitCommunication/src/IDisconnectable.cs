using System;

namespace PDUnit.Communication
{
    /// <summary>
    /// Adds Disconnect method to the <see cref="ICommunicationInterface"/>
    /// </summary>
    public interface IDisconnectable : ICommunicationInterface, IDisposable
    {
        /// <summary>
        /// Must disconnect from the connected device or host
        /// </summary>
        void Disconnect();
    }
}
