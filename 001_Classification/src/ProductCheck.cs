/*
 * Verifies a Base64 product key as a signature over this machine's fingerprint bytes, using the
 * verifier from ProductId and the key from PublicApiKey.
 */
using System;

namespace Classification
{
    internal static class ProductCheck
    {
        /// <summary>
        /// If reading the fingerprint throws, ID stays null.
        /// </summary>
        static ProductCheck()
        {
            try
            {
                ID = System.Text.Encoding.UTF8.GetBytes(Security.FingerPrint.Value());
            }
            catch { }
        }

        public static byte[] ID { get; set; }

        public static bool Check(string productKey)
        {
            try
            {
                if (string.IsNullOrEmpty(productKey)) return false;
                if (ProductId.DSAVerify == null) return false;
                return ProductId.DSAVerify.VerifyData(PublicApiKey.Key, ID, Convert.FromBase64String(productKey));
            }
            catch
            {
                // Any exception, including invalid Base64 in productKey, makes the check fail.
                return false;
            }
        }
    }
}
