namespace JalvaRel.Engine.Math
{
    /// <summary>
    /// Colour with float channels in 0..1.
    /// </summary>
    public struct Color
    {
        public float A;
        public float R;
        public float G;
        public float B;

        public static Color FromArgb(byte a, byte r, byte g, byte b) =>
            new Color { A = a / 255f, R = r / 255f, G = g / 255f, B = b / 255f };
    }
}
