namespace PDUnit.Communication.Data;

using PDUnit.Communication.Auth;
using System.IO;
using System.Threading.Tasks;

/// <summary>Формат передачи файловой структуры</summary>
public class DirectoryDatabase : IServerDataSource {
	/// <summary>Корневой каталог</summary>
	protected readonly string _rootDirectory;

	/// <summary>Производит авторизацию</summary>
	public virtual AuthError Authorize(AuthInfo info) => AuthError.None;

	public virtual bool AuthNeeded => false;

	public DirectoryDatabase(string rootDirectory) {
		_rootDirectory = rootDirectory;
	}

	/// <summary>Возвращает корневой каталог для пользователя</summary>
	public virtual string UserRoot(UserInfo user) => _rootDirectory;

	/// <summary>Сгенерировать список информации о файлах и каталогах</summary>
	/// <param name="path">Каталог</param>
	/// <param name="user">Пользователь</param>
	/// <returns>Список информации о файлах и каталогах</returns>
	protected virtual async Task<FileList> GetListFor(string path, UserInfo user) {
		var fileList = new FileList();

		foreach (var directory in Directory.EnumerateDirectories(path)) {
			fileList.Items.Add(new File { Path = MakeRelative(directory, UserRoot(user)), Type = FileType.Directory });
		}

		foreach (var file in Directory.EnumerateFiles(path)) {
			fileList.Items.Add(new File { Path = MakeRelative(file, UserRoot(user)), Type = FileType.File });
		}

		return fileList;
	}

	private static string MakeRelative(string absolute, string root) => Path.GetRelativePath(root, absolute)
			.TrimStart('\\', '/')
			.TrimEnd('/');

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

	/// <summary>Получить список файлов и каталогов</summary>
	/// <param name="request">Запрос</param>
	/// <param name="user">Пользователь</param>
	/// <returns>Список файлов и каталогов</returns>
	public async Task<FileList> GetFileStructure(FileList request, UserInfo user) {
		var response = request.Items.Count switch {
			0 => await GetListFor(UserRoot(user),                                    user),
			_ => await GetListFor(CombineWithinRoot(UserRoot(user), request.Items[0].Path), user),
		};

		return response;
	}

	/// <summary>Запросить файл</summary>
	/// <param name="request">Информация о файле</param>
	/// <param name="user">Информация о пользователе</param>
	/// <returns>Файл</returns>
	public virtual Task<byte[]> GetFile(FileList request, UserInfo user) {
		var filePath = CombineWithinRoot(UserRoot(user), request.Items[0].Path);

		return string.IsNullOrEmpty(filePath) ? null : Task.FromResult(System.IO.File.ReadAllBytes(filePath));
	}

	/// <summary>Удалить файл</summary>
	/// <param name="request">Информация о файле</param>
	/// <param name="user">Информация о пользователе</param>
	public virtual async Task RemoveFile(FileList request, UserInfo user) {
		foreach (var item in request.Items) {
			var fullPath = CombineWithinRoot(UserRoot(user), item.Path, false);

			if (string.IsNullOrEmpty(fullPath)) {
				continue;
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

	/// <summary>Получить информацию о пользователях в группе управления</summary>
	/// <param name="user">Пользователь</param>
	/// <returns>Информация о пользователях группы управления</returns>
	public UserInfoCollection GetUserSettings(UserInfo user) => new();

	/// <summary>Задать информацию о пользователях в группе управления</summary>
	/// <param name="user">Пользователь</param>
	/// <param name="settings">Группа управления</param>
	public void SetUserSettings(UserInfo user, UserInfoCollection settings) { }

	/// <summary>Задать информацию о получателе и источнике контента</summary>
	/// <param name="userId">Идентификатор пользователя</param>
	/// <param name="info">Информация о получателе и источнике контента</param>
	public void SetStreamInfo(string userId, ClientStreamInformation info) { }

	/// <summary>Получить информацию о получателе и источнике контента</summary>
	/// <param name="userId">Идентификатор пользователя</param>
	/// <returns>Информация о получателе и источнике контента</returns>
	public ClientStreamInformation GetStreamInfo(string userId) => default;
}
