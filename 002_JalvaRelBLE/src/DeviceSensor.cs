/*
 * Byte-sized sensor kind codes; None is zero, so an unset field reads as None.
 */
namespace JalvaRel.BLE {
    public enum DeviceSensor : byte {
        None        = 0x00,
        SRFCT       = 0x01,
        SACPassive  = 0x02,
        SACActive5V = 0x03,
        SACActive28V = 0x04,
        SACReflector = 0x05,
        SACFlexible = 0x06
        
    }
}
