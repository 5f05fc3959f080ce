/*
 * Reads or writes a PDGain for a slave address through a caller-supplied Modbus master.
 */
using Modbus.Device;

namespace JalvaRel.IO.F73
{
    public interface IMonitoringDataReaderGain
    {
        PDGain GetGain(ModbusMaster master, byte address);

        PDGain SetGain(ModbusMaster master, byte address, PDGain gain);
    }
}
