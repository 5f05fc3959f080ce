namespace JalvaRel.Data.I3 {
    /// <summary>
    /// Byte-backed, so it occupies one byte in device records. The numbers are stored codes.
    /// </summary>
    public enum ChannelModeType : byte {
	    AcoIn = 0,     // ACIn  
	    AcoEx = 1,     // ACEx
	    TEVIn = 2,     // TEVIn
	    TEVEx = 3,     // TEVEx
	    RFCT = 4,		// RFCT
	    None = 5,		// Нет
    };
}
