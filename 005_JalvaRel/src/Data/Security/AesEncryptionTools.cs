using System;
using System.IO;
using System.Security.Cryptography;

namespace JalvaRel.Data.Security
{
    /// <summary>
    /// AES keys and password encryption of keystore data. Encrypted block: "DRKS", a version byte,
    /// 16 bytes salt, 16 bytes IV, then AES-256-CBC (PKCS7) of SHA-256(plain) + plain, with the key
    /// derived from the password by PBKDF2-SHA256 (10000 rounds).
    /// </summary>
    public static class AesEncryptionTools
    {
        static readonly byte[] Magic = { (byte)'D', (byte)'R', (byte)'K', (byte)'S' };
        const byte Version = 1;
        const int Rounds = 10000;

        public static byte[] GenerateKey(int bits)
        {
            return RandomNumberGenerator.GetBytes(bits / 8);
        }

        public static byte[] Encrypt(byte[] plain, string password)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            using (var aes = Aes.Create())
            {
                aes.Key = Rfc2898DeriveBytes.Pbkdf2(password, salt, Rounds, HashAlgorithmName.SHA256, 32);
                aes.GenerateIV();
                var body = new byte[32 + plain.Length];
                SHA256.HashData(plain).CopyTo(body, 0);
                plain.CopyTo(body, 32);
                var cipher = aes.EncryptCbc(body, aes.IV);
                using (var ms = new MemoryStream())
                {
                    ms.Write(Magic);
                    ms.WriteByte(Version);
                    ms.Write(salt);
                    ms.Write(aes.IV);
                    ms.Write(cipher);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Throws CryptographicException for a wrong password or data that is not a keystore.
        /// </summary>
        public static byte[] Decrypt(byte[] data, string password)
        {
            if (data == null || data.Length < 37 + 16 || !data.AsSpan(0, 4).SequenceEqual(Magic) || data[4] != Version)
                throw new CryptographicException("Not an encrypted keystore");
            var salt = data.AsSpan(5, 16).ToArray();
            var iv = data.AsSpan(21, 16).ToArray();
            byte[] body;
            try
            {
                using (var aes = Aes.Create())
                {
                    aes.Key = Rfc2898DeriveBytes.Pbkdf2(password, salt, Rounds, HashAlgorithmName.SHA256, 32);
                    body = aes.DecryptCbc(data.AsSpan(37).ToArray(), iv);
                }
            }
            catch (CryptographicException)
            {
                throw new CryptographicException("Wrong password");
            }
            if (body.Length < 32)
                throw new CryptographicException("Wrong password");
            var plain = body.AsSpan(32).ToArray();
            if (!SHA256.HashData(plain).AsSpan().SequenceEqual(body.AsSpan(0, 32)))
                throw new CryptographicException("Wrong password");
            return plain;
        }
    }
}
