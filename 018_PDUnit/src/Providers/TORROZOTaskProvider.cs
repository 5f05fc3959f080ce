/*
 * Exchanges measurement tasks with a device over a Bluetooth serial link in both directions.
 * QueryTasksAsync connects, waits for the protocol handler to deliver task XML, and rebuilds it as
 * a tree of main task, substation, equipment and point tasks, with a dummy noise task under each
 * substation. UploadTasks converts completed points into data files and sends them back, either
 * file by file with a one-node XML chain or as one zip archive per main task carrying the whole
 * XML tree. CreateHandler opens the connection and routes the handler's TaskReceived event into
 * the _tasks field that the wait loop polls. Abort tears both down, and the finally blocks call it
 * at the end of every query and upload pass, while retry and abort requests arrive through the
 * CommCancellationToken.
 */
namespace PDUnit.Providers
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using JalvaRel.BLE.Standard;
    using JalvaRel.Data.Standard;
    using PDUnit.DataModel;
    using PDUnit.Communication;
    using PDUnit.Communication.TORROZO;
    using TORROZO.Conversion;
    using System.Threading.Tasks;
    using System.IO.Compression;
    using System.IO;
    using Xamarin.Forms;
    using System.Diagnostics;
    using PDUnit.Views;

    /// <summary>
    /// Поставщик заданий через bluetooth
    /// </summary>
    public class TORROZOTaskProvider : ITaskProvider
    {
        /// <summary>
        /// Обработчик протокола
        /// </summary>
        private TORROZOProtocolHandler _handler;

        /// <summary>
        /// Полученные задания
        /// </summary>
        private TaskEventArgs _tasks;

        /// <summary>
        /// Была ли отменена отправка
        /// </summary>
        private bool _isAborted;
        
        /// <summary>
        /// Путь до файла
        /// </summary>
        public string FilePath { get; set; } 

        /// <summary>
        /// Отправить результаты диагностики прибора
        /// </summary>
        /// <param name="results">Результаты измерений при диагностике</param>
        public virtual void ResolveDiagnosticResults(
            IEnumerable<MeasurementTaskDiagnosticResult> results)
        {
        }
        
        /// <summary>
        /// Коммуникационный интерфейс
        /// </summary>
        public ICommunicationInterface _interface;

        /// <summary>
        /// Создать коммуникационный интерфейс
        /// </summary>
        /// <param name="settings">Настройки</param>
        /// <param name="control">Данные прерывания/перезапуска</param>
        /// <returns>Коммуникационный интерфейс</returns>
        protected virtual async Task<ICommunicationInterface> GetInterface(
            KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            // Only a Bluetooth link is created here; the "BDN" setting names the device to connect
            // to and must be filled in, since DefaultSettings leaves it without a value.
            var bluetooth = new BluetoothInterface();
            var BDN = settings["BDN"];
            if (string.IsNullOrEmpty(BDN))
            {
                throw new Exception("Bluetooth device name undefined!");
            }

            // The UUID is the standard Serial Port Profile identifier, so the device is reached as
            // a serial stream; the connection attempt runs for up to five minutes and can be
            // interrupted through control.
            if (!await bluetooth.StartAttempt(
                new BluetoothConnectionArgs()
                {
                    Name = BDN, 
                    UUID = "00001101-0000-1000-8000-00805F9B34FB"
                }, control, TimeSpan.FromMinutes(5)))
            {
                // The half-opened interface is not yet stored in _interface, so disposing it here
                // before throwing the localized error is the only place it gets released.
                bluetooth.Dispose();
                throw new Exception(Translate.Get("CommunicationError"));
            }

            return bluetooth;
        }

        /// <summary>
        /// Обработчик получения заданий
        /// </summary>
        private void _handler_TaskReceived(object sender, TaskEventArgs e)
        {
            // Runs when the protocol handler reports received tasks; storing the arguments in
            // _tasks is what ends the polling loop in ReadTaskXml, which returns them, and
            // CreateHandler clears the field before each connection.
            _tasks = e;
        }
        
        /// <summary>
        /// Заголовок поставщика заданий
        /// </summary>
        public virtual string Title => Translate.Get("TORROZOTaskProviderBT");

        /// <summary>
        /// Появилось новое задание
        /// </summary>
        public event TaskReceivedEventHandler TaskReceived;

        /// <summary>
        /// Вызвать событие
        /// </summary>
        protected virtual void OnTaskReceived(MeasurementTaskList tasks)
        {
            // Raises TaskReceived with the list wrapped in new arguments; nothing happens when no
            // handler is subscribed.
            this.TaskReceived?.Invoke(this, new TaskReceivedEventArgs(tasks));
        }

        #region Settings
        /// <summary>
        /// Настройки по молчанию. Абстрактный класс не может определить,
        /// какие свойства создавать, поэтому создает их в дочернем классе
        /// </summary>
        /// <returns>Настройки поставщика</returns>
        public virtual KeyValueSettingsCollection DefaultSettings()
        {
            // Keys with their defaults: "BDN" is the device name read by GetInterface, "zip"
            // switches archive upload in ZipNeeded, "BTO" is the per-send Bluetooth timeout and
            // "TWT" the task wait timeout, both in seconds and turned into milliseconds by the
            // timeout helpers.
            return new KeyValueSettingsCollection()
            {
                Items =
                {
                    new KeyValue() { Key = "BDN" },
                    new KeyValue() { Key = "zip", Value = "1" },
                    new KeyValue() { Key = "BTO", Value = "60" },
                    new KeyValue() { Key = "TWT", Value = "300" },
                    new KeyValue() { Key = "FMTD", Value = "1" },
                    new KeyValue() { Key = "FMT", Value = "1" },
                    new KeyValue() { Key = "AJ", Value = "1" }
                }
            };
        }
        #endregion

        /// <summary>
        /// Конвертировать задание
        /// </summary>
        /// <param name="task">Задание</param>
        /// <param name="file">Файл результата</param>
        /// <param name="noise">Файл фона</param>
        /// <returns>Структура xml task </returns>
        public TORROZO.Conversion.TaskXml ConvertTask(
            MeasurementTask task, DatFile file, List<DatFile> noise)
        {
            // The indexer reaches the main, substation and equipment groups the task belongs to;
            // each becomes one level of the XML chain built below.
            var group_main = task[TaskGroup.MainGrpup];
            var group_sub = task[TaskGroup.SubGroup];
            var group_eq = task[TaskGroup.EqGroup];
            // A single-point chain always declares one result file of file type "0", and the
            // measurement type is carried over through its byte value.
            var taskXmlMain = GetMain(
                group_main, "1", "0", (TORROZO.Conversion.TaskXmlType)(byte)task.Measurement);
            var taskXmlSub = GetSub(group_sub);
            var taskXmlEq = GetCle(group_eq);
            var taskXmlPoint = GetPoint(task, file.Name, noise);
            // Linking the four nodes gives main, substation, equipment and point nested in that
            // order, the same nesting that QueryTasksAsync reads and the zip branch of UploadTasks
            // builds for whole groups.
            taskXmlMain.Children.Add(taskXmlSub);
            taskXmlSub.Children.Add(taskXmlEq);
            taskXmlEq.Children.Add(taskXmlPoint);
            return taskXmlMain;
        }

        /// <summary>
        /// Тип задания. Нужно при разработке
        /// </summary>
        public virtual TORROZO.Conversion.TaskProviderXml Provider => TORROZO.Conversion.TaskProviderXml.TORROZO;

        /// <summary>
        /// Создать xml для измерения
        /// </summary>
        /// <param name="task">Измерение</param>
        /// <param name="fileName">Имя файла осциллограммы</param>
        /// <param name="noise">Набор файлов фона</param>
        /// <returns>Созданная xml task</returns>
        private TORROZO.Conversion.TaskXml GetPoint(
            MeasurementTask task, string fileName, List<DatFile> noise)
        {
            // ReadingNoise comes from the point's noise task; without one it is NaN rather than
            // zero.
            var n = task.FindNoise();
            var taskXmlPoint = new TORROZO.Conversion.TaskXml()
            {
                Provider = Provider,
                Name = task.Name,
                Id = task.Id,
                Group = TORROZO.Conversion.TaskXmlGroup.Point,
                Part = task.Part,
                Filename = fileName,
                SN = task.Order,
                Reading = task.Reading,
                ReadingNoise = n == null ? double.NaN : n.Reading
            };
            // Background file names are joined with commas, e.g. files "n1" and "n2" give "n1,n2";
            // with a null or empty list Bgfilename is left unset.
            if (noise != null && noise.Count > 0)
            {
                taskXmlPoint.Bgfilename =
                    string.Join(",", noise.Select(f => f.Name));
            }
            
            // Only the YPPD provider writes a per-point and per-substation type. TORROZO carries the
            // type on the top-level task alone.
            if (Provider == TORROZO.Conversion.TaskProviderXml.YPPD)
            {
                taskXmlPoint.Type = (TORROZO.Conversion.TaskXmlType)(byte)task.Measurement;
            }

            return taskXmlPoint;
        }

        /// <summary>
        /// Создать xml для оборудования
        /// </summary>
        /// <param name="equipment">Задание оборудования</param>
        /// <returns>Созданная xml task</returns>
        private TORROZO.Conversion.TaskXml GetCle(MeasurementTask equipment)
        {
            // Equipment nodes carry name, model and serial order but no type or file data; the
            // callers attach point nodes to them.
            var taskXmlEq = new TORROZO.Conversion.TaskXml()
            {
                Provider = Provider,
                Model = equipment.Model,
                SN = equipment.Order,
                Name = equipment.Name,
                Id = equipment.Id,
                Group = TORROZO.Conversion.TaskXmlGroup.Equipment,
            };
            return taskXmlEq;
        }

        /// <summary>
        /// Создать xml для подстанции
        /// </summary>
        /// <param name="substation">Задание подстанции</param>
        /// <returns>Созданная xml task</returns>
        private TORROZO.Conversion.TaskXml GetSub(MeasurementTask substation)
        {
            // Dydj is written only for the YPPD provider and stays null for TORROZO, following the
            // same rule as the type below.
            var taskXmlSub = new TORROZO.Conversion.TaskXml()
            {
                Provider = Provider,
                Name = substation.Name,
                Id = substation.Id,
                Group = TORROZO.Conversion.TaskXmlGroup.Substation,
                Dydj = Provider == TORROZO.Conversion.TaskProviderXml.YPPD ? 
                    substation.Dydj : null
            };
            if (Provider == TORROZO.Conversion.TaskProviderXml.YPPD)
            {
                taskXmlSub.Type = (TORROZO.Conversion.TaskXmlType)(byte)substation.Measurement;
            }

            return taskXmlSub;
        }

        /// <summary>
        /// Создать xml для задания верхнего уровня
        /// </summary>
        /// <param name="mainTask">Задание</param>
        /// <param name="fileCount">количество файлов результатов</param>
        /// <param name="fileType">тип файла, в котором хранится результат: 0 -  txt или 1 - html</param>
        /// <param name="type">Тип измерения</param>
        /// <returns>Созданная xml task</returns>
        private TORROZO.Conversion.TaskXml GetMain(MeasurementTask mainTask, string fileCount, string fileType,
            TORROZO.Conversion.TaskXmlType type)
        {
            // Only the top node gets City, FileCount and FileType, and its type is set for every
            // provider, unlike the lower levels.
            return new TORROZO.Conversion.TaskXml()
            {
                City = mainTask.City,
                Provider = Provider,
                FileCount = fileCount,
                FileType = fileType,
                Name = mainTask.Name,
                Id = mainTask.Id,
                Group = TORROZO.Conversion.TaskXmlGroup.Task,
                Type = type
            };
        }

        /// <summary>
        /// Нужно ли упаковывать файлы измерений в ZIP
        /// </summary>
        /// <param name="settings">Настройки отправки заданий</param>
        /// <returns>True если нужно</returns>
        protected virtual bool ZipNeeded(KeyValueSettingsCollection settings)
        {
            // The "zip" setting turns archiving off only when it is empty or exactly "0"; any
            // other text, such as "1" or "no", turns it on.
            try
            {
                var value = settings["zip"];
                if (string.IsNullOrEmpty(value) || value == "0")
                {
                    return false;
                }

                return true;
            }
            catch 
            {
                // If the setting cannot be read at all, archiving stays on, matching the default
                // of "1".
                return true;
            }
        }

        /// <summary>
        /// Признак неограниченного числа файлов PRPS
        /// </summary>
        public virtual bool IsUnlimitedPrps => false;

        public async virtual Task<List<DatFile>> Convert(
            MeasurementTask task,
            List<DatFile> noiseFiles, List<DatFile> usedNoise, 
            PdExpertResultProvider provider, bool isNoise = false)
        {
            // Conversion is delegated to TORROZODatFileConverter with this provider's
            // IsUnlimitedPrps flag; callers pass an empty usedNoise list and afterwards read from
            // it which noise files the converted files refer to.
            return await TORROZODatFileConverter.Convert(
                task, noiseFiles, usedNoise, provider, this.IsUnlimitedPrps);
        }

        /// <summary>
        /// Отправить задания
        /// </summary>
        /// <param name="tasks">Задания для отправки</param>
        /// <param name="settings">Необходимые настройки</param>
        /// <param name="control">Данные прерывания и продолжения</param>
        /// <returns>Список обработанных заданий. Т.е. перечень заданий точек,
        /// для которых сформированы выходные файлы
        /// </returns>
        public virtual async Task<List<MeasurementTask>> UploadTasks(
            MeasurementTaskList tasks, KeyValueSettingsCollection settings, 
            List<MeasurementTask> selected, CommCancellationToken control)
        {
            // results is rebuilt on every pass of the loop, so a restarted pass never reports
            // points from an abandoned attempt.
            List<MeasurementTask> results;
            // Each pass opens a fresh connection and uploads from the start; it ends by returning,
            // by rethrowing, or by continuing after a retry request, and the finally block closes
            // the connection in every case.
            while (true)
            {
                try
                {
                    try
                    {
                        // Create and open communication interface 
                        _isAborted = false;
                        // CreateHandler aborts any previous connection and then connects, so this
                        // line throws when the device cannot be reached; with control.Retry set,
                        // that failure restarts the pass.
                        await this.CreateHandler(settings, control);
                    
                        // Create location for resulting files
                        results = new List<MeasurementTask>();
                        // Names of noise files already sent during this pass, so a noise file
                        // shared by several measurements goes out once.
                        var noiseFiles = new List<string>();

                        if (!ZipNeeded(settings))
                        {
                            // Without archiving, each usable point is handled alone and every one
                            // of its files goes out as a separate transfer with its own one-node
                            // XML chain.
                            foreach (var point in tasks
                                                .AllPoints
                                                .Where(i => CanUse(i, selected))
                                                .ToArray())
                            {
                                if (selected.Count > 0 && !selected.Contains(point))
                                {
                                    continue;
                                }

                                // The noise task is converted first, with empty lists, so its
                                // files can be matched by time to the measurement files.
                                var noiseDatFiles = new List<DatFile>();
                                var noiseTask = point.FindNoise();
                                if (noiseTask != null)
                                {
                                    var noises = await this.Convert(
                                        noiseTask, 
                                        new List<DatFile>(), new List<DatFile>(), PdExpertManager.Provider);
                                    if (noises != null)
                                    {
                                        noiseDatFiles.AddRange(noises);
                                    }
                                }

                                // Convert task to DatFile(using real task)
                                var usedNoiseDatFiles = new List<DatFile>();
                                // One point can yield several files; each is sent separately in
                                // the loop below.
                                var files = await this.Convert(
                                    point, noiseDatFiles, usedNoiseDatFiles, PdExpertManager.Provider);
                                if (files?.Count > 0)
                                {
                                    var uploaded = 0;
                                    foreach (var file in files)
                                    {
                                        // Latest noise file recorded before the measurement
                                        var file_noise = noiseDatFiles
                                            .Where(n => n.Time < file.Time)
                                            .OrderByDescending(n => n.Time)
                                            .FirstOrDefault();
                                        // With noise files at times 5 and 8 and a measurement at
                                        // 10, the file at 8 is chosen, while a measurement at 4
                                        // gets none. That noise file is sent ahead of the
                                        // measurement only if not yet sent; when its upload fails
                                        // its name is not recorded, so the next measurement tries
                                        // it again.
                                        if (file_noise != null && !noiseFiles.Contains(file_noise.Name))
                                        {
                                            var noise_task = this.ConvertTask(point, file_noise, new List<DatFile>());
                                            if (await UploadAttempt(false, file_noise.Data,
                                                new List<TORROZO.Conversion.TaskXml>() { noise_task }, control, settings))
                                            {
                                                noiseFiles.Add(file_noise.Name);
                                            }
                                        }

                                        // The measurement XML names the noise file as its
                                        // background only when one was found, and the measurement
                                        // is sent even if that noise upload failed.
                                        var file_task = this.ConvertTask(point, file,
                                            file_noise == null ? new List<DatFile>() : new List<DatFile>() { file_noise });
                                        // Send or upload task
                                        if (await UploadAttempt(false, file.Data, 
                                            new List<TORROZO.Conversion.TaskXml>() { file_task }, control, settings))
                                        {
                                            // Counts successful transfers of this point's files.
                                            uploaded++;
                                        }
                                    }

                                    #region add point to upload
                                    // A point is reported as processed only if every one of its
                                    // files was sent; two of three sent leaves it out of the
                                    // result.
                                    if (uploaded == files.Count)
                                    {
                                        results.Add(point);
                                    }
                                    #endregion
                                }
                            }
                        }
                        else
                        {
                            // With archiving, each main task becomes one transfer: its substation,
                            // equipment and point tree goes into one XML list and all converted
                            // files into one zip.
                            foreach (var group_main in tasks.Tasks.Where(i => i.Group == TaskGroup.MainGrpup))
                            {
                                // Calculate total files
                                var pointTasks = group_main.AllPoints.Where(i => CanUse(i, selected)).ToArray();
                                // Main tasks with no usable point are skipped and produce no
                                // transfer.
                                if (pointTasks.Length == 0)
                                {
                                    continue;
                                }

                                // Points are added to results before conversion; in this branch a
                                // failed archive or upload throws instead of dropping them, so a
                                // finished pass reports all of them.
                                results.AddRange(pointTasks);

                                // Convert to XML
                                var tasksXml = new List<TORROZO.Conversion.TaskXml>();
                                var pointFiles = new List<DatFile>();
                                var noiseFls = new List<DatFile>();
                                // The file count passed here is a placeholder. It is overwritten
                                // below with the real number of converted point files, because
                                // one point can produce several files.
                                var taskXmlMain = this.GetMain(group_main, pointTasks.Length.ToString(),
                                    "1", (TORROZO.Conversion.TaskXmlType)(byte)pointTasks[0].Measurement);
                                // Only the main node is put into the list; substations and lower
                                // levels hang off it as children.
                                tasksXml.Add(taskXmlMain);
                                // Substation and equipment nodes are added only when at least one
                                // usable point lies beneath them, so the XML has no empty
                                // branches.
                                foreach (var group_sub in group_main.Subs.Where(
                                    i => i.Group == TaskGroup.SubGroup))
                                {
                                    // Do not inspect sub tasks without any measurements
                                    if (!group_sub.AllPoints.Any(i => CanUse(i, selected)))
                                    {
                                        continue;
                                    }

                                    var taskXmlSub = this.GetSub(group_sub);
                                    taskXmlMain.Children.Add(taskXmlSub);

                                    foreach (var group_cle in group_sub.Subs.Where(
                                        i => i.Group == TaskGroup.EqGroup))
                                    {
                                        if (!group_cle.AllPoints.Any(i => CanUse(i, selected)))
                                        {
                                            continue;
                                        }
                                        
                                        var taskXmlEq = this.GetCle(group_cle);
                                        taskXmlSub.Children.Add(taskXmlEq);
                                        foreach (var point in group_cle.AllPoints.Where(
                                            i => CanUse(i, selected)))
                                        {
                                            // The progress callback fires once per point, before
                                            // its conversion.
                                            control?.ProcessCallback?.Invoke();

                                            // As in the per-file branch, the noise task is
                                            // converted first and its files are handed to the
                                            // point conversion as candidates.
                                            var noiseTask = point.FindNoise();
                                            var noiseDatFiles = new List<DatFile>() ;
                                            if (noiseTask != null)
                                            {
                                                var noises = await Convert(
                                                    noiseTask, 
                                                    new List<DatFile>(), new List<DatFile>(), PdExpertManager.Provider);
                                                if (noises != null)
                                                {
                                                    noiseDatFiles.AddRange(noises);
                                                }
                                            }
                                            var usedNoiseDatFiles = new List<DatFile>();
                                            var files = await Convert(
                                                point, noiseDatFiles, usedNoiseDatFiles,
                                                PdExpertManager.Provider);

                                            // Add just converted files
                                            if (files != null)
                                            {
                                                // One point node is added per converted file, each
                                                // naming the noise files the conversion reported as
                                                // used, so a point with several files appears
                                                // several times under its equipment.
                                                pointFiles.AddRange(files);
                                                foreach (var file in files)
                                                {
                                                    var taskXmlPoint = GetPoint(point, file.Name, usedNoiseDatFiles);
                                                    taskXmlEq.Children.Add(taskXmlPoint);
                                                }
                                            }

                                            // Noise files are deduplicated by name across the main
                                            // task, so each enters the archive once even when
                                            // several points share it.
                                            foreach (var noiseFile in usedNoiseDatFiles)
                                            {
                                                if (!noiseFls.Any(i => i.Name == noiseFile.Name))
                                                {
                                                    noiseFls.Add(noiseFile);
                                                }
                                            }
                                        }
                                    }
                                }

                                // The count given when the main node was created is replaced by
                                // the number of converted files: three points yielding five files
                                // give FileCount "5".
                                taskXmlMain.FileCount = pointFiles.Count.ToString();

                                // A main task whose points produced no files is not sent.
                                if (tasksXml.Count > 0 && pointFiles.Count > 0)
                                {
                                    // Create zip for sending
                                    var archive = await CreateAsync(
                                        Path.Combine(FileService.TempPath, "tasks.zip"),
                                        pointFiles.Concat(noiseFls));
                                    if (string.IsNullOrEmpty(archive))
                                    {
                                        throw new Exception("ZIP creation error!");
                                    }

                                    // Send zip
                                    var zipbytes = File.ReadAllBytes(archive);
                                    File.Delete(archive);
                                    // A failed archive upload throws; the catch below turns it
                                    // into a restart when a retry was requested, otherwise it
                                    // reaches the caller.
                                    if (!await UploadAttempt(true, zipbytes, tasksXml, control, settings))
                                    {
                                        throw new Exception("ZIP upload error!");
                                    }
                                }
                            }
                        }

                        // A retry requested during the pass makes uploads return false rather than
                        // throw, so the flag is checked here as well; the pass is then discarded
                        // and started again on a new connection.
                        if (control.Retry)
                        {
                            control.Retry = false;
                            await this.Abort();
                            continue;
                        }
                        else 
                        {
                            return results;
                        }
                    }
                    catch
                    {
                        // Exceptions restart the pass only when a retry was requested; the flag is
                        // cleared first so the next pass does not restart again at once.
                        if (control.Retry)
                        {
                            control.Retry = false;
                            await this.Abort();
                            continue;
                        }

                        throw;
                    }
                }
                finally
                {
                    // Runs after every pass, including ones that continue, so the connection is
                    // closed before the next pass reconnects and before the method returns or
                    // throws.
                    await this.Abort();
                }
            }
        }

        /// <summary>
        /// Можно ли отправлять измерение точки
        /// </summary>
        /// <param name="task">Задание точки</param>
        /// <param name="selected">Выбранные задания</param>
        /// <returns>True если можно</returns>
        protected bool CanUse(MeasurementTask task, List<MeasurementTask> selected)
        {
            // Only completed points of the default type qualify, which leaves out the dummy noise
            // tasks that QueryTasksAsync creates with TaskType.Noise.
            var result = task.Group == TaskGroup.PointGroup && task.IsDone
                && task.Type == TaskType.Default;
            
            // An empty selection means every qualifying point is used; otherwise the point must
            // also be in the selection.
            if (result && selected.Count > 0 && !selected.Contains(task))
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// Создать архив zip
        /// </summary>
        /// <param name="filename">Путь до создаваемого файла архива</param>
        /// <param name="files">Общий список файлов</param>
        /// <returns>Путь до создаваемого файла архива, либо null</returns>
        public static async Task<string> CreateAsync(string filename, IEnumerable<DatFile> files)
        {
            // The archive is built on a thread-pool thread; any exception, from deleting the old
            // file to writing an entry, makes the result null instead of propagating.
            return await Task.Run(() =>
            {
                try
                {
                    // An existing file is removed first because opening in ZipArchiveMode.Create
                    // fails when the file already exists.
                    if (File.Exists(filename))
                    {
                        File.Delete(filename);
                    }

                    using (var zip = ZipFile.Open(filename, ZipArchiveMode.Create))
                    {
                        foreach (var f in files)
                        {
                            // Each DatFile becomes one entry named after its Name and holding its
                            // Data bytes unchanged.
                            var entry = zip.CreateEntry(f.Name);
                            var fileContent = f.Data;
                            using (var stream = entry.Open())
                            {
                                stream.Write(fileContent, 0, fileContent.Length);
                            }
                        }
                    }

                    return filename;
                }
                catch
                {
                    return null;
                }
            });
        }

        /// <summary>
        /// Получить Таймаут bluetooth
        /// </summary>
        /// <param name="setting">Параметры измерений</param>
        /// <returns>Таймаут для блютуса в мс</returns>
        private static int GetBluetoothTomeoutMs(KeyValueSettingsCollection setting)
        {
            try
            {
                // "BTO" is a count of seconds: "90" gives 90000 ms, while an empty value or text
                // that is not a whole number gives the 60000 ms default.
                string s = setting["BTO"];
                if (string.IsNullOrEmpty(s))
                {
                    return 60 * 1000;
                }

                var timeout = System.Convert.ToInt32(s) * 1000;
                return timeout;
            }
            catch { return 60 * 1000; }
        }

        /// <summary>
        /// Получить таймаут ожидания заданий
        /// </summary>
        /// <param name="setting">Параметры измерений</param>
        /// <returns>Таймаут ожидания заданий в мс</returns>
        private static int GetWaitTimeoutMs(KeyValueSettingsCollection setting)
        {
            try
            {
                // "TWT" is also in seconds: the default "300" gives 300000 ms, the same five
                // minutes used when the value is empty or unreadable.
                string s = setting["TWT"];
                if (string.IsNullOrEmpty(s))
                {
                    return 5 * 60 * 1000;
                }

                var timeout = System.Convert.ToInt32(s) * 1000;
                return timeout;
            }
            catch { return 5 * 60 * 1000; }
        }

        /// <summary>
        /// Попробовать отправить данные
        /// </summary>
        /// <param name="zip">нужно архивировать</param>
        /// <param name="file">Файл для отправки</param>
        /// <param name="task">Задание</param>
        /// <param name="control">Данные прерывания/перезапуска</param>
        /// <param name="setting">Параметры передачи файлов</param>
        /// <param name="attempts">Ограничение количества попыток</param>
        /// <returns>True если файл успешно отправлен</returns>
        protected async virtual Task<bool> UploadAttempt(bool zip, byte[] file, List<TORROZO.Conversion.TaskXml> task,
            CommCancellationToken control, KeyValueSettingsCollection setting, int attempts = 3)
        {
            // The Bluetooth timeout is read once and applied to each attempt.
            var timeout = GetBluetoothTomeoutMs(setting);
            // Up to attempts sends are tried, three by default; the first success returns true,
            // and with attempts of zero or less the method returns false without sending.
            for (int i = 0; i < attempts; i++)
            {
                // An abort or retry request ends the attempts at once with false, so callers stop
                // sending without waiting for the remaining tries.
                if (control.Abort || control.Retry)
                {
                    return false;
                }

                if (await Upload(zip, file, task, control, timeout))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Отправить один файл
        /// </summary>
        /// <param name="zip">Упаковать перед отправкой</param>
        /// <param name="file">Отправляемый файл</param>
        /// <param name="task">XML структура данных</param>
        /// <param name="control">Контроллер для прерывания, перезапуска</param>
        /// <param name="timeout">Таймаут</param>
        /// <returns>True, если отправлен успешно</returns>
        private async Task<bool> Upload(bool zip, byte[] file, List<TORROZO.Conversion.TaskXml> task,
            CommCancellationToken control, int timeout)
        {
            try
            {
                // The request flags are checked again right before the send, since a retry may
                // have been requested between attempts.
                if (control.Abort || control.Retry)
                {
                    return false;
                }

                // Any exception from the protocol handler, including a null handler after
                // AbortSync, counts as a failed attempt and leads to the next try in
                // UploadAttempt.
                if (await _handler.SendOneAsync(task, file, timeout, zip, control))
                    return true;
                else
                    return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// Отменить действие
        /// </summary>
        public async Task Abort()
        {
            // Setting the flag first lets the polling loop in ReadTaskXml stop with null; the
            // teardown itself runs on a thread-pool thread.
            _isAborted = true;
            await Task.Run(() => this.AbortSync());
        }

        /// <summary>
        /// Остановить выполнение в текущем потоке
        /// </summary>
        private void AbortSync()
        {
            try
            {
                // The interface is disposed before the handler is stopped and unsubscribed; errors
                // from either are ignored.
                _interface?.Dispose();
                if (_handler != null)
                {
                    _handler.Stop();
                    _handler.TaskReceived -= _handler_TaskReceived;
                }
            }
            catch { }
            finally
            {
                // Both references are cleared in every case, so the next CreateHandler starts with
                // a new interface and handler and a repeated Abort has nothing left to release.
                _handler = null;
                _interface = null;
            }
        }

        /// <summary>
        /// Нужно ли запрашивать у пользователя разрешение на загрузку задания
        /// </summary>
        public virtual bool UserConfirmationNeeded => true;

        /// <summary>
        /// Необходимое действие после загрузки
        /// </summary>
        public virtual PostUploadAction PostUploadAction => PostUploadAction.None;

        /// <summary>
        /// Получить форматированный список заданий
        /// </summary>
        /// <param name="settings">Параметры передачи</param>
        /// <param name="control">Данные прерывания/перезапуска</param>
        /// <returns>Сформированное измерение, его подгруппы и точки</returns>
        public virtual async Task<MeasurementTaskList> QueryTasksAsync(
            KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            try
            {
                // ReadTaskXml leaves the connection open; the finally block below closes it
                // whether tasks arrived, the wait ended empty or an exception was thrown.
                var args = await this.ReadTaskXml(settings, control);

                if (args != null)
                {
                    var tasks = new MeasurementTaskList();
                    // These counters run across the whole list, not per parent: if the first main
                    // task has three substations, the first substation of the next main task gets
                    // order 3.
                    var order_main = 0;
                    var order_sub = 0;
                    var order_point = 0;
                    var order_eq = 0;
                    foreach (var tm in args.Tasks)
                    {
                        var mt = new MeasurementTask()
                        {
                            Model = tm.Model,
                            City = tm.City,
                            Group = TaskGroup.MainGrpup,
                            Id = tm.Id,
                            Name = tm.Name,
                            Measurement = (TaskMeasurement)(byte)tm.Type,
                            Order = order_main++
                        };
                        tasks.Tasks.Add(mt);
                        foreach (var ts in tm.Children)
                        {
                            var st = new MeasurementTask(mt)
                            {
                                City = ts.City,
                                Model = ts.Model,
                                Order = order_sub++,
                                Group = TaskGroup.SubGroup,
                                Id = ts.Id,
                                Name = ts.Name,
                                Dydj = ts.Dydj
                            };
                            mt.Subs.Add(st);

                            // Create dummy noise task
                            var noise = new MeasurementTask(st)
                            {
                                Order = int.MinValue,
                                Group = TaskGroup.PointGroup,
                                Name = Translate.Get("NoiseTask"),
                                Priority = TaskPriority.Mandatory,
                                Type = TaskType.Noise,
                                Measurement = (TaskMeasurement)(byte)tm.Type
                            };
                            // For YPPD the substation's own type overrides the main task's type
                            // and the noise task follows it; TORROZO uses the main task's type for
                            // both.
                            if (this.Provider == TORROZO.Conversion.TaskProviderXml.YPPD)
                            {
                                st.Measurement = (TaskMeasurement)(byte)ts.Type;
                                noise.Measurement = st.Measurement;
                            }

                            // The noise task has no node in the received XML, so its localized
                            // name serves as Id; it is added before the equipment tasks and
                            // carries the smallest possible order.
                            noise.Id = noise.Name;
                            st.Subs.Add(noise);

                            foreach (var se in ts.Children)
                            {
                                // Equipment order comes from its serial number when present;
                                // otherwise the shared counter supplies it, and only tasks without
                                // one advance the counter.
                                var sc = new MeasurementTask(st)
                                {
                                    City = se.City,
                                    Model = se.Model,
                                    Order = se.SN ?? order_eq++,
                                    Group = TaskGroup.EqGroup,
                                    Id = se.Id,
                                    Name = se.Name
                                };
                                st.Subs.Add(sc);

                                // Points are sorted by serial number, falling back to their
                                // position when it is missing: children with SN 3, none and 0 at
                                // positions 0, 1 and 2 get keys 3, 1 and 0, so the order becomes
                                // third, second, first; Order below then takes the SN or, when
                                // absent, the next counter value rather than the position.
                                foreach (var sp in se.Children.Select((p, i) => new { p, i }).OrderBy(i => i.p.SN == null ? i.i : i.p.SN.Value).Select(i => i.p))
                                {
                                    var mp = new MeasurementTask(sc)
                                    {
                                        City = sp.City,
                                        Order = sp.SN ?? order_point++,
                                        Group = TaskGroup.PointGroup,
                                        Id = sp.Id,
                                        Name = sp.Name,
                                        Part = sp.Part,
                                        Measurement = (TaskMeasurement)(byte)tm.Type,
                                        Model = sp.Model
                                    };
                                    // As with substations, YPPD points take the substation's type
                                    // instead of the main task's.
                                    if (this.Provider == TORROZO.Conversion.TaskProviderXml.YPPD)
                                    {
                                        mp.Measurement = (TaskMeasurement)(byte)ts.Type;
                                    }

                                    sc.Subs.Add(mp);
                                }
                            }
                        }
                    }

                    return tasks;
                }

                // null means no tasks arrived within the wait timeout, or the wait was aborted.
                return null;
            }
            finally
            {
                await this.Abort();
            }
        }

        /// <summary>
        /// Дождаться получения заданий
        /// </summary>
        /// <param name="settings">Параметры передачи</param>
        /// <param name="control">Данные прерывания/перезапуска</param>
        /// <returns>Полученные задания, либо null</returns>
        protected virtual async Task<TaskEventArgs> ReadTaskXml(
            KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            // The wait timeout comes from "TWT" and starts anew on every reconnect.
            var timeout = TORROZOTaskProvider.GetWaitTimeoutMs(settings);
            TaskEventArgs args;
            while (true)
            {
                _isAborted = false;

                // Each pass clears _tasks and reconnects, so only tasks received on this
                // connection are returned.
                await this.CreateHandler(settings, control);

                // Wait for response
                args = await Task.Run<TaskEventArgs>(() =>
                {
                    // Polls every 10 ms on a thread-pool thread until the handler stores tasks,
                    // the timeout passes, a retry is requested or Abort sets _isAborted; the retry
                    // case tears the connection down at once.
                    var sw = new Stopwatch();
                    sw.Start();

                    while (sw.ElapsedMilliseconds < timeout)
                    {
                        if (control.Retry)
                        {
                            this.AbortSync();
                            return null;
                        }

                        if (_isAborted)
                        {
                            return null;
                        }

                        if (_tasks != null)
                        {
                            return _tasks;
                        }

                        System.Threading.Thread.Sleep(10);
                    }

                    return null;
                });

                // After a retry request the flag is cleared and the wait starts over on a new
                // connection with a full timeout; otherwise the result, possibly null, is
                // returned.
                if (control.Retry)
                {
                    control.Retry = false;
                    continue;
                }
                else
                {
                    break;
                }
            }

            return args;
        }

        /// <summary>
        /// Создать обработчик отправки заданий 
        /// </summary>
        /// <param name="settings">Параметры отправки</param>
        /// <param name="control">Данные прерывания/перезапуска</param>
        /// <returns></returns>
        protected virtual async Task CreateHandler(KeyValueSettingsCollection settings,
            CommCancellationToken control)
        {
            // Creating object to receive task

            _tasks = null;
            // _tasks is cleared above so a result from an earlier session is not taken for this
            // one; Abort closes any previous connection and sets _isAborted, so the flag is reset
            // only afterwards, or a new wait would stop at once.
            await this.Abort();
            _isAborted = false;
            // GetInterface throws on its own failures; the null check covers an override that
            // returns nothing.
            _interface = await this.GetInterface(settings, control);
            if (_interface == null)
            {
                throw new Exception(Translate.Get("TaskProviderConnectionError"));
            }
            _handler = new TORROZOProtocolHandler(_interface);
            // The subscription routes received tasks into _tasks; AbortSync removes it.
            _handler.TaskReceived += _handler_TaskReceived;
        }

        /// <summary>
        /// Отобразить настройки
        /// </summary>
        /// <param name="owner">Страница рормы</param>
        /// <param name="settings">Текущие настройки</param>
        public virtual async Task ShowSettings(Page owner, KeyValueSettingsCollection settings)
        {
            try
            {
                // Opens the settings page on the owner's navigation stack; any failure is shown to
                // the user through OutError instead of being thrown.
                await owner.Navigation.PushAsync(
                    new SDMPProviderSettingsPage(settings, this));
            }
            catch(Exception ex)
            {
                owner.OutError(ex);
            }
        }
    }
}
