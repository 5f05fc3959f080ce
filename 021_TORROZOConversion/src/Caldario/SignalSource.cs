/*
 * Int-based, while the pattern structs store signalSource as one byte.
 */
namespace TORROZO.Conversion.Caldario
{
    public enum SignalSource : int
    {
        equipment = 1,
        noise = 2
    }
}
