/*
 * Wraps a TcpClient as an IPort that either dials IP or adopts a socket already accepted
 * elsewhere, handed in through PortObj. Setting Active queues Connect or Disconnect on the thread
 * pool. Connect starts one background thread running _ReadData, which connects if needed, raises
 * ChangeActive, then loops reading chunks and raising ReadData until the peer closes, Disconnect
 * closes the client, or an error occurs. After a successful start it raises ChangeActive again
 * when it ends. StateConnect is shared by these threads and drives Active, while the StartStop,
 * ObjReadData and ObjReadDataInit locks order starting, reading and closing.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace TCPChannel.IO
{
    public class ClientSocket : IPort
    {
        #region Events
        // Events
        public event ChangeActive ChangeActive;

        public event Error Error;

        #endregion

        public TcpClient TcpClient => tcpClient;

        #region Tag / PortObj / ReadData / ReceiveTimeout

        [NonSerialized] private object tag; // For user

        /// <summary>
        /// Receive timeout in seconds; every write to the TcpClient converts it to milliseconds,
        /// e.g. 2.5 becomes 2500, and 0 (the default) means reads wait indefinitely.
        /// </summary>
        private double receiveTimeout;

        [NonSerialized]
        private TcpClient tcpClient;

        /// <summary>
        /// Exposes the underlying Socket. Assigning one stops any running session, installs the
        /// socket in the TcpClient, takes over its timeout and calls Connect; because that socket
        /// is already connected, _ReadData skips dialing and starts reading from it.
        /// </summary>
        [XmlIgnore]
        public object PortObj
        {
            get => tcpClient.Client;
            set
            {
                if (Active)
                {
                    Disconnect();
                }

                tcpClient.Client = (System.Net.Sockets.Socket) value;
                receiveTimeout = tcpClient.ReceiveTimeout / 1000.0;

                Connect();
            }
        }

        public event ReadData ReadData;

        [XmlIgnore]
        public object Tag
        {
            get => tag;
            set => tag = value;
        }

        /// <summary>
        /// Sends synchronously on the current socket; with no client or socket nothing is sent, and
        /// any exception goes to the Error event instead of the caller.
        /// </summary>
        public virtual void WriteData(byte[] buffer)
        {
            try
            {
                tcpClient?.Client?.Send(buffer);
            }
            catch (Exception ex)
            {
                OnError(ex);
            }
        }

        public HostPortPair IP
        {
            get => ip;
            set => ip = value;
        }

        public double ReceiveTimeout
        {
            get => receiveTimeout;
            set
            {
                receiveTimeout = value;
                try
                {
                    //may throw!
                    tcpClient.ReceiveTimeout = (int) (value * 1000);
                }
                catch 
                {
                    // If writing the timeout fails, the client is checked and replaced when
                    // unusable; InitCl applies the stored receiveTimeout to a new client, so the
                    // value set here is kept.
                    CheckAndInitTcpClient();
                }
            }
        }

        private void OnError(Exception e) =>  Error?.Invoke(this, e);

    #endregion

        #region Connect / ReadData / Disconnect / WriteData

        /// <summary>
        /// Serializes the check-and-dispatch in the Active setter.
        /// </summary>
        private readonly object ConnDisconn = new object();

        public Guid Id { get; } = Guid.NewGuid();

        private HostPortPair ip = new HostPortPair("127.0.0.1", 10001);

        /// <summary>
        /// Connecting is set by the reader thread before it dials, and Active once the stream is
        /// open. Error and Undefined end a session, and Disconnecting is a marker that _ReadData
        /// turns into Undefined as it exits.
        /// </summary>
        private enum stateConnect
        {
            Undefined = 0, // cannot connect for a reason
            Active = 1, // connected to gateway
            Connecting = 2,
            Disconnecting = 3,
            Error = 4
        }

        [NonSerialized]
        private stateConnect StateConnect = stateConnect.Undefined;

        #endregion

        #region Constructor/Destructor

        public ClientSocket()
        {
            CheckAndInitTcpClient();
        }

        ~ClientSocket()
        {
            ChangeActive = null;
            ReadData = null;
            Error = null;
            tcpClient?.Close();
        }

        /// <summary>
        /// Held by Connect and Disconnect, so a new reader thread is never started while a close is
        /// in progress.
        /// </summary>
        private object StartStop = new object();

        public override string ToString()
        {
            return ip.ToString();
        }

        /// <summary>
        /// Keeps a usable TcpClient: a null client or socket, or any exception while probing
        /// ReceiveTimeout, leads InitCl to create a new one.
        /// </summary>
        private void CheckAndInitTcpClient()
        {
            // проверяем, создан ли объект и создаем, если нужно
            //test working 
            try
            {
                if (tcpClient == null|| tcpClient.Client == null)
                {
                    InitCl();
                }
                // Reading the timeout is only a probe; a client whose socket is closed throws
                // here, and the catch replaces it.
                _ = tcpClient.ReceiveTimeout;
            }
            catch
            {
                InitCl();
            }
        }

        private bool _noDelay;
        /// <summary>
        /// Stored in _noDelay and reapplied by InitCl, so the setting survives each replacement of
        /// the TcpClient; assigning the current value again does nothing.
        /// </summary>
        public bool NoDelay
        {
            get => _noDelay;
            set
            {
                if(_noDelay==value)
                    return;
                _noDelay=value;
                TryChangeNoDelay();                
            }
        }

        /// <summary>
        /// Disposes the old client before replacing it, then carries over the stored receive
        /// timeout and NoDelay.
        /// </summary>
        private void InitCl()
        {
            // инициализируем подключение
            tcpClient?.Dispose();
            tcpClient = new TcpClient
                        {
                               ReceiveTimeout = (int) (receiveTimeout * 1000)
                        };
            TryChangeNoDelay();
        }

        /// <summary>
        /// Failures are ignored; _noDelay keeps the requested value and is applied again on the
        /// next InitCl.
        /// </summary>
        private void TryChangeNoDelay()
        {
            try
            {
                if (tcpClient == null) return;
                if (_noDelay)
                {
                    tcpClient.NoDelay = true;
                }else 
                if (tcpClient.NoDelay)
                {
                    tcpClient.NoDelay = false;
                }
            }catch{}
        }
        /// <summary>
        /// Returns early when a session is running or starting. Otherwise, under StartStop, it
        /// waits for any previous reader thread to exit, polling Join every millisecond and giving
        /// up if the state becomes Active or Connecting meanwhile. It then ensures a usable client
        /// and starts a new background reader.
        /// </summary>
        private void Connect()
        {
            // проверка - уже открыто
            if (Active)
            {
                return;
            }

            // проверка выполняется ли открытие?
            if (StateConnect == stateConnect.Connecting)
            {
                return;
            }

            // блокировка
            lock (StartStop)
            {
                if (tRead != null)
                {
                    while (!tRead.Join(1))
                    {
                        if (Active)
                        {
                            return;
                        }

                        if (StateConnect == stateConnect.Connecting)
                        {
                            return;
                        }
                        Thread.Sleep(0);
                    }
                }

                CheckAndInitTcpClient();

                // создаем новый поток для получения данных
                tRead = new Thread(_ReadData) {IsBackground = true};
                tRead.Start();
            }
        }

        /// <summary>
        /// Only a session in the Active or Connecting state is closed; in the other states no
        /// reader is running or it is already ending.
        /// </summary>
        private void Disconnect()
        {
            // поток, который закрывает соединение
            lock (StartStop)
            {
                if (StateConnect == stateConnect.Disconnecting)
                {
                    return;
                }

                if (StateConnect == stateConnect.Error)
                {
                    return;
                }

                if (StateConnect == stateConnect.Undefined)
                {
                    return;
                }
                try
                {
                    // isServer is forced true during the close, so the reader treats the resulting
                    // zero-byte read as an orderly Disconnecting instead of raising a
                    // connection-reset Error; the old value is restored afterwards.
                    bool wasServer = isServer;
                    isServer = true;
                    try
                    {
                        // Taking ObjReadDataInit waits until the reader has finished its
                        // connect-and-open step, so the client is not closed mid-connect; the loop
                        // then waits for the reader thread to end.
                        lock (ObjReadDataInit)
                        {
                            Thread.Sleep(0);
                           tcpClient.Close();
                           while (!tRead.Join(1))
                           {
                               Thread.Sleep(0);
                           }                           
                        }
                    }
                    finally
                    {
                        isServer = wasServer;
                    }
                }
                catch (Exception e)
                {
                    OnError(e);
                }
            }
        }

        /// <summary>
        /// True for sockets accepted by ServerSocket and briefly during Disconnect; decides whether
        /// a zero-byte read is reported as an error.
        /// </summary>
        [NonSerialized]
        private bool isServer;
        /// <summary>
        /// Held by the reader thread for its whole run, so two reader threads never read at the
        /// same time.
        /// </summary>
        private readonly object ObjReadData = new object();
        [XmlIgnore]
        public bool IsServer
        {
            get => isServer;
            set => isServer = value;
        }

        private Thread tRead;
        /// <summary>
        /// Guards the connect-and-open step in _ReadData against Disconnect closing the client at
        /// the same moment.
        /// </summary>
        private readonly object ObjReadDataInit = new object();
        private void _ReadData()
        {
            //поток, который принимает данные
            lock (ObjReadData)
            {
                NetworkStream stream;
                byte[] buffer;
                lock (ObjReadDataInit)
                {
                    // Connecting is set before dialing so Connect and the Active setter can see
                    // that a start is in progress.
                    StateConnect = stateConnect.Connecting;
                    try
                    {
                        tcpClient.ReceiveTimeout = (int) (receiveTimeout * 1000);
                        // A socket adopted through PortObj is already connected, so dialing is
                        // skipped.
                        if (!tcpClient.Connected)
                        {
                            tcpClient.Connect(ip.Host, ip.Port);
                        }

                        // One buffer, sized to the socket receive buffer, is reused for every
                        // read.
                        buffer = new byte[tcpClient.ReceiveBufferSize];

                        stream = tcpClient.GetStream();

                        StateConnect = stateConnect.Active;

                        ChangeActive?.Invoke(this);
                    }
                    catch (Exception ex)
                    {
                        // A failed connect ends the thread here, before the try/finally below, so
                        // Error is raised but ChangeActive is not.
                        StateConnect = stateConnect.Error;
                        Error?.Invoke(this, ex);
                        return;
                    }
                } 
                try
                {
                    while (true)
                    {
                        try
                        {
                            int count = 0; // количество считанных байт
                            if (stream.CanRead)
                            {
                                // проверка на возможность считать байты из потока
                                count = stream.Read(buffer, 0, buffer.Length); // считываем байты
                                // A zero-byte read means the connection was closed. A client that
                                // dialed out reports it as SocketException 10054
                                // (SocketError.ConnectionReset), while an accepted or
                                // disconnecting one ends quietly.
                                if (count == 0)
                                {
                                    // если количество считанных байт = 0 - удаленный хост закрыл соединение
                                    if (!isServer)
                                    {
                                        StateConnect = stateConnect.Error;
                                        var ex = new SocketException(10054);
                                        OnError(ex);
                                    }
                                    else
                                    {
                                        StateConnect = stateConnect.Disconnecting;
                                    }

                                    break; // останавливаем цикл
                                }

                                // callback соединения о том, что именно только что пришло
                                if (ReadData != null)
                                {
                                    // The shared buffer is reused, so each callback gets its own
                                    // array of exactly count bytes; a 300-byte read yields a new
                                    // 300-byte array. With no ReadData handler the chunk is
                                    // dropped.
                                    var b = new byte[count];
                                    Array.Copy(buffer, b, count);

                                    OnReadData(b);
                                }
                            }
                            else
                            {
                                StateConnect = stateConnect.Undefined;
                                break;
                            }
                        }
                        catch (ThreadAbortException e)
                        {
                            StateConnect = stateConnect.Undefined;
                            break;
                        }
                        catch (Exception e)
                        {
                            // A read interrupted by closing the socket can arrive as an exception
                            // wrapping SocketException 10004 (SocketError.Interrupted); that case
                            // ends the loop as Undefined with no Error event.
                            if (e.InnerException is SocketException ex)
                            {
                                if (ex.ErrorCode == 10004)
                                {
                                    StateConnect = stateConnect.Undefined;
                                    break;
                                }
                            }
                            OnError(e);
                            StateConnect = stateConnect.Error;
                            break;
                        }
                    }
                }
                finally
                {
                    // закрываем соединение
                    stream.Close();
                    // The client is checked and replaced if its socket no longer works, so a later
                    // Connect has a usable TcpClient.
                    CheckAndInitTcpClient();

                    if (StateConnect == stateConnect.Disconnecting)
                    {
                        StateConnect = stateConnect.Undefined;
                    }

                    // Fires on every exit after a successful start, when Active already reads
                    // false; ServerSocket relies on this to drop the client.
                    ChangeActive?.Invoke(this);
                }
            }
        }

        /// <summary>
        ///     поток, принявший данные с Gateway;
        /// </summary>
        protected virtual void OnReadData(byte[] data)
        {
            // Exceptions thrown by ReadData handlers go to Error, so the reader loop keeps
            // running.
            try
            {
                ReadData?.Invoke(this, data);
            }
            catch (Exception ex)
            {
                OnError(ex);
            } 
        }

        #endregion


        /// <summary>
        /// Requests a disconnect through Active, which only queues it, then closes and disposes the
        /// client at once without waiting for the reader thread; all exceptions are swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Active = false;
                Thread.Sleep(0);
                tcpClient?.Close();
                tcpClient?.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads true only in the Active state. The setter returns if already in the requested
        /// state, except during Connecting, when a request is always passed on; the work runs on
        /// the thread pool, so the caller never blocks on connect or close.
        /// </summary>
        [XmlIgnore]
        public bool Active
        {
            get => StateConnect == stateConnect.Active;
            set
            {
                lock (ConnDisconn)
                {
                    if (Active == value && StateConnect != stateConnect.Connecting) return;

                    try
                    {
                        if (value)
                        {
                            Task.Factory.StartNew(Connect);
                        }
                        else
                        {
                            Task.Factory.StartNew(Disconnect);
                        }

                    }
                    catch (Exception ex) // Thread Pool тоже мало ли
                    {
                        OnError(ex);
                    }
                }
            }
        }
    }
}
