namespace JalvaRel.Engine.Math
{
    public static class ColorExtensions
    {
        /// <summary>
        /// 0..1 float channels to bytes, rounded, so FromArgb(...).ToColor32() gives the same bytes back.
        /// </summary>
        public static Color32 ToColor32(this Color color) =>
            new Color32(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));

        private static byte ToByte(float value) => (byte)System.Math.Round(value.Saturate() * 255f);
    }
}
