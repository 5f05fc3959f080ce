/*
 * Holds RMS, peak, 50 and 100 readings for a page and keeps their display ranges and unit labels
 * in step with the chosen unit. A change of unit or of extension raises DataTypeChanged. SetMinMax
 * copies buffer bounds from the current prpd and then widens ranges either per pair (Rms with
 * Peak, P50 with P100) or across all four. CheckDefaultFixedScale installs fixed starting limits
 * that survive one Refresh. The next Refresh resets limits to NaN, so SetGroupScale rebuilds them
 * from live values.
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
    class AcPageViewModel : BaseViewModel
    {
        /// <summary>
        /// This cast start value lets a first assignment of the enum default still pass the
        /// equality check in Units.
        /// </summary>
        private MeasurementType _units = (MeasurementType)255;
        private int _acExtension;

        /// <summary>
        /// Both start as the label plus an empty unit. Units replaces both and raises their change
        /// notifications itself, because these plain properties raise none.
        /// </summary>
        public string PeakRms { get; set; } = UnitText(Translate.Get("PeakRms"), string.Empty);
        public string F50F100 { get; set; } = UnitText(Translate.Get("F50F100"), string.Empty);
        public Stopwatch ShrinkWatch { get; } = new Stopwatch();
        public int CurrentGain { get; set; } = int.MinValue;
        public ACScaleTools ScaleTools { get; } = new ACScaleTools();

        public AcPageViewModel(bool groupScale = false)
        {
            GroupScale = groupScale;
            Rms = new CpmplexParameter { Title = Translate.Get("AC_Rms") };
            Peak = new CpmplexParameter { Title = Translate.Get("AC_Peak") };
            P50 = new CpmplexParameter { Title = Translate.Get("AC_50") };
            P100 = new CpmplexParameter { Title = Translate.Get("AC_100") };
            All = new[] { Rms, Peak, P50, P100 };
            PR = new[] { Rms, Peak };
            F12 = new[] { P50, P100 };
        }
        public void ClearAverage()
        {
            foreach (var v in All)
            {
                v.CkearAverage();
            }
        }
        public bool GroupScale { get; }

        /// <summary>
        /// Any change raises DataTypeChanged, the same event a unit change raises, and with empty
        /// arguments, so listeners cannot tell which of the two changed.
        /// </summary>
        public int ACExtension
        {
            get => _acExtension;
            set
            {
                if (_acExtension == value)
                {
                    return;
                }
                _acExtension = value;
                OnDataTypeChanged();
            }
        }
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
                // The event fires before the labels are rewritten. In the default branch only the
                // two combined labels change, and the four parameter titles keep their previous
                // text.
                OnDataTypeChanged();
                switch (_units)
                {
                    case MeasurementType.ACO_dBmkV:
                        Rms.Title = UnitText(Translate.Get("AC_Rms"), Translate.Get("dBmkV"));
                        Peak.Title = UnitText(Translate.Get("AC_Peak"), Translate.Get("dBmkV"));
                        P50.Title = UnitText(Translate.Get("AC_50"), Translate.Get("dBmkV"));
                        P100.Title = UnitText(Translate.Get("AC_100"), Translate.Get("dBmkV"));
                        PeakRms = UnitText(Translate.Get("PeakRms"), Translate.Get("dBmkV"));
                        F50F100 = UnitText(Translate.Get("F50F100"), Translate.Get("dBmkV"));
                        break;
                    case MeasurementType.Millivolt:
                        Rms.Title = UnitText(Translate.Get("AC_Rms"), Translate.Get("Mv"));
                        Peak.Title = UnitText(Translate.Get("AC_Peak"), Translate.Get("Mv"));
                        P50.Title = UnitText(Translate.Get("AC_50"), Translate.Get("Mv"));
                        P100.Title = UnitText(Translate.Get("AC_100"), Translate.Get("Mv"));
                        PeakRms = UnitText(Translate.Get("PeakRms"), Translate.Get("Mv"));
                        F50F100 = UnitText(Translate.Get("F50F100"), Translate.Get("Mv"));
                        break;
                    case MeasurementType.dBmV:
                        Rms.Title = UnitText(Translate.Get("AC_Rms"), Translate.Get("dBmV"));
                        Peak.Title = UnitText(Translate.Get("AC_Peak"), Translate.Get("dBmV"));
                        P50.Title = UnitText(Translate.Get("AC_50"), Translate.Get("dBmV"));
                        P100.Title = UnitText(Translate.Get("AC_100"), Translate.Get("dBmV"));
                        PeakRms = UnitText(Translate.Get("PeakRms"), Translate.Get("dBmV"));
                        F50F100 = UnitText(Translate.Get("F50F100"), Translate.Get("dBmV"));
                        break;
                    default:
                        PeakRms = UnitText(Translate.Get("PeakRms"), Translate.Get("DBM"));
                        F50F100 = UnitText(Translate.Get("F50F100"), Translate.Get("DBM"));
                        break;
                }
                // These explicit notifications are needed because PeakRms and F50F100 raise none
                // of their own. Every change of unit, the default branch included, reaches these
                // two lines.
                OnPropertyChanged(nameof(PeakRms));
                OnPropertyChanged(nameof(F50F100));
            }
        }
        private static string UnitText(string parameter, string units)
        {
            return parameter + ", " + units;
        }
        public CpmplexParameter Rms { get; }
        public CpmplexParameter Peak { get; }
        public CpmplexParameter P50 { get; }
        public CpmplexParameter P100 { get; }
        public CpmplexParameter[] All { get; }
        public CpmplexParameter[] PR { get; }
        public CpmplexParameter[] F12 { get; }
        public bool IsDefaultScaleChecked { get; private set; }
        /// <summary>
        /// Installs fixed starting limits once: 0 to 0.5 for Rms, P50 and P100, and 0 to 1.5 for
        /// Peak. Further calls do nothing until Refresh clears IsDefaultScaleChecked. That first
        /// Refresh keeps these limits and only restarts ShrinkWatch.
        /// </summary>
        public void CheckDefaultFixedScale()
        {
            if (IsDefaultScaleChecked)
            {
                return;
            }
            ShrinkWatch.Restart();
            IsDefaultScaleChecked = true;
            Rms.Max = .5;
            Peak.Max = 1.5;
            P50.Max = .5;
            P100.Max = .5;

            Rms.Min = 0;
            Peak.Min = 0;
            P50.Min = 0;
            P100.Min = 0;
        }
        /// <summary>
        /// Buffer bounds are copied only when GetCurrentPrpd returns an object; otherwise they keep
        /// their previous values.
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
            fixedScale = false;
            if (fixedScale)
            {
                if (settings.Ac.AutoGain)
                {
                    if (All.Any(v => v.Value > v.Max) || ShrinkWatch.ElapsedMilliseconds > 3000)
                    {
                        var values = ScaleTools.GetScaleFor(All.Select(a => a.Value).ToArray());
                        Rms.Max = values[0];
                        Peak.Max = values[1];
                        P50.Max = values[2];
                        P100.Max = values[3];
                        ShrinkWatch.Restart();
                    }
                }
                else
                {
                    if (CurrentGain != gain)
                    {
                        CurrentGain = gain;
                        var values = ScaleTools.GetScaleByGain(gain);
                        Rms.Max = values[0];
                        Peak.Max = values[1];
                        P50.Max = values[2];
                        P100.Max = values[3];
                    }
                }
            }
            else
            {
                // With GroupScale, Rms with Peak and P50 with P100 each share a range whose floor
                // is set by unit: 0 for millivolts, -10 otherwise. Without it, all four share one
                // range whose floor follows the smallest reading.
                if (GroupScale)
                {
                    SetGroupScale(PR, true);
                    SetGroupScale(F12, true);
                }
                else
                {
                    SetGroupScale(All, false);
                }
            }
        }
        /// <summary>
        /// Widens only. Max across the group is raised to the rounded largest Value when the
        /// largest Max is NaN or lower. Min across the group is lowered to the floor when the
        /// smallest Min is NaN or higher. For example, in millivolts with fixedMin, a smallest Min
        /// of 0.2 sets every Min to 0, while a Min already at 0 is left alone.
        /// </summary>
        private void SetGroupScale(CpmplexParameter[] values, bool fixedMin)
        {
            var max = values.Max(a => a.Max);
            var maxValue = values.Max(a => a.Value).SmartRound();
            var minS = values.Min(a => a.Min);

            double minValue;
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
                // Gives a whole-number floor with midpoints rounded to even. For example, a
                // smallest Value of -3.5 gives -4, and 2.5 gives 2.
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
        /// The first call after CheckDefaultFixedScale keeps its limits and restarts ShrinkWatch.
        /// Any other call sets every limit to NaN, which makes the next SetGroupScale replace them
        /// outright.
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
        /// <summary>
        /// ValueColor depends on this flag, so both notifications are raised. Setting the same
        /// value again raises nothing.
        /// </summary>
        public bool GainChange
        {
            get => gainChange;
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
        /// Red while GainChange is set, white otherwise.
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
