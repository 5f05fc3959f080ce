/*
 * Codes for the header's weather byte; 0xff, not 0, is the default.
 */
namespace TORROZO.Conversion.Caldario
{
    public enum Weather : byte
    {
        Default = 0xff,
        Sunny = 0x01,
        Overcast = 0x02,
        Rainy = 0x03,
        Snowy = 0x04,
        Fogy = 0x05,
        Thunder = 0x06,
        Cloudy = 0x07
    }
}
