using JalvaRel.BLE.Mapping;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using OxyPlot;
using JalvaRel.BLE;
using JalvaRel.Vibration.Client;
using JalvaRel.Lora;
using OxyPlot.Xamarin.Forms.Skia;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace JalvaRel.BLE.Gui
{
    public static class Utils
    {
        /// <summary>
        /// Any state other than Alarm, Warning or Ok yields null, or green.png when greenDefault is
        /// set.
        /// </summary>
        public static string GetStateImage(this ThresholdState state, bool greenDefault = false)
        {
            switch (state)
            {
                case ThresholdState.Alarm: return "red.png";
                case ThresholdState.Warning: return "gold.png";
                case ThresholdState.Ok: return "green.png";
            }

            return greenDefault ? "green.png" : null;
        }
    }
}
