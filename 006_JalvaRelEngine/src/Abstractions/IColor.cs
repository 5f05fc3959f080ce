/*
 * A read-only color with 8-bit red, green and blue channels.
 */
namespace JalvaRel.Engine.Abstractions
{
    public interface IColor
    {
        byte R { get; }
        byte G { get; }
        byte B { get; }
    }
}
