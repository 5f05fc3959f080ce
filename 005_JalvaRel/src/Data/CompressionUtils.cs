namespace JalvaRel.Data
{
    /// <summary>
    /// The name JalvaRel.IO calls (Utils.DecompressDeflateStream); the work is done by BlockCompressor.
    /// </summary>
    public static class CompressionUtils
    {
        public static byte[] DecompressDeflateStream(byte[] input)
        {
            return BlockCompressor.DecompressDeflateStream(input);
        }
    }
}
