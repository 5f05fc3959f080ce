/*
 * Event argument and exception types for the communication layer. ErrorResponseException carries
 * no data and is thrown when a path leaves the user's root, a root is missing or a permission
 * check fails. AuthException carries the AuthError of a failed authorization.
 */
namespace PDUnit.Communication.Data;

using PDUnit.Communication.Auth;

public class StreamReceiverEventArgs : EventArgs {
	public StreamReceiverEventArgs(StreamList streamList, UserInfo streamReceiver) {
		StreamList = streamList;
		StreamReceiver = streamReceiver;
	}

	public StreamList StreamList { get; }

	public UserInfo StreamReceiver { get; }
}

public class StreamEventArgs : EventArgs {
	public StreamEventArgs(byte[] data, StreamContentDescription contentDescription) {
		Data = data;
		ContentDescription = contentDescription;
	}

	public byte[] Data { get; }

	public StreamContentDescription ContentDescription { get; }
}

public class ErrorResponseException : Exception { }

public class AuthException : Exception {
	public AuthException(AuthError error) {
		Error = error;
	}

	public AuthError Error { get; }
}

/// <summary>
/// Bundles the sending user, the file description and the raw content of a pushed file.
/// </summary>
public class PushEventArgs : EventArgs {
	public PushEventArgs(UserInfo user, FileList file, byte[] data) {
		File = file;
		Data = data;
		User = user;
	}

	public UserInfo User { get; }

	public FileList File { get; }

	public byte[] Data { get; }
}
