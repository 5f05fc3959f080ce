namespace JalvaRel.SharedControls
{
    public static class Utils
    {
        /// <summary>
        /// Maps value linearly from [min, max] onto [minScale, maxScale] (no clamping).
        /// </summary>
        public static double Scale(double value, double min, double max, double minScale, double maxScale)
        {
            return minScale + (value - min) / (max - min) * (maxScale - minScale);
        }
    }
}
