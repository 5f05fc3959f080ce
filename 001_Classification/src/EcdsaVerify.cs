using System.Security.Cryptography;

namespace Classification
{
	/// <summary>
	/// Checks an ECDSA signature (SHA-512, IEEE P1363 form) of the message with a public key in
	/// SubjectPublicKeyInfo form, such as PublicApiKey.Key.
	/// </summary>
	public sealed class EcdsaVerify : IDSAVerify
	{
		public bool VerifyData(byte[] publickey, byte[] message, byte[] signature)
		{
			using (var ecdsa = ECDsa.Create())
			{
				ecdsa.ImportSubjectPublicKeyInfo(publickey, out _);
				return ecdsa.VerifyData(message, signature, HashAlgorithmName.SHA512);
			}
		}
	}
}
