// Stands in for NModbus4's Modbus.SlaveException: a slave answered with a Modbus exception code.
using System;

namespace Modbus
{
    public class SlaveException : Exception
    {
        public SlaveException(byte functionCode, byte slaveExceptionCode)
            : base($"Modbus slave exception: function 0x{functionCode:X2}, code {slaveExceptionCode}")
        {
            FunctionCode = functionCode;
            SlaveExceptionCode = slaveExceptionCode;
        }

        public byte FunctionCode { get; }
        public byte SlaveExceptionCode { get; }
    }
}
