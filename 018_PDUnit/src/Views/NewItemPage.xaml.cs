/*
 * Shows a modal page that either creates a folder inside the model's current folder or renames
 * that current folder. The constructor prepares the bound entry and title. Save_Clicked then
 * cleans the name, applies the change on disk, reselects the current folder to refresh the model
 * and closes the modal.
 */
using PDUnit.DataModel;
using PDUnit.ViewModels;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewItemPage : ContentPage
    {
        private readonly bool _edit;

        public StorageEntry Item { get; set; }

        internal FileBrowserViewModel Model { get; }

        public NewItemPage(FileBrowserViewModel model, bool edit)
        {
            InitializeComponent();
            _edit = edit;
            Model = model;
            if (!edit)
            {
                Title = Translate.Get("NewFolder");
                Item = new StorageEntry(model.CurrentFolder, null, StorageEntryType.Folder)
                {
                    Name = Translate.Get("NewFolder")
                };

                if (model.CurrentFolder != null)
                {
                    // Tries suffixes 1 to 1024 and takes the first one with no existing directory.
                    // For example, if suffix 1 exists and 2 does not, the name ends in 2. If all
                    // 1024 exist, the unsuffixed name stays.
                    for (int i = 0; i < 1024; i++)
                    {
                        var caption = String.Format("{0} {1}", Item.Name, i + 1);
                        if (Directory.Exists(Path.Combine(model.CurrentFolder.Path, caption)))
                            continue;
                        else
                        {
                            Item.Name = caption;
                            break;
                        }
                    }
                }
            }
            else
            {
                Title = model.CurrentFolder.Name;
                // This is the same object, so bound edits change the folder's name directly, and
                // Save_Clicked reads the new name from Model.CurrentFolder.
                Item = model.CurrentFolder;
            }
            BindingContext = this;
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                // An empty name keeps the page open without saving.
                if (String.IsNullOrEmpty(Item.Name))
                    return;

                var invalidSymbols = FilePathTools.MakeValidFileName(Item.Name);
                if (Item.Name != invalidSymbols)
                    Item.Name = invalidSymbols;

                if (_edit)
                {
                    string oldPath = Model.CurrentFolder.Path;
                    var fileinfo = new DirectoryInfo(oldPath);
                    string newPath = Path.Combine(fileinfo.Parent.FullName, Model.CurrentFolder.Name);                
                    // Trailing separators are trimmed so that an unchanged name compares equal and
                    // the page just closes.
                    if (String.Equals(newPath, fileinfo.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.Ordinal))
                    {
                        await Navigation.PopModalAsync();
                        return;
                    }
                    // Old paths are listed before the move, since they no longer exist afterwards;
                    // the scan covers both old and new paths.
                    var oldFiles = await Task.Run(() => Directory.GetFiles(oldPath, "*.*", SearchOption.AllDirectories));
                    Directory.Move(oldPath, newPath);

                    await FileService.FileScanAsync((await Task.Run(() => Directory.GetFiles(newPath, "*.*", SearchOption.AllDirectories))).Concat(oldFiles));

                    Model.CurrentFolder.Path = newPath;
                    await Model.SelectCurrentFolderAsync(Model.CurrentFolder);
                }
                else
                {
                    FileService.Create(Item);
                    Model.Items.Add(Item);
                    await Model.SelectCurrentFolderAsync(Model.CurrentFolder);
                }
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                // Any failure is reported and the page stays open.
                this.OutError(ex);
            }
        }
    }
}
