/*
 * Builds colour palettes by blending linearly between a list of key colours. The palette
 * Interpolate spreads its samples evenly across the keys and blends each adjacent pair with the
 * two-colour Interpolate, which scales float channels to bytes. The named palettes pass fixed key
 * lists, and SetOpacity copies a palette with one shared alpha.
 */
using JalvaRel.Engine.Math;

namespace JalvaRel.Engine
{
    public static class EngineColorTools
    {
        /// <summary>
        /// Blends each channel separately as c1 * (1 - t) + c2 * t on the 0 to 255 scale; casting
        /// to byte truncates, so halfway between 255 and 0 gives 127.
        /// </summary>
        public static Color Interpolate(Color color1, Color color2, double t)
        {
            var a = color1.A.ToByte() * (1 - t) + color2.A.ToByte() * t;
            var r = color1.R.ToByte() * (1 - t) + color2.R.ToByte() * t;
            var g = color1.G.ToByte() * (1 - t) + color2.G.ToByte() * t;
            var b = color1.B.ToByte() * (1 - t) + color2.B.ToByte() * t;
            return Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b);
        }
        
        /// <summary>
        /// Maps a channel from the 0 to 1 range onto 0 to 255, truncating the fraction.
        /// </summary>
        private static byte ToByte(this float value)
        {
            return (byte) Scale(value, 0f, 1f, 0f, 255f);
        }

        private static float Scale(float value, float min, float max, float minScale, float maxScale)
        {
            // Linear remap: value 0.5 from range 0 to 1 onto 0 to 255 gives 127.5.
            return minScale + (value - min) / (max - min) * (maxScale - minScale);
        }
        
        public static Color[] Interpolate(int paletteSize, params Color[] colors)
        {
            var interpolated = new Color[paletteSize];
            for (var i = 0; i < paletteSize; i++)
            {
                // Maps sample i onto the key list: with 5 samples and 3 keys, i = 2 gives t = 1.0,
                // so key 1 unblended, and i = 4 gives t = 2.0.
                var t = (double)i / (paletteSize - 1) * (colors.Length - 1);
                var index = (int)t;
                // At the last key there is no next key, so the key is blended with itself.
                var index2 = (index + 1 < colors.Length) ? index + 1 : index;
                interpolated[i] = EngineColorTools.Interpolate(colors[index], colors[index2], t - index);
            }

            return interpolated;
        }
        
        /// <summary>
        /// Five keys from dark green to dark red.
        /// </summary>
        public static Color[] PRPD(int numberOfColors) => Interpolate(numberOfColors,
            Colors.DarkGreen,
            Colors.YellowGreen,
            Colors.Yellow,
            Colors.Red,
            Colors.DarkRed
        );

        public static Color[] PRPDDark(int numberOfColors) => Interpolate(numberOfColors,
            Colors.YellowGreen,
            Colors.Yellow,
            Colors.Orange,
            Colors.Red,
            Colors.DarkRed 
        );
        
        /// <summary>
        /// The first key is transparent, so the low end of this palette also blends alpha.
        /// </summary>
        public static Color[] PRPDTrans(int numberOfColors) => Interpolate(numberOfColors,
            Colors.Transparent, 
            Colors.Green,
            Colors.Yellow,
            Colors.Red 
        );

        public static Color[] SetOpacity(this Color[] colors, double opacity)
        {
            // Opacity 0 to 1 becomes one alpha byte, truncated, so 0.5 gives 127.
            var alpha = (byte)(opacity * 255d);
            var newColors = new Color[colors.Length];
            for (var i = 0; i < newColors.Length; i++)
            {
                var c = colors[i].ToColor32();
                // Keeps each colour's red, green and blue and replaces only its alpha.
                newColors[i] = Color.FromArgb(alpha, c.R, c.G, c.B);
            }
            return newColors;
        }
        public static Color[] Jet(int numberOfColors) => Interpolate(numberOfColors,
            Colors.DarkBlue,
            Colors.Cyan,
            Colors.Yellow,
            Colors.Orange,
            Colors.DarkRed
        );
    }
}
