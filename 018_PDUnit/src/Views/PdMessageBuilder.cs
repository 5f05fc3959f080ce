/*
 * Turns each online measurement event into the multi-line text shown for a reading, and exposes a
 * gain-change flag with a matching value color for binding. GetMessage adds the event's amplitude
 * and its computed RMS to two ReadingBuffer instances, rounds their current values, and picks a
 * text layout by the event's measurement unit. The mV layout may convert the amplitude to charge
 * through GetCharge, using the settings' sensitivity. In single mode the last message is kept in
 * CurrentMessage and can be returned unchanged for later events.
 */
namespace PDUnit.Views
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using ViewModels;

    public class PdMessageBuilder : INotifyPropertyChanged
    {
        /// <summary>
        /// Resets the cached message and both buffers; any exception raised while clearing is
        /// swallowed.
        /// </summary>
        public void Clear()
        {
            try
            {
                CurrentMessage = null;
                _bufferValue.Clear();
                _bufferRms.Clear();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Converts only when settings exist and NcScale is on: result = mV / 1000 × Sensitivity,
        /// e.g. 250 mV with sensitivity 40 gives 0.25 × 40 = 10. Otherwise it returns false and
        /// leaves result equal to the input, so the caller falls back to the mV text.
        /// </summary>
        public bool GetCharge(double millivolts, out double result)
        {
            result = millivolts;
            if (AppSettings != null && AppSettings.Hf.NcScale)
            {
                result = (millivolts / 1000.0) * AppSettings.Hf.Sensitivity;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Amplitude and RMS are buffered separately; the displayed numbers come from each buffer's
        /// Value rather than from the raw sample.
        /// </summary>
        readonly ReadingBuffer _bufferValue = new ReadingBuffer(8);
        readonly ReadingBuffer _bufferRms = new ReadingBuffer(8);

        static readonly string N = Environment.NewLine;

        /// <summary>
        /// Labels are looked up once when the builder is created, so they keep the language that
        /// was active at that moment.
        /// </summary>
        readonly string _s_amp = Translate.Get("Amplirude");
        readonly string _s_v = Translate.Get("Volts");
        readonly string _s_dbmkv = Translate.Get("dBmkV");
        readonly string _s_dbmv = Translate.Get("dBmV");
        readonly string _s_mv = Translate.Get("Mv");
        readonly string _s_dbm = Translate.Get("DBM");
        readonly string _s_cnt = Translate.Get("PulseCount");
        readonly string _s_cntu = Translate.Get("PulsePerSecond");
        readonly string _s_ncl = Translate.Get("NCl");
        readonly string _s_freq = Translate.Get("FrequencyNoUnit");
        readonly string _s_freq_u = Translate.Get("Hz");
        readonly string _s_r = Translate.Get("AC_Rms");

        public AppSettings AppSettings { get; set; }
        public string CurrentMessage { get; set; }

        public string GetMessage(Online.OnlineEventEventArgs e)
        {
            try
            {
                string message = null;

                // While single data is pending and the buffered value is above the new amplitude,
                // the cached message is returned before either buffer is updated, so the incoming
                // sample is not added.
                if (DataModel.DeviceController.Current.HasPendingSingleData && _bufferValue.ValueExists && _bufferValue.Value > e.Data.Amp)
                {
                    if (!string.IsNullOrEmpty(CurrentMessage))
                        return CurrentMessage;
                }

                double value = e.Data.Amp;
                _bufferValue.Add(e.Data.Amp);
                // After the add, value is replaced by the buffer's value; this buffered value, not
                // the raw amplitude, is published to Hf.CurrentValue and drives every layout.
                value = _bufferValue.Value;

                if (AppSettings != null)
                    AppSettings.Hf.CurrentValue = value;

                _bufferRms.Add(Online.ACCalculator.CalculateRMS(e.Data.Source));

                var rmsString = ViewModels.RoundTools.SmartRoundFixed(_bufferRms.Value);
                var valString = ViewModels.RoundTools.SmartRoundFixed(value);
                // The grid frequency is printed with two decimals, e.g. 50 becomes 50.00.
                var gridFreq = e.Data.Source.Parent.Freq;

                switch (e.Data.Units)
                {
                    case JalvaRel.SharedControls.MeasurmentUnits.Dbm:
                        message = $"{_s_amp} (Q02): {valString} {_s_dbm}{N}{_s_cnt}: {e.Data.Source.PulseCount} {_s_cntu}{N}{_s_freq} {gridFreq:0.00} {_s_freq_u}";
                        break;

                    case JalvaRel.SharedControls.MeasurmentUnits.V:
                        message = $"{_s_amp} (Q02): {valString} {_s_v}{N}{_s_cnt}: {e.Data.Source.PulseCount} {_s_cntu}{N}{_s_freq} {gridFreq:0.00} {_s_freq_u}";
                        break;

                    case JalvaRel.SharedControls.MeasurmentUnits.mV:
                        // For Temperature AC50 or AC30, the mV readout shows RMS instead of pulse
                        // count and skips the charge conversion.
                        if (e.Data.Source.Parent.Temperature == Online.TEMPERATURE_SPECIAL.AC50 || e.Data.Source.Parent.Temperature == Online.TEMPERATURE_SPECIAL.AC30)
                        {
                            message = $"{_s_amp} (Q02): {valString} {_s_mv}{N}{_s_r}: {rmsString} {_s_mv}{N}{_s_freq} {gridFreq:0.00} {_s_freq_u}";
                            break;
                        }

                        double val;
                        // When charge scaling applies, the rounded charge replaces the millivolt
                        // amplitude and the label switches to the NCl unit.
                        if (GetCharge(value, out val))
                            message = $"{_s_amp} (Q02): {ViewModels.RoundTools.SmartRoundFixed(val)} {_s_ncl}{N}{_s_cnt}: {e.Data.Source.PulseCount} {_s_cntu}{N}{_s_freq} {gridFreq:0.00} {_s_freq_u}";
                        else
                            message = $"{_s_amp} (Q02): {valString} {_s_mv}{N}{_s_cnt}: {e.Data.Source.PulseCount} {_s_cntu}{N}{_s_freq} {gridFreq:0.00} {_s_freq_u}";
                        break;

                    case JalvaRel.SharedControls.MeasurmentUnits.dBmkV:
                        message = $"{_s_amp} (Q02): {valString} {_s_dbmkv}{N}{_s_r}: {rmsString} {_s_dbmkv}{N}{_s_freq} {gridFreq:0.00} {_s_freq_u}";
                        break;

                    case JalvaRel.SharedControls.MeasurmentUnits.dBmV:

                        // Reads the static default settings, not the AppSettings property.
                        // Negative readings are clamped to zero for display only, e.g. -3.2 shows
                        // as 0, while Hf.CurrentValue keeps the unclamped value.
                        if (AppSettings.Default.LimitTev)
                        {
                            valString = ViewModels.RoundTools.SmartRoundFixed(Math.Max(value, 0));
                            rmsString = ViewModels.RoundTools.SmartRoundFixed(Math.Max(_bufferRms.Value, 0));
                        }

                        message = $"{_s_amp} (Q02): {valString} {_s_dbmv}{N}{_s_r}: {rmsString} {_s_dbmv}{N}{_s_cnt}: {e.Data.Source.PulseCount} {_s_cntu}{N}{_s_freq} {gridFreq:0.00} {_s_freq_u}";
                        break;
                }

                // The message is cached only in single mode, and it is this cached text that the
                // early return above can hand back. Units not matched by the switch leave message
                // null, and that null is cached as well.
                if (DataModel.DeviceController.Current.CanUseSingleMode)
                    CurrentMessage = message;

                return message;
            }
            catch
            {
            }
            // Any exception while building the message yields null, so callers must accept a null
            // message.
            return null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool gainChange = false;

        /// <summary>
        /// Setting a new value raises change notices for both GainChange and the derived ValueColor
        /// so bound views recolor; setting the same value raises none.
        /// </summary>
        public bool GainChange
        {
            get { return gainChange; }
            set
            {
                if (gainChange != value)
                {
                    gainChange = value;
                    OnPropertyChanged(nameof(GainChange));
                    OnPropertyChanged(nameof(ValueColor));
                }
            }
        }

        /// <summary>
        /// Red marks a gain change; otherwise the value is white.
        /// </summary>
        public Xamarin.Forms.Color ValueColor { get { return GainChange ? Xamarin.Forms.Color.Red : Xamarin.Forms.Color.White; } }
    }
}
