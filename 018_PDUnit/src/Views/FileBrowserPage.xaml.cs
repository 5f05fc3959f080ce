using PDUnit.DataModel;
using PDUnit.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// Lists the folders and stored measurements of the data folder. Its menu (FileBrowserPageMenu)
    /// forwards to the *_Clicked handlers; Delete, Cut, Share and ServerUpload first let the user
    /// tick the entries. Opened with a result (a recording, downloaded files) it saves it into the
    /// folder the user chooses, or, for a task, into the task's folder.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileBrowserPage : ContentPage
    {
        private readonly SelectionHelper<StorageEntry> _selection;
        private ActionFileResult _actionResult;
        private FileBrowserMode _mode = FileBrowserMode.Default;

        public FileBrowserPage()
        {
            InitializeComponent();
            ViewModel = new FileBrowserViewModel();
            ViewModel.CurrentFolderChanged += (s, e) => UpdateView();
            browserList.ItemsSource = ViewModel.Items;
            _selection = new SelectionHelper<StorageEntry>(ViewModel.Items, nameof(StorageEntry.IcChecked), nameof(StorageEntry.CanCheck), selectAll, selectionButton);
            Load();
        }

        public FileBrowserViewModel ViewModel { get; }

        public FileBrowserMode Mode
        {
            get => _mode;
            set
            {
                _mode = value ?? FileBrowserMode.Default;
                UpdateView();
            }
        }

        /// <summary>
        /// After saving the result, go back to the page that opened the browser.
        /// </summary>
        public bool NavigateBack { get; set; }

        public ActionFileResult ActionResult
        {
            get => _actionResult;
            set
            {
                _actionResult = value;
                UpdateView();
                if (value?.Task != null)
                    SaveToTask(value);
            }
        }

        private async void Load()
        {
            try
            {
                await ViewModel.SelectCurrentFolderAsync(ViewModel.CurrentFolder);
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private void UpdateView()
        {
            pathLabel.Text = ViewModel.CurrentFolder?.Path?.Replace(ViewModel.Root.Path, Translate.Get("RootFolder"));
            emptyLabel.IsVisible = ViewModel.Items.Count == 0;
            saveHere.IsVisible = _actionResult != null && _actionResult.Task == null && (_mode.CanSave || _actionResult.Extras != null);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MenuPage.SetView<FileBrowserPageMenu>(this);
        }

        protected override bool OnBackButtonPressed()
        {
            if (ViewModel.Items.Any(i => i.CanCheck))
            {
                _selection.Hide();
                return true;
            }
            if (!ViewModel.IsRoot)
            {
                UpAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }

        private async void UpAsync()
        {
            try
            {
                await ViewModel.UpAsync();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private async void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (!(e.SelectedItem is StorageEntry entry))
                    return;

                if (entry.CanCheck)
                    entry.IcChecked = !entry.IcChecked;
                else if (entry.IsFolder)
                    await ViewModel.SelectCurrentFolderAsync(entry);
                else if (_mode.CanOpen)
                    await Navigation.PushAsync(new TabbedPrpdPage(entry));
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
            finally
            {
                browserList.SelectedItem = null;
            }
        }

        private StorageEntry[] Checked => ViewModel.Items.Where(i => i.IcChecked).ToArray();

        /// <summary>
        /// Lets the user tick entries; the button runs action on the ticked ones (if any).
        /// </summary>
        private void Select(string key, Func<StorageEntry[], Task> action)
        {
            _selection.Show(Translate.Get(key), async () =>
            {
                try
                {
                    var items = Checked;
                    if (items.Length > 0)
                        await action(items);
                }
                catch (Exception ex)
                {
                    await this.OutErrorAsync(ex);
                }
            });
        }

        public async void Add_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushModalAsync(new NewItemPage(ViewModel, false));
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// Renames the folder shown (not the root).
        /// </summary>
        public async void Edit_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (ViewModel.IsRoot)
                    return;
                await Navigation.PushModalAsync(new NewItemPage(ViewModel, true));
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        public void Delete_Clicked(object sender, EventArgs e)
        {
            Select("Delete", async items =>
            {
                if (await this.AskUser(Translate.Get("AreYouSure")))
                    await ViewModel.DeleteAsync(items);
            });
        }

        public void Cut_Clicked(object sender, EventArgs e)
        {
            Select("Cut", items =>
            {
                ViewModel.Cut(items);
                return Task.CompletedTask;
            });
        }

        public async void Paste_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (ViewModel.Clipboard.Count > 0)
                    await ViewModel.PasteAsync();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// Shares each ticked entry as a zip archive (a measurement with its companion files).
        /// </summary>
        public void Share_Clicked(object sender, EventArgs e)
        {
            Select("Share", async items =>
            {
                foreach (var item in items)
                {
                    var archive = await item.CreateArchive(FileService.TempPath, null);
                    await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareFileRequest
                    {
                        Title = item.Name,
                        File = new Xamarin.Essentials.ShareFile(archive)
                    });
                }
            });
        }

        public void ServerUpload_Clicked(object sender, EventArgs e)
        {
            Select("ServerUpload", items => Navigation.PushAsync(new ServerBrowserPage(ViewModel.CurrentFolder, items.ToList())));
        }

        public async void ServerSettings_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new ServerAddressPage());
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        public async void ServerBrowser_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new ServerBrowserPage(ViewModel.CurrentFolder, new List<StorageEntry>(), false));
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// Saves the result into the folder shown: a recording with its files, or the files
        /// handed in (Extras).
        /// </summary>
        private async void SaveHere_Clicked(object sender, EventArgs e)
        {
            try
            {
                var result = _actionResult;
                if (result == null)
                    return;
                await SaveAsync(result, ViewModel.CurrentFolder.Path);
                _actionResult = null;
                await ViewModel.RefreshAsync();
                if (NavigateBack)
                    await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private static async Task<string> SaveAsync(ActionFileResult result, string folder)
        {
            string saved = null;
            if (result.File != null)
            {
                saved = await result.SaveToFolderAsync(folder, result.Device);
                if (saved == null)
                    throw new IOException(Translate.Get("SaveError"));
            }
            if (result.Extras != null)
            {
                var moved = new List<string>();
                foreach (var file in result.Extras.Where(File.Exists))
                {
                    var dest = Path.Combine(folder, Path.GetFileName(file));
                    File.Move(file, dest, true);
                    moved.Add(dest);
                }
                await FileService.FileScanAsync(moved);
            }
            return saved;
        }

        /// <summary>
        /// A task's measurement goes to the task's folder and is linked to the task.
        /// </summary>
        private async void SaveToTask(ActionFileResult result)
        {
            try
            {
                var folder = Path.Combine(FileService.Path, result.Task.GetPath());
                Directory.CreateDirectory(folder);
                var saved = await SaveAsync(result, folder);
                if (saved != null)
                {
                    result.Task.Reading = result.Amplitude;
                    result.Task.Files.Add(saved);
                    await MeasurementTaskManager.SaveAsync();
                }
                _actionResult = null;
                await ViewModel.SelectCurrentFolderAsync(new StorageEntry(null, folder, StorageEntryType.Folder));
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }
    }
}
