using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using PDUnit.Communication.IO;
using PDUnit.DataModel;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// Browses the user's folder on the file server (port 10010, login from LoginStoreService):
    /// lists a folder, downloads, deletes and uploads stored measurements as archives.
    /// </summary>
    public class ServerBrowserViewModel : BaseViewModel
    {
        public static TimeSpan Timeout { get; } = TimeSpan.FromSeconds(30);

        private readonly string _server;
        private StorageEntry _selectedEntry;
        private double _progress;
        private bool _progressVisible;
        private string _progressText;
        private string _uploadText;
        private volatile bool _isUploadAborted;

        public ServerBrowserViewModel(string server)
        {
            _server = server;
            Root = new StorageEntry(null, string.Empty, StorageEntryType.Folder);
            Items.CollectionChanged += (s, e) => OnPropertyChanged(nameof(IsEmpty));
        }

        public StorageEntry Root { get; }

        public ObservableCollection<StorageEntry> Items { get; } = new ObservableCollection<StorageEntry>();

        /// <summary>The folder shown.</summary>
        public StorageEntry SelectedEntry
        {
            get => _selectedEntry;
            set => SetProperty(ref _selectedEntry, value);
        }

        public bool IsEmpty => Items.Count == 0;

        public bool ModelEnabled => !IsBusy;

        /// <summary>Comment stored with uploaded measurements.</summary>
        public string Comment { get; set; }

        public double Progress
        {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }

        public bool ProgressVisible
        {
            get => _progressVisible;
            set => SetProperty(ref _progressVisible, value);
        }

        public string ProgressText
        {
            get => _progressText;
            set => SetProperty(ref _progressText, value);
        }

        public string UploadText
        {
            get => _uploadText;
            set => SetProperty(ref _uploadText, value);
        }

        public bool IsUploadAborted => _isUploadAborted;

        public void AbortUpload() => _isUploadAborted = true;

        private CloudClient CreateClient()
        {
            return new CloudClient(new ClientInterface(_server, 10010))
            {
                ClientUser = new UserInfo
                {
                    UserID = LoginStoreService.Service.GetUserName(),
                    Password = LoginStoreService.Service.GetPassword()
                }
            };
        }

        /// <summary>Throws when the server does not answer or refuses the login.</summary>
        public async Task PingAsync()
        {
            using (var client = CreateClient())
            {
                await client.RequestAsync(null);
            }
        }

        public async Task LoadEntries(StorageEntry folder)
        {
            folder = folder ?? Root;
            FileList list;
            using (var client = CreateClient())
            {
                list = await client.RequestAsync(folder.Path);
            }
            Items.Clear();
            foreach (var item in list.Items.OrderBy(i => i.Type == FileType.File).ThenBy(i => i.Path))
            {
                var path = item.Path.Replace('\\', '/');
                Items.Add(new StorageEntry(folder, path,
                    item.Type == FileType.File ? StorageEntryType.File : StorageEntryType.Folder)
                { CanCheck = false });
            }
            SelectedEntry = folder;
        }

        public async Task DeleteAsync(IEnumerable<StorageEntry> entries)
        {
            var list = new FileList();
            foreach (var e in entries.ToArray())
            {
                list.Items.Add(new Communication.Data.File { Path = e.Path, Type = e.Type == StorageEntryType.File ? FileType.File : FileType.Directory });
            }
            using (var client = CreateClient())
            {
                await client.RemoveFileAsync(list);
            }
            await LoadEntries(SelectedEntry);
        }

        /// <summary>
        /// Downloads the chosen files into one archive in the temporary folder; returns its path,
        /// or null when nothing was chosen.
        /// </summary>
        public async Task<string> DownloadAsync(IEnumerable<StorageEntry> entries)
        {
            var files = entries.Where(e => e.Type == StorageEntryType.File).ToArray();
            if (files.Length == 0)
            {
                return null;
            }
            var archive = Path.Combine(FileService.TempPath, "download.zip");
            if (System.IO.File.Exists(archive))
            {
                System.IO.File.Delete(archive);
            }
            ProgressVisible = true;
            try
            {
                using (var client = CreateClient())
                using (var zip = ZipFile.Open(archive, ZipArchiveMode.Create))
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        ProgressText = files[i].Path;
                        var data = await client.RequestFileAsync(FileList.FromPath(files[i].Path, FileType.File));
                        // a stored measurement is itself an archive: its files go in as they are
                        if (IsZip(data))
                        {
                            using (var inner = new ZipArchive(new MemoryStream(data)))
                            {
                                foreach (var e in inner.Entries.Where(e => !string.IsNullOrEmpty(e.Name)))
                                {
                                    using (var from = e.Open())
                                    using (var to = zip.CreateEntry(e.FullName).Open())
                                        from.CopyTo(to);
                                }
                            }
                        }
                        else
                        {
                            using (var to = zip.CreateEntry(Path.GetFileName(files[i].Path)).Open())
                                to.Write(data, 0, data.Length);
                        }
                        Progress = (i + 1) / (double)files.Length;
                    }
                }
            }
            finally
            {
                ProgressVisible = false;
            }
            return archive;
        }

        private static bool IsZip(byte[] data) => data != null && data.Length > 4 && data[0] == 'P' && data[1] == 'K';

        /// <summary>
        /// Fetches one stored measurement and unpacks it into the temporary folder; returns the
        /// measurement file found in it.
        /// </summary>
        public async Task<StorageEntry> GetRemoteFile(string path)
        {
            byte[] data;
            using (var client = CreateClient())
            {
                data = await client.RequestFileAsync(FileList.FromPath(path, FileType.File));
            }
            await FileService.ClearTempAsync();
            var target = Path.Combine(FileService.TempPath, Path.GetFileName(path));
            System.IO.File.WriteAllBytes(target, data);
            if (IsZip(data))
            {
                await ZipTools.ExtractAsync(target, FileService.TempPath, true);
                System.IO.File.Delete(target);
                target = Directory.EnumerateFiles(FileService.TempPath, "*", SearchOption.AllDirectories)
                    .FirstOrDefault(f => StorageEntry.Measurements.ContainsKey(Path.GetExtension(f).TrimStart('.').ToLowerInvariant()))
                    ?? throw new FileNotFoundException(path);
            }
            return new StorageEntry(new StorageEntry(null, Path.GetDirectoryName(target), StorageEntryType.Folder), target, StorageEntryType.File);
        }

        /// <summary>
        /// Packs each entry with the comment and pushes it into the folder shown; stops when
        /// AbortUpload is called.
        /// </summary>
        public async Task Upload(StorageEntry localRoot, List<StorageEntry> entries)
        {
            _isUploadAborted = false;
            ProgressVisible = true;
            try
            {
                using (var client = CreateClient())
                {
                    for (int i = 0; i < entries.Count; i++)
                    {
                        if (_isUploadAborted)
                        {
                            return;
                        }
                        UploadText = entries[i].Name;
                        ProgressText = $"{i + 1} / {entries.Count}";
                        var archive = await entries[i].CreateArchive(FileService.TempPath, Comment);
                        try
                        {
                            await client.PushAsync(archive, SelectedEntry?.Path ?? string.Empty);
                        }
                        finally
                        {
                            System.IO.File.Delete(archive);
                        }
                        Progress = (i + 1) / (double)entries.Count;
                    }
                }
            }
            finally
            {
                ProgressVisible = false;
            }
        }
    }
}
