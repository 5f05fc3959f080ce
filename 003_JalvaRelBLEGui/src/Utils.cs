using JalvaRel.BLE.Mapping;
using JalvaRel.BLE.Universal.Collections;
using JalvaRel.BLE.Universal.Models;
using JalvaRel.BLE.Universal.ViewModels;
using JalvaRel.Data.Entity;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using JalvaRel.BLE.ViewModel;
using OxyPlot;
using JalvaRel.BLE.Universal.Properties;
using JalvaRel.BLE;
using JalvaRel.Vibration.Client;
using JalvaRel.Lora;
using JalvaRel.BLE.Universal;
using OxyPlot.Xamarin.Forms.Skia;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace JalvaRel.BLE.Gui
{
    public static class Utils
    {
        /// <summary>
        /// Any state other than RED, YELLOW or GREEN yields null, or green.png when greenDefault is
        /// set.
        /// </summary>
        public static string GetStateImage(this ThresholdState state, bool greenDefault = false)
        {
            switch (state)
            {
                case ThresholdState.RED: return "red.png";
                case ThresholdState.YELLOW: return "gold.png";
                case ThresholdState.GREEN: return "green.png";
            }

            return greenDefault ? "green.png" : null;
        }
    }
}
