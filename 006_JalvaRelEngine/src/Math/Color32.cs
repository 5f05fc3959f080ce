/*
 * Holds one colour as four public mutable bytes; the constructor takes them in R, G, B, A order.
 */
namespace JalvaRel.Engine.Math
{
    public class Color32
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public Color32(byte r, byte g, byte b, byte a)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }
    }
}
