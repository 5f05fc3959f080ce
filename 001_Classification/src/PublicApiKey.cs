/*
 * Decodes a fixed Base64 public key once, on first use of the type, for the product key signature
 * checks.
 */
using System;

namespace Classification
{
    public static class PublicApiKey
    {
        static PublicApiKey()
        {
            // Decoding failures are swallowed and leave Key null; Key has no setter, so only this
            // constructor can assign it.
            try
            {
                Key = Convert.FromBase64String("MIGbMB" +
                        "AGByqGSM49AgEGBSuBB" +
                        "AAjA4GGAAQBiQM5FCV" +
                        "zvILxM8CxuVt8pT0pU" +
                        "74omz3rLXZX9KxC8NWH" +
                        "AVzAGNeADslVG73l7H" +
                        "9tygqoYD14akiCkseqm" +
                        "INi7sIBv/11hm6VCkDR" +
                        "+8OtjfmMxFUSguUw3d" +
                        "SnaefcZm2MKl/1bDE7jE" +
                        "zkm7tb2XFo/xamRwFuZyV" +
                        "XTazWXdQHf0POpqs=");
            }
            catch { }
        }

        public static byte[] Key { get; }
    }
}
