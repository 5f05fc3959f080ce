using System.Linq;
using EmbeddedRobotics.Tests.BleGuiDroid;
using JalvaRel.BLE.Gui;
using JalvaRel.BLE.Gui.SignalPages;
using Xamarin.Forms;
using Xunit;
using static EmbeddedRobotics.Tests.BleGui.DevicePages;

namespace EmbeddedRobotics.Tests.BleGui
{
    /// <summary>
    /// Each device opens its own page (SignalPageManager.GetPage) showing its values.
    /// </summary>
    public class DevicePageTests
    {
        [Fact]
        public void EachDeviceOpensItsPageWithItsValues()
        {
            using var host = new BleDroidHost();

            var fdm = Show(SignalPageManager.GetPage(Device("FDM", "00:1A:7D:DA:73:01", (1, 42, ""), (2, 12.34, "A"), (3, 1, ""))));
            Assert.IsType<FDMSignalPage>(fdm);
            Assert.Contains("12.3 A", Texts(fdm));
            Assert.Contains("00042", Texts(fdm));

            var pen = Show(SignalPageManager.GetPage(Device("VPN", "00:1A:7D:DA:73:02", (3, 2.83, ""), (6, 21, ""))));
            Assert.IsType<ViPenSiglalPage>(pen);
            Assert.Contains("V=2.83", Texts(pen));

            var pen2 = Show(SignalPageManager.GetPage(Device("VP2", "00:1A:7D:DA:73:03", (0, 1234, ""), (3, 3.45, ""), (7, 213, ""))));
            var vm2 = ((ViPen2SiglalPage)pen2).BindingContext as JalvaRel.BLE.Gui.ViewModels.ViPen2ViewModel;
            Assert.Contains("V=3.45", Texts(pen2));
            Assert.Equal(1234, vm2.Serial);

            var pdt = Show(SignalPageManager.GetPage(Device("PDT", "00:1A:7D:DA:73:04", (0, 17, ""), (1, 5, ""), (4, 31, ""))));
            Assert.IsType<PDTSiglalPage>(pdt);
            Appear(pdt);
            Assert.Contains("17", Texts(pdt));
            Assert.Contains("31", Texts(pdt));

            var gti = Show(SignalPageManager.GetPage(Device("GT7", "00:1A:7D:DA:73:05")));
            Assert.IsType<GTI7Page>(gti);
            Assert.Same(((GTI7Page)gti).ViewModel, gti.BindingContext);

            var tabs = Assert.IsType<TabbedPage>(Show(SignalPageManager.GetPage(Device(ViBlockDetails.KEY, "00:1A:7D:DA:73:06", (1, 36.5, ""), (5, 2.5, "")))));
            Assert.Equal(new[] { typeof(ViBlockPageMainPage), typeof(ViBlockPageData), typeof(ViBlockPageRaw) }, tabs.Children.Select(c => c.GetType()));
            var main = (ViBlockPageMainPage)tabs.Children[0];
            main.ViewModel.ReadingModel.Refresh(false);
            Assert.Contains("36.5 °C", Texts(main));
        }
    }
}
