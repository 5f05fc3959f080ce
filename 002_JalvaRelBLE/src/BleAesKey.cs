using System;

namespace JalvaRel.BLE
{
    /// <summary>
    /// AES-128 key of one device (by address) and when it was last used.
    /// </summary>
    public class BleAesKey
    {
        public string Address { get; set; }
        public byte[] Key { get; set; }
        public DateTime LastAccess { get; set; } = DateTime.Now;
    }
}
