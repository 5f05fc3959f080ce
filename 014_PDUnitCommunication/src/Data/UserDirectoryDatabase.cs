/*
 * Serves a per-user file area with authorization. A request is resolved against the user's root
 * from a UserPermissionController, checked to stay inside that root, and then checked for read or
 * remove permission before the file system is touched. Authorization covers login, registration
 * and password change. Stream info and user settings go through the same controller, which the
 * constructor builds and initializes.
 */
namespace PDUnit.Communication.Data;

using PDUnit.Communication.Auth;

using System.IO;
using System.Threading.Tasks;

public class UserDirectoryDatabase : IServerDataSource {
	private readonly string                _userInternat;
	private readonly UserPermissionController _controller;

	public UserDirectoryDatabase(string usersPath, string userInternat) {
		this._userInternat = userInternat;
		_controller = new UserPermissionController(usersPath);
		_controller.Initialize(userInternat);
	}

	public bool AuthNeeded => true;

	public UserPermissionController Controller => _controller;

	public virtual void SetStreamInfo(string userId, ClientStreamInformation info) {
		Controller.SetStreamInfo(userId, info);
	}

	public virtual ClientStreamInformation GetStreamInfo(string userId) => Controller.GetStreamInfo(userId);

	/// <summary>
	/// None checks credentials. Register creates the user's directory, registers the user and
	/// returns None. ChangePassword changes the password only when the current credentials pass.
	/// Any other command returns AuthError.
	/// </summary>
	public virtual AuthError Authorize(AuthInfo info) {
		switch (info.Command) {
			case AuthCommand.None:
				return Controller.Authorize(info);

			case AuthCommand.Register:
				Controller.RegisterUser(info.User, Controller.CreateUserDirectory(_userInternat, info.User));

				return AuthError.None;

			case AuthCommand.ChangePassword:
				var tmp = Controller.Authorize(info);

				if (tmp == AuthError.None) {
					Controller.ChangePassword(info.User);

					return AuthError.None;
				}

				return tmp;

			default:
				return AuthError.AuthError;
		}
	}

	/// <summary>Возвращает корневой каталог для пользователя</summary>
	public virtual string UserRoot(UserInfo user) {
		// A user with no root makes every file request fail with ErrorResponseException.
		var tmp = Controller.PermissionManager.GetRoot(user);

		if (string.IsNullOrEmpty(tmp)) {
			throw new ErrorResponseException();
		}

		return tmp;
	}

	public virtual async Task RemoveFile(FileList request, UserInfo user) {
		foreach (var item in request.Items) {
			// With allowRoot false, a path that resolves to the root itself is rejected, so an
			// empty path or "." cannot delete the whole area.
			var fullPath = CombineWithinRoot(UserRoot(user), item.Path, false);

			if (string.IsNullOrEmpty(fullPath)) {
				continue;
			}

			// Permission is checked per item, and a refusal stops the loop after the items before
			// it have already been deleted.
			if (!Controller.PermissionManager.CanRemove(user, fullPath)) {
				throw new ErrorResponseException();
			}

			switch (item.Type) {
				case FileType.File:
					await Task.Run(() => {
						if (System.IO.File.Exists(fullPath)) {
							System.IO.File.Delete(fullPath);
						}
					});

					break;

				case FileType.Directory:
					await Task.Run(() => {
						if (Directory.Exists(fullPath)) {
							Directory.Delete(fullPath, true);
						}
					});

					break;
			}
		}
	}

	protected virtual async Task<FileList> GetListFor(string path, UserInfo user) {
		// A path that passes the check but does not exist yields an empty list. Subdirectories the
		// user cannot read are skipped, while files in the listed directory are added without a
		// per-file check.
		if (!Controller.PermissionManager.CanRead(user, path)) {
			throw new ErrorResponseException();
		}

		var fileList = new FileList();

		if (Directory.Exists(path)) {
			foreach (var directory in Directory.EnumerateDirectories(path)) {
				if (!Controller.PermissionManager.CanRead(user, directory)) {
					continue;
				}

				fileList.Items.Add(new File { Path = MakeRelative(directory, UserRoot(user)), Type = FileType.Directory });
			}

			foreach (var file in Directory.EnumerateFiles(path)) {
				fileList.Items.Add(new File { Path = MakeRelative(file, UserRoot(user)), Type = FileType.File });
			}
		}

		return fileList;
	}

	/// <summary>
	/// When set, replaces the default relative-path conversion for every instance.
	/// </summary>
	public static Func<string, string, string> RelativePathCallback { get; set; }

	protected static string MakeRelative(string absolute, string root) {
		if (RelativePathCallback is not null) {
			return RelativePathCallback(absolute, root);
		}

		// The default drops leading separators and a trailing slash, giving paths relative to the
		// user's root.
		return Path.GetRelativePath(root, absolute)
			.TrimStart('\\', '/')
			.TrimEnd('/');
	}

	/// <summary>
	/// Both paths are made absolute. The result must equal the root, if allowed, or start with the
	/// root plus a separator; the separator keeps "/data/u1x" from passing for root "/data/u1".
	/// Root "/data/u1" with "../u2/f" resolves to "/data/u2/f" and throws. An absolute "/etc"
	/// replaces the root in Path.Combine and also throws. The comparison is ordinal, so case
	/// differences count, and the unnormalized combined path is returned.
	/// </summary>
	private static string CombineWithinRoot(string root, string path, bool allowRoot = true) {
		var combined = Path.Combine(root, path);
		var fullRoot = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root)
			.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		var fullPath = Path.GetFullPath(string.IsNullOrEmpty(combined) ? "." : combined);

		if (!(allowRoot && string.Equals(fullPath, fullRoot, StringComparison.Ordinal))
		    && !fullPath.StartsWith(fullRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal)) {
			throw new ErrorResponseException();
		}

		return combined;
	}

	public virtual async Task<FileList> GetFileStructure(FileList request, UserInfo user) {
		// With no items, the root is listed; otherwise only the first item's path is used.
		var response = request.Items.Count switch {
			0 => await GetListFor(UserRoot(user),                                    user),
			_ => await GetListFor(CombineWithinRoot(UserRoot(user), request.Items[0].Path), user),
		};

		return response;
	}

	public string GetAbsolutePath(UserInfo user, string path) => CombineWithinRoot(UserRoot(user), path);

	public virtual async Task<byte[]> GetFile(FileList request, UserInfo user) {
		var filePath = CombineWithinRoot(UserRoot(user), request.Items[0].Path);

		// After the read check, the whole file is read into memory on the thread pool.
		if (!string.IsNullOrEmpty(filePath) && !Controller.PermissionManager.CanRead(user, filePath)) {
			throw new ErrorResponseException();
		}

		return string.IsNullOrEmpty(filePath) ? null : await Task.Run(() => System.IO.File.ReadAllBytes(filePath));
	}

	public UserInfoCollection GetUserSettings(UserInfo user) {
		var result = new UserInfoCollection();
		result.Users.AddRange(Controller.GetControlGroup(user));

		return result;
	}

	/// <summary>
	/// Forwards _userInternat along with the settings, as the constructor does when initializing
	/// the controller.
	/// </summary>
	public void SetUserSettings(UserInfo user, UserInfoCollection settings) => Controller.SetUserSettings(user, settings, _userInternat);
}
