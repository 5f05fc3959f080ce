using netExtensionLib.Xml;
using PDUnit.DataModel;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PDUnit.ViewModels
{
    /// <summary>
    /// The attachments (photos, ...) of one stored measurement, or of the folder the file browser
    /// shows.
    /// </summary>
    public class FileBrowserDetailsViewModel
    {
        private readonly FileBrowserViewModel _browser;
        private readonly StorageEntry _entry;

        public FileBrowserDetailsViewModel(FileBrowserViewModel browser)
        {
            _browser = browser;
            _browser.CurrentFolderChanged += (s, e) => CurrentFolderChanged?.Invoke(this, e);
        }

        public FileBrowserDetailsViewModel(StorageEntry entry)
        {
            _entry = entry;
        }

        public event EventHandler CurrentFolderChanged;

        public StorageEntry Entry => _entry ?? _browser?.CurrentFolder;

        public async Task<StorageEntryBindingCollection> LoadBindings()
        {
            var path = Entry?.BindingsFile;
            return await Task.Run(() =>
            {
                if (path == null || !File.Exists(path))
                    return new StorageEntryBindingCollection();
                return path.FileDeserializeAs<StorageEntryBindingCollection>() ?? new StorageEntryBindingCollection();
            });
        }

        public async Task SaveBindings(StorageEntryBindingCollection bindings)
        {
            var path = Entry.BindingsFile;
            await Task.Run(() => bindings.FileSerializeAs(path));
            await FileService.FileScanAsync(new[] { path });
        }
    }
}
