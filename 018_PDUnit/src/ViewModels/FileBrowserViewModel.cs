using PDUnit.DataModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// The file browser's state: the folder shown, its folders and stored measurements, and the
    /// entries cut for pasting elsewhere.
    /// </summary>
    public class FileBrowserViewModel : BaseViewModel
    {
        private StorageEntry _currentFolder;

        public FileBrowserViewModel(string root = null)
        {
            Root = new StorageEntry(null, root ?? FileService.Path, StorageEntryType.Folder);
            _currentFolder = Root;
        }

        public StorageEntry Root { get; }

        public ObservableCollection<StorageEntry> Items { get; } = new ObservableCollection<StorageEntry>();

        public StorageEntry CurrentFolder
        {
            get => _currentFolder;
            private set
            {
                _currentFolder = value;
                OnPropertyChanged(nameof(CurrentFolder));
                OnPropertyChanged(nameof(IsRoot));
            }
        }

        public bool IsRoot => CurrentFolder == null || CurrentFolder.Path == Root.Path;

        public event EventHandler CurrentFolderChanged;

        /// <summary>
        /// Entries cut, waiting for Paste.
        /// </summary>
        public List<StorageEntry> Clipboard { get; } = new List<StorageEntry>();

        /// <summary>
        /// Shows folder: its folders by name, then its measurements, newest first.
        /// </summary>
        public async Task SelectCurrentFolderAsync(StorageEntry folder)
        {
            var path = folder.Path;
            var entries = await Task.Run(() =>
            {
                var result = new List<StorageEntry>();
                if (!Directory.Exists(path))
                    return result;
                result.AddRange(Directory.GetDirectories(path).OrderBy(d => d, StringComparer.OrdinalIgnoreCase)
                    .Select(d => new StorageEntry(folder, d, StorageEntryType.Folder)));
                result.AddRange(Directory.GetFiles(path)
                    .Where(f => StorageEntry.Measurements.ContainsKey(Path.GetExtension(f).TrimStart('.').ToLowerInvariant()))
                    .Select(f => new StorageEntry(folder, f, StorageEntryType.File))
                    .OrderByDescending(e => e.Time));
                return result;
            });

            CurrentFolder = folder;
            Items.Clear();
            foreach (var e in entries)
                Items.Add(e);
            CurrentFolderChanged?.Invoke(this, EventArgs.Empty);
        }

        public Task RefreshAsync() => SelectCurrentFolderAsync(CurrentFolder);

        /// <summary>
        /// Goes to the parent folder; false at the root.
        /// </summary>
        public async Task<bool> UpAsync()
        {
            if (IsRoot)
                return false;
            var parent = CurrentFolder.Parent ?? new StorageEntry(null, Path.GetDirectoryName(CurrentFolder.Path), StorageEntryType.Folder);
            await SelectCurrentFolderAsync(parent);
            return true;
        }

        private static IEnumerable<string> FilesOf(StorageEntry entry) =>
            entry.IsFolder ? Directory.GetFiles(entry.Path, "*", SearchOption.AllDirectories) : entry.GetFiles();

        /// <summary>
        /// Deletes folders with all they hold and measurements with their companion files.
        /// </summary>
        public async Task DeleteAsync(IEnumerable<StorageEntry> entries)
        {
            var list = entries.ToArray();
            var removed = await Task.Run(() =>
            {
                var files = new List<string>();
                foreach (var e in list)
                {
                    var own = FilesOf(e).ToArray();
                    if (e.IsFolder)
                        Directory.Delete(e.Path, true);
                    else
                        foreach (var f in own)
                            File.Delete(f);
                    files.AddRange(own);
                }
                return files;
            });
            await FileService.FileScanAsync(removed);
            await RefreshAsync();
        }

        public void Cut(IEnumerable<StorageEntry> entries)
        {
            Clipboard.Clear();
            Clipboard.AddRange(entries);
        }

        /// <summary>
        /// Moves the cut entries into the current folder. A folder is not moved into itself.
        /// </summary>
        public async Task PasteAsync()
        {
            var list = Clipboard.ToArray();
            var target = CurrentFolder.Path;
            var scanned = await Task.Run(() =>
            {
                var files = new List<string>();
                foreach (var e in list)
                {
                    var old = FilesOf(e).ToArray();
                    files.AddRange(old);
                    if (e.IsFolder)
                    {
                        var full = Path.GetFullPath(e.Path).TrimEnd(Path.DirectorySeparatorChar);
                        var dest = Path.Combine(target, Path.GetFileName(full));
                        if (Path.GetFullPath(target).TrimEnd(Path.DirectorySeparatorChar).StartsWith(full) || Path.GetFullPath(dest) == full)
                            continue;
                        Directory.Move(e.Path, dest);
                        files.AddRange(Directory.GetFiles(dest, "*", SearchOption.AllDirectories));
                    }
                    else
                    {
                        foreach (var f in old)
                        {
                            var dest = Path.Combine(target, Path.GetFileName(f));
                            if (Path.GetFullPath(dest) == Path.GetFullPath(f))
                                continue;
                            File.Move(f, dest);
                            files.Add(dest);
                        }
                    }
                }
                return files;
            });
            Clipboard.Clear();
            await FileService.FileScanAsync(scanned);
            await RefreshAsync();
        }
    }
}
