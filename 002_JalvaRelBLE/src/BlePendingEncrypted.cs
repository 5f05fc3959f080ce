using JalvaRel.BLE.Mapping;

namespace JalvaRel.BLE
{
    /// <summary>
    /// An encrypted device still waiting for its key: the payload is kept to retry decoding.
    /// </summary>
    public class BlePendingEncrypted
    {
        public byte[] Payload { get; set; }
        public SignalGroup Template { get; set; }
        public uint Serial { get; set; }
    }
}
