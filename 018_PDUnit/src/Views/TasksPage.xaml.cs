using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PDUnit.Communication.TORROZO;
using PDUnit.DataModel;
using PDUnit.Providers;
using PDUnit.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PDUnit.Views
{
    /// <summary>
    /// The measurement task list: gets tasks from the selected task provider, uploads finished
    /// points back to it, deletes tasks or their datasets and restores the last backup. Its menu
    /// (TasksPageMenu) forwards to the *_Clicked handlers.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TasksPage : ContentPage
    {
        /// <summary>
        /// A task file handed in from outside (TaskBroadcastReceiver); taken by the next page shown.
        /// </summary>
        public static string FilePath { get; set; }

        /// <summary>
        /// Task XML handed in with the start intent (SplashScreen); taken by the next page shown.
        /// </summary>
        public static byte[] PendingXml { get; set; }

        private const string PENDINGFILE = "pendingtask.xml";

        private readonly SelectionHelper<MeasurementTask> _selection;
        private readonly CommentPopup _details;
        private readonly System.Collections.ObjectModel.ObservableCollection<MeasurementTask> _items = new System.Collections.ObjectModel.ObservableCollection<MeasurementTask>();
        private CommCancellationToken _control;
        private ITaskProvider _running;

        public TasksPage()
        {
            InitializeComponent();
            taskList.ItemsSource = _items;
            _selection = new SelectionHelper<MeasurementTask>(_items, "IcChecked", "CanCheck", selectAll, selectionButton);
            // a long press on a task shows its details (the diagnosis results returned for it)
            _details = new CommentPopup(this, p => new TaskDetailsView(p));
            MeasurementTask.LongPressHandler = t => _details.BindAndShow(MeasurementTask.DetailsText(t.GetAllDiagnosticResults()));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            MenuPage.SetView<TasksPageMenu>(this);
            try
            {
                // loaded once: the list in memory keeps what the measurements set (Reading is not stored)
                if (MeasurementTaskManager.Tasks == null)
                    await MeasurementTaskManager.LoadTasks();
                Refresh();
                await TakePending();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private void Refresh()
        {
            _items.Clear();
            foreach (var p in MeasurementTaskManager.Tasks?.AllPoints ?? Enumerable.Empty<MeasurementTask>())
            {
                _items.Add(p);
            }
            emptyLabel.IsVisible = _items.Count == 0;
        }

        /// <summary>
        /// A task handed in from outside goes to the selected provider as its file, and the task
        /// list is fetched at once.
        /// </summary>
        public async Task TakePending()
        {
            if (PendingXml != null)
            {
                var path = Path.Combine(FileService.TaskPath, PENDINGFILE);
                File.WriteAllBytes(path, PendingXml);
                PendingXml = null;
                FilePath = path;
            }
            if (!string.IsNullOrEmpty(FilePath))
            {
                var provider = await TaskProviderManager.GetProvider();
                if (provider != null)
                {
                    provider.FilePath = FilePath;
                    FilePath = null;
                    await GetTaskList(provider, false);
                }
            }
        }

        private void SetBusy(bool busy)
        {
            busyIndicator.IsRunning = busy;
            cancel.IsVisible = busy;
        }

        private async Task<KeyValueSettingsCollection> GetSettings(ITaskProvider provider)
        {
            return (await TaskProviderManager.GetProviderSettings(provider)).Settings;
        }

        /// <summary>
        /// Asks the provider for tasks and merges them into the stored list.
        /// </summary>
        public async Task GetTaskList(ITaskProvider provider, bool confirm = true)
        {
            if (confirm && provider.UserConfirmationNeeded
                && !await DisplayAlert(provider.Title, Translate.Get("GetTaskList"), Translate.Get("Ok"), Translate.Get("Cancel")))
            {
                return;
            }
            try
            {
                SetBusy(true);
                _running = provider;
                _control = new CommCancellationToken();
                var received = await provider.QueryTasksAsync(await GetSettings(provider), _control);
                if (received == null)
                {
                    return;
                }
                var tasks = MeasurementTaskManager.Tasks ?? new MeasurementTaskList();
                tasks.Merge(received);
                tasks.SetOwners();
                await MeasurementTaskManager.SetTasksAsync(tasks);
                Refresh();
            }
            finally
            {
                _running = null;
                SetBusy(false);
            }
        }

        /// <summary>
        /// Uploads the finished points (all when selected is empty) and returns those the provider
        /// took.
        /// </summary>
        public async Task<List<MeasurementTask>> Upload(List<MeasurementTask> selected)
        {
            var tasks = MeasurementTaskManager.Tasks;
            if (tasks == null)
            {
                return new List<MeasurementTask>();
            }
            var provider = await TaskProviderManager.GetProvider();
            try
            {
                SetBusy(true);
                _running = provider;
                _control = new CommCancellationToken();
                var uploaded = await provider.UploadTasks(tasks, await GetSettings(provider), selected, _control);
                provider.ResolveDiagnosticResults(tasks.AllPoints.SelectMany(p => p.DiagnosticResults));
                await MeasurementTaskManager.SaveCurrent();
                Refresh();
                await DisplayAlert(provider.Title, $"{Translate.Get("Done")}: {uploaded?.Count ?? 0}", Translate.Get("Ok"));
                if (provider.PostUploadAction == PostUploadAction.Exit)
                {
                    DependencyService.Get<ICloseApplication>()?.Close();
                }
                return uploaded;
            }
            finally
            {
                _running = null;
                SetBusy(false);
            }
        }

        /// <summary>Removes the given tasks from the list.</summary>
        public async Task DeleteTasks(IEnumerable<MeasurementTask> items)
        {
            var tasks = MeasurementTaskManager.Tasks;
            if (tasks == null)
            {
                return;
            }
            foreach (var t in items.ToArray())
            {
                if (t.Owner == null)
                    tasks.Tasks.Remove(t);
                else
                    t.Remove();
            }
            tasks.CleanupEmpty();
            await MeasurementTaskManager.SetTasksAsync(tasks);
            Refresh();
        }

        /// <summary>Deletes the datasets linked to every point; the tasks stay.</summary>
        public async Task DeleteLinked()
        {
            foreach (var p in MeasurementTaskManager.Tasks?.AllPoints.ToArray() ?? new MeasurementTask[0])
            {
                await p.DeleteFilesAsync(false);
            }
            await MeasurementTaskManager.SaveCurrent();
            Refresh();
        }

        /// <summary>Loads the last backup of the task list; false when there is none.</summary>
        public async Task<bool> RestoreBackup()
        {
            var backup = await MeasurementTaskManager.FindBackup();
            if (backup == null)
            {
                return false;
            }
            var tasks = await MeasurementTaskList.LoadAsync(backup.Path);
            if (tasks == null)
            {
                return false;
            }
            tasks.SetOwners();
            await MeasurementTaskManager.SetTasksAsync(tasks, false);
            Refresh();
            return true;
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (_control != null)
                    _control.Abort = true;
                if (_running != null)
                    await _running.Abort();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        private void OnSelection(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem is MeasurementTask task && task.CanCheck)
            {
                task.IcChecked = !task.IcChecked;
            }
            // a point is measured from the device list, which hands it on to the device's context
            else if (e.SelectedItem is MeasurementTask point)
                Navigation.PushAsync(new DeviceManagerPage { Task = point });
            taskList.SelectedItem = null;
        }

        internal async void GetTaskList_Clicked(object sender, EventArgs e)
        {
            try
            {
                var provider = await TaskProviderManager.GetProvider();
                if (provider == null)
                {
                    throw new Exception(Translate.Get("TaskProviderConnectionError"));
                }
                await GetTaskList(provider);
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        internal async void TaskProvider_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new TaskProviderPage());
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        internal async void ProviderSettings_Clicked(object sender, EventArgs e)
        {
            try
            {
                var provider = await TaskProviderManager.GetProvider();
                await provider.ShowSettings(this, await GetSettings(provider));
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        internal async void UploadFinished_Clicked(object sender, EventArgs e)
        {
            try
            {
                // every finished measurement point; providers take an empty list as "all", the
                // cloud provider sends only what it is given
                var done = MeasurementTaskManager.Tasks?.AllPoints.Where(p => p.IsDone && p.Type == TaskType.Default).ToList();
                if (done?.Count > 0)
                    await Upload(done);
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        /// <summary>Points can be ticked; the selection button uploads the ticked ones.</summary>
        internal async void UploadFinishedOne_Clicked(object sender, EventArgs e)
        {
            try
            {
                _selection.Show(Translate.Get("UploadSingleTestPoint"), async () =>
                {
                    try
                    {
                        var selected = _items.Where(i => i.IcChecked).ToList();
                        if (selected.Count > 0)
                            await Upload(selected);
                    }
                    catch (Exception ex)
                    {
                        await this.OutErrorAsync(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        internal async void DeleteSelectedMenu_Clicked(object sender, EventArgs e)
        {
            try
            {
                _selection.Show(Translate.Get("DeleteSelected"), async () =>
                {
                    try
                    {
                        var selected = _items.Where(i => i.IcChecked).ToList();
                        if (selected.Count > 0)
                            await DeleteTasks(selected);
                    }
                    catch (Exception ex)
                    {
                        await this.OutErrorAsync(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        /// <summary>Deletes the whole list; the list is backed up first, so RestoreTasks brings it back.</summary>
        internal async void Delete_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await DisplayAlert(Translate.Get("DeleteAll"), Translate.Get("DeleteAll"), Translate.Get("Ok"), Translate.Get("Cancel")))
                {
                    await MeasurementTaskManager.SetTasksAsync(null);
                    Refresh();
                }
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        internal async void DeleteLinked_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (await DisplayAlert(Translate.Get("DeleteLinkedDatasets"), Translate.Get("DeleteLinkedDatasets"), Translate.Get("Ok"), Translate.Get("Cancel")))
                {
                    await DeleteLinked();
                }
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }

        internal async void RestoreBaclup_Clicked(object state, EventArgs e)
        {
            try
            {
                await RestoreBackup();
            }
            catch (Exception ex)
            {
                await this.OutErrorAsync(ex);
            }
        }
    }
}
