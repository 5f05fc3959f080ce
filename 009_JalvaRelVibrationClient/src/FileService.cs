/*
 * Stores the app's offline data as files under the documents folder. The node tree and settings go
 * in v-structure, upload requests in per-folder subdirectories of v-data, and schematics in
 * v-schematic, keyed by size and folder id. Every file operation locks the same instance object,
 * so calls on one FileService run one at a time. Each Async method runs its synchronous twin on
 * the thread pool. A missing node or request file reads as null, and a missing settings file as
 * default settings.
 */
using JalvaRel.Vibration.Data.Api;
using netExtensionLib.Xml;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.Vibration.Client
{
    public class FileService
    {
        private object FileLock { get; } = new object();
        /// <summary>
        /// Creates the three storage directories if absent, so later file writes need not check for
        /// them.
        /// </summary>
        public FileService()
        {
            Personal = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            Structure = Path.Combine(Personal, "v-structure");
            if (!Directory.Exists(Structure))
                Directory.CreateDirectory(Structure);

            Data = Path.Combine(Personal, "v-data");
            if (!Directory.Exists(Data))
                Directory.CreateDirectory(Data);

            Schematic = Path.Combine(Personal, "v-schematic");
            if (!Directory.Exists(Schematic))
                Directory.CreateDirectory(Schematic);
        }
        #region Paths
        public string Personal { get; }
        public string Structure { get; }
        public string Data { get; }
        public string Schematic { get; }
        #endregion
        #region Nodes
        public const string NODES = "nodes.json";
        public async Task SaveNodesAsync(VNodeResponseJson nodes)
        {
            await Task.Run(() => SaveNodes(nodes));
        }
        /// <summary>
        /// Any previous nodes.json is deleted and replaced in full.
        /// </summary>
        public void SaveNodes(VNodeResponseJson nodes)
        {
            lock (FileLock)
            {
                string path = Path.Combine(Structure, NODES);
                if (File.Exists(path))
                    File.Delete(path);
                File.WriteAllBytes(path, JSonTools.SaveAsByteArrayJson(nodes));
            }
        }
        public async Task<VNodeResponseJson> LoadNodesAsync()
        {
            return await Task.Run(() => LoadNodes());
        }
        public VNodeResponseJson LoadNodes()
        {
            lock (FileLock)
            {
                string path = Path.Combine(Structure, NODES);
                if (!File.Exists(path))
                    return null;
                return JSonTools.ParseAsJson<VNodeResponseJson>(File.ReadAllBytes(path));
            }
        }
        #endregion
        #region Schematic
        /// <summary>
        /// The file name puts the two sizes first, so each folder can have one file per size pair.
        /// </summary>
        private void SaveSchematic(VShematicJson schematic, int w, int h)
        {
            lock (FileLock)
            {
                string path = Path.Combine(Schematic, $"{w}-{h}-{schematic.FolderId}.json");
                if (File.Exists(path))
                    File.Delete(path);
                File.WriteAllBytes(path, JSonTools.SaveAsByteArrayJson(schematic));
            }
        }
        public async Task ClearSchematicAsync()
        {
            await Task.Run(() => ClearSchematic());
        }
        /// <summary>
        /// Each failed delete is ignored so the remaining files are still removed.
        /// </summary>
        private void ClearSchematic()
        {
            lock (FileLock)
            {
                foreach (string file in Directory.EnumerateFiles(Schematic, "*.json", SearchOption.AllDirectories))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch { }
                }
            }
        }
        public async Task SaveSchematicAsync(VShematicJson schematic, int w, int h)
        {
            await Task.Run(() => SaveSchematic(schematic, w, h));
        }
        /// <summary>
        /// When w or h is null the interpolated name has an empty segment, such as "-700-42.json".
        /// If that file is missing, the first file ending in "-{folderId}.json" of any size is
        /// used, and null is returned when there is none.
        /// </summary>
        private VShematicJson LoadSchematic(long folderId, int? w, int? h)
        {
            lock (FileLock)
            {
                string path = Path.Combine(Schematic, $"{w}-{h}-{folderId}.json");
                if ((w == null || h == null) && !File.Exists(path))
                {
                    path = Directory.EnumerateFiles(Schematic, $"*-{folderId}.json", SearchOption.TopDirectoryOnly).FirstOrDefault();
                }
                if (string.IsNullOrEmpty(path))
                    return null;
                return JSonTools.ParseAsJson<VShematicJson>(File.ReadAllBytes(path));
            }
        }
        public async Task<VShematicJson> LoadSchematicAsync(long folderId, int? w, int? h)
        {
            return await Task.Run(() => LoadSchematic(folderId, w, h));
        }
        #endregion
        #region Settings
        public const string SETTINGS = "settings.xml";
        public async Task SaveSettingsAsync(UserPreferences settings)
        {
            await Task.Run(() => SaveSettings(settings));
        }
        private void SaveSettings(UserPreferences settings)
        {
            lock (FileLock)
            {
                string file = Path.Combine(Structure, SETTINGS);
                settings.FileSerializeAs(file);
            }
        }
        /// <summary>
        /// A missing or unreadable settings file yields fresh default UserPreferences instead of an
        /// exception.
        /// </summary>
        public UserPreferences LoadSettings()
        {
            try
            {
                lock (FileLock)
                {
                    string file = Path.Combine(Structure, SETTINGS);
                    if (!File.Exists(file))
                        return new UserPreferences();
                    return file.FileDeserializeAs<UserPreferences>();
                }
            }
            catch
            {
                return new UserPreferences();
            }
        }
        #endregion
        #region Data
        /// <summary>
        /// Requests are grouped under a directory named by folder id. The file is named by the
        /// ticks of the latest dataset time, so a request with the same latest time replaces the
        /// earlier file. At least one dataset is needed, as Max throws on an empty sequence.
        /// </summary>
        private void SaveRequest(VUploadRequestJson request, long folderId)
        {
            lock (FileLock)
            {
                string dir = Path.Combine(Data, folderId.ToString());
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                var date = request.Datasets.Max(s => s.Time);
                string path = Path.Combine(dir, $"{date.Ticks}.json");
                if (File.Exists(path))
                    File.Delete(path);
                File.WriteAllBytes(path, JSonTools.SaveAsByteArrayJson(request));
            }
        }
        public async Task SaveRequestAsync(VUploadRequestJson request, long folderId)
        {
            await Task.Run(() => SaveRequest(request, folderId));
        }
        private VUploadRequestJson LoadRequest(string path)
        {
            lock (FileLock)
            {
                if (!File.Exists(path))
                    return null;
                return JSonTools.ParseAsJson<VUploadRequestJson>(File.ReadAllBytes(path));
            }
        }
        public async Task<VUploadRequestJson> LoadRequestAsync(string path)
        {
            return await Task.Run(() => LoadRequest(path));
        }
        /// <summary>
        /// Failures while deleting are ignored, and a missing file is not an error.
        /// </summary>
        private void Delete(string path)
        {
            lock (FileLock)
            {
                try
                {
                    if (File.Exists(path))
                        File.Delete(path);
                }
                catch
                {
                    return;
                }
            }
        }
        public async Task DeleteAsync(string path)
        {
            await Task.Run(() => Delete(path));
        }
        /// <summary>
        /// Searches subdirectories too, returning request files across all folder ids.
        /// </summary>
        private string[] GetRequestFiles()
        {
            lock (FileLock)
            {
                return System.IO.Directory.GetFiles(Data, "*.json", SearchOption.AllDirectories);
            }
        }
        public async Task<string[]> GetRequestFilesAsync()
        {
            return await Task.Run(() => GetRequestFiles());
        }
        #endregion
    }
}
