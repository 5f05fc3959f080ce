/*
 * Exchanges measurement tasks through JSON files in device storage, optionally DES-encrypted and
 * hex-encoded. Reading loads 03.txt from the task folder and rebuilds its flat rows into a
 * four-level TaskXml tree: main plan, substation plan, equipment and measuring point. Uploading
 * walks that tree back down into one JTask row per point and fills in the results. For each main
 * plan it then writes a dataPg.zip holding the extracted measurement archive plus the plan's JSON
 * file into a per-plan data folder. GetType and BackType translate between the numeric type codes
 * in the JSON and TaskXmlType, and both directions use the same key and hex encoding.
 */
using Newtonsoft.Json;
using PDUnit.Communication;
using PDUnit.Communication.TORROZO;
using PDUnit.DataModel;
using PDUnit.Views;
using TORROZO.Conversion;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace PDUnit.Providers
{
    public class TORROZOTaskProviderFujian : TORROZOTaskProvider
    {
        /// <summary>
        /// Relative to the root from IFileSystemHelper; used only while TaskFolder is still empty.
        /// </summary>
        private const string TASKPATH = "sdaa/task/";
        public override string Title
        {
            get { return Translate.Get("TORROZOTaskProviderFujian"); }
        }
        protected override bool ZipNeeded(KeyValueSettingsCollection settings)
        {
            return true;
        }

        /// <summary>
        /// An ENC value of "1" turns encryption on for both reading and writing; any other value
        /// means plain text. FN is copied into FactoryNo of every row written.
        /// </summary>
        public override KeyValueSettingsCollection DefaultSettings()
        {
            return new KeyValueSettingsCollection()
            {
                Items =
                {
                    new KeyValue(){ Key = "FMTD", Value = "1" },
                    new KeyValue(){ Key = "FMT", Value = "1" },
                    new KeyValue(){ Key = "AJ", Value = "1" },
                    new KeyValue(){ Key = "FN", Value = "#01" },
                    new KeyValue(){ Key = "ENC", Value = "1" },
                }
            };
        }

        public override bool UserConfirmationNeeded => false;

        public override TaskProviderXml Provider => TaskProviderXml.CrossplatformFujian;

        /// <summary>
        /// Delegates to the Caldario converter; isNoise is not passed on.
        /// </summary>
        public override async Task<List<DatFile>> Convert(MeasurementTask task, List<DatFile> noiseFiles, List<DatFile> usedNoise, PdExpertResultProvider provider, bool isNoise = false)
        {
            return await TORROZODatFileConverterCaldario.Convert(task, noiseFiles, usedNoise, provider);
        }

        protected override Task<ICommunicationInterface> GetInterface(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            return Task.FromResult((ICommunicationInterface)null);
        }

        /// <summary>
        /// One key is shared by decryption of 03.txt and encryption of the result files.
        /// </summary>
        private readonly byte[] _key = DESUtils.StringToByteArray("0000000000000000");
        /// <summary>
        /// Can be set from outside. When it is empty, ReadTaskXml fills it with the default under
        /// the storage root, and later calls keep that value.
        /// </summary>
        public string TaskFolder { get; set; }

        /// <summary>
        /// Returns an empty list, not an error, when 03.txt is absent; only that exact name at the
        /// top level of TaskFolder is searched. FilePath is cleared in finally even though this
        /// read does not use it.
        /// </summary>
        protected override async Task<TaskEventArgs> ReadTaskXml(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            try
            {
                var encrypt = settings["ENC"] == "1";

                var helper = DependencyService.Get<IFileSystemHelper>();
                if (string.IsNullOrEmpty(TaskFolder))
                {
                    TaskFolder = Path.Combine(helper.GetRoot(), TASKPATH);
                }

                var root = new List<TaskXml>();
                var file = Directory.EnumerateFiles(TaskFolder, "03.txt", SearchOption.TopDirectoryOnly).FirstOrDefault();
                if (file == null)
                {
                    return new TaskEventArgs(root);
                }

                await Task.Run(() =>
                {
                    var bytes = File.ReadAllBytes(file);
                    var content = Encoding.UTF8.GetString(bytes);
                    // An encrypted file holds hex text. It is turned back into bytes,
                    // DES-decrypted and read as UTF-8, which reverses PrepareFileContent.
                    if (encrypt)
                    {
                        bytes = DESUtils.Decrypt(DESUtils.StringToByteArray(content), _key);
                        content = Encoding.UTF8.GetString(bytes);
                    }

                    // Expects a JSON array of rows whose property names match JTask.
                    var tasks = JsonConvert.DeserializeObject<JTask[]>(content);

                    for (var index = 0; index < tasks.Length; index++)
                    {
                        var item = tasks[index];
                        // Rows without a type are dropped entirely, together with the plan,
                        // equipment and point they would have added.
                        if (string.IsNullOrEmpty(item.Type))
                        {
                            continue;
                        }

                        // Convert.ToInt32 throws on a non-numeric code, which fails the whole
                        // read; numeric codes outside 1 to 6 become Undefined.
                        var type = GetType(System.Convert.ToInt32(item.Type));
                        // Each level is looked up by Id only among its own parent's children, so
                        // rows sharing main plan, plan and equipment merge into one branch, while
                        // the same equipment Id under two plans gives two nodes. The main plan's
                        // City and Name come from the first row that creates it.
                        var main = root.FirstOrDefault(r => r.Id == item.MainPlanId);
                        if (main == null)
                        {
                            main = new TaskXml
                            {
                                City = item.City,
                                Id = item.MainPlanId,
                                Name = item.MainPlanName,
                                Group = TaskXmlGroup.AcidProject
                            };

                            root.Add(main);
                        }

                        var pl = main.Children.FirstOrDefault(i => i.Id == item.PlanId);
                        if (pl == null)
                        {
                            pl = new TaskXml
                            {
                                Id = item.PlanId,
                                Name = item.PlanName,
                                Dydj = item.VoltageLevel,
                                Group = TaskXmlGroup.SubstationPlan,
                                Type = type,
                            };

                            main.Children.Add(pl);
                        }

                        // Plan and equipment types are overwritten by each later row, so the last
                        // row in the file decides a node's type.
                        if (pl.Type != type)
                        {
                            pl.Type = type;
                        }

                        var eq = pl.Children.FirstOrDefault(i => i.Id == item.EquipmentId);
                        if (eq == null)
                        {
                            eq = new TaskXml
                            {
                                Id = item.EquipmentId,
                                Name = item.EquipmentName,
                                Group = TaskXmlGroup.Equipment,
                                Dydj = item.VoltageLevel,
                                Model = item.EquipmentModel,
                                Type = type,
                            };

                            pl.Children.Add(eq);
                        }

                        if (eq.Type != type)
                        {
                            eq.Type = type;
                        }

                        // A point Id repeated under the same equipment keeps the first row's data;
                        // later duplicates are ignored.
                        var pointItem = eq.Children.FirstOrDefault(i => i.Id == item.PointId);
                        if (pointItem == null)
                        {
                            pointItem = new TaskXml
                            {
                                City = item.City,
                                Id = item.PointId,
                                Name = item.PointName,
                                Group = TaskXmlGroup.Point,
                                Dydj = item.VoltageLevel,
                                Type = type,
                                SN = item.OrderNo
                            };

                            eq.Children.Add(pointItem);
                        }
                    }
                });

                return new TaskEventArgs(root);
            }
            finally
            {
                FilePath = null;
            }
        }

        /// <summary>
        /// Formats readings with a dot decimal separator whatever the device culture, so 12.5 is
        /// never written as 12,5.
        /// </summary>
        private readonly NumberFormatInfo nfi = new NumberFormatInfo
        {
            NumberDecimalSeparator = "."
        };

        /// <summary>
        /// Example: code 6 gives Total and 1 gives TotalN; 0, 7 or a negative code gives Undefined.
        /// </summary>
        private static TaskXmlType GetType(int type)
        {
            switch (type)
            {
                case 6:
                    return TaskXmlType.Total;
                case 1:
                    return TaskXmlType.TotalN;
                case 2:
                    return TaskXmlType.Radiation;
                case 3:
                    return TaskXmlType.Brush;
                case 4:
                    return TaskXmlType.Capacitor;
                case 5:
                    return TaskXmlType.Grid;
                default:
                    return TaskXmlType.Undefined;
            }
        }
        /// <summary>
        /// Inverse of GetType, so a known type survives a read and write unchanged. Undefined,
        /// including a code such as 9 that was unknown on read, is written back as 0.
        /// </summary>
        private static int BackType(TaskXmlType type)
        {
            switch (type)
            {
                case TaskXmlType.Total:
                    return 6;
                case TaskXmlType.TotalN:
                    return 1;
                case TaskXmlType.Radiation:
                    return 2;
                case TaskXmlType.Brush:
                    return 3;
                case TaskXmlType.Capacitor:
                    return 4;
                case TaskXmlType.Grid:
                    return 5;
                default:
                    return 0;
            }
        }
        protected override Task CreateHandler(KeyValueSettingsCollection settings, CommCancellationToken control)
        {
            return Task.CompletedTask;
        }
        public override async Task ShowSettings(Xamarin.Forms.Page owner, KeyValueSettingsCollection settings)
        {
            try
            {
                await owner.Navigation.PushAsync(new SDMPProviderFujianSettingsPage(settings, this));
            }
            catch (Exception ex)
            {
                await owner.OutErrorAsync(ex);
            }
        }

        /// <summary>
        /// Makes one pass per main plan in task and reuses the archive bytes in file for every
        /// plan. Any exception ends the whole upload with false, and plans already written stay in
        /// place.
        /// </summary>
        protected override async Task<bool> UploadAttempt(bool zip, byte[] file, List<TaskXml> task, CommCancellationToken control, KeyValueSettingsCollection setting, int attempts = 3)
        {
            try
            {
                var encrypt = setting["ENC"] == "1";
                var helper = DependencyService.Get<IFileSystemHelper>();
                foreach (var item in task)
                {
                    var root = new List<JTask>();
                    // Per-plan folder under sdaa/data/03; EnsureInside rejects an Id such as ../x
                    // that would resolve outside it.
                    var resultPath = Path.Combine(helper.GetRoot(), "sdaa/data/03/" + item.Id + "/");
                    EnsureInside(Path.Combine(helper.GetRoot(), "sdaa/data/03/"), resultPath);
                    if (!Directory.Exists(resultPath))
                    {
                        Directory.CreateDirectory(resultPath);
                    }
                    // Flattens the tree three levels down, and only points become rows, so a plan
                    // or equipment without points produces nothing.
                    foreach (var planItem in item.Children)
                    {
                        foreach (var equipmentItem in planItem.Children)
                        {
                            foreach (var point in equipmentItem.Children)
                            {
                                // A point without its own City falls back to the main plan's,
                                // voltage level comes from the plan rather than the point, and a
                                // missing SN becomes 0. BackgroundResult is null when ReadingNoise
                                // is NaN, so a missing noise reading is written as JSON null
                                // rather than "NaN".
                                root.Add(new JTask
                                {
                                    City = string.IsNullOrEmpty(point.City) ? item.City : point.City,
                                    EquipmentId = equipmentItem.Id,
                                    EquipmentModel = equipmentItem.Model,
                                    EquipmentName = equipmentItem.Name,
                                    FactoryNo = setting["FN"],
                                    MainPlanId = item.Id,
                                    MainPlanName = item.Name,
                                    OrderNo = point.SN.GetValueOrDefault(0),
                                    PlanId = planItem.Id,
                                    PlanName = planItem.Name,
                                    PointId = point.Id,
                                    PointName = point.Name,
                                    VoltageLevel = planItem.Dydj,
                                    Type = BackType(point.Type).ToString(),
                                    Filename = point.Filename,
                                    BackgroundFilename = point.Bgfilename,
                                    TaskResult = point.Reading.ToString(nfi),
                                    BackgroundResult = double.IsNaN(point.ReadingNoise) ? null : point.ReadingNoise.ToString(nfi)
                                });
                            }
                        }
                    }

                    // Serialized without indentation; PrepareFileContent still strips any newline
                    // characters before writing.
                    var json = JsonConvert.SerializeObject(root.ToArray(), Formatting.None);

                    // Temp is cleared per plan so the extraction folder holds only this plan's
                    // archive contents before repacking.
                    await FileService.ClearTempAsync();

                    var resultFile = Path.Combine(FileService.TempPath, "fujian.zip");
                    File.WriteAllBytes(resultFile, file);

                    var resultFolder = Path.Combine(FileService.TempPath, "fujian");
                    if (!Directory.Exists(resultFolder))
                    {
                        Directory.CreateDirectory(resultFolder);
                    }

                    await ZipTools.ExtractAsync(resultFile, resultFolder, false);

                    // The JSON file is named after the main plan Id and placed beside the
                    // extracted files, and its path is checked so that it stays within that
                    // folder.
                    var infoPath = Path.Combine(resultFolder, item.Id + ".txt");
                    EnsureInside(resultFolder, infoPath);
                    await Task.Run(() =>
                    {
                        File.WriteAllBytes(infoPath, PrepareFileContent(json, encrypt));
                    });

                    var final = Path.Combine(FileService.TempPath, "dataPg.zip");
                    // Only files at the top of the folder are passed, so subfolders from the
                    // archive do not go into dataPg.zip.
                    await ZipTools.CreateAsync(final, Directory.GetFiles(resultFolder));

                    // An existing dataPg.zip is deleted first because File.Move does not
                    // overwrite; the new archive is built in temp and moved in.
                    var zipFile = Path.Combine(resultPath, "dataPg.zip");
                    if (File.Exists(zipFile))
                    {
                        File.Delete(zipFile);
                    }

                    File.Move(final, zipFile);

                    await FileService.FileScanAsync(new[] { zipFile });
                }

                // Reached only after every plan has been written.
                await FileService.ClearTempAsync();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes two uppercase hex digits per byte, so {0x0A, 0xFF} becomes "0AFF"; an empty array
        /// gives an empty string.
        /// </summary>
        public static string ByteArrayToString(byte[] ba)
        {
            var hex = new StringBuilder(ba.Length * 2);
            foreach (var ch in ba)
            {
                hex.AppendFormat("{0:X2}", ch);
            }
            return hex.ToString();
        }
        /// <summary>
        /// Produces the bytes written to the plan's txt file, after removing newline characters.
        /// Without encryption these are the plain UTF-8 text. With encryption they are the UTF-8 of
        /// the uppercase hex of the DES ciphertext, which the decoding in ReadTaskXml reverses.
        /// </summary>
        public byte[] PrepareFileContent(string content, bool encrypt)
        {
            content = content.Replace("\n", String.Empty);
            if (encrypt)
            {
                var base64 = ByteArrayToString(DESUtils.Encrypt(Encoding.UTF8.GetBytes(content), _key));
                return Encoding.UTF8.GetBytes(base64);
            }
            else
            {
                return Encoding.UTF8.GetBytes(content);
            }
        }

        private static string GetName(DateTime value)
        {
            return $"{value.Year:d4}{value.Month:d2}{value.Day:d2}{value.Hour:d2}{value.Minute:d2}{value.Second:d2}";
        }
        /// <summary>
        /// Same check as in the broadcast provider, except that a path equal to the base folder
        /// itself is also accepted. The trailing separator keeps prefixes such as data/03 and
        /// data/030 apart.
        /// </summary>
        private static void EnsureInside(string folder, string path)
        {
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            var prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal) && !string.Equals(fullPath, basePath, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("Invalid task id!");
            }
        }
        private string Send(byte[] file, TaskXml task)
        {
            try
            {
                var zip = Path.Combine(FileService.Broadcast, "temp.zip");
                if (File.Exists(zip))
                {
                    File.Delete(zip);
                }

                File.WriteAllBytes(zip, file);

                ZipFile.ExtractToDirectory(zip, FileService.TempPath);
                File.Delete(zip);

                var xml = TaskXml.Save(new List<TaskXml> { task });
                xml.Save(Path.Combine(FileService.TempPath, "filedescrip.xml"));

                var path = Path.Combine(FileService.Broadcast, task.Id + GetName(DateTime.Now) + ".zip");
                EnsureInside(FileService.Broadcast, path);

                ZipFile.CreateFromDirectory(FileService.TempPath, path);
                return path;
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Flat JSON row for one measuring point, used both to read the task file and to write results;
    /// Newtonsoft matches JSON properties to these names. Type holds the numeric code as text, read
    /// through GetType and written through BackType.
    /// </summary>
    public class JTask
    {
        //编号：计划任务编号 主计划id
        public string MainPlanId { get; set; }
        //名称: 计划任务名称 主计划名称
        public string MainPlanName { get; set; }
        //编号：变电站编号 计划Id
        public string PlanId { get; set; }
        //名称: 变电站名称 
        public string PlanName { get; set; }
        //电压等级：kV: null 
        public string VoltageLevel { get; set; }
        //任务类型: 1: 匝间: 2:电晕: 3:变压器: 4:电容器断开测量: 5:氧化锌避雷器: 6:超声局部放电测量 
        public string Type { get; set; }
        //编号：设备编号 式样电晕编号
        public string EquipmentId { get; set; }
        //名称: 设备名称
        public string EquipmentName { get; set; }
        //设备类型: 型号: 
        public string EquipmentModel { get; set; }
        //点位编码：测试点编码 测试点编号
        public string PointId { get; set; }
        //测试点名称: 
        public string PointName { get; set; }
        //点序号：SN：
        public int OrderNo { get; set; }
        //测试地点City: 
        public string City { get; set; }
        //文件名: 
        public string Filename { get; set; }

        //背景文件名： null： 
        public string BackgroundFilename { get; set; }
        //背景结果（背景值）： null: 
        public string BackgroundResult { get; set; }
        //任务结果（任务值）： 
        public string TaskResult { get; set; }
        //厂家编号： null：
        public string FactoryNo { get; set; }
    }
}
