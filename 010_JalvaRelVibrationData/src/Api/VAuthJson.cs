/*
 * Credentials sent with each request: the user name and, in place of the password, the Base64 text
 * of the SHA-256 digest of its UTF-8 bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json.Serialization;

namespace JalvaRel.Vibration.Data.Api
{
    public class VAuthJson
    {
        [JsonPropertyName("user")]
        public string User { get; set; }

        [JsonPropertyName("hash")]
        public string Hash { get; set; }

        private static byte[] Sha256(byte[] input)
        {
            using (var sha256Hash = new SHA256Managed())
            {
                var hasuBytes = sha256Hash.ComputeHash(input);
                return hasuBytes;
            }
        }

        /// <summary>
        /// Принимает в качестве паыроля его строковый текст, а передает хет-сумму байтов из строки
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static VAuthJson Create(string user, string password)
        {
            // The digest is always 32 bytes, so Hash is always 44 Base64 characters. A null
            // password makes Encoding.GetBytes throw ArgumentNullException.
            return new VAuthJson()
            {
                User = user,
                Hash = Convert.ToBase64String(Sha256(System.Text.Encoding.UTF8.GetBytes(password)))
            };
        }
    }
}
