/*
 * Encrypts and decrypts byte arrays with DES in ECB mode with PKCS7 padding, and turns hex strings
 * into bytes. Encrypt and Decrypt use the same settings, so one undoes the other under the same
 * key.
 */
using System;
using System.Security.Cryptography;
using System.Linq;

namespace PDUnit.Providers
{
    public class DESUtils
    {
        public static byte[] StringToByteArray(string hex)
        {
            // Reads two characters at each even index as one base-16 byte, so "0A1F" gives {0x0A,
            // 0x1F}. An odd-length string throws on the last pair.
            return Enumerable.Range(0, hex.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                     .ToArray();
        }

        /// <summary>
        /// DES解密
        /// </summary>
        public static byte[] Decrypt(byte[] toEncryptArray, byte[] keyArray)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                // The DES key must be 8 bytes, and setting a key of another length throws.
                des.Key = keyArray;
                des.Mode = CipherMode.ECB;
                // PKCS7 pads the plaintext to a multiple of 8 bytes, so 5 bytes encrypt to 8 and 8
                // bytes encrypt to 16.
                des.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform cTransform = des.CreateDecryptor())
                {
                    // Decrypts the whole input in one call and strips the padding. Input that is
                    // not a multiple of 8 bytes, or has bad padding, throws.
                    byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                    des.Clear();
                    return resultArray;
                }
            }
        }
        /// <summary>
        /// DES加密
        /// </summary>
        public static byte[] Encrypt(byte[] toEncryptArray, byte[] keyArray)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            {
                des.Key = keyArray;
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform cTransform = des.CreateEncryptor())
                {
                    byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                    des.Clear();
                    return resultArray;
                }
            }
        }
    }
}
