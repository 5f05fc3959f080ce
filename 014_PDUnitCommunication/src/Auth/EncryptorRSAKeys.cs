namespace PDUnit.Communication.Auth;

/// <summary>Пара ключей RSA</summary>
[Serializable]
public class EncryptorRSAKeys {
	/// <summary>Закрытый ключ</summary>
	public string PrivateKey { get; set; }

	/// <summary>Открытый ключ</summary>
	public string PublicKey { get; set; }
}
