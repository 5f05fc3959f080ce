using System;

namespace TORROZO.Conversion
{
    /// <summary>
    /// A converted DAT file ready to send: its bytes, file name and measurement time.
    /// </summary>
    public class DatFile
    {
        public byte[] Data { get; set; }
        public string Name { get; set; }
        public DateTime Time { get; set; }
    }
}
