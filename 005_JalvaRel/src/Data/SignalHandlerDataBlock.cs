namespace JalvaRel.Data
{
    /// <summary>
    /// A data block handed to a signal handler besides the header, pulses and setup: its block type
    /// number and its (already inflated) bytes.
    /// </summary>
    public class SignalHandlerDataBlock
    {
        private readonly byte[] _data;

        public SignalHandlerDataBlock(byte[] data, int type)
        {
            _data = data;
            Type = type;
        }

        public int Type { get; }

        public byte[] GetData()
        {
            return _data;
        }
    }
}
