using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace JalvaRel.Data.Security
{
    /// <summary>
    /// A keystore (.drksi file): the device keys, kept as XML encrypted with a password
    /// (AesEncryptionTools).
    /// </summary>
    public class DeviceEncryptionInfo
    {
        static readonly XmlSerializer Serializer = new XmlSerializer(typeof(DeviceEncryptionInfo));

        public List<DeciceTypeInfo> Devices { get; set; } = new List<DeciceTypeInfo>();

        /// <summary>
        /// The key of one device (by id and type), or null.
        /// </summary>
        public DeciceTypeInfo GetKey(string deviceId, string deviceType)
        {
            return Devices.FirstOrDefault(d => d.DeviceId == deviceId && d.DeviceType == deviceType);
        }

        /// <summary>
        /// Takes the other store's entries that canMerge allows: a new device is added; a known one
        /// is replaced when its key differs and, with onlyNewer, only when the other entry is newer.
        /// Returns the number of entries added or replaced.
        /// </summary>
        public int Merge(DeviceEncryptionInfo other, Func<DeciceTypeInfo, bool> canMerge, bool onlyNewer)
        {
            int changes = 0;
            foreach (var item in other.Devices)
            {
                if (canMerge != null && !canMerge(item))
                    continue;
                var own = GetKey(item.DeviceId, item.DeviceType);
                if (own == null)
                {
                    Devices.Add(item);
                    changes++;
                }
                else if ((own.Key == null || item.Key == null || !own.Key.SequenceEqual(item.Key)) && (!onlyNewer || item.Timestamp > own.Timestamp))
                {
                    own.Key = item.Key;
                    own.Timestamp = item.Timestamp;
                    changes++;
                }
            }
            return changes;
        }

        public byte[] ToEncryptedDataArray(string password)
        {
            using (var ms = new MemoryStream())
            {
                Serializer.Serialize(ms, this);
                return AesEncryptionTools.Encrypt(ms.ToArray(), password);
            }
        }

        public static DeviceEncryptionInfo FromEncryptedDataArray(byte[] data, string password)
        {
            var plain = AesEncryptionTools.Decrypt(data, password);
            using (var ms = new MemoryStream(plain))
                return (DeviceEncryptionInfo)Serializer.Deserialize(ms);
        }

        public static DeviceEncryptionInfo FromFile(string path, string password)
        {
            return FromEncryptedDataArray(File.ReadAllBytes(path), password);
        }
    }
}
