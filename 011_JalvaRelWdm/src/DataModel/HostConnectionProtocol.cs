/*
 * Enumerates two Modbus transports: TCP over networks and RTU over serial lines.
 */
namespace JalvaRel.Wdm.DataModel
{
    public enum HostConnectionProtocol
    {
        /// <summary>
        /// Being first, ModbusTCP has value 0 and is the enum's default.
        /// </summary>
        ModbusTCP,
        ModbusRTU
    }
}
