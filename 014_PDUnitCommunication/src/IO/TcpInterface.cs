using System;
using System.Diagnostics;
using System.Threading;
using PDUnit.Communication.Auth;
using TCPChannel.IO;

namespace PDUnit.Communication.IO
{
    /// <summary>
    ///     TcpInterface - an <see cref="ICommunicationInterface"/> over a TCPChannel port. Made with a
    ///     host and port it connects on the first write, and connects again on a later write after
    ///     the link was lost. Made with a port (a client a server accepted) it only uses it.
    /// </summary>
    public abstract class TcpInterface : IDisconnectable
    {
        private readonly object _writeLock = new object();
        private readonly bool _connectOnWrite;

        protected TcpInterface(string host, int port)
        {
            Port = Init(host, port);
            _connectOnWrite = true;
            Attach();
        }

        protected TcpInterface(IPort port)
        {
            Port = port;
            Attach();
        }

        public IPort Port { get; }

        /// <summary> How long a write waits for the connection. </summary>
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(5);

        protected abstract IPort Init(string host, int port);

        public abstract bool NagleNoDelay { get; set; }

        public bool Active
        {
            get => Port.Active;
            set => Port.Active = value;
        }

        public bool Connected => Port.Active;

        public UserInfo UserInfo { get; set; }

        public event CommunicationInterfaceEventHandler DataReceived;

        public event CommunicationErrorEventHandler Error;

        private void Attach()
        {
            Port.ReadData += (sender, buffer) => DataReceived?.Invoke(this, new CommunicationInterfaceEventArgs(buffer));
            Port.Error += (sender, e) => Error?.Invoke(this, new CommunicationErrorEventArgs(e));
        }

        public void Write(byte[] data)
        {
            lock (_writeLock)
            {
                if (_connectOnWrite && !Port.Active)
                {
                    Port.Active = true;
                    var watch = Stopwatch.StartNew();
                    while (!Port.Active && watch.Elapsed < ConnectTimeout)
                        Thread.Sleep(5);
                }
                Port.WriteData(data);
            }
        }

        public void Disconnect()
        {
            Port.Active = false;
        }

        public void Dispose()
        {
            Port.Dispose();
        }
    }
}
