namespace JalvaRel.Engine.Math
{
    public static class FloatExtensions
    {
        /// <summary>
        /// Clamps to 0..1.
        /// </summary>
        public static float Saturate(this float value) => value < 0f ? 0f : (value > 1f ? 1f : value);
    }
}
