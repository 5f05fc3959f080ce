/*
 * Holds the settings for one Modbus link and turns them into a connected ModbusMaster. The link
 * can be a USB adapter, a TCP host, a UDP host or a serial port. Every setter raises
 * PropertyChanged, so bound views stay current, and Type also raises IsTcp and IsCom.
 * CreateModbusMaster hands off to CreateModbusMasterDelay, which builds the transport for the
 * current Type and uses RTU framing when Protocol is RTU and IP framing otherwise. It then sets
 * the timeouts and, on failure, closes what it opened before rethrowing. A static lock lets only
 * one thread at a time check or open the USB adapter, and Clone and Restore copy every setting,
 * giving Date its own copy.
 */
using Modbus.Device;
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace JalvaRel.IO
{
    public sealed class ConnectionSettings
        : INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses the transport branch in CreateModbusMasterDelay and the text ToString returns;
        /// Ethernet and UDPClient both count as IsTcp.
        /// </summary>
        public enum ConnectionType
        {
            USB,
            Ethernet,
            COM,
            UDPClient,
        }

        private ConnectionType _type;
        private string _com;
        private Parity _parity;
        private Protocol _protocol;
        /// <summary>
        /// Starts as a fresh instance because Clone calls Date.Clone() without a null check, so a
        /// Date set to null would make Clone throw.
        /// </summary>
        private DateSettings _date = new DateSettings();
        /// <summary>
        /// Serial defaults read only by the COM branch: 115200 baud, 8 data bits, one stop bit, and
        /// Parity's zero value, Parity.None.
        /// </summary>
        private int _baudRate = 115200;
        private int _dataBits = 8;
        private StopBits _stopBits = StopBits.One;
        /// <summary>
        /// Host and port are read by both the Ethernet and the UDPClient branch; 502 is the
        /// registered Modbus TCP port.
        /// </summary>
        private string _host = "127.0.0.1";
        private int _port = 502;
        /// <summary>
        /// Stored and copied by Clone and Restore; nothing in master creation here reads it.
        /// </summary>
        private byte _modbusAddress = 1;
        private string _name;
        /// <summary>
        /// Used only by Ethernet connections, and only when above zero, where it becomes the
        /// TcpClientAdapter's WriteDelay; XML stores it as the writeDelay attribute.
        /// </summary>
        private uint _writeDelay = 0;

        /// <summary>
        /// Message of the exception thrown when a new USB adapter is not open; it is static, so one
        /// text serves every instance.
        /// </summary>
        public static string UsbConnectionErrorText { get; set; } = "USB connection error!";

        /// <summary>
        /// Static, so all instances share it and USB checks and USB master creation never overlap
        /// across threads.
        /// </summary>
        private static readonly object usbInitLock = new object();

        /// <summary>
        /// IsTcp and IsCom have no setters and are derived from _type, so this setter raises their
        /// change events too.
        /// </summary>
        public ConnectionType Type
        {
            get => _type; set
            {
                _type = value;
                OnPropertyChanged(nameof(Type));
                OnPropertyChanged(nameof(IsTcp));
                OnPropertyChanged(nameof(IsCom));
            }
        }

        public DateSettings Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        /// <summary>
        /// Derived from Type, so it is left out of XML; Type alone round-trips the choice.
        /// </summary>
        [XmlIgnore]
        public bool IsCom
        {
            get => _type == ConnectionType.COM;
        }

        [XmlIgnore]
        public bool IsTcp
        {
            get => _type == ConnectionType.Ethernet || _type == ConnectionType.UDPClient;
        }

        public string Com
        {
            get => _com; set
            {
                _com = value;
                OnPropertyChanged(nameof(Com));
            }
        }

        public int BaudRate
        {
            get => _baudRate; set
            {
                _baudRate = value;
                OnPropertyChanged(nameof(BaudRate));
            }
        }
        public Parity Parity
        {
            get => _parity; set
            {
                _parity = value;
                OnPropertyChanged(nameof(Parity));
            }
        }
        public int DataBits
        {
            get => _dataBits; set
            {
                _dataBits = value;
                OnPropertyChanged(nameof(DataBits));
            }
        }
        public StopBits StopBits
        {
            get => _stopBits; set
            {
                _stopBits = value;
                OnPropertyChanged(nameof(StopBits));
            }
        }

        public Protocol Protocol
        {
            get => _protocol; set
            {
                _protocol = value;
                OnPropertyChanged(nameof(Protocol));
            }
        }

        public string Host
        {
            get => _host; set
            {
                _host = value;
                OnPropertyChanged(nameof(Host));
            }
        }
        public int Port
        {
            get => _port; set
            {
                _port = value;
                OnPropertyChanged(nameof(Port));
            }
        }

        public byte ModbusAddress
        {
            get => _modbusAddress; set
            {
                _modbusAddress = value;
                OnPropertyChanged(nameof(ModbusAddress));
            }
        }

        public string Name
        {
            get => _name; set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        [XmlAttribute("writeDelay")]
        public uint WriteDelay
        {
            get => _writeDelay; set
            {
                _writeDelay = value;
                OnPropertyChanged(nameof(WriteDelay));
            }
        }

        /// <summary>
        /// Runs the adapter check under the USB lock and turns any exception into false, so callers
        /// get a bool and never an exception.
        /// </summary>
        public static bool CheckUsbConnection()
        {
            lock (usbInitLock)
            {
                try
                {
                    WaitForUsbFinished();

                    return WeltaRel.Standard.UsbAdapterManager.ChechConnection();
                }
                catch
                {

                }

                return false;
            }
        }

        public ModbusMaster CreateModbusMaster()
        {
            return CreateModbusMasterDelay(0);
        }

        /// <summary>
        /// usbdelay matters only for USB: above zero it allows three attempts with a sleep of
        /// usbdelay milliseconds before the second and third; zero or less allows one attempt. A
        /// Type outside the four handled cases returns null.
        /// </summary>
        public ModbusMaster CreateModbusMasterDelay(int usbdelay)
        {
            ModbusMaster master = null;

            try
            {
                switch (Type)
                {
                    case ConnectionType.USB:
                        // Trace with usbdelay > 0: the first failure sets retry to 1 and
                        // continues, the second sets it to 2 and continues, and the third sets it
                        // to 3 and rethrows. Success leaves through the break after the lock.
                        for (int retry = 0; ; )
                        {
                            if (retry > 0 && usbdelay > 0)
                            {
                                System.Threading.Thread.Sleep(usbdelay);
                            }

                            // The lock is taken per attempt and released before the sleep, so
                            // other threads can use the adapter between retries.
                            lock (usbInitLock)
                            {
                                WaitForUsbFinished();
                                var adapter = new WeltaRel.USBAdapter();
                                try
                                {
                                    if (Protocol == Protocol.RTU)
                                    {
                                        master = ModbusSerialMaster.CreateRtu(adapter);
                                    }
                                    else
                                    {
                                        master = ModbusIpMaster.CreateIp(adapter);
                                    }

                                    // A master can be built on an adapter that failed to open, so
                                    // this check turns that case into an exception that goes to
                                    // the retry path.
                                    if (!adapter.IsOpen)
                                    {
                                        throw new Exception(UsbConnectionErrorText);
                                    }

                                    // USB gets 1000 ms timeouts and 6 transport retries, while the
                                    // network and serial branches use 1500 ms with the library's
                                    // retry count.
                                    master.Transport.ReadTimeout = 1000;
                                    master.Transport.WriteTimeout = 1000;
                                    master.Transport.Retries = 6;
                                }
                                catch
                                {
                                    // Each failed attempt disposes its adapter, so every retry
                                    // opens a brand-new adapter.
                                    adapter?.Dispose();

                                    retry++;
                                    if (retry < 3 && usbdelay > 0)
                                    {
                                        continue;
                                    }

                                    // Rethrows the current exception to the outer catch, which
                                    // also disposes any master that was built.
                                    throw;
                                }

                                // Leaves the retry loop; the break that follows then leaves the
                                // switch.
                                break;
                            }
                        }
                        break;
                    case ConnectionType.Ethernet:
                        // Connect is synchronous and throws when the host cannot be reached, so
                        // the catch closes the unconnected client before rethrowing.
                        TcpClient client = new TcpClient();
                        try
                        {
                            client.Connect(_host, _port);

                            // RTU selects RTU framing over the TCP stream; any other
                            // protocol uses Modbus TCP framing.
                            if (Protocol == Protocol.RTU)
                            {
                                master = ModbusSerialMaster.CreateRtu(client);
                            }
                            else
                            {
                                master = ModbusIpMaster.CreateIp(client);
                            }

                            master.Transport.ReadTimeout = 1500;
                            master.Transport.WriteTimeout = 1500;

                            // The delay is set only when the transport's stream is a
                            // TcpClientAdapter; for any other stream type it is skipped silently.
                            if (this.WriteDelay > 0)
                            {
                                if (master?.Transport?.StreamResource is Modbus.IO.TcpClientAdapter tcpAdapter)
                                {
                                    tcpAdapter.WriteDelay = (int) this.WriteDelay;
                                }
                            }
                        }
                        catch
                        {
                            client.Close();
                            throw;
                        }
                        break;
                    case ConnectionType.UDPClient:
                        // Connecting a UdpClient only fixes the default remote endpoint and sends
                        // nothing, so an unreachable device shows up as a read timeout, not here.
                        UdpClient udpClient = new UdpClient { DontFragment = true };
                        try
                        {
                            udpClient.Connect(_host, _port);
                            // Gives the socket a 100000-byte receive buffer.
                            udpClient.Client.ReceiveBufferSize = 100000;
                            if (Protocol == Protocol.RTU)
                            {
                                master = ModbusSerialMaster.CreateRtu(udpClient);
                            }
                            else
                            {
                                master = ModbusIpMaster.CreateIp(udpClient);
                            }

                            master.Transport.ReadTimeout = 1500;
                            master.Transport.WriteTimeout = 1500;
                        }
                        catch
                        {
                            udpClient.Close();
                            throw;
                        }
                        break;
                    case ConnectionType.COM:
                        // The port is built from the serial fields, wrapped in a master, and
                        // opened only after that; a failed Open closes the port and rethrows.
                        SerialPort port = new SerialPort(_com, _baudRate, _parity, _dataBits, _stopBits);
                        try
                        {
                            if (Protocol == Protocol.RTU)
                            {
                                master = ModbusSerialMaster.CreateRtu(port);
                            }
                            else
                            {
                                master = ModbusIpMaster.CreateIp(port);
                            }

                            port.Open();

                            master.Transport.ReadTimeout = 1500;
                            master.Transport.WriteTimeout = 1500;
                        }
                        catch
                        {
                            port.Close();
                            throw;
                        }
                        break;
                }

                return master;
            }
            catch (Exception e)
            {
                // Disposes the master if one was created; the inner catches have already closed
                // the transport it wraps.
                master?.Dispose();

                throw e;
            }
        }

        private static void WaitForUsbFinished()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Date gets its own copy; the other members are values or strings, so the copy shares no
        /// mutable state with this instance.
        /// </summary>
        public ConnectionSettings Clone()
        {
            return new ConnectionSettings()
            {
                BaudRate = BaudRate,
                Com = Com,
                DataBits = DataBits,
                Parity = Parity,
                Protocol = Protocol,
                StopBits = StopBits,
                Date = Date.Clone(),
                Host = Host,
                Port = Port,
                Type = Type,
                ModbusAddress = ModbusAddress,
                Name = Name,
                WriteDelay = WriteDelay
            };
        }

        /// <summary>
        /// Copies into this instance instead of replacing it, so existing bindings see each change
        /// through PropertyChanged; a null Date in the source stays null here.
        /// </summary>
        public void Restore(ConnectionSettings connection)
        {
            BaudRate = connection.BaudRate;
            Com = connection.Com;
            DataBits = connection.DataBits;
            Parity = connection.Parity;
            Protocol = connection.Protocol;
            StopBits = connection.StopBits;
            Host = connection.Host;
            Port = connection.Port;
            Type = connection.Type;
            ModbusAddress = connection.ModbusAddress;
            Name = connection.Name;
            WriteDelay = connection.WriteDelay;
            Date = connection.Date?.Clone();
        }

        /// <summary>
        /// Examples: Ethernet gives "host:port", UDPClient adds " (UDP)", COM returns the port name
        /// (null if none is set), and USB or any other value gives "USB".
        /// </summary>
        public override string ToString()
        {
            switch (Type)
            {
                case ConnectionType.UDPClient:
                    return $"{_host}:{_port} (UDP)";
                case ConnectionType.Ethernet:
                    return $"{_host}:{_port}";
                case ConnectionType.COM:
                    return _com;
                default:
                    return "USB";
            }
        }
    }
}
