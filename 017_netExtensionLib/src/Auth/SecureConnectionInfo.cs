/*
 * Holds a connection string with the user id and password that protect it, and turns the whole
 * object into an encrypted blob and back. Save serializes the object to text, encodes it as UTF-8
 * and encrypts it under GetAesPass of its own UserId and Password. Load reverses these steps, so
 * it needs that same pair.
 */
#region

using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using netExtensionLib.Xml;

#endregion

namespace netExtensionLib.Auth
{
	public class SecureConnectionInfo : INotifyPropertyChanged
	{
		#region Private Static Fields
		private static readonly Encoding ENCODING = new UTF8Encoding(true);

		#endregion

		#region Private Fields

		private string _password;
		private string _userId;

		#endregion

		#region Public Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Public Properties
		private string _connectionString = "server=127.0.0.1;user id=root;password=<password>;database=sd400;persistsecurityinfo=True;";
		public string ConnectionString
		{
			get => _connectionString;
			set
			{
				_connectionString = value;
				OnPropertyChanged();
			}
		}

		public string UserId
		{
			get => _userId;
			set
			{
				_userId = value;
				OnPropertyChanged();
			}
		}

		public string Password
		{
			get => _password;
			set
			{
				_password = value;
				OnPropertyChanged();
			}
		}

		#endregion

		#region Public Methods

		public static string GetAesPass(string user, string pass)
		{
			// For user "root" and pass "x" the AES password is "root/x"; a null part concatenates
			// as an empty string.
			return user + "/" + pass;
		}

		public static SecureConnectionInfo Load(byte[] raw, string user, string pass)
		{
			// Throws from decryption when the pair differs from the one Save used; GetConnection
			// in the list class catches this while it scans several blobs.
			var plainObjBytes = AESEncryption.DecryptSalted(raw, GetAesPass(user, pass));
			var rs = ENCODING.GetString(plainObjBytes).StringDeserializeAs<SecureConnectionInfo>();
			return rs;
		}
		public byte[] Save() {
			var plainObjBytes = ENCODING.GetBytes(this.StringSerializeAs<SecureConnectionInfo>());
			var cipherObjBytes = AESEncryption.EncryptSalted(plainObjBytes, GetAesPass(UserId, Password));
			return cipherObjBytes;
		}
		#endregion

		#region Protected Methods

		protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
