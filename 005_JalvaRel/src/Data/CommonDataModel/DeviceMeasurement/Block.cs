namespace JalvaRel.Data.CommonDataModel.DeviceMeasurement
{
    /// <summary>
    /// One numbered data block of a device measurement. An archived block holds zlib-framed deflate
    /// data that GetData inflates.
    /// </summary>
    public class Block : IDataBlock
    {
        public int Type { get; set; }

        public byte[] Data { get; set; }

        public bool IsArchived { get; set; }

        public byte[] GetData()
        {
            return IsArchived ? BlockCompressor.DecompressDeflateStream(Data) : Data;
        }
    }
}
