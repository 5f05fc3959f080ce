using PrpsDX.ViewModels;

namespace PDUnit
{
    /// <summary>
    /// How a stored entry's PRPS is rendered to an image.
    /// </summary>
    public class PRPSSettings
    {
        public int Width { get; set; } = 512;
        public int Height { get; set; } = 512;
        public PrpsType Type { get; set; }
    }

    /// <summary>
    /// A rendered PRPS: the image (PNG bytes) and the amplitude range it shows.
    /// </summary>
    public class PRPSResult
    {
        public byte[] Image { get; set; }
        public double Min { get; set; }
        public double Max { get; set; }
    }
}
