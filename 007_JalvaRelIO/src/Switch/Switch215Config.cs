/*
 * Defines structs with sequential layout and 8-byte packing for marshalling a switch configuration
 * block. Every array is marshalled inline with a fixed length: 4 bytes for each IPv4 field and a
 * 10240-byte reserve. ISwitch returns a default configuration and applies one asynchronously over
 * a given connection.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvaRel.IO.Switch
{
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct stSwitch215Config
    {
        public stSwitch215Connection ConnectionSettings;

        /// <summary>
        /// 10 * 1024 gives a reserve of 10240 bytes.
        /// </summary>
        public const int SeserverSize = 10 * 1024;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = SeserverSize)]
        public byte[] Reserv;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct stSwitch215Tcp
    {
        /// <summary>
        /// Each IPv4 value takes four bytes, one per octet.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IP_ADDRESS;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] NET_MASK;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] GATEWAY_ADDR;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct stSwitch215Connection
    {
        public Int32 ModbusAddr;
        public byte ModBusProtocol;
        public stSwitch215Tcp TCPSettings;
    }

    public interface ISwitch
    {
        SwitchConfig GetDefaultConfig();

        System.Threading.Tasks.Task Configure(SwitchConnection connection, SwitchConfig config);
    }
}
