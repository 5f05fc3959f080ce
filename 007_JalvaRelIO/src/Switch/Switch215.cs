/*
 * Drives a 15-output switch device over Modbus. Configure writes per-output levels as one register
 * block and then a single register, on a pool thread, through a master it opens and disposes for
 * each call. GetConfig and SetConfig move an stSwitch215Config as bytes through SwitchConfigTools,
 * which picks the transfer scheme from the device's reported version. GetDefaultConfig returns 15
 * disabled outputs at level 7.
 */
using JalvaRel.Data;
using JalvaRel.IO;
using JalvaRel.IO.F73;
using JalvaRel.IO.F73V2;
using JalvaRel.IO.Switch;
using Modbus.Custom;
using Modbus.Device;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace JalvaRel.IO.Switch
{
    public class Switch215 : ISwitch
    {
        #region internals
        /// <summary>
        /// For output numbers 0 to 14, input 0 gives Level+1 and input 1 gives 16-Level, so level 7
        /// gives 8 or 9. Disabled or missing outputs, or any other input value, leave 0. Channels
        /// numbered 15 or more are ignored.
        /// </summary>
        private void ConfigureInternal(SwitchConnection connection, SwitchConfig config)
        {
            using (ModbusMaster master = connection.GetMaster())
            {
                ushort[] levels = new ushort[15];
                for (int i = 0; i < 15; i++)
                {
                    SwitchOutputChannel? o = config.Channels.FirstOrDefault(c => c.Number == i);
                    if (!(o is null) && o.IsEnabled)
                    {
                        switch (o.InputChannel)
                        {
                            case 0:
                                levels[i] = (ushort)(o.Level + 1);
                                break;
                            case 1:
                                levels[i] = (ushort)(16 - o.Level);
                                break;
                        }
                    }
                }

                // Writes the 15 values starting at register 99 (16*6+3), and only after that block
                // is written does a 1 go to register 115 (16*7+3).
                master.WriteMultipleRegisters(connection.DeviceAddress, (ushort)(16 * 6 + 3), levels);

                master.WriteSingleRegister(connection.DeviceAddress, (ushort)(16 * 7 + 3), 1);
            }
        }
        #endregion

        #region ISwitch
        public async Task Configure(SwitchConnection connection, SwitchConfig config)
        {
            await Task.Run(() => ConfigureInternal(connection, config));
        }

        /// <summary>
        /// Reads the raw bytes on a pool thread, then deserializes them into the 215 layout.
        /// </summary>
        public async Task<IO.Switch.stSwitch215Config> GetConfig(SwitchConnection connection)
        {
            var data = await Task.Run(() => SwitchConfigTools.GetConfig(connection));
            return data.Deserialize<IO.Switch.stSwitch215Config>();
        }

        public async Task SetConfig(SwitchConnection connection, IO.Switch.stSwitch215Config config)
        {
            await Task.Run(() =>
            {
                byte[] data = config.Serialize();
                SwitchConfigTools.SetConfig(connection, data);
            });
        }

        public SwitchConfig GetDefaultConfig()
        {
            return SwitchConfig.Default(15, 7);
        }
        #endregion ISwitch
    }
}
