/*
 * Reads and writes a switch's raw configuration bytes, choosing the transfer scheme from the
 * version the device reports in holding register 32000. Each call opens its own master through the
 * connection and disposes it when done.
 */
using Modbus.Device;
using Modbus.Custom;
using JalvaRel.IO.F73;
using JalvaRel.IO.F73V2;
using JalvaRel.Data;

namespace JalvaRel.IO.Switch
{
    public static class SwitchConfigTools
    {
        /// <summary>
        /// Reads 4 registers from 32000. Version 1 uses Function73Reader and passes those registers
        /// on, version 2 uses F73V2Handler, and any other value returns null.
        /// </summary>
        public static byte[] GetConfig(this SwitchConnection connection)
        {
            using (ModbusMaster master = connection.GetMaster())
            {
                ushort[] data = master.ReadHoldingRegisters(connection.DeviceAddress, 32000, 4);// [0]:32000 f73 ver 1, 2 - f73 ver 2
                switch (data[0])
                {
                    case 1:
                        return Function73Reader.ReadComplexConfig(connection.DeviceAddress, master, new F73Data(1, 0, 0, 0, new byte[0]), data, null);
                    case 2:
                        return F73V2Handler.ReadConfig(connection.DeviceAddress, master);
                }
            }
            return null;
        }

        /// <summary>
        /// Version 2 goes to the V2 writer. Any other value takes the Function73Reader path, where
        /// WriteComplexConfig must run first because its out offset is what ApplyComplexConfig
        /// uses.
        /// </summary>
        public static void SetConfig(this SwitchConnection connection, byte[] data)
        {
            uint configDataDstOffset = 0;
            using (ModbusMaster master = connection.GetMaster())
            {
                ushort[] flag = master.ReadHoldingRegisters(connection.DeviceAddress, 32000, 4);
                if (flag[0] == 2)
                {
                    F73V2Handler.WriteConfig(connection.DeviceAddress, master, data, 40);
                    return;
                }
                Function73Reader.WriteComplexConfig(connection.DeviceAddress, master, data, out configDataDstOffset, false, 2);
                Function73Reader.ApplyComplexConfig(connection.DeviceAddress, master, configDataDstOffset, 0, false, 3);
            }
        }
    }
}
