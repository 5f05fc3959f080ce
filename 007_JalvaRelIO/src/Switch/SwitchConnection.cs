/*
 * Holds how a switch is reached, through the USB adapter or a TCP host and port, and its Modbus
 * device address. GetMaster opens an RTU-framed master on demand, and the caller owns it and must
 * dispose it, as SwitchConfigTools and Switch215 do with using.
 */
using Modbus.Device;

namespace JalvaRel.IO.Switch
{
    public class SwitchConnection
        : BaseViewModel
    {
        private int _port = 502;
        /// <summary>
        /// Copied from DefaultHost when the object is built, so changing DefaultHost later affects
        /// only connections created afterwards.
        /// </summary>
        private string _host = DefaultHost;

        /// <summary>
        /// Host a new connection starts with: the SWITCH_HOST environment variable when set,
        /// otherwise the device's factory address.
        /// </summary>
        public static string DefaultHost { get; set; } = System.Environment.GetEnvironmentVariable("SWITCH_HOST") ?? "192.168.15.240";
        private bool _isUsb;
        private byte _deviceAddress = 1;

        public int Port { get => _port; set { _port = value; OnPropertyChanged(nameof(Port)); } }
        public string Host { get => _host; set { _host = value; OnPropertyChanged(nameof(Host)); } }
        /// <summary>
        /// IsTcp is derived from IsUsb, so this setter raises both names.
        /// </summary>
        public bool IsUsb { get => _isUsb; set { _isUsb = value; OnPropertyChanged(nameof(IsUsb)); OnPropertyChanged(nameof(IsTcp)); } }
        public bool IsTcp { get => !IsUsb; }

        public byte DeviceAddress { get => _deviceAddress; set { _deviceAddress = value; OnPropertyChanged(nameof(DeviceAddress)); } }

        /// <summary>
        /// USB uses 2000 ms timeouts, while TCP uses RTU framing over the socket with 1500 ms
        /// timeouts. A failed connect closes the client and rethrows.
        /// </summary>
        public ModbusMaster GetMaster()
        {
            if (IsUsb)
            {
                var result = ModbusSerialMaster.CreateRtu(new WeltaRel.USBAdapter());
                result.Transport.ReadTimeout = 2000;
                result.Transport.WriteTimeout = 2000;
                return result;
            }
            System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient();
            try
            {
                client.Connect(Host, Port);
                var result = ModbusSerialMaster.CreateRtu(client);
                result.Transport.ReadTimeout = 1500;
                result.Transport.WriteTimeout = 1500;
                return result;
            }
            catch
            {
                client.Close();
                throw;
            }
        }
    }
}
