/*
 * A TORROZO provider variant that exchanges tasks as files under a "CustomAccess" root through the
 * IFileSystemHelper obtained from DependencyService. ReadTaskXml parses every .xml file there,
 * keeps the first task per Id, and relabels BJBCFXRW subtasks as DIDaoQRW. UploadAttempt reverses
 * that relabeling and zeroes DiagnoseRet in group O subtasks. It then writes, per task, the task
 * XML and the supplied file into a folder named after the task's group A subtask Id. During
 * reading, CloseManager's no-history setting is switched off and restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Engine;
using PDUnit.Communication;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using PDUnit.Communication.IO;
using PDUnit.Communication.TORROZO;
using PDUnit.DataModel;
using PDUnit.Views;
using TORROZO.Conversion;

using Xamarin.Forms;

namespace PDUnit.Providers
{
    public class TORROZOTaskProviderZhejiang : TORROZOTaskProvider
    {
        public override string Title => Translate.Get(nameof(TORROZOTaskProviderZhejiang));
        protected override bool ZipNeeded(KeyValueSettingsCollection settings) => true;
        private const string ROOT = "CustomAccess";
        /// <summary>
        /// UTF-8 without a byte-order mark; Send uses it to turn the task XML into bytes.
        /// </summary>
        public System.Text.Encoding Encoding = new System.Text.UTF8Encoding(false);
        public override TaskProviderXml Provider => TaskProviderXml.Zhejiang;

        public override KeyValueSettingsCollection DefaultSettings()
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
        public override bool UserConfirmationNeeded => false;
        protected override async Task<ICommunicationInterface> GetInterface(KeyValueSettingsCollection settings, CommCancellationToken control) => await Task.FromResult((ICommunicationInterface)null);
        protected override async Task<TaskEventArgs> ReadTaskXml(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            try
            {
                // Switched off for the duration of the read and switched back on in the finally
                // block, whether the read succeeds or throws.
                CloseManager.SetNoHistoryEnabled(false);
                var fileHelper = DependencyService.Get<IFileSystemHelper>();
                var tasks = new List<TORROZO.Conversion.TaskXml>();
                await Task.Run(() =>
                {
                    var files = fileHelper.ReadDFile(ROOT, "xml");
                    // A null or empty file list is treated the same as having no tasks.
                    if(files == null || files.Count == 0)
                    {
                        throw new Exception("No task files found!");
                    }
                    foreach (var file in files)
                    {
                        // A file that fails to parse is skipped, and the others are still read. If
                        // every file fails, the count check below throws.
                        try
                        {
                            foreach(var t in TORROZO.Conversion.TaskXml.Parse(file, TaskProviderXml.Zhejiang))
                            {
                                // The first task seen with a given Id wins and later duplicates
                                // are dropped, so file order decides which copy is kept.
                                if(!tasks.Any(j=>j.Id == t.Id))
                                {
                                    tasks.Add(t);
                                }
                            }
                        }
                        catch { }
                    }
                });
                if (tasks.Count == 0)
                {
                    throw new Exception("No task files found!");
                }
                // ToArray collects the matches before their Type changes, so the changes cannot
                // alter the set being walked.
                foreach(var noiseTask in tasks
                    .SelectMany(i=>i.GetAll(t=>t.Type == TaskXmlType.BJBCFXRW))
                    .ToArray())
                {
                    // UploadAttempt maps these back to BJBCFXRW before writing, so files keep the
                    // original type.
                    noiseTask.Type = TaskXmlType.DIDaoQRW;
                }
                return new TaskEventArgs(tasks);
            }
            catch
            {
                throw;
            }
            finally
            {
                CloseManager.SetNoHistoryEnabled(true);
                FilePath = null;
            }
        }
        protected override Task CreateHandler(KeyValueSettingsCollection settings, CommCancellationToken control) => Task.CompletedTask;

        public override async Task ShowSettings(Page owner, KeyValueSettingsCollection settings)
        {
            try
            {
                await owner.Navigation.PushAsync(new SDMPProviderSettingsPageZhejiang(settings, this));
            }
            catch (Exception ex)
            {
                await owner.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// The relabeling and DiagnoseRet changes are made in place on the caller's task objects
        /// and persist after the call. Errors propagate as exceptions; this method does not return
        /// false.
        /// </summary>
        protected override async Task<bool> UploadAttempt(bool zip, byte[] file, List<TORROZO.Conversion.TaskXml> task, CommCancellationToken control, KeyValueSettingsCollection setting, int attempts = 3)
        {
            var helper = DependencyService.Get<IFileSystemHelper>();
            foreach (var noiseSubTask in task.SelectMany(i => i.GetAll(t => t.Type == TaskXmlType.DIDaoQRW)).ToArray())
            {
                noiseSubTask.Type = TaskXmlType.BJBCFXRW;
            }
            foreach (var diagnoseSubTask in task.SelectMany(i => i.GetAll(t => t.Group == TaskXmlGroup.O)))
            {
                diagnoseSubTask.DiagnoseRet = 0;
            }
            foreach (var t in task)
            {
                await DataModel.FileService.ClearTempAsync();

                await Task.Run(() =>
                {
                    Send(file, t, ROOT, helper);
                });
            }
            return true;
        }

        /// <summary>
        /// The first group A subtask supplies the folder name. Its first group M subtask supplies
        /// the base name of both files, e.g. Id "M1" gives "M1.xml" and "M1.zip", written under
        /// ROOT and that folder.
        /// </summary>
        private void Send(byte[] file, TORROZO.Conversion.TaskXml task, string USBPATH, IFileSystemHelper helper)
        {
            var hint = task.GetAll(t => t.Group == TaskXmlGroup.A).FirstOrDefault();
            var main = hint.GetAll(t => t.Group == TaskXmlGroup.M).FirstOrDefault();
            var gzbh = hint.Id;
            var xmlName = main.Id + ".xml";
            var zipName = main.Id + ".zip";
            var xml = TORROZO.Conversion.TaskXml.Save(new[] { task }.ToList());
            var xmlData = Encoding.GetBytes(xml.ToString());
            helper.WriteDFile(ROOT, gzbh, xmlData, xmlName);
            // USB:\\ROOT\\{filebhid}\\{filebhid}.zip
            helper.WriteDFile(ROOT, gzbh, file, zipName);
        }
    }
}
