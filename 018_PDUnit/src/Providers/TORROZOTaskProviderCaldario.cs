/*
 * A TORROZO provider variant that exchanges tasks with an FTP server. The settings FTP (base URI),
 * CST (folder), FTPU and FTPP (user name and password) feed CreateRequest, which every FTP helper
 * here uses. ReadTaskXml lists the folder, downloads each .xml file and parses it for the Caldario
 * provider. For each task, UploadAttempt builds a result zip with Send. It uploads the zip under a
 * .tmp name, renames it to its final .zip name, and then renames the task's XML with a time
 * suffix. GetInterface yields null and CreateHandler does nothing, so no communication interface
 * is set up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;
using TORROZO.Conversion;
using PDUnit.Views;

namespace PDUnit.Providers
{
    public class TORROZOTaskProviderCaldario : TORROZOTaskProvider
    {
        #region ITaskProvider Members

        public override string Title => Translate.Get("CaldarioTaskProvider");
        protected override bool ZipNeeded(KeyValueSettingsCollection settings) => true;
        /// <summary>
        /// With the empty FTPU and FTPP defaults, CreateRequest attaches no credentials.
        /// </summary>
        public override KeyValueSettingsCollection DefaultSettings()
        {
            return new KeyValueSettingsCollection()
            {
                Items = {
                    new KeyValue(){Key = "FMTD", Value = "1" },
                    new KeyValue(){Key = "FMT", Value = "1" },
                    new KeyValue(){Key = "AJ", Value = "1" },
                    new KeyValue(){Key = "FTP", Value = "ftp://127.0.0.1/" },
                    new KeyValue(){Key = "FTPU", Value = string.Empty },
                    new KeyValue(){Key = "FTPP", Value = string.Empty },
                    new KeyValue(){Key = "CST", Value = string.Empty },
                }
            };
        }
        public override bool UserConfirmationNeeded => false;
        public override TORROZO.Conversion.TaskProviderXml Provider => TORROZO.Conversion.TaskProviderXml.Caldario;

        public override async Task<List<DatFile>> Convert(DataModel.MeasurementTask task, List<DatFile> noiseFiles, List<DatFile> usedNoise, PdExpertResultProvider provider, bool isNoise = false) => await TORROZODatFileConverterCaldario.Convert(task, noiseFiles, usedNoise, provider);

        /// <summary>
        /// No communication interface is produced; reading and uploading in this class go through
        /// the FTP helpers below.
        /// </summary>
        protected override async Task<ICommunicationInterface> GetInterface(KeyValueSettingsCollection settings, CommCancellationToken control) => await Task.FromResult((ICommunicationInterface)null);
        #endregion

        private WebRequest CreateRequest(KeyValueSettingsCollection settings, string filename = null)
        {
            var loc = new Uri(settings["FTP"]);
            Uri uri = null;
            if (string.IsNullOrEmpty(filename))
            {
                uri = new Uri(loc, settings["CST"]);
            }
            else
            {
                // The folder from CST and the file name are joined with exactly one slash, e.g.
                // "tasks/" and "/a.xml" give "tasks/a.xml", resolved against the FTP base; an empty
                // CST keeps the file in the FTP base folder, as the listing does.
                uri = new Uri(loc, (string.IsNullOrEmpty(settings["CST"]) ? string.Empty : settings["CST"].TrimEnd('/') + "/") + filename.TrimStart('/'));
            }
            var result = WebRequest.Create(uri);
            var ftpu = settings["FTPU"];
            var ftpp = settings["FTPP"];
            // Credentials are attached only when both values are non-empty; otherwise
            // FtpWebRequest logs in anonymously.
            if (!string.IsNullOrEmpty(ftpu) && !string.IsNullOrEmpty(ftpp))
            {
                result.Credentials = new NetworkCredential(ftpu, ftpp);
            }
            return result;
        }

        /// <summary>
        /// Sends an FTP name-listing request for the CST folder and returns one entry per line of
        /// the reply. This is blocking I/O, which is why callers run it inside Task.Run.
        /// </summary>
        private List<string> ListFiles(KeyValueSettingsCollection settings)
        {
            var req = (FtpWebRequest)CreateRequest(settings);
            req.Method = WebRequestMethods.Ftp.ListDirectory;
            var items = new List<string>();
            using(var resp = (FtpWebResponse)req.GetResponse())
            using(var st = resp.GetResponseStream())
            using(var sr = new StreamReader(st))
            {
                string line = null;
                while ((line = sr.ReadLine()) != null)
                {
                    items.Add(line);
                }
            }
            return items;
        }

        /// <summary>
        /// Buffers the whole file in memory. A null response stream gives an empty array, not null.
        /// </summary>
        public byte[] DownloadFile(KeyValueSettingsCollection settings, string filePath)
        {
            var req = (FtpWebRequest)CreateRequest(settings, filePath);
            req.Method = WebRequestMethods.Ftp.DownloadFile;
            using (var resp = (FtpWebResponse)req.GetResponse())
            using (var st = resp.GetResponseStream())
            using (var ms = new MemoryStream())
            {
                st?.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Sends ContentLength, then writes all bytes before reading the reply. A server error
        /// surfaces as an exception from GetResponse, so this returns true or throws.
        /// </summary>
        public bool UploadFile(KeyValueSettingsCollection settings, string filePath, byte[] fileContents)
        {
            var req = (FtpWebRequest)CreateRequest(settings, filePath);
            req.Method = WebRequestMethods.Ftp.UploadFile;
            req.ContentLength = fileContents.Length;
            using(var st = req.GetRequestStream())
            {
                st.Write(fileContents, 0, fileContents.Length);
            }
            using(var resp = (FtpWebResponse)req.GetResponse())
            {
                return true;
            }
        }

        /// <summary>
        /// Any exception, including a missing source file, is turned into false.
        /// </summary>
        public bool RenameFile(KeyValueSettingsCollection settings, string filePath, string newName)
        {
            try
            {
                var req = (FtpWebRequest)CreateRequest(settings, filePath);
                req.Method = WebRequestMethods.Ftp.Rename;
                req.RenameTo = newName;
                using(var resp = (FtpWebResponse)req.GetResponse())
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only names ending in .xml, in any letter case, are downloaded. Listing or download
        /// failures propagate to the caller. The finally block clears FilePath whether the read
        /// succeeds or not.
        /// </summary>
        protected override async Task<TaskEventArgs> ReadTaskXml(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            try
            {
                var tasks = new List<TORROZO.Conversion.TaskXml>();
                var files = await Task.Run(() => this.ListFiles(settings));
                foreach (var file in files)
                {
                    if (Path.GetExtension(file).ToLowerInvariant() == ".xml")
                    {
                        // Path.GetFileName strips any directory part the server puts in listing
                        // lines, so CreateRequest adds the CST folder back exactly once.
                        var data = await Task.Run(() => this.DownloadFile(settings, Path.GetFileName(file)));
                        if (data != null)
                        {
                            var xml = Encoding.UTF8.GetString(data);
                            tasks.AddRange(TORROZO.Conversion.TaskXml.Parse(xml, this.Provider));
                        }
                    }
                }
                return new TaskEventArgs(tasks);
            }
            finally
            {
                this.FilePath = null;
            }
        }

        protected override Task CreateHandler(KeyValueSettingsCollection settings, CommCancellationToken control) => Task.CompletedTask;

        public override async Task ShowSettings(Xamarin.Forms.Page owner, KeyValueSettingsCollection settings)
        {
            try
            {
                await owner.Navigation.PushAsync(new SDMPProviderSettingsPageCaldario(settings, this));
            }
            catch (Exception ex)
            {
                await owner.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// Tasks are handled one by one. Any exception makes the whole call return false, while
        /// tasks already sent stay on the server.
        /// </summary>
        protected override async Task<bool> UploadAttempt(bool zip, byte[] file, List<TORROZO.Conversion.TaskXml> task, CommCancellationToken control, KeyValueSettingsCollection setting, int attempts = 3)
        {
            try
            {
                foreach (var t in task)
                {
                    // Both folders are cleared first because Send unpacks into TempPath and zips
                    // that whole folder; leftovers from an earlier task would otherwise end up in
                    // this task's zip.
                    await DataModel.FileService.ClearBroadcastAsync();
                    await DataModel.FileService.ClearTempAsync();
                    var zipName = t.Name + ".zip";
                    var zipNameTmp = t.Name + ".zip.tmp";
                    var xmlName = t.Name + ".xml";
                    // The suffix is the local time as 14 digits in yyyyMMddHHmmss form, appended
                    // after ".xml".
                    var newXmlName = xmlName + "." + DateTime.Now.ToString("yyyyMMddHHmmss");
                    var resultFile = await Task.Run(()=>this.Send(file, t));
                    if (string.IsNullOrEmpty(resultFile))
                    {
                        // Send returns null on any failure, which becomes false through the catch
                        // below.
                        throw new Exception("Save error!");
                    }
                    var content = await Task.Run(() => File.ReadAllBytes(resultFile));
                    // 1.传文件到上述的zipNameTmp
                    if (await Task.Run(()=>this.UploadFile(setting, zipNameTmp, content)))
                    {
                        // 2.重命名这个zipNameTmp为zipName
                        if (!await Task.Run(() => this.RenameFile(setting, zipNameTmp, zipName)))
                        {
                            throw new Exception("Rename error!");
                        }
                        // 3.重命名xmlName为newXmlName
                        // Not checked: a plan uploaded again finds its XML already renamed.
                         await Task.Run(() => this.RenameFile(setting, xmlName, newXmlName));
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each part is zero-padded, the year to four digits and the rest to two, so a month of 3
        /// is written as 03. The result is a 14-digit stamp.
        /// </summary>
        private static string GetName(DateTime value)
        {
            return string.Format("{0:d4}{1:d2}{2:d2}{3:d2}{4:d2}{5:d2}", value.Year, value.Month, value.Day, value.Hour, value.Minute, value.Second);
        }

        /// <summary>
        /// Writes the given bytes to temp.zip in the broadcast folder and unpacks them into
        /// TempPath. It then adds a filedescrip.xml that describes only this task and zips the
        /// whole of TempPath into the broadcast folder as {Id}{stamp}.zip. Any failure returns
        /// null.
        /// </summary>
        private string Send(byte[] file, TORROZO.Conversion.TaskXml task)
        {
            try
            {
                var broadcastFolder = DataModel.FileService.Broadcast;
                var zipfile = Path.Combine(broadcastFolder, "temp.zip");
                if (File.Exists(zipfile)) { File.Delete(zipfile); }
                File.WriteAllBytes(zipfile, file);
                ZipTools.ExtractToDirectory(zipfile, DataModel.FileService.TempPath);
                File.Delete(zipfile);
                var xml = TORROZO.Conversion.TaskXml.Save(new[] { task }.ToList());
                xml.Save(Path.Combine(DataModel.FileService.TempPath, "filedescrip.xml"));
                var zipPath = Path.Combine(broadcastFolder, task.Id + GetName(DateTime.Now) + ".zip");
                // The combined path must stay inside the broadcast folder. An Id such as "../x" or
                // a rooted path resolves elsewhere and is refused, and the catch turns that
                // refusal into null.
                if (!Path.GetFullPath(zipPath).StartsWith(Path.GetFullPath(broadcastFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    throw new InvalidOperationException("Invalid task id.");
                }
                System.IO.Compression.ZipFile.CreateFromDirectory(DataModel.FileService.TempPath, zipPath);
                return zipPath;
            }
            catch
            {
                return null;
            }
        }
    }
}
