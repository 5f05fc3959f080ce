/*
 * Runs a TcpListener and turns each accepted socket into a ClientSocket kept in Clients. Setting
 * Active true starts the Listener thread, which starts listening, raises ChangeActive and accepts
 * connections until Stop interrupts AcceptSocket or an error occurs; on exit it deactivates every
 * client and raises ChangeActive again. Each client's data is re-raised as ReadData with the
 * client as sender. A client that goes inactive is unhooked, removed and disposed before
 * ClientDisconnect fires. StateConnect, written by the Listener thread, is the sole source of
 * Active.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;

namespace TCPChannel.IO
{
    public class ServerSocket : IPort, IPortClients
    {
        #region Events

        // Events
        public event ChangeActive ChangeActive;

        public event Error Error;

        #endregion

        #region Tag / PortObj / ReadData / ReceiveTimeout

        [NonSerialized] private object tag; // For user

        /// <summary>
        /// Passed to each client's ClientSocket.ReceiveTimeout, which takes seconds, so the value
        /// is read there as whole seconds; 0 means no timeout.
        /// </summary>
        private int receiveTimeout;

        [NonSerialized]
        private TcpListener _listener;

        /// <summary>
        /// Returns the TcpListener; assigning always throws, because the listener is replaced only
        /// through IP.
        /// </summary>
        [XmlIgnore]
        public object PortObj
        {
            get => _listener;
            set => throw new NotImplementedException("ServerSocket.PortObj - read only!");
        }

        public event ReadData ReadData;

        [XmlIgnore]
        public object Tag
        {
            get => tag;
            set => tag = value;
        }

        /// <summary>
        /// Broadcasts the same buffer to every client in Clients, one after another; each
        /// ClientSocket reports its own send failures through its Error event.
        /// </summary>
        public void WriteData(byte[] buffer)
        {
            if (!Active)
            {
                OnError(new Exception("Server is disabled!"));
            }

            foreach (var p in Clients.Values)
            {
                p.WriteData(buffer);
            }
        }

        public int ReceiveTimeout
        {
            get => receiveTimeout;
            set
            {
                receiveTimeout = value;
                // Only ClientSocket entries take the new value, and failures are ignored so one
                // client cannot stop the rest.
                foreach (var p in Clients)
                {
                    try
                    {
                        if (p.Value is ClientSocket cp)
                        {
                            cp.ReceiveTimeout = value;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        #endregion

        #region

        private IPEndPoint _ip;

        public HostPortPair IP
        {
            get => new HostPortPair(_ip.Address.ToString(), _ip.Port);
            set
            {
                // The host must be a literal IP address, since IPAddress.Parse does not resolve
                // names; a parse failure throws to the caller. An endpoint equal to the current
                // one changes nothing.
                var newIP = new IPEndPoint(IPAddress.Parse(value.Host), value.Port);

                if (newIP.Equals(_ip))
                {
                    return;
                }

                try
                {
                    // Stops listening and waits until Active reads false, then builds a listener
                    // on the new endpoint; listening resumes only when Active is set again.
                    Active = false;
                    while (Active)
                    {
                        Thread.Sleep(0);
                    }

                    _ip = newIP;
                    _listener = new TcpListener(_ip);
                }
                catch (Exception e)
                {
                    OnError(e);
                }
            }
        }

        #endregion

        #region

        public Guid Id { get; } = Guid.NewGuid();

        public int ClientCount => Clients.Count;

        // Events

        /// <summary> Новый член присоединился/отключился</summary>
        public event ClientStateChange ClientConnect;

        public event ClientStateChange ClientDisconnect;

        /// <summary>
        /// Keyed by each client's Id; concurrent, so the Listener thread, client threads and
        /// callers can add, remove and enumerate at the same time.
        /// </summary>
        protected ConcurrentDictionary<Guid, IPort> Clients { get; } = new ConcurrentDictionary<Guid, IPort>();

        public IEnumerable<IPort> ConnectedClients => Clients.Values;

        #endregion

        #region Constructor/Destructor

        protected void OnError(Exception e) => Error?.Invoke(this, e);

        public ServerSocket(bool allowAllConnections) : this()
        {
        }

        public ServerSocket()
        {
            IPAddress baseAddr = IPAddress.Any;

            // The default endpoint is port 10001 on all local addresses; nothing listens until
            // Active is set.
            _ip = new IPEndPoint(baseAddr, 10001);

            try
            {
                _listener = new TcpListener(_ip);
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }

        /// <summary>
        /// Taken by Connect and held by Listener for its whole run, so a Connect made while a
        /// Listener runs blocks until that Listener ends.
        /// </summary>
        private readonly object _connectionLock = new object();

        private void Connect()
        {
            lock (_connectionLock)
            {
                tConnect = new Thread(Listener) {IsBackground = true};
                tConnect.Start();
            }
        }

        /// <summary>
        /// Stop interrupts AcceptSocket on the Listener thread; the loop then polls Active for up
        /// to 4096 one-millisecond sleeps so the caller waits for the Listener to clear its state.
        /// Errors are ignored.
        /// </summary>
        private void Disconnect()
        {
            try
            {
                _listener.Stop();
                for (int i = 0; i < 4096; i++)
                {
                    if (!Active)
                    {
                        break;
                    }
                    Thread.Sleep(1);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only asks each client to go inactive; removal happens later, when the client's
        /// ChangeActive reaches p_ChangeActive.
        /// </summary>
        private void DisconnectClients(ConcurrentDictionary<Guid, IPort> items)
        {
            foreach (var p in items)
            {
                DisconnectClient(p.Value);
            }
        }

        public void DisconnectClient(IPort port)
        {
            port.Active = false;
        }

        #endregion

        #region

        /// <summary>
        /// Connected marks the short span while the listener starts; Active is set only once Start
        /// has succeeded.
        /// </summary>
        private ServerConnectionState StateConnect = ServerConnectionState.None;

        private enum ServerConnectionState
        {
            None = 0,
            Active = 1,
            Connected = 2,
            Error = 3
        }

        private Thread tConnect;

        private void Listener()
        {
            lock (_connectionLock)
            {
                StateConnect = ServerConnectionState.Connected;
                try
                {
                    _listener.Start();
                }
                catch (Exception ex)
                {
                    // A failed Start returns from inside the lock, before the try/finally, so
                    // Error is raised but ChangeActive is not.
                    StateConnect = ServerConnectionState.Error;
                    tConnect = null;

                    OnError(ex);

                    return; // stop the thread
                }

                StateConnect = ServerConnectionState.Active;
                ChangeActive?.Invoke(this);
                try
                {
                    while (true) // to process multiple connections
                    {
                        try
                        {
                            // Blocks until a connection arrives; each accepted socket becomes a
                            // client before the next accept.
                            var s = _listener.AcceptSocket();

                            AddClient(s);
                        }
                        catch (SocketException ex)
                        {
                            // SocketError.Interrupted is the interrupt caused by Stop and means a normal shutdown.
                            if (ex.SocketErrorCode == SocketError.Interrupted)
                            {
                                StateConnect = ServerConnectionState.None;
                                tConnect = null;
                                break;
                            }

                            // Any other socket error stops accepting, sets the Error state and
                            // reports it.
                            StateConnect = ServerConnectionState.Error;
                            tConnect = null;
                            OnError(ex);
                            break;
                        }
                        catch (Exception ex)
                        {
                            StateConnect = ServerConnectionState.Error;
                            tConnect = null;
                            OnError(ex);
                            break;
                        }
                    }
                }
                finally
                {
                    // On every exit from the accept loop all clients are asked to disconnect, and
                    // the ChangeActive call below reports that the server stopped.
                    DisconnectClients(Clients);
                    tConnect = null;
                }
            }

            ChangeActive?.Invoke(this);
        }

        /// <summary>
        /// Order matters: IsServer, the handlers and the Clients entry are set before PortObj
        /// starts the reader, so the client's first ChangeActive and data already find it
        /// registered. InitClientOnConnect is the hook for a ClientSocket subclass.
        /// </summary>
        protected virtual void AddClient(System.Net.Sockets.Socket socket)
        {
            var tc = InitClientOnConnect();

            tc.IsServer = true;
            tc.ChangeActive += p_ChangeActive;
            tc.Error += p_Error;
            tc.ReadData += p_ReadData;
            Clients.TryAdd(tc.Id, tc);
            tc.PortObj = socket;
            tc.ReceiveTimeout = ReceiveTimeout;
        }

        /// <summary>
        /// Setting Active false runs Disconnect on the calling thread, so Dispose can wait through
        /// its polling; clients are disconnected as the Listener exits.
        /// </summary>
        public void Dispose()
        {
            Active = false;
            Thread.Sleep(0);
        }

        [XmlIgnore]
        public bool Active
        {
            get => StateConnect == ServerConnectionState.Active;
            set
            {
                // A request for the current state is ignored; during Connected, Active reads
                // false.
                if (value == Active)
                {
                    return;
                }

                if (value)
                {
                    Connect();
                }
                else
                {
                    Disconnect();
                }
            }
        }

        #endregion

        protected virtual ClientSocket InitClientOnConnect()
        {
            return new ClientSocket();
        }

        /// <summary>
        /// Forwards each client's data with that client as sender, so ReadData subscribers can tell
        /// connections apart.
        /// </summary>
        protected virtual void p_ReadData(IPort client, byte[] buffer)
        {
            SetStatistics(buffer);

            OnReadData(client, buffer);
        }

        protected void OnReadData(IPort sender, byte[] buffer)
        {
            ReadData?.Invoke(sender, buffer);
        }

        protected void SetStatistics(byte[] buffer)
        {
        }

        protected void p_Error(IPort client, Exception e)
        {
        }

        /// <summary>
        /// Clients raise ChangeActive when they start and when they end. An inactive client is
        /// removed and disposed before ClientDisconnect fires, so handlers already see it gone from
        /// Clients and ClientCount.
        /// </summary>
        protected void p_ChangeActive(IPort client)
        {
            if (client.Active)
            {
                ClientConnect?.Invoke(this, client);
            }
            else
            {
                DisposeClient(client);
                ClientDisconnect?.Invoke(this, client);
            }
        }

        /// <summary>
        /// Handlers are removed first, so events the client raises while shutting down no longer
        /// reach the server.
        /// </summary>
        private void DisposeClient(IPort client)
        {
            client.ChangeActive -= p_ChangeActive;
            client.Error -= p_Error;
            client.ReadData -= p_ReadData;
            // TryRemove tolerates a client that was already removed.
            Clients.TryRemove(client.Id, out var r);
            client.Dispose();
        }

        public override string ToString()
        {
            return _ip.ToString();
        }
    }
}
