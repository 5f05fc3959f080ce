    namespace JalvaRel.Setup.Standard
    {
        /// <summary>
        /// Stored as one byte, so numbering must stay within 0 to 255.
        /// </summary>
        public enum ModbusTypesBdmMainStruct : byte
        {
            // Modbus RTU
            ModbusRtu = 0,

            // Modbus Ascii 
            ModbusAscii = 1,

            // Modbus Tcp
            ModbusTcp = 2
        }
    }
