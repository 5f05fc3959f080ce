/*
 * Holds four channel readings for a page and keeps their shared display range, with channel titles
 * that follow the selected unit. SetMinMax copies buffer bounds from the object returned by
 * GetCurrentPrpd, then widens one common Min/Max across all four channels. Refresh resets the
 * range so the next SetMinMax rebuilds it from current values, and GainChange drives the value
 * colour. Limits start as NaN, and between Refreshes they only grow: the maximum rises and the
 * minimum falls.
 */
using System;
using System.Diagnostics;
using System.Linq;
using JalvaRel.Data;
using JalvaRel.PdExpert;
using PDUnit.DataModel;
using Xamarin.Forms;

namespace PDUnit.ViewModels
{
    class AR700AcPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts at a cast value rather than the enum default, so the setter's equality check
        /// still lets an assignment of the default member through.
        /// </summary>
        private MeasurementType _units = (MeasurementType)255;

        public Stopwatch ShrinkWatch { get; } = new Stopwatch();
        public int CurrentGain { get; set; } = int.MinValue;
        public ACScaleTools ScaleTools { get; } = new ACScaleTools();

        public AR700AcPageViewModel(bool groupScale = false)
        {
            GroupScale = groupScale;
            C0 = new CpmplexParameter { Title = $"{Translate.Get("Channel")} 1" };
            C1 = new CpmplexParameter { Title = $"{Translate.Get("Channel")} 2" };
            C2 = new CpmplexParameter { Title = $"{Translate.Get("Channel")} 3" };
            C3 = new CpmplexParameter { Title = $"{Translate.Get("Channel")} 4" };
            All = new[] { C0, C1, C2, C3 };
        }
        public bool GroupScale { get; }
        public event EventHandler DataTypeChanged;

        protected virtual void OnDataTypeChanged()
        {
            DataTypeChanged?.Invoke(this, new EventArgs());
        }

        public MeasurementType Units
        {
            get => _units;
            set
            {
                if (_units == value)
                {
                    return;
                }
                _units = value;
                // DataTypeChanged is raised before the titles are rewritten, so handlers see the
                // new Units but the old titles. Units other than the two below leave the titles as
                // they were.
                OnDataTypeChanged();
                switch (_units)
                {
                    case MeasurementType.ACO_dBmkV:
                        C0.Title = UnitText($"{Translate.Get("Channel")} 1", Translate.Get("dBmkV"));
                        C1.Title = UnitText($"{Translate.Get("Channel")} 2", Translate.Get("dBmkV"));
                        C2.Title = UnitText($"{Translate.Get("Channel")} 3", Translate.Get("dBmkV"));
                        C3.Title = UnitText($"{Translate.Get("Channel")} 4", Translate.Get("dBmkV"));
                        break;
                    case MeasurementType.Millivolt:
                        C0.Title = UnitText($"{Translate.Get("Channel")} 1", Translate.Get("Mv"));
                        C1.Title = UnitText($"{Translate.Get("Channel")} 2", Translate.Get("Mv"));
                        C2.Title = UnitText($"{Translate.Get("Channel")} 3", Translate.Get("Mv"));
                        C3.Title = UnitText($"{Translate.Get("Channel")} 4", Translate.Get("Mv"));
                        break;
                }
            }
        }
        private static string UnitText(string parameter, string units)
        {
            return parameter + ", " + units;
        }
        public CpmplexParameter C0 { get; }
        public CpmplexParameter C1 { get; }
        public CpmplexParameter C2 { get; }
        public CpmplexParameter C3 { get; }
        public CpmplexParameter[] All { get; }
        public bool IsDefaultScaleChecked { get; private set; }
        /// <summary>
        /// When GetCurrentPrpd returns null, the buffer bounds keep their previous values. The
        /// range is then widened over all four channels, with a floor taken from the readings.
        /// </summary>
        public void SetMinMax(bool fixedScale, int gain, AppSettings settings)
        {
            var prpd = DeviceController.Current.GetCurrentPrpd();
            if (prpd != null)
            {
                foreach (var v in All)
                {
                    v.BufferMin = prpd.Min;
                    v.BufferMax = prpd.Max;
                }
            }
            SetGroupScale(All, false);
        }
        /// <summary>
        /// Widens and never narrows the range of the given parameters. Every Max is raised to the
        /// rounded largest Value when the current largest Max is NaN or below it. Every Min is
        /// lowered to the floor when the smallest Min is NaN or above it. For example, a smallest
        /// Min of 3 and a smallest Value of 2.4 set every Min to 2.
        /// </summary>
        private void SetGroupScale(CpmplexParameter[] values, bool fixedMin)
        {
            var max = values.Max(a => a.Max);
            var maxValue = values.Max(a => a.Value).SmartRound();
            var minS = values.Min(a => a.Min);

            double minValue;
            // With fixedMin the floor is 0 for millivolts and -10 for any other unit. Otherwise it
            // is the smallest Value rounded to a whole number, with midpoints going to the even
            // neighbour, so 2.5 gives 2.
            if (fixedMin)
            {
                if (_units == MeasurementType.Millivolt)
                {
                    minValue = 0;
                }
                else
                {
                    minValue = -10;
                }
            }
            else
            {
                minValue = Math.Round(values.Min(a => a.Value));
            }

            if (double.IsNaN(max) || max < maxValue)
            {
                foreach (var v in values)
                {
                    v.Max = maxValue;
                }
            }
            if (double.IsNaN(minS) || minS > minValue)
            {
                foreach (var v in values)
                {
                    v.Min = minValue;
                }
            }
        }
        /// <summary>
        /// While IsDefaultScaleChecked is set, a call only clears that flag and restarts
        /// ShrinkWatch, keeping the current limits. Otherwise every limit becomes NaN, so the next
        /// SetGroupScale takes its limits straight from the readings.
        /// </summary>
        public void Refresh()
        {
            if (IsDefaultScaleChecked)
            {
                IsDefaultScaleChecked = false;
                ShrinkWatch.Restart();
                return;
            }
            foreach (var i in All)
            {
                i.Min = double.NaN;
                i.Max = double.NaN;
            }
        }
        private bool gainChange;
        public bool GainChange
        {
            get => gainChange;
            // ValueColor is derived from this flag, so both notifications are raised. Assigning
            // the same value again raises nothing.
            set
            {
                if (gainChange == value)
                {
                    return;
                }
                gainChange = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ValueColor));
            }
        }
        /// <summary>
        /// Red while a gain change is flagged, white otherwise.
        /// </summary>
        public Color ValueColor
        {
            get
            {
                if (!GainChange)
                {
                    return Color.White;
                }
                return Color.Red;
            }
        }
    }
}
