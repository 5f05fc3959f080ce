using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.BLE;
using JalvaRel.BLE.Mapping;
using PDUnit.Communication;
using Xamarin.Forms;

namespace EmbeddedRobotics.Tests.BleGui
{
    /// <summary>
    /// Devices and headless pages for the device page tests; the app itself is started by the 004
    /// tests' BleDroidHost (MainActivity, the GATT device stand-in on 127.0.0.1).
    /// </summary>
    internal static class DevicePages
    {
        /// <summary>A device of a template with values at signal addresses.</summary>
        public static BleDevice Device(string key, string address, params (ushort Address, double Value, string Units)[] values)
        {
            var device = new BleDevice
            {
                Template = new SignalGroup { TemplateKey = key, Name = key },
                Address = BleAddress.Parse(address, ':'),
                Updated = DateTime.Now
            };
            foreach (var v in values)
                device.Values.Add(new SignalValue(new Signal { Address = v.Address, Units = v.Units, Title = "S" + v.Address }) { Value = v.Value });
            return device;
        }

        public static T Show<T>(T page) where T : Page
        {
            Forms.Render(page);
            return page;
        }

        public static void Appear(Page page) => ((IPageController)page).SendAppearing();

        public static IEnumerable<Element> All(Element root) =>
            new[] { root }.Concat(((IElementController)root).LogicalChildren.SelectMany(All));

        public static string[] Texts(Element root) => All(root).Select(e => e switch
        {
            Label l => l.Text ?? l.FormattedText?.ToString(),
            Button b => b.Text,
            Entry en => en.Text,
            _ => null
        }).Where(t => t != null).ToArray();

        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
            All(root).OfType<T>().FirstOrDefault(e => match == null || match(e));

        public static Task Until(Func<bool> condition) => BleGuiDroid.BleDroidHost.Until(condition);
    }
}
