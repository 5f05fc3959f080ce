/*
 * Byte channel-mode codes start at 0x01, so zero has no named member.
 */
namespace JalvaRel.Data.I3 {
    public enum DeviceChannelMode : byte {
	    MODE_ACi = 0x01, 
	    MODE_TEVi = 0x02, 
	    MODE_ACi_ACe = 0x03, 
	    MODE_TEVi_TEVe = 0x04, 
	    MODE_HFCT = 0x05,
	    MODE_PRPD = 0x06,
	    MODE_EMPTY = 0x07,
    };
}
