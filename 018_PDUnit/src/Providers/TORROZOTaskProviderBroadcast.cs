/*
 * Hands measurement tasks on through App.Broadcast instead of a connection, so no communication
 * interface or handler is created. Reading takes the task XML from the file at FilePath and clears
 * that path afterwards. Uploading clears the broadcast folder once. For each task it then unpacks
 * the supplied archive into the temp folder, writes that task's description XML into the broadcast
 * folder, repacks the temp folder into a timestamped zip beside it, and broadcasts the paths of
 * the XML and the zip. Each task's XML overwrites the previous one, so a task's broadcast goes out
 * before the next task is packed.
 */
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;
using PDUnit.DataModel;
using PDUnit.Views;
using TORROZO.Conversion;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PDUnit.Providers
{
    public class TORROZOTaskProviderBroadcast : TORROZOTaskProvider
    {
        /// <summary>
        /// Fixed name of the description XML. Send writes it into the broadcast folder, and
        /// UploadAttempt looks for it in the folder of the zip that Send returns, which is the same
        /// folder.
        /// </summary>
        private const string TASKSNAME = "filedescrip.xml";
        private const string TZIP = "temp.zip";

        public override string Title
        {
            get { return Translate.Get("TORROZOTaskProviderBroadcast"); }
        }

        /// <summary>
        /// Returns true for every settings collection.
        /// </summary>
        protected override bool ZipNeeded(KeyValueSettingsCollection settings)
        {
            return true;
        }

        public override KeyValueSettingsCollection DefaultSettings()
        {
            return new KeyValueSettingsCollection()
            {
                Items =
                {
                    new KeyValue(){ Key = "FMTD", Value = "1" },
                    new KeyValue(){ Key = "FMT", Value = "1" },
                    new KeyValue(){ Key = "AJ", Value = "1" },
                }
            };
        }

        public override bool UserConfirmationNeeded => false;

        protected override Task<ICommunicationInterface> GetInterface(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            return Task.FromResult((ICommunicationInterface)null);
        }
        /// <summary>
        /// Throws unless FilePath names an existing file. The finally block clears FilePath after
        /// success and after failure, so each path serves one read and must be set again before the
        /// next.
        /// </summary>
        protected override Task<TaskEventArgs> ReadTaskXml(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            try
            {
                if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath))
                {
                    throw new Exception("Task file path is not supported!");
                }

                return Task.FromResult(new TaskEventArgs(TaskXml.Parse(File.ReadAllText(FilePath), TaskProviderXml.Crossplatform)));
            }
            finally
            {
                FilePath = null;
            }
        }
        public override PostUploadAction PostUploadAction { get; } = PostUploadAction.Exit;
        protected override Task CreateHandler(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            return Task.CompletedTask;
        }
        public override async Task ShowSettings(Xamarin.Forms.Page owner, KeyValueSettingsCollection settings)
        {
            try
            {
                await owner.Navigation.PushAsync(new SDMPProviderSettingsPageBC(settings, this));
            }
            catch (Exception ex)
            {
                await owner.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// Returns true once the loop ends; a failed Send surfaces as an exception, not as false. A
        /// task whose zip or XML is missing after Send gets no broadcast and the loop moves on.
        /// </summary>
        protected override async Task<bool> UploadAttempt(bool zip, byte[] file, List<TaskXml> task, CommCancellationToken control, KeyValueSettingsCollection setting, int attempts = 3)
        {
            // Cleared once before the loop, so zips of earlier tasks in this same call stay in the
            // folder.
            await FileService.ClearBroadcastAsync();
            foreach (var item in task)
            {
                // Cleared before each task because Send zips the whole temp folder, which must
                // hold only this task's extracted files.
                await FileService.ClearTempAsync();
                // Send does blocking file and zip work, so it runs on the thread pool; it returns
                // null on any exception, which becomes "Save error!" here.
                var zipPath = await Task.Run(() => Send(file, item));
                if (string.IsNullOrEmpty(zipPath))
                {
                    throw new Exception("Save error!");
                }
                var path = Path.GetFullPath(zipPath);
                var temp = Path.Combine(Path.GetDirectoryName(path), TASKSNAME);
                if (File.Exists(path) && File.Exists(temp))
                {
                    var extra = new Dictionary<string, string>
                    {
                        { "XMLNAME", temp },
                        { "ZIPNAME", path }
                    };

                    // The extras carry full paths: XMLNAME is the description file and ZIPNAME the
                    // archive.
                    App.Broadcast.Send("com.melretra.ddjc.FILETRANSPORT", extra);
                }
            }

            return true;
        }
        /// <summary>
        /// Builds a 14-character timestamp: four digits of year, then two each of month, day, hour,
        /// minute and second, so a month of 3 is written as "03".
        /// </summary>
        private static string GetName(DateTime value)
        {
            return $"{value.Year:d4}{value.Month:d2}{value.Day:d2}{value.Hour:d2}{value.Minute:d2}{value.Second:d2}";
        }
        /// <summary>
        /// Throws unless path resolves under folder; an empty folder means the current directory. A
        /// separator is appended to the base before the prefix test, so a sibling named like the
        /// folder plus extra letters does not pass. Example: folder /b and path /b/../c.zip resolve
        /// to /c.zip, which lacks the /b/ prefix and throws.
        /// </summary>
        private static void EnsureInside(string folder, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("Invalid task id!");
            }
        }
        private string Send(byte[] file, TaskXml task)
        {
            try
            {
                // The incoming archive is written under a fixed name, replacing any leftover, then
                // unpacked into the temp folder and deleted.
                var zip = Path.Combine(FileService.Broadcast, TZIP);
                if (File.Exists(zip))
                {
                    File.Delete(zip);
                }
                File.WriteAllBytes(zip, file);

                ZipTools.ExtractToDirectory(zip, FileService.TempPath);
                File.Delete(zip);
                // Only this one task is serialized, so each XML describes exactly one zip.
                var xml = TaskXml.Save(new List<TaskXml> { task });
                var temp = Path.Combine(FileService.Broadcast, TASKSNAME);
                if (File.Exists(temp))
                {
                    File.Delete(temp);
                }
                xml.Save(temp);

                // The zip name is the task id followed by the timestamp. Because the id comes from
                // task data, EnsureInside rejects one that would place the file outside the
                // broadcast folder, and the catch turns that into null.
                var path = Path.Combine(FileService.Broadcast, task.Id + GetName(DateTime.Now) + ".zip");
                EnsureInside(FileService.Broadcast, path);

                // The zip holds the temp folder's contents; the description XML stays beside it in
                // the broadcast folder, not inside it.
                ZipFile.CreateFromDirectory(FileService.TempPath, path);
                return path;
            }
            catch
            {
                return null;
            }
        }
    }
}
