namespace JalvaRel.Engine.Math
{
    /// <summary>
    /// Named colours used by the engine's palettes.
    /// </summary>
    public static class Colors
    {
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
        public static Color DarkRed => Color.FromArgb(255, 139, 0, 0);
        public static Color Green => Color.FromArgb(255, 0, 128, 0);
        public static Color DarkGreen => Color.FromArgb(255, 0, 100, 0);
        public static Color YellowGreen => Color.FromArgb(255, 154, 205, 50);
        public static Color Yellow => Color.FromArgb(255, 255, 255, 0);
        public static Color Orange => Color.FromArgb(255, 255, 165, 0);
        public static Color Cyan => Color.FromArgb(255, 0, 255, 255);
        public static Color DarkBlue => Color.FromArgb(255, 0, 0, 139);
    }
}
