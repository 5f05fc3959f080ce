/*
 * Carries an authentication request or reply as XML: a command, user credentials and an error code
 * that defaults to None. AuthorizedUser is left out of the XML, so it exists only on the side that
 * set it.
 */
namespace PDUnit.Communication.Auth;

#region

using netExtensionLib.Xml;
using System.Xml.Serialization;

#endregion

public class AuthInfo {
	public UserInfo User { get; set; }

	[XmlIgnore]
	public UserInfo AuthorizedUser { get; set; }

	public AuthCommand Command { get; set; }
	public AuthError   Error   { get; set; } = AuthError.None;

	public string ToXml() => SerializationExtension.StringSerializeAs<AuthInfo>(this);

	public static AuthInfo FromXml(string xml) => SerializationExtension.StringDeserializeAs<AuthInfo>(xml);

	public static AuthInfo GetCommand(AuthCommand command, AuthError error) => new() {
		Command = command,
		Error = error
	};

	/// <summary>
	/// Copies just the ID, password, new password and display name into a fresh UserInfo, so the
	/// message owns its own object.
	/// </summary>
	public static AuthInfo FromUser(UserInfo user, AuthCommand command, AuthError error) {
		return new AuthInfo {
			User = new UserInfo {
				UserID = user.UserID,
				Password = user.Password,
				NewPassword = user.NewPassword,
				DisplayName = user.DisplayName
			},
			Command = command,
			Error = error
		};
	}
}
