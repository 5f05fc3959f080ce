/*
 * Encrypts and decrypts byte arrays with AES-256 in CBC mode under a password, and stores the
 * random 32-byte salt at the front of the output. Both methods derive the key and then the IV from
 * one PBKDF2 stream over the password and salt. They must therefore agree on salt size, iteration
 * count, key size and that key-then-IV order.
 */
#region

using System;
using System.IO;
using System.Security.Cryptography;

#endregion

namespace netExtensionLib.Auth
{
	public static class AESEncryption
	{
		#region Constants

		private const int    KeySize256 = 256;
		private const int    SaltSize   = 32;
		/// <summary>
		/// Part of the stored format: a blob written with one iteration count can be decrypted only
		/// with the same count.
		/// </summary>
		public const  int    Iterations = 5000;
		#endregion

		#region Private Methods

		private static byte[] GenerateSaltBytes(int size)
		{
			var saltBytes = new byte[size];
			// Uses a cryptographic random generator, so each call gets a new salt, and with it a
			// new key, IV and output, even for the same password and plaintext.
			using (var provider = new RNGCryptoServiceProvider())
				provider.GetBytes(saltBytes);
			return saltBytes;
		}

		#endregion

		#region Public Methods

		/// <summary>
		///     AES encrypt the specified plain bytes
		/// </summary>
		/// <param name="plainBytes">The bytes to be encrypted.</param>
		/// <param name="password">The password to use for encryption, which is also needed to decrypt.</param>
		/// <returns>Encrypted bytes</returns>
		/// <seealso cref="DecryptSalted"/>
		public static byte[] EncryptSalted(byte[] plainBytes, string password)
		{
			if (plainBytes == null) throw new ArgumentNullException("plainBytes");
			if (password == null) throw new ArgumentNullException("password");
			var saltBytes = GenerateSaltBytes(SaltSize);
			using (var passwordDeriveBytes = new Rfc2898DeriveBytes(password, saltBytes, Iterations))
			using (var aes = Rijndael.Create())
			{
				aes.KeySize = KeySize256;
				aes.Key = passwordDeriveBytes.GetBytes(aes.KeySize / 8);
				// Key size 256 takes the first 32 derived bytes for the key; the 128-bit block
				// then takes the next 16 bytes for the IV.
				aes.IV = passwordDeriveBytes.GetBytes(aes.BlockSize / 8);
				aes.Mode = CipherMode.CBC;
				using (var mem = new MemoryStream())
				{
					using (var cs = new CryptoStream(mem, aes.CreateEncryptor(), CryptoStreamMode.Write))
						cs.Write(plainBytes, 0, plainBytes.Length);
					// The CryptoStream is disposed first so that the final padded block is
					// written. With the default PKCS7 padding, 20 plain bytes become 32 cipher
					// bytes, so the result with its salt is 64 bytes.
					var cipherBytes = mem.ToArray();
					var saltedCipherBytes = new byte[saltBytes.Length + cipherBytes.Length];
					Array.Copy(saltBytes, 0, saltedCipherBytes, 0, saltBytes.Length);
					Array.Copy(cipherBytes, 0, saltedCipherBytes, saltBytes.Length, cipherBytes.Length);
					return saltedCipherBytes;
				}
			}
		}

		/// <summary>
		///     AES Decrypt the specified salted cipher bytes
		/// </summary>
		/// <param name="saltedCipherBytes">The salted cipher bytes, which has been encrypted previously.</param>
		/// <param name="password">The used password for encryption.</param>
		/// <returns>Decrypted bytes</returns>
		/// <seealso cref="EncryptSalted"/>
		public static byte[] DecryptSalted(byte[] saltedCipherBytes, string password)
		{
			if (saltedCipherBytes == null) throw new ArgumentNullException("saltedCipherBytes");
			if (password == null) throw new ArgumentNullException("password");
			//get salt
			var saltBytes  = new byte[SaltSize];
			// Input shorter than the 32-byte salt makes this size negative, and the array
			// allocation below throws.
			var cipherSize = saltedCipherBytes.Length - saltBytes.Length;
			var cipherBytes = new byte[cipherSize];
			Array.Copy(saltedCipherBytes, 0, saltBytes, 0, saltBytes.Length);
			Array.Copy(saltedCipherBytes, saltBytes.Length, cipherBytes, 0, saltedCipherBytes.Length - saltBytes.Length);
			using (var passwordDeriveBytes = new Rfc2898DeriveBytes(password, saltBytes, Iterations))
			using (var aes = Rijndael.Create())
			{
				aes.KeySize = KeySize256;
				aes.Key = passwordDeriveBytes.GetBytes(aes.KeySize / 8);
				aes.IV = passwordDeriveBytes.GetBytes(aes.BlockSize / 8);
				aes.Mode = CipherMode.CBC;
				using (var ms = new MemoryStream())
				{
					// A wrong password or changed bytes normally make this stream throw a
					// CryptographicException when it is disposed and checks the padding of the
					// final block.
					using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
						cs.Write(cipherBytes, 0, cipherBytes.Length);
					return ms.ToArray();
				}
			}
		}

		#endregion
	}
}
