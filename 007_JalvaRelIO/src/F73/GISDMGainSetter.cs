/*
 * Reads and changes a device's PDGain by round-tripping its whole setup structure. ReadConfig
 * checks a status register block, fetches the complex config and deserializes it. SetGain then
 * edits the gain field and writes and applies the config, and afterwards reads the gain back from
 * the device.
 */
using JalvaRel.Data;
using Modbus.Custom;
using Modbus.Device;
using Modbus.Message;
using System.Threading;

namespace JalvaRel.IO.F73
{
    public class GISDMGainSetter : IMonitoringDataReaderGain
    {
        public PDGain GetGain(ModbusMaster master, byte address)
        {
            if (ReadConfig(master, address, out Data.TDM.Config.stSetup setup))
            {
                return (PDGain)setup.PDSetupInfo.Gain;
            }
            else
            {
                return PDGain.Undefined;
            }
        }

        private static bool ReadConfig(ModbusMaster master, byte address, out Data.TDM.Config.stSetup setup)
        {
            setup = default(Data.TDM.Config.stSetup);
            var statusData = master.ReadHoldingRegisters(address, 32000, 4);
            // Anything other than exactly four status registers counts as no configuration.
            if (statusData.Length != 4)
            {
                return false;
            }

            // The config is read only when the first status register is 1; all four registers are
            // passed on to ReadComplexConfig.
            if (statusData[0] == 1)
            {
                var configBuff = Function73Reader.ReadComplexConfig(address, master, new F73Data(1, 0, 0, 0, new byte[0]), statusData);
                setup = configBuff.Deserialize<Data.TDM.Config.stSetup>();
                return true;
            }

            return false;
        }


        private static void ApplyConfig(ModbusMaster master, byte address, ref Data.TDM.Config.stSetup setup)
        {
            // The CRC is recomputed after the edit, so the written structure carries a checksum
            // that matches its new contents.
            setup.CalculateCrc();
            uint configSize;
            Function73Reader.WriteComplexConfig(address, master, setup.Serialize(), out configSize, false, 2);
            // A one-second pause lies between writing and applying; the size reported by the write
            // is passed to the apply call.
            Thread.Sleep(1000);
            Function73Reader.ApplyComplexConfig(address, master, configSize, 0, false, 3);
        }

        public PDGain SetGain(ModbusMaster master, byte address, PDGain gain)
        {
            // Undefined is never written; it is returned at once without contacting the device.
            if (gain == PDGain.Undefined)
                return PDGain.Undefined;
            if (ReadConfig(master, address, out Data.TDM.Config.stSetup setup))
            {
                setup.PDSetupInfo.Gain = (uint)gain;
                ApplyConfig(master, address, ref setup);
                // Reads the gain back, so the result is what the device holds after applying, or
                // Undefined if that read fails.
                return GetGain(master, address);
            }
            else
            {
                return PDGain.Undefined;
            }
        }
    }
}
