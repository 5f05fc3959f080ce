using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO;
using JalvaRel.IO.F73;
using PDUnit;
using PDUnit.Communication;
using PDUnit.Communication.Data;
using PDUnit.Communication.TORROZO;
using PDUnit.DataModel;
using PDUnit.Providers;
using TORROZO.Conversion;
using Xunit;
using File = System.IO.File;
using static EmbeddedRobotics.Tests.Headless;
using static EmbeddedRobotics.Tests.PDUnitHeadless;

namespace EmbeddedRobotics.Tests.PDUnitApp
{
    /// <summary>
    /// Each TORROZO task provider fetches a task list and sends a finished point back in
    /// its own format, against the stand-in of its server.
    /// </summary>
    public class ProviderTests
    {
        private static string PlanXml(string id) => TaskXml.Save(new List<TaskXml>
        {
            new TaskXml { Group = TaskXmlGroup.Task, Id = id, Name = "Plan" + id, Type = (TaskXmlType)3, Children =
            {
                new TaskXml { Group = TaskXmlGroup.Substation, Id = "S", Name = "Station", Children =
                {
                    new TaskXml { Group = TaskXmlGroup.Equipment, Id = "E", Name = "Bay", Children = { new TaskXml { Group = TaskXmlGroup.Point, Id = "P", Name = "Point" } } }
                } }
            } }
        }).ToString();

        /// <summary>Gives the point P a recorded dataset, so it counts as finished.</summary>
        private static async Task<MeasurementTask> Finish(MeasurementTaskList tasks)
        {
            tasks.SetOwners();
            var point = tasks.AllPoints.Single(p => p.Id == "P" || p.Id == "p1");
            point.Files.Add(await Record(FileService.Path, new DateTime(2024, 6, 1, 10, 0, 0)));
            return point;
        }

        internal static byte[] Entry(byte[] zip, Func<string, bool> matches)
        {
            using (var a = new ZipArchive(new MemoryStream(zip)))
            using (var s = a.Entries.First(e => matches(e.Name)).Open())
            using (var m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }

        [Fact]
        public async Task Bluetooth_TaskHostSendsTasksAndConfirmsTheZippedResult()
        {
            Start();
            var folder = Directory.CreateTempSubdirectory("pdunit-taskhost").FullName;
            File.WriteAllText(Path.Combine(folder, "tasks.xml"), PlanXml("T1"));
            using var host = new TaskHost.TaskHostServer(folder);
            var saved = new[] { "ANDROID_STUB_BT_PORT", "ANDROID_STUB_BT_DEVICES" }.ToDictionary(n => n, Environment.GetEnvironmentVariable);
            var control = new CommCancellationToken();
            using var guard = new System.Threading.CancellationTokenSource(20000);
            guard.Token.Register(() => control.Abort = true);
            try
            {
                // every other device goes to port 1, where nothing listens
                Environment.SetEnvironmentVariable("ANDROID_STUB_BT_PORT", $"1;00:11:22:33:44:77={host.Port}");
                Environment.SetEnvironmentVariable("ANDROID_STUB_BT_DEVICES", "PDU-1234=00:11:22:33:44:55;TaskHost=00:11:22:33:44:77");
                var provider = new TORROZOTaskProvider();
                var settings = provider.DefaultSettings();
                settings["BDN"] = "TaskHost";
                settings["TWT"] = "5";

                var tasks = await provider.QueryTasksAsync(settings, control);
                Assert.Equal("PlanT1", tasks.Tasks.Single().Name);
                var point = await Finish(tasks);
                var sent = await provider.UploadTasks(tasks, settings, new List<MeasurementTask>(), control);

                Assert.Same(point, sent.Single());
                var pointXml = TaskXml.Parse(File.ReadAllText(Path.Combine(folder, "tasks.zip.xml")), TaskProviderXml.TORROZO).Single().GetAll(t => t.Group == TaskXmlGroup.Point).Single();
                var dat = Entry(File.ReadAllBytes(Path.Combine(folder, "tasks.zip")), n => n == pointXml.Filename);
                Assert.Equal(dat.Length, BitConverter.ToInt32(dat, 0));
            }
            finally
            {
                foreach (var v in saved)
                    Environment.SetEnvironmentVariable(v.Key, v.Value);
            }
        }

        [Fact]
        public async Task Ftp_TaskFilesAreReadAndTheResultZipPutBesideThem()
        {
            Start();
            var root = Directory.CreateTempSubdirectory("pdunit-ftp").FullName;
            Directory.CreateDirectory(Path.Combine(root, "tasks"));
            File.WriteAllText(Path.Combine(root, "tasks", "PlanT2.xml"), PlanXml("T2"));
            using var ftp = new FtpServer.FtpHost(root, 0, "pd", "unit");
            var provider = new TORROZOTaskProviderCaldario();
            var settings = provider.DefaultSettings();
            settings["FTP"] = $"ftp://127.0.0.1:{ftp.Port}/";
            settings["FTPU"] = "pd";
            settings["FTPP"] = "unit";
            settings["CST"] = "tasks";

            var tasks = await provider.QueryTasksAsync(settings, new CommCancellationToken());
            Assert.Equal("PlanT2", tasks.Tasks.Single().Name);
            await Finish(tasks);
            await provider.UploadTasks(tasks, settings, new List<MeasurementTask>(), new CommCancellationToken());

            var zip = File.ReadAllBytes(Path.Combine(root, "tasks", "PlanT2.zip"));
            var description = TaskXml.Parse(Encoding.UTF8.GetString(Entry(zip, n => n == "filedescrip.xml")).TrimStart('\uFEFF'), TaskProviderXml.Caldario);
            var name = description.Single().GetAll(t => t.Group == TaskXmlGroup.Point).Single().Filename;
            Assert.NotEmpty(Entry(zip, n => n == name));
            Assert.False(File.Exists(Path.Combine(root, "tasks", "PlanT2.xml")));
            Assert.Single(Directory.GetFiles(Path.Combine(root, "tasks"), "PlanT2.xml.*"));

            // With no CST, the files are read from the folder the FTP address names, as listed.
            Directory.CreateDirectory(Path.Combine(root, "plans"));
            File.WriteAllText(Path.Combine(root, "plans", "PlanT3.xml"), PlanXml("T3"));
            settings["FTP"] = $"ftp://127.0.0.1:{ftp.Port}/plans/";
            settings["CST"] = "";
            Assert.Equal("PlanT3", (await provider.QueryTasksAsync(settings, new CommCancellationToken())).Tasks.Single().Name);
        }

        [Fact]
        public async Task Rest_TaskTreeIsFetchedAndTheUploadedPointDiagnosed()
        {
            Start();
            var data = Directory.CreateTempSubdirectory("pdunit-rest").FullName;
            File.WriteAllText(Path.Combine(data, "tasks.json"),
                "[{\"id\":1,\"name\":\"Main\",\"subTasks\":[{\"id\":2,\"name\":\"GIS\",\"type\":\"03\",\"clearances\":[{\"id\":\"c1\",\"name\":\"Bay\",\"testPoints\":[{\"id\":\"p1\",\"name\":\"Point\"}]}]}]}]");
            using var rest = new ZaltadexServer.ZaltadexHost(data, 0, "pd", "unit");
            var provider = new TORROZOTaskProviderZaltadex();
            var settings = provider.DefaultSettings();
            settings["REST"] = rest.Address;
            settings["RESTU"] = "pd";
            settings["RESTP"] = "unit";

            var tasks = await provider.QueryTasksAsync(settings, new CommCancellationToken());
            Assert.Equal(TaskMeasurement.GIS_UHF, tasks.AllPoints.Single(p => p.Id == "p1").Measurement);
            var point = await Finish(tasks);
            await provider.UploadTasks(tasks, settings, new List<MeasurementTask>(), new CommCancellationToken());

            // the point is diagnosed with the PD types its DAT carries
            Assert.Equal(0, point.DiagnosticState);
            var upload = Directory.GetFiles(Path.Combine(data, "uploads")).Single();
            byte[] carried;
            using (var zip = ZipFile.OpenRead(upload))
            using (var dat = zip.Entries.Single(e => e.Name.EndsWith(".dat")).Open())
                carried = DatFileParser.Parse(dat, true).Blocks.Select(b => b.Header).OfType<PRPD_PRPS>().First().PDTypeProbability;
            Assert.Equal(carried.Select((p, t) => (t, (float)p)).Where(d => d.Item2 != 0), point.DiagnosticResults.Select(r => (r.Type, r.Probability)));
        }

        [Fact]
        public async Task Fujian_TaskFileIsReadFromStorageAndTheResultPackageWrittenBack()
        {
            Start();
            var storage = Xamarin.Forms.DependencyService.Get<IFileSystemHelper>().GetRoot();
            var provider = new TORROZOTaskProviderFujian();
            var settings = provider.DefaultSettings();
            // DES with the given all-zero key is refused as a weak key, so the task file is plain
            settings["ENC"] = "0";
            var json = "[{\"MainPlanId\":\"M4\",\"MainPlanName\":\"Plan\",\"PlanId\":\"S\",\"PlanName\":\"Station\",\"Type\":\"6\","
                + "\"EquipmentId\":\"E\",\"EquipmentName\":\"Bay\",\"PointId\":\"P\",\"PointName\":\"Point\",\"OrderNo\":1}]";
            Directory.CreateDirectory(Path.Combine(storage, "sdaa/task"));
            File.WriteAllBytes(Path.Combine(storage, "sdaa/task/03.txt"), provider.PrepareFileContent(json, false));

            var tasks = await provider.QueryTasksAsync(settings, new CommCancellationToken());
            Assert.Equal("Plan", tasks.Tasks.Single().Name);
            await Finish(tasks);
            await provider.UploadTasks(tasks, settings, new List<MeasurementTask>(), new CommCancellationToken());

            var package = File.ReadAllBytes(Path.Combine(storage, "sdaa/data/03/M4/dataPg.zip"));
            var info = Encoding.UTF8.GetString(Entry(package, n => n == "M4.txt"));
            var point = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JTask>>(info).Single();
            Assert.Equal("P", point.PointId);
            Assert.Equal("#01", point.FactoryNo);
            Assert.NotEmpty(Entry(package, n => n == point.Filename));
        }

        [Fact]
        public async Task Zhejiang_TaskFilesAreReadFromTheGrantedStickAndTheResultWrittenBack()
        {
            Start();
            // the USB stick the host plugs in; FileSystemHelper asks for it and MainActivity takes the granted volume
            var usb = Directory.CreateTempSubdirectory("pdunit-usb").FullName;
            Directory.CreateDirectory(Path.Combine(usb, "CustomAccess"));
            File.WriteAllText(Path.Combine(usb, "CustomAccess", "G1.xml"), "<tasks><task group=\"A\" id=\"G1\" name=\"Works\"><task group=\"M\" id=\"M1\" name=\"Station\">"
                + "<task group=\"O\" id=\"E1\" name=\"Bay\"><task group=\"Point\" id=\"P\" name=\"Point\" /></task></task></task></tasks>");
            Environment.SetEnvironmentVariable("ANDROID_STUB_USB_STORAGE", usb);
            try
            {
                var provider = new TORROZOTaskProviderZhejiang();
                var tasks = await provider.QueryTasksAsync(provider.DefaultSettings(), new CommCancellationToken());
                Assert.Equal("Works", tasks.Tasks.Single().Name);
                await Finish(tasks);
                await provider.UploadTasks(tasks, provider.DefaultSettings(), new List<MeasurementTask>(), new CommCancellationToken());

                var xml = TaskXml.Parse(File.ReadAllText(Path.Combine(usb, "CustomAccess", "G1", "M1.xml")), TaskProviderXml.Zhejiang).Single();
                var name = xml.GetAll(t => t.Group == TaskXmlGroup.Point).Single().Filename;
                Assert.NotEmpty(Entry(File.ReadAllBytes(Path.Combine(usb, "CustomAccess", "G1", "M1.zip")), n => n == name));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ANDROID_STUB_USB_STORAGE", null);
            }
        }

        private class Broadcasts : IBroadcast
        {
            public readonly List<Dictionary<string, string>> Sent = new List<Dictionary<string, string>>();
            public void Send(string path, Dictionary<string, string> extras) => Sent.Add(extras);
        }

        [Fact]
        public async Task Broadcast_TaskFileIsReadAndTheResultHandedOutAsZipAndXml()
        {
            Start();
            var file = Path.Combine(FileService.TempPath, "..", "handed.xml");
            File.WriteAllText(file, PlanXml("T3"));
            var provider = new TORROZOTaskProviderBroadcast { FilePath = file };
            var tasks = await provider.QueryTasksAsync(provider.DefaultSettings(), new CommCancellationToken());
            Assert.Equal("PlanT3", tasks.Tasks.Single().Name);
            await Finish(tasks);

            var broadcasts = new Broadcasts();
            App.Broadcast = broadcasts;
            await provider.UploadTasks(tasks, provider.DefaultSettings(), new List<MeasurementTask>(), new CommCancellationToken());
            var sent = broadcasts.Sent.Single();
            Assert.Equal("T3", TaskXml.Parse(File.ReadAllText(sent["XMLNAME"]), TaskProviderXml.Crossplatform).Single().Id);
            using (var zip = ZipFile.OpenRead(sent["ZIPNAME"]))
                Assert.Contains(zip.Entries, e => e.Name.EndsWith(".dat"));
        }
    }
}
