/*
 * Links the local measurement task tree to a REST service through ZaltadexApiClient, with no
 * device interface involved. QueryTasksAsync pulls the service's main tasks, sub tasks, clearances
 * and test points into a MeasurementTaskList and adds a mandatory noise task under each sub task.
 * UploadTasks walks that tree back, keeping only points that CanUse accepts. It converts their
 * measurements to DatFile lists, zips them with the noise files they used and uploads one main
 * task per request. It then writes the returned diagnosis onto the matching points.
 * ToZaltadexTaskType and ToLocalTaskType translate measurement kinds between the local enum and
 * the service's two-digit codes.
 */
using JalvaRel.PdExpert;
using Newtonsoft.Json;
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;
using PDUnit.DataModel;
using PDUnit.Views;
using TORROZO.Conversion.Zaltadex;
using TORROZO.Conversion;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PDUnit.Providers
{
    #region Task Provider

    /// <summary>
    /// Provider for the REST-based task service; it overrides the base provider's device
    /// communication with empty results and does all work through ZaltadexApiClient.
    /// </summary>
    public class TORROZOTaskProviderZaltadex : TORROZOTaskProvider
    {
        public override string Title => Translate.Get("ZaltadexTaskProvider");

        /// <summary>
        /// Always true, whatever the settings, because UploadTasks sends measurements only as a zip
        /// file.
        /// </summary>
        protected override bool ZipNeeded(KeyValueSettingsCollection settings) => true;

        /// <summary>
        /// Fills in each result's display name from its numeric Type; any Type outside 0 to 7
        /// leaves the existing Name untouched.
        /// </summary>
        public override void ResolveDiagnosticResults(IEnumerable<MeasurementTaskDiagnosticResult> results)
        {
            foreach (var res in results)
            {
                switch (res.Type)
                {
                    case 0: res.Name = Translate.Get("PD_Normal"); break;
                    case 1: res.Name = Translate.Get("PD_Corona"); break;
                    case 2: res.Name = Translate.Get("PD_Floating"); break;
                    case 3: res.Name = Translate.Get("PD_Surface"); break;
                    case 4: res.Name = Translate.Get("PD_Internal"); break;
                    case 5: res.Name = Translate.Get("PD_Particle"); break;
                    case 6: res.Name = Translate.Get("PD_External"); break;
                    case 7: res.Name = Translate.Get("PD_Repetitive"); break;
                }
            }
        }

        /// <summary>
        /// Default settings for a new provider instance. REST, RESTU and RESTP are the three values
        /// later passed to the ZaltadexApiClient constructor in both QueryTasksAsync and
        /// UploadTasks. FMTD, FMT, AJ and AJC are not read in this class.
        /// </summary>
        public override KeyValueSettingsCollection DefaultSettings()
        {
            return new KeyValueSettingsCollection()
            {
                Items = {
                    new KeyValue(){ Key = "FMTD", Value = "1"},
                    new KeyValue(){ Key = "FMT", Value = "1"},
                    new KeyValue(){ Key = "AJ", Value = "1"},
                    new KeyValue(){ Key = "AJC", Value = "0"},
                    new KeyValue(){ Key = "REST", Value = "http://127.0.0.1/"},
                    new KeyValue(){ Key = "RESTU", Value = string.Empty},
                    new KeyValue(){ Key = "RESTP", Value = string.Empty},
                }
            };
        }

        public override bool UserConfirmationNeeded => false;

        public override async Task<List<DatFile>> Convert(MeasurementTask task, List<DatFile> noiseFiles, List<DatFile> usedNoise,
                                                            PdExpertResultProvider provider, bool isNoise)
        {
            // Delegates to the shared converter, always passing false as the fifth argument; only
            // isNoise varies between the noise and point calls in UploadTasks.
            return await TORROZODatFileConverterJingsau.Convert(task, noiseFiles, usedNoise, provider, false, isNoise);
        }

        /// <summary>
        /// Communication goes through ZaltadexApiClient over REST, so no device interface or handler
        /// is created.
        /// </summary>
        protected override Task<ICommunicationInterface> GetInterface(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            return Task.FromResult<ICommunicationInterface>(null);
        }

        /// <summary>
        /// No handler is set up; returning a completed task lets the base flow await this step
        /// without doing anything.
        /// </summary>
        protected override Task CreateHandler(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            return Task.CompletedTask;
        }

        public override async Task ShowSettings(Page owner, KeyValueSettingsCollection settings)
        {
            try
            {
                await owner.Navigation.PushAsync(new SDMPProviderSettingsPageZaltadex(settings, this));
            }
            catch (Exception ex)
            {
                await owner.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// Maps a measurement kind to the service's code. Any kind not listed, including GIS_UHF
        /// itself, yields "03", so for example TaskMeasurement.HF gives "06" and an unlisted kind
        /// gives "03".
        /// </summary>
        private static string ToZaltadexTaskType(TaskMeasurement type)
        {
            switch(type)
            {
                case TaskMeasurement.GIS_acoustic: return "02";
                case TaskMeasurement.GIS_UHF: return "03";
                case TaskMeasurement.Switchgear_acoustic: return "04";
                case TaskMeasurement.Switchgear_TEV: return "05";
                case TaskMeasurement.TransformerAE: return "07";
                case TaskMeasurement.HF: return "06";
                default: return "03";
            }
        }

        /// <summary>
        /// This is the inverse of ToZaltadexTaskType. An unknown code becomes GIS_UHF, so a round
        /// trip of an unknown value turns into "03".
        /// </summary>
        private static TaskMeasurement ToLocalTaskType(string type)
        {
            switch (type)
            {
                case "02": return TaskMeasurement.GIS_acoustic;
                case "03": return TaskMeasurement.GIS_UHF;
                case "06": return TaskMeasurement.HF;
                case "04": return TaskMeasurement.Switchgear_acoustic;
                case "05": return TaskMeasurement.Switchgear_TEV;
                case "07": return TaskMeasurement.TransformerAE;
                default: return TaskMeasurement.GIS_UHF;
            }
        }

        public override async Task<MeasurementTaskList> QueryTasksAsync(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            try
            {
                // A new client is built for each query from the current settings, so changes made
                // on the settings page take effect on the next call.
                ZaltadexApiClient client = new ZaltadexApiClient(settings["REST"], settings["RESTU"], settings["RESTP"]);

                var resp = await client.GetTasksAsyncPDU();

                // A null response makes the method return null rather than an empty list, so
                // callers can tell a failed query from one with no tasks.
                if (resp != null)
                {
                    var taskList = new MeasurementTaskList();
                    // These counters are not reset per parent. Sub task, clearance and point
                    // numbers keep rising across the whole query, so a second main task's first
                    // sub task gets the next sord value, not 0.
                    int mord = 0, sord = 0, eord = 0, point_seq = 0;

                    foreach (var task in resp.Data.MainTasks)
                    {
                        var main = new MeasurementTask()
                        {
                            Group = TaskGroup.MainGrpup,
                            Id = task.Id.ToString(),
                            Name = task.Name,
                            Order = mord++
                        };

                        taskList.Tasks.Add(main);

                        foreach (var subTask in task.SubTasks)
                        {
                            // Passing main to the constructor links the sub task to its parent; it
                            // is also added to main.Subs explicitly below.
                            var sub = new MeasurementTask(main)
                            {
                                Order = sord++,
                                Group = TaskGroup.SubGroup,
                                Id = subTask.Id.ToString(),
                                Measurement = ToLocalTaskType(subTask.Type),
                                Name = subTask.Name
                            };

                            main.Subs.Add(sub);

                            // The noise task gets the lowest possible Order, so any ascending sort
                            // by Order puts it before every clearance of the same sub task. It
                            // takes the sub task's measurement kind.
                            var noise = new MeasurementTask(sub)
                            {
                                Order = int.MinValue,
                                Group = TaskGroup.PointGroup,
                                Name = Translate.Get("NoiseTask"),
                                Priority = TaskPriority.Mandatory,
                                Type = TaskType.Noise,
                                Measurement = ToLocalTaskType(subTask.Type)
                            };
                            // The Id is set after the initializer to the same translated name, so
                            // it depends on the current language.
                            noise.Id = noise.Name;

                            sub.Subs.Add(noise);

                            foreach (var sband in subTask.Clearances)
                            {
                                var equip = new MeasurementTask(sub)
                                {
                                    Order = sband.SN ?? eord++,
                                    Group = TaskGroup.EqGroup,
                                    Id = sband.Id,
                                    Name = sband.Name
                                };

                                sub.Subs.Add(equip);

                                // Points are sorted by SN when they have one and by their position
                                // in the response otherwise. For example, A (no SN, index 0), B
                                // (SN 5, index 1) and C (no SN, index 2) get keys 0, 5 and 2 and
                                // come out as A, C, B. OrderBy is stable, so equal keys keep
                                // response order.
                                var pointlist = sband.TestPoints.Select((p, i) => new { I = i, P = p }).OrderBy(i => (i.P.SN == null) ? i.I : i.P.SN.Value).Select(i => i.P);

                                foreach (var taskp in pointlist)
                                {
                                    var point = new MeasurementTask(equip)
                                    {
                                        Order = taskp.SN ?? point_seq++,
                                        Group = TaskGroup.PointGroup,
                                        Id = taskp.Id,
                                        Name = taskp.Name,
                                        Measurement = ToLocalTaskType(subTask.Type)
                                    };

                                    equip.Subs.Add(point);
                                }
                            }
                        }
                    }

                    return taskList;
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                // Abort runs whether the query returns a list, returns null or throws.
                await Abort();
            }
        }

        /// <summary>
        /// Looks for a GPS location in the attributes of a task's files. Files are tried in order,
        /// and the first one whose L_LAT, L_LNG and L_ALT attributes form a valid location wins.
        /// Files that do not exist are skipped.
        /// </summary>
        private async Task<TestPoingLocationZaltadex> GetLocation(MeasurementTask task)
        {
            try
            {
                foreach (var f in task.Files)
                {
                    if (File.Exists(f))
                    {
                        // The file entry is given a parent folder entry built from the file's
                        // directory before its attributes are loaded.
                        var entry = new StorageEntry(new StorageEntry(null, Path.GetDirectoryName(f), StorageEntryType.Folder), f, StorageEntryType.File);

                        await entry.CheckAttributesAsync(null);

                        var ret = new TestPoingLocationZaltadex()
                        {
                            Latitude = entry.Attributes["L_LAT"],
                            Longitude = entry.Attributes["L_LNG"],
                            Altitude = entry.Attributes["L_ALT"]
                        };

                        if (ret.IsValid)
                        {
                            return ret;
                        }
                    }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        public override async Task<List<MeasurementTask>> UploadTasks(MeasurementTaskList tasks, KeyValueSettingsCollection settings, List<MeasurementTask> selected, CommCancellationToken control)
        {
            var client = new ZaltadexApiClient(settings["REST"], settings["RESTU"], settings["RESTP"]);

            List<MeasurementTask> ret = new List<MeasurementTask>();
            // Declared outside the main-task loop, so each zip name uses the latest measurement
            // time seen so far across every main task processed, not only the current one.
            DateTime maxtime = DateTime.MinValue;

            foreach (var t in tasks.Tasks.Where(i => i.Group == TaskGroup.MainGrpup))
            {
                // Points of the main task that CanUse accepts. They are returned to the caller
                // even if no zip is built for this main task.
                var validTasks = t.AllPoints.Where(i => CanUse(i, selected)).ToArray();

                if (validTasks.Length != 0)
                {
                    ret.AddRange(validTasks);

                    List<MainTaskPDUZaltadex> allUpload = new List<MainTaskPDUZaltadex>();

                    List<DatFile> datfiles = new List<DatFile>();
                    List<DatFile> noisefiles = new List<DatFile>();


                    // System.Convert is spelled out because inside this class Convert names the
                    // provider's own conversion method. A non-numeric Id makes ToInt32 throw.
                    var main = new TORROZO.Conversion.Zaltadex.MainTaskPDUZaltadex()
                    {
                        Id = System.Convert.ToInt32(t.Id),
                        Name = t.Name
                    };

                    allUpload.Add(main);

                    foreach (var subTask in t.Subs.Where(i => i.Group == TaskGroup.SubGroup))
                    {
                        // Sub tasks and clearances are added to the upload only if at least one of
                        // their points is usable, so empty branches are left out of the request.
                        if (subTask.AllPoints.Any(i => CanUse(i, selected)))
                        {
                            var sub = new TORROZO.Conversion.Zaltadex.SubTaskPDUZaltadex()
                            {
                                Id = System.Convert.ToInt32(subTask.Id),
                                Name = subTask.Name,
                                Type = ToZaltadexTaskType(subTask.Measurement)
                            };

                            main.SubTasks.Add(sub);

                            foreach (var equipment in subTask.Subs.Where(i => i.Group == TaskGroup.EqGroup))
                            {
                                if (equipment.AllPoints.Any(i => CanUse(i, selected)))
                                {
                                    var tband = new TORROZO.Conversion.Zaltadex.ClearanceTaskPDUZaltadex()
                                    {
                                        Id = equipment.Id,
                                        Name = equipment.Name,
                                        SN = equipment.Order
                                    };
                                 
                                    sub.Clearances.Add(tband);

                                    TestPoingLocationZaltadex location = null;


                                    foreach (var p in equipment.AllPoints.Where(i => CanUse(i, selected)))
                                    {
                                        // GetLocation is called for each point until one returns a
                                        // location. That location is then reused for the rest of
                                        // the clearance's points, and points before it get null.
                                        if(location == null) location = await GetLocation(p);

                                        // Lets the caller report progress once per processed
                                        // point.
                                        control?.ProcessCallback?.Invoke();

                                        var noise = p.FindNoise();

                                        List<DatFile> allNoise = new List<DatFile>();

                                        if (noise != null)
                                        {
                                            // The point's noise task is converted on its own with
                                            // isNoise true and empty noise lists. Its files become
                                            // the candidate background files for the point.
                                            var noiseDats = await Convert(noise, new List<DatFile>(), new List<DatFile>(), PdExpertManager.Provider, true);

                                            if (noiseDats != null)
                                            {
                                                allNoise.AddRange(noiseDats);
                                            }
                                        }

                                        List<DatFile> usedNoise = new List<DatFile>();

                                        // usedNoise is read after this call, so whatever the
                                        // converter places in it becomes the point's background
                                        // file list and part of the zip.
                                        var dats = await Convert(p, allNoise, usedNoise, PdExpertManager.Provider, false);

                                        if (dats != null)
                                        {
                                            if (dats.Count > 0)
                                            {
                                                // Only a non-empty list can change maxtime; Max
                                                // would throw on an empty sequence.
                                                var maxt = dats.Select(f => f.Time).Max();

                                                if (maxt > maxtime) maxtime = maxt;
                                            }

                                            datfiles.AddRange(dats);

                                            // Only the newest file by Time is named as the test
                                            // point's file, though all of the point's files go
                                            // into the zip. A point with no files gets no test
                                            // point, but its clearance stays in the request.
                                            var selectdat = dats.OrderByDescending(i => i.Time).FirstOrDefault();

                                            if (selectdat != null)
                                            {
                                                var tpoint = new TORROZO.Conversion.Zaltadex.TestPoingPDUZaltadex()
                                                {
                                                    TestFileName = selectdat.Name,
                                                    Id = p.Id,
                                                    Name = p.Name,
                                                    SN = p.Order,
                                                    Location = location
                                                };

                                                if (usedNoise.Count > 0)
                                                {
                                                    // Several background files are sent as one
                                                    // comma-separated string of names.
                                                    tpoint.BgFileName = string.Join(",", usedNoise.Select(n => n.Name));
                                                }

                                                tband.TestPoints.Add(tpoint);
                                            }
                                        }

                                        foreach (var n in usedNoise)
                                        {
                                            // Noise files are collected once per Name, so noise
                                            // shared by several points is zipped only once.
                                            if (!noisefiles.Any(i => i.Name == n.Name)) noisefiles.Add(n);
                                        }
                                    }

                                    // Cleared so the next clearance looks up its own location.
                                    location = null;


                                }
                            }
                        }
                    }

                    // allUpload always holds exactly one entry here, so the upload depends on
                    // whether any point produced files.
                    if (allUpload.Count > 0 && datfiles.Count > 0)
                    {
                        // The zip holds every converted point file plus the de-duplicated noise
                        // files and goes to the temp folder. Its name is built from maxtime
                        // through the converter's TimeString.
                        var zipPath = await CreateAsync
                        (
                            Path.Combine(FileService.TempPath, "TORROZO_PD74i_" + TORROZODatFileConverterJingsau.TimeString(maxtime) + ".zip"),
                            datfiles.Concat(noisefiles)
                        );

                        if (!string.IsNullOrEmpty(zipPath))
                        {
                            var resp = await client.UploadMainTaskPDUAsync(main, zipPath);

                            // The zip is removed right after the upload call returns.
                            File.Delete(zipPath);

                            // Every uploaded point is first marked -1 with no results, so a point
                            // absent from the response keeps no earlier diagnosis.
                            foreach (var point in validTasks)
                            {
                                point.DiagnosticState = -1;
                                point.DiagnosticResults.Clear();
                            }


                            // Response points are matched to local points by Id. Only point-group
                            // tasks whose response entry has Details are kept. If an Id appears
                            // twice, each match clears and refills the results, so the last one
                            // wins.
                            var res = resp.GetAllPoints().Join
                            (
                                validTasks,
                                a => a.Id,
                                b => b.Id,
                                (a, b) => new { a, b }
                            ).Where(a => a.b.Group == TaskGroup.PointGroup && a.a.Details != null).Select(a => new { a.a, a.b });

                            foreach (var v in res)
                            {
                                v.b.DiagnosticResults.Clear();
                                v.b.DiagnosticState = v.a.DiagResult;

                                foreach (var d in v.a.Details)
                                {
                                    // Each detail becomes a result with only Probability and Type;
                                    // names are filled later by ResolveDiagnosticResults.
                                    v.b.DiagnosticResults.Add(new MeasurementTaskDiagnosticResult()
                                    {
                                        Probability = d.Prob,
                                        Type = d.Type
                                    });
                                }
                            }

                            // Called on every top-level task in the list, not only the one just
                            // uploaded.
                            foreach (var task in tasks.Tasks)
                            {
                                task.ResetMaxState();
                            }
                        }
                        else
                        {
                            // An empty zip path stops the whole upload. Main tasks not yet
                            // processed are not sent, and nothing is returned.
                            throw new Exception("ZIP creation error!");
                        }
                    }
                }
            }

            return ret;
        }
    }

    #endregion


    #region Task Provider

    /// <summary>
    /// Second provider that keeps all base behaviour and changes only its title and the unlimited
    /// PRPS flag.
    /// </summary>
    public class TORROZOTaskProviderShannxi : TORROZOTaskProvider
    {
        public override string Title => Translate.Get("ShannxiTaskProvider");

        public override bool IsUnlimitedPrps => true;
    }
}
#endregion
