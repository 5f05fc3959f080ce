/*
 * Drives a measurement workflow for one page. A sensor and parameter are selected, the pending
 * dataset is awaited until complete, and it is saved as a request file through ApiController's
 * file service. Saved files may then be uploaded, and the workflow moves on to the next queued
 * parameter or back to the schematic. Calls share state through CurrentSelection, PendingDataset,
 * TaskStatus and CurrentContext. GetContext installs SensorSelected as the callback of each new
 * context, so a selection made on a pushed page flows back here. VPendingDataset gathers values
 * keyed by parameter until it is marked completed.
 */
using JalvaRel.Vibration.Data;
using JalvaRel.Vibration.Data.Api;
using JalvaRel.Vibration.Client.Resx;
using JalvaRel.Vibration.Client.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Diagnostics;
using System.Collections;

namespace JalvaRel.Vibration.Client
{
    public class ViMeasurementInterface
    {
        /// <summary>
        /// Stays Undefined until SensorSelected sets it from the selected parameter's tag key
        /// during a scan.
        /// </summary>
        public VDirection DirectionRequest { get; private set; } = VDirection.Undefined;
        /// <summary>
        /// capableOf is copied into a new set, so duplicates collapse and later changes to the
        /// caller's sequence have no effect.
        /// </summary>
        public ViMeasurementInterface(Page page, IEnumerable<string> capableOf)
        {
            Page = page;
            CapableOf = new HashSet<string>();
            foreach (var cap in capableOf)
                CapableOf.Add(cap);

            page.Disappearing += Page_Disappearing;
            page.Appearing += Page_Appearing;
        }

        public Action SchematicReadyToShowCallback { get; set; }
        public Action<bool> BusyCallback { get; set; }
        public Func<SensorSelectedEventArgs, Task> SensorSelectedCallback { get; set; }

        /// <summary>
        /// CanDetetUp is true only while this page is shown, and SaveDataset offers an upload only
        /// when it is true.
        /// </summary>
        private void Page_Appearing(object sender, EventArgs e)
        {
            ApiController.Current.CanDetetUp = true;
        }

        private void Page_Disappearing(object sender, EventArgs e)
        {
            ApiController.Current.CanDetetUp = false;
        }

        /// <summary>
        /// Waits up to 10 seconds for the pending dataset, and does nothing on timeout or without a
        /// selection. PendingDataset is cleared only when the user agrees to save. Errors are
        /// caught here and shown on the page.
        /// </summary>
        public async void MeasurementCompleted()
        {
            try
            {
                if (await PendingDataset.WaitCompleted(TimeSpan.FromSeconds(10)) && CurrentSelection != null)
                {
                    if (await Page.OutQuestion(Translate.Get("SaveParameterQuestion")))
                    {
                        await SaveDataset(PendingDataset, CurrentSelection.Node, CurrentSelection.Sensor);
                        PendingDataset = null;
                    }
                }
            }
            catch (Exception exc)
            {
                await OutError(exc);
            }
        }

        public async Task SaveDataset(VPendingDataset dataset, VNodeJson node, VSensorJson sensor)
        {
            if (dataset == null || node == null || sensor == null)
                return;

            // With a schematic selected, the status is rebuilt only when none exists or the folder
            // changed, so progress builds up across parameters in one folder. The parameter is
            // then marked done together with the dataset's highest thresholded value and its
            // threshold.
            if (CurrentSelection?.Schematic != null)
            {
                if (TaskStatus == null || TaskStatus.FolderId != CurrentSelection.Schematic.FolderId)
                {
                    TaskStatus = CurrentSelection.Schematic.GetSensorStatus(CurrentSelection.Node, ApiController.Current.IsViewer, CapableOf);
                }

                TaskStatus.Set(CurrentSelection.SelectedParameter, CurrentSelection.Sensor.Id, true, sensor, dataset.MaxVisibleValue(sensor, out var threshold), threshold);
            }

            // CreateRequest reports the tags it produced in TagCount. With zero tags nothing is
            // saved, uploaded or advanced.
            var request = ApiController.CreateRequest(node, dataset, TaskStatus, sensor, out var TagCount);

            if (TagCount > 0)
            {
                // The request file is stored before any upload is offered. An upload that throws
                // never reaches the delete, so the file stays for a later attempt.
                await ApiController.Current.FileService.SaveRequestAsync(request, node.Id);

                if (ApiController.Current.IsUpDetected && ApiController.Current.CanDetetUp)
                {
                    if (await Page.OutQuestion(Translate.Get("UploadDatasetsQuestion")))
                    {
                        await UploadAllDatasets();
                    }
                }

                if (CurrentSelection != null && TaskStatus != null)
                {
                    // Queued parameters are taken in order: with Next = [A, B], A is selected and
                    // [B] remains. Once the queue is empty, the schematic is shown again with a
                    // fresh context unless every task is complete.
                    if (CurrentSelection.Next.Count > 0)
                    {
                        var next = CurrentSelection.Next[0];
                        CurrentSelection.Next.RemoveAt(0);
                        CurrentSelection.SelectedParameter = next;
                        SensorSelected(CurrentSelection);
                    }
                    else if (!TaskStatus.IsAllCompleted)
                        await ApiController.Current.ShowSchematic(GetContext(), TaskStatus.FolderId, SchematicReadyToShowCallback);
                    else
                    {
                        // All tasks are complete, so the next save starts from a freshly built
                        // status.
                        TaskStatus = null;
                        CurrentSelection = null;
                    }
                }
            }
        }

        /// <summary>
        /// Each saved file is loaded, uploaded and deleted, and a file that loads as null is
        /// deleted without an upload. The first exception ends the loop and skips the Calculate
        /// calls. The busy flag is reset in finally either way.
        /// </summary>
        public async Task UploadAllDatasets()
        {
            try
            {
                BusyCallback?.Invoke(true);
                var saved = await ApiController.Current.FileService.GetRequestFilesAsync();
                if (saved.Length > 0)
                {
                    var count = 0;
                    // Gathers distinct folder ids from every uploaded dataset, so Calculate runs
                    // once per folder after all uploads.
                    var folders = new HashSet<long>();
                    foreach (var s in saved)
                    {
                        var request = await ApiController.Current.FileService.LoadRequestAsync(s);
                        if (request != null)
                        {
                            foreach (var dataset in request.Datasets)
                            {
                                if (!folders.Contains(dataset.Folder))
                                    folders.Add(dataset.Folder);
                            }
                            await ApiController.Current.Client.UploadDatasets(request);
                            count++;
                        }
                        await ApiController.Current.FileService.DeleteAsync(s);
                    }

                    // count is the number of request files uploaded, not the number of datasets.
                    if (count > 0)
                    {
                        await Page.OutInfo($"{Resources.DatasetsSaved}: {count}!");
                    }
                    foreach (var folder in folders)
                        await ApiController.Current.Client.Calculate(folder);
                }
            }
            catch (Exception exc)
            {
                await Page.OutErrorAsync(exc);
            }
            finally
            {
                BusyCallback?.Invoke(false);
            }
        }

        public ApiControllerContext CurrentContext { get; private set; }

        /// <summary>
        /// Every call replaces CurrentContext with a new context that carries the current
        /// TaskStatus and routes selections to SensorSelected.
        /// </summary>
        ApiControllerContext GetContext()
        {
            CurrentContext = new ApiControllerContext(Page, CapableOf)
            {
                SensorSelectedCallback = SensorSelected,
                TaskStatus = TaskStatus
            };
            return CurrentContext;
        }

        public VTaskSensorStatus TaskStatus { get; set; }
        public VPendingDataset PendingDataset { get; set; }
        public SensorSelectedEventArgs CurrentSelection { get; private set; }

        /// <summary>
        /// Pops back to this page and records the selection. The remaining steps run only after
        /// GetContext has created a context. With a scan id, it just prepares: it drops the pending
        /// dataset, sets DirectionRequest and announces the parameter. Without one, it saves a
        /// pending dataset that completes within 10 seconds.
        /// </summary>
        public async void SensorSelected(SensorSelectedEventArgs e)
        {
            try
            {
                await Page.PopToPage(Page);
                CurrentSelection = e;
                if (CurrentContext != null)
                {
                    if(SensorSelectedCallback!=null)
                    {
                        await SensorSelectedCallback(e);
                    }

                    if (CurrentContext.ScanId != null)
                    {
                        // Prepare for measurement
                        PendingDataset = null;
                        DirectionRequest = VConsts.TagKeys.Direction.GetDirectionFromTagKey(e.SelectedParameter);
                        // Takes the first tag, across every datasource of the nodes returned by
                        // All(), whose key equals the selected parameter.
                        var nextTag = e.Node.All().SelectMany(n => n.Datasources).SelectMany(s => s.Tags)
                            .FirstOrDefault(t => t.Key == e.SelectedParameter);

                        // Without a matching tag no message appears, but the preparation above
                        // still stands.
                        if (nextTag != null)
                            await Page.OutInfo(Resources.PrepareForMeasurement + ": " + nextTag.GetSetting("name"));
                        return;
                    }
                    else
                    {
                        if (PendingDataset != null)
                        {
                            if (await PendingDataset.WaitCompleted(TimeSpan.FromSeconds(10)))
                            {
                                await SaveDataset(PendingDataset, e.Node, e.Sensor);
                                PendingDataset = null;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                await Page.OutErrorAsync(exc);
            }
        }

        public HashSet<string> CapableOf { get; }
        public Page Page { get; }

        async Task OutError(Exception exc)
        {
            await Page.OutErrorAsync(exc);
        }

        public async Task Settings()
        {
            try
            {
                await Page.Navigation.PushAsync(new LoginPage());
            }
            catch (Exception exc)
            {
                await OutError(exc);
            }
        }

        public async Task Save()
        {
            try
            {
                await Page.Navigation.PushAsync(new DataStructurePage(GetContext()));
            }
            catch (Exception exc)
            {
                await OutError(exc);
            }
        }

        public async Task Sync()
        {
            try
            {
                BusyCallback?.Invoke(true);
                // An empty user goes to the login page instead of syncing. A successful sync
                // clears the dataset, selection and status, so none of them outlives it.
                if (ApiController.Current.UserOrDefault().IsEmpty)
                {
                    await Page.Navigation.PushAsync(new LoginPage());
                }
                else
                {
                    await ApiController.Current.SyncAll(null);
                    PendingDataset = null;
                    CurrentSelection = null;
                    TaskStatus = null;
                    await Page.DisplayAlert(Translate.Get("Info"), Translate.Get("ViBaseSyncOk"), Translate.Get("Ok"));
                }
            }
            catch (Exception exc)
            {
                await OutError(exc);
            }
            finally
            {
                BusyCallback?.Invoke(false);
            }
        }

        public async Task Scan()
        {
            try
            {
                // Each scan starts with a new context built from the current status.
                await ApiController.Current.Scan(GetContext(), SchematicReadyToShowCallback);
            }
            catch (Exception exc)
            {
                await OutError(exc);
            }
        }
    }

    public class VPendingDataset
    {
        /// <summary>
        /// Polls IsCompleted every 50 ms until span runs out. The final check catches a completion
        /// during the last delay; for example, 10 seconds allows about 200 polls.
        /// </summary>
        public async Task<bool> WaitCompleted(TimeSpan span)
        {
            if (IsCompleted)
                return true;

            Stopwatch watch = new Stopwatch();
            watch.Start();
            while (watch.Elapsed < span)
            {
                if (IsCompleted)
                    return true;
                await Task.Delay(50);
            }
            return IsCompleted;
        }

        /// <summary>
        /// Returns the highest numeric value among keys that have a threshold on the sensor, or
        /// null when none match. The threshold comes from the key that holds the highest value.
        /// </summary>
        public double? MaxVisibleValue(VSensorJson sensor, out double? threshold)
        {
            threshold = null;
            double? max = null;
            foreach (var v in Values)
            {
                // Only values whose key matches a sensor parameter with a threshold take part, and
                // non-numeric values are skipped. With values {a: 3, b: 7, c: 9} and thresholds 5
                // on a and 6 on b, the result is 7 with threshold 6.
                var sp = sensor.Parameters.FirstOrDefault(p => p.Key == v.Key && p.Th != null);
                if (sp != null)
                {
                    var value = v.Value.GetDouble();
                    if (!value.HasValue) continue;
                    // A strict comparison means a tie keeps the threshold of the key enumerated
                    // first.
                    if (max == null || value.Value > max.Value)
                    {
                        max = value;
                        threshold = sp.Th.Value;
                    }
                }
            }
            return max;
        }

        /// <summary>
        /// A repeated key replaces the earlier value, so the last value wins.
        /// </summary>
        public void Add(string key, VValueJson value)
        {
            if (!Values.ContainsKey(key))
                Values.Add(key, value);
            else
                Values[key] = value;
        }

        public bool IsCompleted { get; set; } = false;
        /// <summary>
        /// Set to local time when the dataset is created.
        /// </summary>
        public DateTime Time { get; set; } = DateTime.Now;

        public Dictionary<string, VValueJson> Values { get; } = new Dictionary<string, VValueJson>();
    }
}
