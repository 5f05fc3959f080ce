using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PDUnit;
using PDUnit.Communication.Auth;
using PDUnit.Communication.Data;
using PDUnit.Communication.IO;
using PDUnit.DataModel;
using PDUnit.Providers;
using PDUnit.Views;
using Xamarin.Forms;
using Xunit;
using File = System.IO.File;
using static EmbeddedRobotics.Tests.Headless;
using static EmbeddedRobotics.Tests.PDUnitHeadless;

namespace EmbeddedRobotics.Tests.PDUnitApp
{
    /// <summary>
    /// The task list page and its menu, with the cloud provider against the cloud server
    /// stand-in.
    /// </summary>
    public class TaskTests
    {
        /// <summary>A station with one equipment of two points; the first point has a dataset.</summary>
        internal static MeasurementTaskList Plan(string dataset)
        {
            var list = new MeasurementTaskList();
            var main = new MeasurementTask { Group = TaskGroup.MainGrpup, Id = "M1", Name = "Station" };
            var sub = new MeasurementTask(main) { Group = TaskGroup.SubGroup, Id = "S1", Name = "GIS" };
            var eq = new MeasurementTask(sub) { Group = TaskGroup.EqGroup, Id = "E1", Name = "Bay 1" };
            var p1 = new MeasurementTask(eq) { Group = TaskGroup.PointGroup, Id = "P1", Name = "Point 1", Order = 1 };
            var p2 = new MeasurementTask(eq) { Group = TaskGroup.PointGroup, Id = "P2", Name = "Point 2", Order = 2 };
            if (dataset != null)
                p1.Files.Add(dataset);
            main.Subs.Add(sub);
            sub.Subs.Add(eq);
            eq.Subs.Add(p1);
            eq.Subs.Add(p2);
            list.Tasks.Add(main);
            return list;
        }

        internal static async Task<TasksPage> OpenTasks(Type provider)
        {
            (await TaskProviderManager.GetConfigurationAsync()).Selected = provider.FullName;
            await MeasurementTaskManager.SetTasksAsync(null, false);
            var page = new TasksPage();
            var nav = new NavigationPage(page);
            Xamarin.Forms.Forms.Render(nav);
            ((IPageController)page).SendAppearing();
            return page;
        }

        /// <summary>Picks an entry of the page's menu, as the side menu does.</summary>
        internal static void Menu(TasksPage page, string key) => PDUnitHeadless.Menu(new TasksPageMenu { BindingContext = page }, key);

        internal static List<MeasurementTask> Items(TasksPage page) =>
            page.FindByName<ListView>("taskList").ItemsSource.Cast<MeasurementTask>().ToList();

        [Fact]
        public async Task TaskList_GetUploadAllAndOneDeleteSelectedAndLinkedRestore()
        {
            ServerTests.Cloud();
            using (var client = new CloudClient(new ClientInterface("127.0.0.1", 10010)))
                await client.Register(new UserInfo("carl", "secret"));
            LoginStoreService.Service.SaveLogin("carl", "secret");
            var dataset = Path.Combine(FileService.Path, new DateTime(2024, 5, 1, 12, 0, 0).Ticks + ".msrt");
            File.WriteAllBytes(dataset, new byte[] { 7 });
            var userRoot = ServerTests.UserRoot("carl");
            Plan(dataset).Save(Path.Combine(userRoot, CloudClient.PENDINGTASKFILE));

            var page = await OpenTasks(typeof(SmartPDTaskProvider));
            Menu(page, "GetTaskList");
            await Accept();
            await Until(() => Items(page).Count == 2);

            // upload all finished points: only point 1 has a dataset
            Menu(page, "UploadFinished");
            await Accept();
            await Until(() => Directory.EnumerateFiles(userRoot, "*.zip").Any());

            // upload one: the ticked point only
            foreach (var f in Directory.EnumerateFiles(userRoot, "*.zip")) File.Delete(f);
            Menu(page, "UploadSingleTestPoint");
            Items(page)[0].IcChecked = true;
            Click(page.FindByName<Button>("selectionButton"));
            await Accept();
            await Until(() => Directory.EnumerateFiles(userRoot, "*.zip").Any());

            // delete the selected point
            Menu(page, "DeleteSelected");
            Items(page).Single(i => i.Id == "P2").IcChecked = true;
            Click(page.FindByName<Button>("selectionButton"));
            await Until(() => Items(page).Count == 1);

            // delete the linked datasets: the task stays
            Menu(page, "DeleteLinkedDatasets");
            await Accept();
            await Until(() => !File.Exists(dataset));
            Assert.Single(Items(page));

            // delete all, then restore the backup
            Menu(page, "DeleteAll");
            await Accept();
            await Until(() => Items(page).Count == 0);
            Menu(page, "RestoreTasks");
            await Until(() => Items(page).Count == 1);
            Assert.Equal("P1", Items(page)[0].Id);
        }

        [Fact]
        public async Task TaskProvider_IsChosenFromAllProvidersAndItsSettingsEdited()
        {
            Start();
            await OpenTasks(typeof(SmartPDTaskProvider));
            var choose = new TaskProviderPage();
            ((IPageController)choose).SendAppearing();
            var picker = Find<Picker>(choose);
            await Until(() => picker.SelectedItem != null);
            var titles = picker.ItemsSource.Cast<ProviderInfo>().Select(i => i.Name).ToList();
            Assert.Equal(8, titles.Count);
            picker.SelectedItem = picker.ItemsSource.Cast<ProviderInfo>().Single(i => i.Name == typeof(TORROZOTaskProviderCaldario).FullName);
            ((IPageController)choose).SendDisappearing();
            await Until(() => TaskProviderManager.GetProvider().Result is TORROZOTaskProviderCaldario);

            var page = new TasksPage();
            var nav = new NavigationPage(page);
            Xamarin.Forms.Forms.Render(nav);
            Menu(page, "ProviderSettings");
            await Until(() => nav.CurrentPage is SDMPProviderSettingsPageCaldario);
            var settings = (SDMPProviderSettingsPageCaldario)nav.CurrentPage;
            var ftp = Find<Entry>(settings, e => e.Text == "ftp://127.0.0.1/");
            ftp.Text = "ftp://127.0.0.1:2121/";
            await settings.Save();
            var stored = await TaskProviderManager.GetProviderSettings(new TORROZOTaskProviderCaldario());
            Assert.Equal("ftp://127.0.0.1:2121/", stored.Settings["FTP"]);
        }

        [Fact]
        public async Task HandedInTask_FromTheStartIntentAndTheBroadcastIsTaken()
        {
            Start();
            var xml = "<tasks><task group=\"Task\" id=\"T9\" name=\"Handed in\"><task group=\"Substation\" id=\"S9\" name=\"S\">"
                + "<task group=\"Equipment\" id=\"E9\" name=\"E\"><task group=\"Point\" id=\"P9\" name=\"P\" /></task></task></task></tasks>";
            TasksPage.PendingXml = Encoding.UTF8.GetBytes(xml);
            var page = await OpenTasks(typeof(TORROZOTaskProviderBroadcast));
            await Until(() => Items(page).Any(i => i.Id == "P9"));
            Assert.Null(TasksPage.PendingXml);

            var file = Path.Combine(FileService.TempPath, "broadcast.xml");
            File.WriteAllText(file, xml.Replace("9", "8"));
            new PDUnit.Droid.TaskBroadcastReceiver().OnReceive(null, BroadcastIntent(file));
            Assert.Equal(file, TasksPage.FilePath);
            ((IPageController)page).SendDisappearing();
            ((IPageController)page).SendAppearing();
            await Until(() => Items(page).Any(i => i.Id == "P8"));
        }

        private static Android.Content.Intent BroadcastIntent(string file)
        {
            var intent = new Android.Content.Intent("com.melretra.ddjc.CREATTASK");
            intent.PutExtra("FILEPATH", file);
            return intent;
        }
    }
}
