/*
 * Byte codes for a record's content kind and unit, numbered from 0x30.
 */
namespace TORROZO.Conversion.Lorviza
{
    public enum DataContentType : byte
    {
        PRPD = 0x30,
        PRPS = 0x31
    }

    public enum DataContentUnits : byte
    {
        dBm = 0x30,
        mV = 0x31,
        Percent = 0x32
    }
}
