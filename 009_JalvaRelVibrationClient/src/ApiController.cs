/*
 * Acts as a central controller, shared through the static Current instance. At startup it loads
 * the saved settings and user, pushes that user's credentials and server into the API client, and
 * can poll whether the server is reachable every ten seconds. The sync methods download the node
 * tree and per-node schematics into local files. Scan and ShowSchematic read that local tree to
 * open a schematic page for a folder id, and CreateRequest builds an upload request from collected
 * values, filtered by task status at a sensor position.
 */
using JalvaRel.Vibration.Client.ViewModels;
using JalvaRel.Vibration.Data.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Vibration.Client.Views;
using Xamarin.Forms;

namespace JalvaRel.Vibration.Client
{
    public class ApiController : BaseViewModel
    {
        private UserInfo _user;
        /// <summary>
        /// The interval is 10000 ms; TimerHandler stops and restarts the timer itself.
        /// </summary>
        public System.Timers.Timer UpTimer { get; } = new System.Timers.Timer(10000) { };
        public bool IsUpDetected { get; private set; } = false;
        /// <summary>
        /// Polling does nothing until this is set to true, so IsUpDetected stays false until then.
        /// </summary>
        public bool CanDetetUp { get; set; } = false;
        public FileService FileService { get; } = new FileService();
        public VApiClient Client { get; } = new VApiClient();
        /// <summary>
        /// Settings are read synchronously, and assigning User also copies its credentials and
        /// server into Client. ForceLocal is the inverse of the UseRemoteServer setting. The direct
        /// TimerHandler call runs the first check at once, and its finally block starts the timer.
        /// </summary>
        public ApiController()
        {
            Settings = FileService.LoadSettings();
            User = Settings.User;
            Client.ForceLocal = !Settings.UseRemoteServer;
            UpTimer.Elapsed += (s, e) => TimerHandler();
            TimerHandler();
        }
        /// <summary>
        /// The timer is stopped for the whole check, so a slow IsUp call cannot overlap the next
        /// tick. The next check comes 10 s after this one finishes. Any exception leaves
        /// IsUpDetected at its previous value, and finally always restarts the timer.
        /// </summary>
        async private void TimerHandler()
        {
            try
            {
                UpTimer.Stop();
                if (CanDetetUp)
                {
                    Task<bool> up = Client?.IsUp();
                    IsUpDetected = await up;
                }
            }
            catch { }
            finally
            {
                UpTimer.Start();
            }
        }
        /// <summary>
        /// Returns null when the scan gives an empty result or the text does not parse as JsonQR.
        /// Otherwise the QR's Id is used as the folder id to open.
        /// </summary>
        public async Task<ApiControllerContext> Scan(ApiControllerContext context, Action beforeShowSchematic)
        {
            var scan = QRScanner.GetScanner();
            string scanResult = await scan?.Scan();
            if (string.IsNullOrEmpty(scanResult))
                return null;
            JsonQR result = JsonQR.Parse(scanResult);
            if (result == null)
                return null;
            long folderId = result.Id;
            return await ShowSchematic(context, folderId, beforeShowSchematic);
        }
        /// <summary>
        /// Works only from the node tree saved by a sync. It returns null when no tree is stored or
        /// the folder id is not in it. ScanId is set before the lookup, so it changes even when the
        /// lookup fails. beforeShowSchematic runs only once a node is found, just before
        /// navigation.
        /// </summary>
        public async Task<ApiControllerContext> ShowSchematic(ApiControllerContext context, long folderId, Action beforeShowSchematic)
        {
            VNodeResponseJson nodes = await FileService.LoadNodesAsync();
            if (nodes == null)
                return null;
            context.ScanId = folderId;
            VNodeJson parent;
            VNodeJson node = nodes.Find(folderId, out parent);
            if (node == null)
                return null;
            beforeShowSchematic?.Invoke();
            // Only one level of ancestry is passed: the parent is wrapped with a null parent of
            // its own.
            await context.Caller.Navigation.PushAsync(new SchematicPage(new DataStructureNode(parent == null ? null : new DataStructureNode(null, parent), node), context));
            return context;
        }
        public static IEnumerable<string> CanStickTo(string key)
        {
            yield return "V_T_ENV";
        }
        /// <summary>
        /// Values whose key is not a tag of the node are skipped, and the rest are grouped into one
        /// dataset per datasource. With a sensor, a value is kept if its own task is completed at
        /// that position, or if any tag from TagCanBeWith is completed there. For example, tag A is
        /// not completed, its list is [B] and B is completed, so A is kept. Without a sensor every
        /// found value is kept with PositionId -1. tagCount counts the values added.
        /// </summary>
        public static VUploadRequestJson CreateRequest(VNodeJson node, VPendingDataset data, VTaskSensorStatus status, VSensorJson sensor, out int tagCount)
        {
            tagCount = 0;
            int? sensorPositionId = sensor?.Id;
            VUploadRequestJson request = new VUploadRequestJson();
            Dictionary<long, VValueList> byDatasources = new Dictionary<long, VValueList>();
            foreach (var pair in data.Values)
            {
                VTagJson tag;
                VDatasourceJson datasource;
                if (!node.FindTag(pair.Key, out tag, out datasource))
                    continue;
                VValueList ds;
                if (!byDatasources.TryGetValue(datasource.Id, out ds))
                {
                    // The dataset is created on the first value for a datasource, stamped with
                    // data.Time and node.Id, then reused for later values.
                    ds = request.AddDataset(data.Time, datasource.Id, node.Id);
                    byDatasources.Add(datasource.Id, ds);
                }
                var list = node.TagCanBeWith(tag.Key);
                if (sensorPositionId != null)
                {
                    if (list.Count == 0 && !status.IsTaskCompleted(pair.Key, sensorPositionId.Value))
                        continue;
                    if (list.Count > 0 && !status.IsTaskCompleted(pair.Key, sensorPositionId.Value)) 
                    {
                        if (sensor != null)
                        {
                            if (!list.Any(i => status.IsTaskCompleted(i, sensorPositionId.Value)))
                                continue;
                        }
                    }
                }
                VValueJson value = pair.Value;
                value.TagId = tag.Id;
                if (sensorPositionId != null)
                    value.PositionId = sensorPositionId.Value;
                else
                    value.PositionId = -1;
                ds.Values.Add(value);
                tagCount++;
            }
            return request;
        }
        public UserPreferences Settings { get; }
        public UserInfo UserOrDefault()
        {
            return User == null ? new UserInfo() : User;
        }
        /// <summary>
        /// Assigning null clears the client's user, password and address. PropertyChanged is raised
        /// after the client is updated.
        /// </summary>
        public UserInfo User
        {
            get => _user;
            set
            {
                _user = value;
                Client.User = _user?.UserID;
                Client.Password = _user?.Password;
                Client.Address = User?.Server;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Roles match exact lowercase strings, so with no user all three checks are false.
        /// </summary>
        public bool IsAdmin { get => User?.Role == "admin"; }
        public bool IsUser { get => User?.Role == "user"; }
        public bool IsViewer { get => User?.Role == "viewer"; }
        public bool CanSeeAllSensors { get => IsAdmin || IsUser; }
        /// <summary>
        /// Fetches the tree and overwrites the saved nodes file; schematics and pending requests
        /// are left untouched.
        /// </summary>
        public async Task StrustureSync()
        {
            var data = await Client.RequestTreeNodes(null, true, true, false, "api-data-source");
            await FileService.SaveNodesAsync(data);
        }
        /// <summary>
        /// Deletes every saved upload request, refetches the tree, then clears and redownloads the
        /// schematic of each node that has datasources. Progress goes 0, then the fraction done:
        /// with 4 nodes it is 0.25, 0.5, 0.75, 1. With no such nodes the loop does not run, so it
        /// never divides by zero.
        /// </summary>
        public async Task SyncAll(Action<double> progressCallback = null)
        {
            string[] requestFiles = await FileService.GetRequestFilesAsync();
            foreach (string path in requestFiles)
            {
                await FileService.DeleteAsync(path);
            }

            progressCallback?.Invoke(0);
            var data = await Client.RequestTreeNodes(null, true, true, true, "api-data-source");
            await FileService.SaveNodesAsync(data);
            var nodes = data.AllNodes().Where(n => n.Datasources.Count > 0).ToList();
            double progress = 0;
            await FileService.ClearSchematicAsync();
            foreach (var node in nodes)
            {
                await SyncSchematic(node.Id);
                progressCallback?.Invoke(++progress / nodes.Count);
            }
        }
        public async Task SyncSchematic(long folderId)
        {
            // The schematic is requested and stored for the screen's long and short sides
            // regardless of orientation. A 400x700 page gives max 700 and min 400, saved as
            // "700-400-{folderId}.json".
            int max = (int)Math.Max(Application.Current.MainPage.Width, Application.Current.MainPage.Height);
            int min = (int)Math.Min(Application.Current.MainPage.Width, Application.Current.MainPage.Height);
            VShematicJson data = await Client.GetSchematic(folderId, max, min);
            await FileService.SaveSchematicAsync(data, max, min);
        }
        /// <summary>
        /// Uses the same max-min key as SyncSchematic, so it finds the file that sync saved for
        /// this screen size.
        /// </summary>
        public async Task<VShematicJson> LoadLocalSchematic(long folderId)
        {
            int max = (int)Math.Max(Application.Current.MainPage.Width, Application.Current.MainPage.Height);
            int min = (int)Math.Min(Application.Current.MainPage.Width, Application.Current.MainPage.Height);
            return await FileService.LoadSchematicAsync(folderId, max, min);
        }
        /// <summary>
        /// Async void means callers continue without waiting, and any save failure is ignored.
        /// </summary>
        public async void SaveSettings()
        {
            try
            {
                await FileService.SaveSettingsAsync(Settings);
            }
            catch { }
        }
        /// <summary>
        /// Updates both the live user (and with it the client credentials) and the persisted
        /// settings.
        /// </summary>
        public void SaveUser(UserInfo user)
        {
            User = user;
            Settings.User = user;
            SaveSettings();
        }
        /// <summary>
        /// Created by the static initializer, so settings are read from disk the first time
        /// ApiController is used.
        /// </summary>
        public static ApiController Current { get; set; } = new ApiController();
    }
    /// <summary>
    /// Carries the page that navigation pushes from, plus state passed to the schematic page.
    /// ShowSchematic fills in ScanId.
    /// </summary>
    public class ApiControllerContext
    {
        public ApiControllerContext(Page caller, HashSet<string> capableOf)
        {
            Caller = caller;
            CapableOf = capableOf;
        }
        public bool? Online { get; set; }
        public long? ScanId { get; set; }
        public Page Caller { get; }
        public Action<SensorSelectedEventArgs> SensorSelectedCallback { get; set; }
        public HashSet<string> CapableOf { get; }
        public VTaskSensorStatus TaskStatus { get; set; }
    }
    public class SensorSelectedEventArgs : EventArgs
    {
        public VSensorJson Sensor { get; set; } = null;
        public VNodeJson Node { get; set; }
        public ApiControllerContext Context { get; set; }
        public VShematicJson Schematic { get; set; }
        public string SelectedParameter { get; set; }
        public List<string> Next { get; } = new List<string>();
    }
}
