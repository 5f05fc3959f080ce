/*
 * Byte codes 0 to 7 for reflectogram length; each step doubles the label, from 64 up to 8192.
 */
namespace JalvaRel.Data.AR700Wireless
{
    /// <summary>
    /// Параметры отражограммы
    /// </summary>
    public enum RfmLen : byte
    {
        L64 = 0,

        L128 = 1,

        L256 = 2,

        L512 = 3,

        L1024 = 4,

        L2048 = 5,

        L4096 = 6,

        L8192 = 7,
    }
}
