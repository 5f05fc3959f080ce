/*
 * Labels partial discharge types as byte codes 0 through 7, eight in all.
 */
namespace TORROZO.Conversion.Caldario
{
    public enum PDType : byte
    {
        normal = 0,
        corona = 1,
        floating = 2,
        surface = 3,
        inter = 4,
        particle = 5,
        noise = 6,
        unknown = 7
    }
}
