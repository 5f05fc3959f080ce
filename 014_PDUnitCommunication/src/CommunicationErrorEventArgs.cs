using System;

namespace PDUnit.Communication
{
    /// <summary>
    /// Error reported by an <see cref="ICommunicationInterface"/>.
    /// </summary>
    public class CommunicationErrorEventArgs : EventArgs
    {
        public CommunicationErrorEventArgs(Exception error)
        {
            Error = error;
        }

        public Exception Error { get; }
    }
}
