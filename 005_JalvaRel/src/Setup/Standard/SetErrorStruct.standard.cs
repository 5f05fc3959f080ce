/*
 * Error report record: Modbus address, message text and device type.
 */
namespace JalvaRel.Setup.Standard
{
    public struct SetErrorStruct : IReportBlock
    {
        public byte ModbusAddress;
        public string Message;
        public string DeviceType;
    }
}
