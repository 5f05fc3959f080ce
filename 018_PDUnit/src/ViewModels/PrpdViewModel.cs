/*
 * Backs a view that shows a PrpdSource for one StorageEntry and runs PdExpert analysis on it.
 * GetPrpdSource converts the entry's matrix data once and caches it in Source, and changing Entry
 * or SelectedChannel drops that cache so the next call rebuilds it. StartPdExpertAsync builds a
 * one-channel collection from that source, asks PdExpertManager.Provider for results and turns the
 * highest-state result into text and a colored FormattedString. Channel-aware choices apply only
 * after CheckDeviceTypeAsync has set IsChannelSelectionAvailable; before that, channel 0 and the
 * first matrix are used. CheckAttributes reads entry attributes into fields, and the six equipment
 * setters write them back through SaveAttributesAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JalvaRel.Data;
using PDUnit.DataModel;
using PDUnit.Online;
using Xamarin.Forms;

namespace PDUnit.ViewModels
{
    public class PrpdViewModel : BaseViewModel
    {
        private bool _channelEnabled;
        private int _selectedChannel;
        private StorageEntry _entry;
        private string _expertResult;
        private string _expertResultDescription;
        private string _expertResultState;
        private FormattedString _formatted;
        private string _eQName;
        private string _eQCode;
        private string _tPName;
        private string _tPCode;
        private string _sUName;
        private string _sUCode;
        private string _lat;
        private string _lng;
        private string _alt;

        public PrpdViewModel(Page parent, StorageEntry entry)
        {
            Parent = parent;
            Entry = entry;
        }

        /// <summary>
        /// Invoked after SelectedChannel changes and the cached Source has been cleared, so a
        /// handler can rebuild the display from the new channel.
        /// </summary>
        public Action ChannelSelectedCallback { get; set; }

        /// <summary>
        /// Holds the entry's "DT" attribute after CheckDeviceTypeAsync has run, and is null until
        /// then.
        /// </summary>
        public string DeviveType { get; set; }

        /// <summary>
        /// GetPrpdSource and StartPdExpertAsync use SelectedChannel's matrix and results only while
        /// this is true.
        /// </summary>
        public bool IsChannelSelectionAvailable
        {
            get => _channelEnabled;
            set
            {
                _channelEnabled = value;
                OnPropertyChanged(nameof(IsChannelSelectionAvailable));
            }
        }

        public int SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                // The equality guard skips clearing the cache and running the callback when the
                // same channel is set again.
                if (_selectedChannel == value) return;
                _selectedChannel = value;
                OnPropertyChanged(nameof(SelectedChannel));
                // Clearing Source makes GetPrpdSource pick the matrix for the new channel. For
                // example, moving from 0 to 2 makes the next call select the matrix whose Channel
                // is 2.
                Source = null;
                ChannelSelectedCallback?.Invoke();
            }
        }

        public Page Parent { get; }

        public StorageEntry Entry
        {
            get => _entry;
            set
            {
                _entry = value;
                // A new entry invalidates the source built from the previous entry. No change
                // notification is raised here.
                Source = null;
            }
        }

        public PrpdSource Source { get; private set; }

        public bool CanPlayback
        {
            get
            {
                var ext = Entry.Extension;
                // These are the same four extensions GetPrpdSource converts, and any other
                // extension yields no source.
                return ext == "msac" || ext == "msrt" || ext == "mshf" || ext == "mste";
            }
        }

        public string ExpertResult
        {
            get => _expertResult;
            set => SetProperty(ref _expertResult, value);
        }

        public string ExpertResultDescription
        {
            get => _expertResultDescription;
            set => SetProperty(ref _expertResultDescription, value);
        }

        public string ExpertResultState
        {
            get => _expertResultState;
            set => SetProperty(ref _expertResultState, value);
        }

        public FormattedString Formatted
        {
            get => _formatted;
            set => SetProperty(ref _formatted, value);
        }

        public PdExpertInfo PdExpertInfo { get; private set; }

        public async Task CheckDeviceTypeAsync()
        {
            // Attributes are loaded before "DT" is read. The flag is only ever set true here, for
            // an AR7 device with an msac entry, and is never cleared.
            await Entry.CheckAttributesAsync();
            DeviveType = Entry?.Attributes["DT"];

            if (!string.IsNullOrEmpty(DeviveType))
                if (DeviveType == "AR7")
                    if (Entry.Extension == "msac")
                        IsChannelSelectionAvailable = true;
        }

        private async void StartPdExpert()
        {
            // Fire-and-forget wrapper. StartPdExpertAsync wraps its whole body in a catch-all, so
            // exceptions do not escape this async void.
            await StartPdExpertAsync();
        }

        public async Task StartPdExpertAsync()
        {
            // Any exception ends processing silently, and properties set before the failure keep
            // their values.
            try
            {
                // Conversion runs on a worker thread. A null source or matrix covers an
                // unsupported extension, no matching matrix or a failed conversion, and in each
                // case the method returns with the results untouched.
                var source = await GetPrpdSourceAsync();
                if (source?.Matrix == null) return;

                var channels = new PdChannelCollection<IComplexPulse>();

                if (IsChannelSelectionAvailable)
                {
                    // Exactly one enabled channel is added, keyed by the selected channel or by 0.
                    // The collection receives the whole matrix list, not just the chosen matrix.
                    channels.Add(SelectedChannel, new PdChannel<IComplexPulse>(SelectedChannel, channels) { IsEnabled = true });
                    channels.Matrix = source.MatrixSource;
                }
                else
                {
                    channels.Add(0, new PdChannel<IComplexPulse>(0, channels) { IsEnabled = true });
                    channels.Matrix = source.MatrixSource;
                }

                // Earlier results are cleared before processing. When DisplayPdExpertResult is
                // false they stay null, and Formatted keeps its previous value.
                ExpertResult = null;
                ExpertResultDescription = null;
                ExpertResultState = null;

                if (AppSettings.Default.DisplayPdExpertResult)
                {
                    var results = await PdExpertManager.Provider.ProcessAsync(channels, Entry);

                    // Results are sorted by State in descending order, so FirstOrDefault returns
                    // the highest state. For example, states 1 and 2 give the state 2 result. With
                    // channel selection, only results for SelectedChannel count.
                    if (IsChannelSelectionAvailable)
                        PdExpertInfo = results
                            .OrderByDescending(r => r.State)
                            .FirstOrDefault(c => c.Channel == SelectedChannel);
                    else
                        PdExpertInfo = results
                            .OrderByDescending(r => r.State)
                            .FirstOrDefault();

                    // When no result matches, state stays 0, so the no-defect text is shown in
                    // dark green.
                    int state = 0;

                    if (PdExpertInfo == null)
                    {
                        ExpertResult = Translate.Get("PdExpertNoDefect");
                    }
                    else
                    {
                        state = PdExpertInfo.State;
                        ExpertResult = PdExpertInfo.Name;
                        ExpertResultDescription = PdExpertInfo.Description;
                    }

                    var color = Color.Gray;

                    // States 0, 1 and 2 map to dark green, orange and dark red, and any other
                    // value keeps gray.
                    switch (state)
                    {
                        case 0:
                            color = Color.DarkGreen;
                            break;
                        case 1:
                            color = Color.Orange;
                            break;
                        case 2:
                            color = Color.DarkRed;
                            break;
                    }

                    // The bold colored result is followed by a plain ". " span.
                    // ExpertResultDescription is not part of this text.
                    var formatted = new FormattedString();
                    formatted.Spans.Add(new Span
                    {
                        Text = ExpertResult,
                        FontAttributes = FontAttributes.Bold,
                        ForegroundColor = color
                    });
                    formatted.Spans.Add(new Span { Text = ". " });
                    Formatted = formatted;
                }
            }
            catch
            {
                // error
            }
        }

        public AppSettings SavedSettings { get; private set; }

        public async Task LoadSavedSettings()
        {
            // Settings load only while SavedSettings is null. A loaded value is reused by later
            // calls, and a null result lets the next call try again.
            if (SavedSettings == null) SavedSettings = await Entry?.LoadSettings();
        }

        public PrpdSource GetPrpdSource()
        {
            try
            {
                // A cached Source is returned as is. Only these four extensions are converted, and
                // any other extension returns null.
                if (Source == null)
                    if (Entry.Extension == "mste"
                        || Entry.Extension == "mshf"
                        || Entry.Extension == "msac"
                        || Entry.Extension == "msrt")
                    {
                        // A null collection leaves Source null.
                        var matrixCollection = Entry.ConvertFromOnlineMatrix(out var offlinePlsFormat);
                        if (matrixCollection != null)
                        {
                            IPdMatrix matrix = null;
                            // With channel selection, only a matrix whose Channel equals
                            // SelectedChannel is used, otherwise the first one is. No match leaves
                            // Source null, so the next call converts again.
                            if (IsChannelSelectionAvailable) matrix = matrixCollection.FirstOrDefault(i => i.Channel == SelectedChannel);
                            else matrix = matrixCollection.FirstOrDefault();
                            if (matrix != null)
                                Source = new PrpdSource
                                {
                                    Matrix = matrix,
                                    MatrixSource = matrixCollection
                                };
                        }
                    }

                return Source;
            }
            catch
            {
                // An exception returns null and caches nothing.
                return null;
            }
        }

        private async Task<PrpdSource> GetPrpdSourceAsync()
        {
            // Task.Run keeps the conversion off the caller's thread, which means Source is
            // assigned from a pool thread.
            return await Task.Run(() => GetPrpdSource());
        }

        public async void CheckAttributes()
        {
            try
            {
                // Attributes are loaded only when they are missing.
                if (Entry.Attributes == null)
                    await Entry.CheckAttributesAsync();

                if (Entry.Attributes != null)
                {
                    // The fields are written directly rather than through the setters, because
                    // each setter calls SaveAttributes and would save six times while only
                    // loading.
                    _eQName = Entry.Attributes["EQN"];
                    _eQCode = Entry.Attributes["EQC"];
                    _tPName = Entry.Attributes["TPN"];
                    _tPCode = Entry.Attributes["TPC"];
                    _sUName = Entry.Attributes["SUN"];
                    _sUCode = Entry.Attributes["SUC"];
                    OnPropertyChanged(nameof(EQName));
                    OnPropertyChanged(nameof(EQCode));
                    OnPropertyChanged(nameof(TPName));
                    OnPropertyChanged(nameof(TPCode));
                    OnPropertyChanged(nameof(SUName));
                    OnPropertyChanged(nameof(SUCode));

                    // Location values are read like the others, but SaveAttributesAsync never
                    // writes them back.
                    _lat = Entry.Attributes["L_LAT"];
                    _lng = Entry.Attributes["L_LNG"];
                    _alt = Entry.Attributes["L_ALT"];
                    OnPropertyChanged(nameof(Lat));
                    OnPropertyChanged(nameof(Lng));
                    OnPropertyChanged(nameof(Alt));
                }
            }
            catch
            {
                // error checking attributes
            }
        }

        public string EQName
        {
            get => _eQName;
            set
            {
                _eQName = value;
                OnPropertyChanged(nameof(EQName));

                // Each assignment saves all six equipment values, not just this one.
                SaveAttributes();
            }
        }

        public string EQCode
        {
            get => _eQCode;
            set
            {
                _eQCode = value;
                OnPropertyChanged(nameof(EQCode));

                SaveAttributes();
            }
        }

        public string TPName
        {
            get => _tPName;
            set
            {
                _tPName = value;
                OnPropertyChanged(nameof(TPName));

                SaveAttributes();
            }
        }

        public string TPCode
        {
            get => _tPCode;
            set
            {
                _tPCode = value;
                OnPropertyChanged(nameof(TPCode));

                SaveAttributes();
            }
        }

        public string SUName
        {
            get => _sUName;
            set
            {
                _sUName = value;
                OnPropertyChanged(nameof(SUName));

                SaveAttributes();
            }
        }

        public string SUCode
        {
            get => _sUCode;
            set
            {
                _sUCode = value;
                OnPropertyChanged(nameof(SUCode));

                SaveAttributes();
            }
        }

        /// <summary>
        /// Lat, Lng and Alt only raise notifications and are not saved.
        /// </summary>
        public string Lat
        {
            get => _lat;
            set
            {
                _lat = value;
                OnPropertyChanged(nameof(Lat));
            }
        }

        public string Lng
        {
            get => _lng;
            set
            {
                _lng = value;
                OnPropertyChanged(nameof(Lng));
            }
        }

        public string Alt
        {
            get => _alt;
            set
            {
                _alt = value;
                OnPropertyChanged(nameof(Alt));
            }
        }

        /// <summary>
        /// Fire-and-forget wrapper used by the setters. SaveAttributesAsync catches its own
        /// exceptions.
        /// </summary>
        private async void SaveAttributes()
        {
            await SaveAttributesAsync();
        }

        public async Task SaveAttributesAsync()
        {
            try
            {
                // Nothing is saved without loaded attributes, so edits made before CheckAttributes
                // stay only in the fields.
                if (Entry.Attributes == null)
                    return;

                Entry.Attributes["EQN"] = _eQName;
                Entry.Attributes["EQC"] = _eQCode;
                Entry.Attributes["TPN"] = _tPName;
                Entry.Attributes["TPC"] = _tPCode;
                Entry.Attributes["SUN"] = _sUName;
                Entry.Attributes["SUC"] = _sUCode;
                // The entry is persisted once, after all six keys are set.
                await Entry.SaveAttributesAsync();
            }
            catch
            {
                // error
            }
        }
    }
}
