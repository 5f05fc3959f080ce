using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using JalvaRel.Data;
using JalvaRel.Data.TDM;
using JalvaRel.IO;
using JalvaRel.IO.F73;
using PDUnit.DataModel;
using PDUnit.Droid;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;

namespace EmbeddedRobotics.Tests
{
    /// <summary>
    /// The one headless Xamarin.Forms harness of the tests: stubs/Android's Forms.Init (once per process),
    /// waits, clicks and the dialogs the app shows (Forms.Dialogs).
    /// </summary>
    internal static class Headless
    {
        /// <summary>Forms.Init as an activity does; dialogs an earlier test left open are dismissed.</summary>
        public static void Init()
        {
            if (!Xamarin.Forms.Forms.IsInitialized)
                Xamarin.Forms.Forms.Init(new Activity(), null);
            Xamarin.Forms.Forms.Dialog[] open;
            lock (Xamarin.Forms.Forms.Dialogs)
                open = Xamarin.Forms.Forms.Dialogs.ToArray();
            foreach (var dialog in open)
                dialog.Answer(null);
        }

        public static string OpenDialogs()
        {
            lock (Xamarin.Forms.Forms.Dialogs)
                return string.Join(" | ", Xamarin.Forms.Forms.Dialogs);
        }

        /// <summary>Waits (up to 10 s) until condition holds; on timeout the open dialogs are the message.</summary>
        public static async Task Until(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("open dialogs: " + OpenDialogs());
                await Task.Delay(20);
            }
        }

        /// <summary>Waits (up to 10 s) for the app's task; a dialog it waits on is the timeout's message.</summary>
        public static async Task Done(Task task)
        {
            await Until(() => task.IsCompleted);
            await task;
        }

        public static void Click(Button button) => ((IButtonController)button).SendClicked();

        public static IEnumerable<Element> Descendants(Element root) =>
            ((IElementController)root).LogicalChildren.SelectMany(c => new[] { c }.Concat(Descendants(c)));

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
            new[] { root }.Concat(Descendants(root)).OfType<T>().FirstOrDefault(t => match == null || match(t));

        /// <summary>Waits for the dialog whose message contains text (null: any) and answers it with its first button.</summary>
        public static async Task<Xamarin.Forms.Forms.Dialog> Accept(string text = null)
        {
            Xamarin.Forms.Forms.Dialog Dialog() { lock (Xamarin.Forms.Forms.Dialogs) return Xamarin.Forms.Forms.Dialogs.FirstOrDefault(d => text == null || (d.Message ?? "").Contains(text)); }
            await Until(() => Dialog() != null);
            var dialog = Dialog();
            dialog.Answer(dialog.Buttons.First());
            return dialog;
        }
    }

    /// <summary>
    /// PDUnit as the host starts it (SplashScreen, then MainActivity), again only when MainActivity has
    /// finished; each test gets the app's main page back and its own data folder.
    /// </summary>
    internal static class PDUnitHeadless
    {
        private static readonly object Sync = new object();
        private static MainActivity _main;
        private static PDUnit.IBroadcast _broadcast;

        public static MainActivity Main => _main;

        public static PDUnit.App Start()
        {
            lock (Sync)
            {
                Headless.Init();
                // each test's own storage, as the host's setting gives it
                Environment.SetEnvironmentVariable("ANDROID_STUB_DATA", Xamarin.Essentials.FileSystem.Root = Directory.CreateTempSubdirectory("pdunit").FullName);
                // started again when another app's activity came to the front: MainActivity finishes when stopped
                if (_main == null || _main.IsFinishing)
                {
                    ActivityManager.Start(new Intent(Android.App.Application.Context, typeof(SplashScreen)) { Action = Intent.ActionMain });
                    _main = ActivityManager.Stack.OfType<MainActivity>().Last();
                    _broadcast = PDUnit.App.Broadcast;
                }
                else
                {
                    // back to the start page and the about menu, as the app does after a task was handed in
                    Application.Current = _main.FormsApplication;
                    ((PDUnit.App)_main.FormsApplication).ResetMainPage();
                }
                var app = (PDUnit.App)_main.FormsApplication;
                PDUnit.App.Broadcast = _broadcast;
                return app;
            }
        }

        /// <summary>
        /// Records a dataset as a measurement does (RuntimePlayer, then the footer conversion) on
        /// channel 0, a cloud at 45 and 225 degrees.
        /// </summary>
        public static async Task<string> Record(string folder, DateTime time)
        {
            string file;
            using (var rec = new RuntimePlayer(folder, time))
            {
                for (int i = 0; i < 20; i++)
                {
                    var desc = new MonitorDataDescriptor { Time = time.AddMilliseconds(20 * i), Freq = 50 };
                    var ch = new MonitorData(0) { Parent = desc, IsEnabled = true, IsReady = true, IsUHF = true, SinCount = 50, PDI = 4 };
                    ch.Pulses.AddRange(Enumerable.Range(0, 40).Select(k => new BriefPulse(ch) { Amp = -60 + k % 20, Phase = (k % 2 == 0 ? 45 : 225) + k % 5 }));
                    desc.Data.Add(ch);
                    await rec.AppendAsync(new MonitorDataObtainedEventArgs(desc, null, null));
                }
                file = rec.Filename;
            }
            using (var conv = new RuntimePlayer(file, false))
                conv.Convert();
            return file;
        }

        /// <summary>Picks an entry of a page's side menu (its ListView "listView") by its text's key.</summary>
        public static void Menu(Element menu, string key)
        {
            var list = menu.FindByName<ListView>("listView");
            list.SelectedItem = list.ItemsSource.Cast<object>().Single(i => (string)i.GetType().GetProperty("ListViewText").GetValue(i) == PDUnit.Translate.Get(key));
        }
    }
}
