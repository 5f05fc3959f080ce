/*
 * A one-byte unit code stored in TablePRPDHeader.Units.
 */
namespace JalvaRel.Data
{
    public enum TablePRPDHeaderUnits : byte
    {
        Other = 0,
        dBm = 1,
        V = 2,
    }
}
