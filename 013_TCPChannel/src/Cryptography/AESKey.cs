/*
 * Holds a Rijndael key and IV and can store them under a password. ToEncryptedAES writes both
 * lengths and both arrays into a small buffer sealed with AESEncryption.EncryptSalted, and
 * FromEncryptedAES reads them back in the same order. Generate creates fresh material, and Encrypt
 * and Decrypt hand the instance to AESEncryption.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace TCPChannel.Cryptography
{
    public sealed class AESKey
    {
        /// <summary>
        /// Private, so instances come only from Generate or FromEncryptedAES.
        /// </summary>
        private AESKey()
        {
        }

        public int KeySize { get; private set; }
        public byte[] Key { get; private set; }
        public byte[] IV { get; private set; }

        public byte[] ToEncryptedAES(string password)
        {
            using (var ms = new MemoryStream())
            {
                // Layout before encryption: key length and IV length as 4-byte integers, then the
                // key and the IV. A 32-byte key and a 16-byte IV give 56 bytes.
                ms.Write(BitConverter.GetBytes(Key.Length), 0, 4);
                ms.Write(BitConverter.GetBytes(IV.Length), 0, 4);
                ms.Write(Key, 0, Key.Length);
                ms.Write(IV, 0, IV.Length);
                return AESEncryption.EncryptSalted(ms.ToArray(), password);
            }
        }

        public static AESKey FromEncryptedAES(byte[] data, string password)
        {
            var r = new AESKey();
            using (var ms = new MemoryStream(AESEncryption.DecryptSalted(data, password)))
            {
                ms.Position = 0;
                var buffer = new byte[4];

                ms.Read(buffer, 0, buffer.Length);
                r.Key = new byte[BitConverter.ToInt32(buffer, 0)];

                ms.Read(buffer, 0, buffer.Length);
                r.IV = new byte[BitConverter.ToInt32(buffer, 0)];

                ms.Read(r.Key, 0, r.Key.Length);

                ms.Read(r.IV, 0, r.IV.Length);

                // KeySize is rebuilt from the key bytes, e.g. 32 bytes gives 256 bits.
                r.KeySize = r.Key.Length * 8;
            }
            return r;
        }

        public static AESKey Generate()
        {
            // A new Rijndael instance creates a random key and IV when they are first read, at its
            // default key size.
            using (var aes = Rijndael.Create())
            {
                return new AESKey {KeySize = aes.KeySize, Key = aes.Key, IV = aes.IV};
            }
        }

        public byte[] Encrypt(byte[] data)
        {
            return AESEncryption.Encrypt(data, this);
        }

        public byte[] Decrypt(byte[] data)
        {
            return AESEncryption.Decrypt(data, this);
        }
    }
}
