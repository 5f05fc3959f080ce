/*
 * Inflates deflate-compressed bytes by calling CompressionUtils.DecompressDeflateStream.
 */
namespace JalvaRel.IO
{
    public static class Utils
    {
        public static byte[] Decompress(byte[] input)
        {
            return JalvaRel.Data.CompressionUtils.DecompressDeflateStream(input);
        }
    }
}
