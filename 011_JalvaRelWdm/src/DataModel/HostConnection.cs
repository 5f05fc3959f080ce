/*
 * Describes and opens a Modbus link to a device over USB, TCP or a serial port, then exchanges
 * ASCII text messages with it. The settings are change-notifying properties, and the option lists
 * for the UI are marked XmlIgnore, so only the chosen values are serialized. CreateMorbusMaster
 * reads the current settings to build and open a ModbusMaster. The Console methods send a message
 * to ModbusAddress through such a master, either a caller-supplied one or a temporary one that is
 * disposed after a single exchange.
 */
using Modbus.Device;
using Modbus.IO;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Serialization;
using WeltaRel;
using System.IO.Ports;

namespace JalvaRel.Wdm.DataModel
{
    public class HostConnection:BaseModel
    {
        byte _modbusAddress = 1;
        /// <summary>
        /// Changes to address, type, IP, port and serial port also raise Self, so bindings to Self
        /// re-evaluate. Baud rate, parity, data bits and stop bits do not raise Self.
        /// </summary>
        public byte ModbusAddress { get => _modbusAddress; set { _modbusAddress = value; OnPropertyChanged(nameof(ModbusAddress)); OnPropertyChanged(nameof(Self)); } }

        private HostConnectionType _type = HostConnectionType.Tcp;

        /// <summary>
        /// IsTcp and IsSerial are computed from Type, so their notifications are raised here.
        /// </summary>
        public HostConnectionType Type { get => _type; set { _type = value; OnPropertyChanged(nameof(Type));
                OnPropertyChanged(nameof(IsTcp));
                OnPropertyChanged(nameof(IsSerial));
                OnPropertyChanged(nameof(Self));
            } }

        [XmlIgnore]
        public Array Types => Enum.GetValues(typeof(HostConnectionType));
        [XmlIgnore]
        public bool IsTcp => Type == HostConnectionType.Tcp;
        [XmlIgnore]
        public bool IsSerial => Type == HostConnectionType.SerialPort;

        string _ip = "127.0.0.1";
        public string Ip { get => _ip; set { _ip = value; OnPropertyChanged(nameof(Ip)); OnPropertyChanged(nameof(Self)); } }
        
        int _port = 502;
        public int Port { get => _port; set { _port = value; OnPropertyChanged(nameof(Port)); OnPropertyChanged(nameof(Self)); } }

        string _serial;
        public string Serial
        {
            get
            {
                // Lazily picks the first available port when none is set; with no ports present it
                // stays null.
                if (string.IsNullOrEmpty(_serial))
                    _serial = Serials?.FirstOrDefault();
                return _serial;
            }
            set { _serial = value; OnPropertyChanged(nameof(Serial));OnPropertyChanged(nameof(Self)); }
        }
        [XmlIgnore]
        public HostConnection Self => this;
        /// <summary>
        /// Queried from the system on every access, so the list reflects ports attached after
        /// startup.
        /// </summary>
        [XmlIgnore]
        public string[] Serials => SerialPort.GetPortNames();
        int _baudrate = 115200;
        [XmlIgnore]
        public int[] Baudrates { get; } = new int[]
        {
            9600, 19200, 38400, 57600, 115200
        };
        public int Baudrate { get => _baudrate; set { _baudrate =  value; OnPropertyChanged(nameof(Baudrate)); } }
        bool _useModbusTcp;
        public bool UseModbusTcp { get => _useModbusTcp; set { _useModbusTcp =  value; OnPropertyChanged(nameof(UseModbusTcp)); } }

        HostConnectionParity _parity;
        [XmlIgnore]
        public Array Paritys { get; } = new HostConnectionParity[]
        {
            HostConnectionParity.None, HostConnectionParity.Even, HostConnectionParity.Odd
        };
        public HostConnectionParity Parity { get => _parity; set { _parity =  value; OnPropertyChanged(nameof(Parity)); } }
        
        byte _dataBits = 8;
        [XmlIgnore]
        public byte[] AllDataBits { get; } = new byte[]
        {
            4,5,6,7,8
        };
        public byte DataBits { get => _dataBits; set { _dataBits =  value; OnPropertyChanged(nameof(DataBits)); } }

        HostConnectionStopBits _stopBits = HostConnectionStopBits.One;
        public HostConnectionStopBits StopBits { get => _stopBits; set { _stopBits =  value; OnPropertyChanged(nameof(StopBits)); } }

        [XmlIgnore]
        public Array AllStopBits => Enum.GetValues(typeof(HostConnectionStopBits));

        public async Task<ModbusMaster> CreateMasterAsync()
        {
            return await Task.Run(() => CreateMorbusMaster());
        }

        /// <summary>
        /// Any type other than Usb and Tcp is treated as a serial port. On failure the transport
        /// is closed and the master is disposed before the exception propagates.
        /// </summary>
        public ModbusMaster CreateMorbusMaster()
        {
            ModbusMaster master = null;
            try
            {
                // The USB branch uses shorter timeouts (1000) than the TCP and serial branches
                // (4000). All three branches use 3 retries.
                if (Type == HostConnectionType.Usb)
                {
                    var resource = new USBAdapter();
                    try
                    {
                        master = ModbusSerialMaster.CreateRtu(resource);
                        // The master is created before this check, so a disconnected adapter fails
                        // here and the inner catch closes the adapter.
                        if (!resource.IsOpen)
                            throw new Exception("USB adapter: Device is not connected!");
                        master.Transport.ReadTimeout = 1000;
                        master.Transport.WriteTimeout = 1000;
                        master.Transport.Retries = 3;
                    }
                    catch
                    {
                        resource.Close();
                        resource.Dispose();
                        throw;
                    }
                }
                else if (Type == HostConnectionType.Tcp)
                {
                    var resource = new TcpClient();
                    try
                    {
                        // UseModbusTcp chooses IP framing; otherwise RTU frames are sent over the
                        // TCP socket.
                        if (UseModbusTcp)
                            master = ModbusIpMaster.CreateIp(resource);
                        else
                            master = ModbusSerialMaster.CreateRtu(resource);
                        // Connecting after the master is built means a refused or unreachable host
                        // throws into the inner catch, which closes the client.
                        resource.Connect(Ip, Port);
                        master.Transport.ReadTimeout = 4000;
                        master.Transport.WriteTimeout = 4000;
                        master.Transport.Retries = 3;
                    }
                    catch
                    {
                        resource.Close();
                        throw;
                    }
                }
                else
                {
                    // HostConnectionParity and HostConnectionStopBits are cast by their numeric
                    // values, so those values must match System.IO.Ports.Parity and StopBits.
                    var resource = new SerialPort(Serial, Baudrate, (Parity)Parity, DataBits, (StopBits)StopBits);
                    try
                    {
                        master = ModbusSerialMaster.CreateRtu(resource);
                        resource.Open();
                        master.Transport.ReadTimeout = 4000;
                        master.Transport.WriteTimeout = 4000;
                        master.Transport.Retries = 3;
                    }
                    catch
                    {
                        resource.Close();
                        throw;
                    }
                }
                return master;
            }
            catch 
            { 
                // Disposes whatever master was built before an inner step threw, then rethrows so
                // callers see the failure.
                master?.Dispose();
                throw;
            }
        }

        public async Task<string> ConsoleAsync(string message)
        {
            return await Task.Run(() => Console(message));
        }

        public async Task<string> ConsoleAsync(ModbusMaster master, string message)
        {
            return await Task.Run(() => Console(master, message));
        }

        private string Console(string message)
        { 
            // Opens a new connection for this one message and disposes it when the method returns,
            // including when the exchange throws.
            using var master = CreateMorbusMaster();
            return Console(master, message);
        }

        public async Task<string> ConsoleTryAsync(ModbusMaster master, string message)
        {
            return await Task.Run(() => ConsoleTry(master, message));
        }
        /// <summary>
        /// Any failure, whether a timeout, an I/O error or a protocol error, is turned into a null
        /// result, so null can mean either an error or an empty reply.
        /// </summary>
        public string ConsoleTry(ModbusMaster master, string message)
        {
            try
            {
                return Console(master, message);
            }
            catch { return null; }
        }

        public string Console(ModbusMaster master, string message)
        {
            // The message is encoded as ASCII, so characters outside ASCII do not reach the device
            // as written.
            var data = master.UserStrFunctionCode(ModbusAddress,
                System.Text.Encoding.ASCII.GetBytes(message));
            // A reply without custom data yields null rather than an empty string.
            if (data.CustomDataArray != null)
                return System.Text.Encoding.ASCII.GetString(data.CustomDataArray);
            else
                return null;
        }
    }
}
