// Stands in for NModbus4's Modbus.Message.IModbusMessage (what custom messages implement).
namespace Modbus.Message
{
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }
        byte SlaveAddress { get; set; }
        /// <summary>Slave address followed by the PDU (no CRC, no MBAP header).</summary>
        byte[] MessageFrame { get; }
        /// <summary>Function code followed by the data.</summary>
        byte[] ProtocolDataUnit { get; }
        ushort TransactionId { get; set; }
        /// <summary>Fills the message from a received frame: slave address followed by the PDU.</summary>
        void Initialize(byte[] frame);
    }
}
