/*
 * Builds a display string for an online event that names the sync source and the active frequency
 * band or filter, but only when those settings have changed since the last message. The last
 * values it reported are kept in nullable fields, and each call compares them with the current
 * Settings. The HF FIR change flag is part of that comparison and is cleared here once it has been
 * seen.
 */
using PDUnit.Online;

namespace PDUnit.Views
{
    internal class FilterMessageBuilder
    {
        #region FIELDS

        /// <summary>
        /// Placed between the sync text and the band or filter text.
        /// </summary>
        private readonly string _separator;

        /// <summary>
        /// Values from the last built message; they are null until the first build, so the first
        /// call with Settings set never matches and always yields a message.
        /// </summary>
        private ACFreqBandHigh? _start;
        private ACFreqBandLow? _end;
        private bool? _syncExt;
        private UHFFilter? _filter;
        #endregion

        #region CONSTRUCTORS
        public FilterMessageBuilder(string separator)
        {
            _separator = separator;
        }
        #endregion

        #region PROPERTIES
        public AppSettings Settings { get; set; }
        #endregion

        #region METHODS

        /// <summary>
        /// Returns true with a new message; returns false when Settings is null, when nothing has
        /// changed, or when any exception is thrown.
        /// </summary>
        public bool GetMessage(OnlineEventEventArgs e, out string result)
        {
            result = null;
            try
            {
                if (Settings == null)
                {
                    return false;
                }

                // Skips only when all four cached values match the current settings and the FIR
                // has no pending changes.
                if (_syncExt != null && _syncExt == (Settings.Sync.Value == SyncSource.External)
                    && _start != null && _start == Settings.Ac.FStart.Value
                    && _end != null && _end == Settings.Ac.FEnd.Value
                    && _filter != null && _filter == Settings.Uhf.Band.Value && !Settings.Hf.Fir.HasChanges)

                    return false;

                // Clearing the flag here means a FIR change produces one message, not one on every
                // call.
                Settings.Hf.Fir.HasChanges = false;

                _syncExt = Settings.Sync.Value == SyncSource.External;
                _start = Settings.Ac.FStart.Value;
                _end = Settings.Ac.FEnd.Value;
                _filter = Settings.Uhf.Band.Value;

                if(_syncExt.Value)
                {
                    result = Translate.Get("WirelessSync");
                }
                else
                {
                    result = Translate.Get("InternalSync");
                }

                // The AC temperature kinds always show the fixed F30 to F50 range, while FREQUENCY
                // shows the configured start and end.
                switch (e.Data.Source.Parent.Temperature)
                {
                    case TEMPERATURE_SPECIAL.AC50:
                    case TEMPERATURE_SPECIAL.AC30:
                    case TEMPERATURE_SPECIAL.AC30_50:
                        result = result + _separator + AppSettingsAC.GetACFreqBandHigh(ACFreqBandHigh.F30) + "-"
                            + AppSettingsAC.GetACFreqBandLow(ACFreqBandLow.F50);
                        break;
                    case TEMPERATURE_SPECIAL.FREQUENCY:
                        result = result + _separator + AppSettingsAC.GetACFreqBandHigh(_start.Value) + "-"
                            + AppSettingsAC.GetACFreqBandLow(_end.Value);
                        break;
                    default:
                        // Measurement types other than UHF and HF get only the sync text, with
                        // no separator.
                        switch (e.Data.Source.MeasurementType)
                        {
                            case JalvaRel.Data.MeasurementType.UHF:
                                result = result + _separator + AppSettingsUHF.GetBand(_filter.Value);
                                break;
                            case JalvaRel.Data.MeasurementType.HF:
                                result = result + _separator + Settings.Hf.Fir.GetName();
                                break;
                        }
                        break;
                }

                return true;
            }
            catch { return false; }
        }
        #endregion
    }
}
