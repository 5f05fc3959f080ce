namespace PDUnit.Communication.Auth;

using System.Security.Cryptography;

/// <summary>Salted PBKDF2 password hashes, stored as "iterations$base64(salt + hash)"</summary>
public static class SecurePasswordHasher {
	private const int SaltSize   = 16;
	private const int HashSize   = 20;
	private const int Iterations = 10000;

	public static string Hash(string password) {
		var salt = RandomNumberGenerator.GetBytes(SaltSize);
		var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, HashSize);

		return $"{Iterations}${Convert.ToBase64String(salt.Concat(hash).ToArray())}";
	}

	public static bool Verify(string password, string hashedPassword) {
		var parts = hashedPassword.Split('$');
		var iterations = int.Parse(parts[0]);
		var bytes = Convert.FromBase64String(parts[1]);
		var hash = Rfc2898DeriveBytes.Pbkdf2(password, bytes.AsSpan(0, SaltSize), iterations, HashAlgorithmName.SHA256, HashSize);

		return CryptographicOperations.FixedTimeEquals(hash, bytes.AsSpan(SaltSize));
	}
}
