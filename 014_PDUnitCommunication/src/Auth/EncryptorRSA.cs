namespace PDUnit.Communication.Auth;

using System.Security.Cryptography;

/// <summary>RSA keys as XML strings and encryption with them (OAEP padding)</summary>
public static class EncryptorRSA {
	public static EncryptorRSAKeys GenerateKeys(int keySize) {
		using var rsa = RSA.Create(keySize);

		return new EncryptorRSAKeys { PrivateKey = rsa.ToXmlString(true), PublicKey = rsa.ToXmlString(false) };
	}

	public static byte[] Encrypt(byte[] data, string publicKey) {
		using var rsa = RSA.Create();
		rsa.FromXmlString(publicKey);

		return rsa.Encrypt(data, RSAEncryptionPadding.OaepSHA1);
	}

	public static byte[] Decrypt(byte[] data, string privateKey) {
		using var rsa = RSA.Create();
		rsa.FromXmlString(privateKey);

		return rsa.Decrypt(data, RSAEncryptionPadding.OaepSHA1);
	}
}
