/*
 * Encrypts and decrypts byte arrays with Rijndael in two ways. Encrypt and Decrypt take the key
 * size, key and IV from an AESKey and otherwise keep the library defaults of CBC mode with PKCS7
 * padding. EncryptSalted and DecryptSalted instead derive a 256-bit key and the IV from a password
 * with PBKDF2 over a fresh random salt. They carry that salt as the first SaltSize bytes of the
 * output, so decryption can derive the same key and IV again.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace TCPChannel.Cryptography
{
    public static class AESEncryption
    {
        private const            int KeySize256 = 256;
        /// <summary>
        /// Length in bytes of the random salt placed in front of salted ciphertext; DecryptSalted
        /// uses the same value to split its input.
        /// </summary>
        private const            int SaltSize = 32;        
        public const             int Iterations = 5000; //https://cheatsheetseries.owasp.org/cheatsheets/Password_Storage_Cheat_Sheet.html PBKDF2-HMAC-SHA512: 210000 - 2017 (Aug). We do not need such high values, just 5000. More than 30 ms will cause tcp buffer overflow on slow machines

        /// <summary>
        /// Fills a new array of the given length from the cryptographic random number generator;
        /// each salted encryption gets its own salt, so the same plaintext and password give
        /// different output every time.
        /// </summary>
        private static byte[] GenerateSaltBytes(int size)
        {
            var r = new byte[size];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(r);
            }

            return r;
        }

        public static byte[] Encrypt(byte[] plainBytes, AESKey key)
        {
            using (var aes = Rijndael.Create())
            {
                // KeySize is set before Key because assigning KeySize discards any key already
                // set.
                aes.KeySize = key.KeySize;
                aes.Key = key.Key;
                aes.IV = key.IV;

                using (var ms = new MemoryStream())
                {
                    // The CryptoStream is disposed before ms.ToArray is read: disposal writes the
                    // final padded block, and ToArray still works on the MemoryStream that
                    // disposal closes.
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(plainBytes, 0, plainBytes.Length);
                    }

                    return ms.ToArray();
                }
            }
        }

        public static byte[] Decrypt(byte[] cipherBytes, AESKey key)
        {
            using (var aes = Rijndael.Create())
            {
                aes.KeySize = key.KeySize;
                aes.Key = key.Key;
                aes.IV = key.IV;

                using (var ms = new MemoryStream())
                {
                    // Decryption also runs in write mode: ciphertext is pushed through the
                    // decryptor, and the padding is checked and stripped when the CryptoStream is
                    // disposed, so a padding error is raised as the using block ends.
                    using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                    }

                    return ms.ToArray();
                }
            }
        }

        public static byte[] EncryptSalted(byte[] plainBytes, string password)
        {
            if (plainBytes == null)
            {
                throw new ArgumentNullException(nameof(plainBytes));
            }

            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            // A new salt per call. With the 128-bit block, the output is 32 salt bytes plus the
            // plaintext rounded up to whole 16-byte blocks (a full extra block when it already
            // fits exactly), e.g. 10 bytes in gives 32 + 16 = 48 bytes out.
            byte[] saltBytes = GenerateSaltBytes(SaltSize);

            using (var rfc2898 = new Rfc2898DeriveBytes(password, saltBytes, Iterations))
            {
                using (var aes = Rijndael.Create())
                {
                    aes.KeySize = KeySize256;
                    // Successive GetBytes calls continue one PBKDF2 output stream: the first 32
                    // bytes become the key and the next 16 (BlockSize 128 / 8) the IV.
                    // DecryptSalted must request them in the same order and sizes to get the same
                    // pair.
                    aes.Key = rfc2898.GetBytes(aes.KeySize / 8);
                    aes.IV = rfc2898.GetBytes(aes.BlockSize / 8);
                    aes.Mode = CipherMode.CBC;
                    using (var ms = new MemoryStream())
                    {
                        using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(plainBytes, 0, plainBytes.Length);
                        }
                        var cipherBytes = ms.ToArray();
                        // Output layout is the salt followed directly by the ciphertext.
                        var saltedBytes = new byte[saltBytes.Length + cipherBytes.Length];
                        Array.Copy(saltBytes, 0, saltedBytes, 0, saltBytes.Length);
                        Array.Copy(cipherBytes, 0, saltedBytes, saltBytes.Length, cipherBytes.Length);
                        return saltedBytes;
                    }
                }
            }
        }

        public static byte[] DecryptSalted(byte[] saltedCipherBytes, string password)
        {
            if (saltedCipherBytes == null)
            {
                throw new ArgumentNullException(nameof(saltedCipherBytes));
            }

            if (password == null)
            {
                throw new ArgumentNullException(nameof(password));
            }

            var saltBytes = new byte[SaltSize];
            // Splits the input back into the SaltSize-byte salt and the remaining ciphertext; an
            // input shorter than SaltSize yields a negative length here, and the allocation
            // throws.
            var cipherBytes = new byte[saltedCipherBytes.Length - saltBytes.Length];
            Array.Copy(saltedCipherBytes, 0, saltBytes, 0, saltBytes.Length);
            Array.Copy(saltedCipherBytes, saltBytes.Length, cipherBytes, 0, saltedCipherBytes.Length - saltBytes.Length);
            // Same password, salt and iteration count as EncryptSalted, so the derivation below
            // reproduces the key and IV used for encryption.
            using (var rfc2898 = new Rfc2898DeriveBytes(password, saltBytes, Iterations))
            {
                using (var aes = Rijndael.Create())
                {
                    aes.KeySize = KeySize256;
                    aes.Key = rfc2898.GetBytes(aes.KeySize / 8);
                    aes.IV = rfc2898.GetBytes(aes.BlockSize / 8);
                    aes.Mode = CipherMode.CBC;
                    using (var ms = new MemoryStream())
                    {
                        using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(cipherBytes, 0, cipherBytes.Length);
                        }

                        return ms.ToArray();
                    }
                }
            }
        }
    }
    
  
}
