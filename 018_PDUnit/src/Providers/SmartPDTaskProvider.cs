/*
 * A task provider that fetches pending tasks as XML from a cloud file server and uploads the files
 * of selected tasks as archives. Both operations open a new CloudClient on
 * AppSettings.Default.FileServer at port 10010. Each sets ClientUser from the stored login before
 * its first request. Abort only sets IsAborted; the upload loop instead checks the Abort flag of
 * the CommCancellationToken passed to it. ResolveDiagnosticResults does nothing, and
 * PostUploadAction is None.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using JalvaRel.IO;
using netExtensionLib.Xml;
using PDUnit.Communication;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using PDUnit.Communication.IO;
using PDUnit.Communication.TORROZO;
using File = System.IO.File;
using PDUnit.DataModel;
using PDUnit.Views;
using Xamarin.Forms;

namespace PDUnit.Providers
{
    public class SmartPDTaskProvider : ITaskProvider
    {
        /// <summary>
        /// One 30-second limit shared by the pending-task query and by every archive push.
        /// </summary>
        public static TimeSpan Timeout { get; } = TimeSpan.FromSeconds(30);
        public void ResolveDiagnosticResults(IEnumerable<MeasurementTaskDiagnosticResult> results)
        {

        }
        public string FilePath { get; set; }

        public string Title => Translate.Get(nameof(Translate.NativeTaskProvider));
        public virtual bool UserConfirmationNeeded => true;
        public event TaskReceivedEventHandler TaskReceived;

        protected virtual void OnTaskReceived(TaskReceivedEventArgs e)
        {
            TaskReceived?.Invoke(this, e);
        }
        public bool IsAborted { get; private set; }
        public async Task Abort()
        {
            IsAborted = true;
            await Task.CompletedTask;
        }

        public KeyValueSettingsCollection DefaultSettings()
        {
            return new KeyValueSettingsCollection()
            {
                Items = {
                    new KeyValue(){ Key = "FMTD", Value = "1"},
                    new KeyValue(){ Key = "FMT", Value = "1"},
                    new KeyValue(){ Key = "AJ", Value = "1"}
                }
            };
        }

        public PostUploadAction PostUploadAction => PostUploadAction.None;

        /// <summary>
        /// A null or empty reply yields an empty MeasurementTaskList instead of a deserialization
        /// attempt.
        /// </summary>
        public async Task<MeasurementTaskList> QueryTasksAsync(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            using (var client = new CloudClient(new ClientInterface(AppSettings.Default.FileServer, 10010)))
            {
                client.ClientUser = new UserInfo()
                {
                    UserID = LoginStoreService.Service.GetUserName(),
                    Password = LoginStoreService.Service.GetPassword()
                };
                var xml = await client.GetPendingTaskXmlAsync(Timeout);
                if (!string.IsNullOrEmpty(xml))
                {
                    return xml.StringDeserializeAs<MeasurementTaskList>();
                }
                else
                {
                    return new MeasurementTaskList();
                }
            }
        }

        public async Task ShowSettings(Page owner, KeyValueSettingsCollection settings)
        {
            await owner.Navigation.PushAsync(new SmartPdProviderPage(settings, this));
        }

        /// <summary>
        /// Returns the tasks whose files were all processed, in the order of the selected list.
        /// </summary>
        public async Task<List<MeasurementTask>> UploadTasks(MeasurementTaskList tasks, KeyValueSettingsCollection settings, List<MeasurementTask> selected, CommCancellationToken control)
        {
            var result = new List<MeasurementTask>();
            using (var client = new CloudClient(new ClientInterface(AppSettings.Default.FileServer, 10010)))
            {
                client.ClientUser = new UserInfo()
                {
                    UserID = LoginStoreService.Service.GetUserName(),
                    Password = LoginStoreService.Service.GetPassword()
                };

                foreach (var task in selected)
                {
                    foreach (var path in task.Files)
                    {
                        // Checked before each file, so an abort returns only the tasks finished so
                        // far; the task being worked on is left out.
                        if (control.Abort)
                        {
                            return result;
                        }
                        // A path that no longer exists is skipped without error, and its task is
                        // still counted as uploaded.
                        if (File.Exists(path))
                        {
                            // The file entry gets a parent folder entry built from its own
                            // directory before CreateArchive writes the archive under
                            // FileService.TempPath.
                            var entry = new StorageEntry(new StorageEntry(null, Path.GetDirectoryName(path), StorageEntryType.Folder), path, StorageEntryType.File);
                            var archive = await entry.CreateArchive(FileService.TempPath, null);
                            await client.PushAsync(archive, FileList.Auto(archive), Timeout);
                            // Removes the temporary archive once the push has completed.
                            if (File.Exists(archive))
                            {
                                File.Delete(archive);
                            }
                        }
                    }
                    // Added only after the loop over all of this task's files has finished.
                    result.Add(task);
                }
            }
            return result;
        }
    }
}
