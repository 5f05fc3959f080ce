using System;
using JalvaRel.BLE.Gui.ViewModels;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The ViBlock: its page is a tabbed page (readings, diagnosis, signal) on one view model;
    /// the settings page is its tools page.
    /// </summary>
    public class ViBlockDetails : IDetails
    {
        public const string KEY = "VB";

        public string DeviceType => KEY;
        public bool SettingsVisible => true;
        public bool DataVisible => true;
        public bool NameVisible => false;

        public Page GetDataPage(BleDevice device)
        {
            var page = new TabbedPage { Title = device.Title };
            var model = new ViBlockPageViewModel(device, async e => await BlePageHelper.OutError(page, e));
            model.CreatePlotModels();
            page.Children.Add(new ViBlockPageMainPage(device, model));
            page.Children.Add(new ViBlockPageData(device, model));
            page.Children.Add(new ViBlockPageRaw(device, model));
            return page;
        }

        public Page GetSettingsPage(BleDevice device)
        {
            var model = new ViBlockPageViewModel(device, null);
            model.CreatePlotModels();
            return new ViBlockPage(model);
        }
    }
}
