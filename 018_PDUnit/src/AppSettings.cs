/*
 * Holds the app's saved settings as a tree of change-notifying objects. AppSettings is the root,
 * with Waveform and Location groups and the per-sensor groups Ac, Uhf, Tev and Hf. The static
 * constructor fills the shared Default instance from the XML file in the Personal folder, then the
 * Settings folder, and otherwise uses the field defaults. Setters store the value, often clamping
 * or rounding it first, and raise PropertyChanged for the property and for any read-only value
 * derived from it. Members marked XmlIgnore are runtime state kept out of the serialized file.
 * SaveAsync writes the file to both folders, CloneAsync copies the tree by a serialization round
 * trip, and loading and saving share one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Xml.Serialization;
using JalvaRel.BLE.Gui;
using netExtensionLib.Xml;

namespace PDUnit
{
    /// <summary>
    /// Display and accumulation options for the waveform view; the XmlIgnore members hold runtime
    /// limits and state, and the rest is serialized with the settings.
    /// </summary>
    public class WaveformSettings : INotifyPropertyChanged
    {
        [XmlIgnore]
        public bool IsEnabled { get; set; }

        [XmlIgnore]
        public bool IsRuntime { get; set; } = true;

        [XmlIgnore]
        public double MaxAmp { get; set; } = 4095d;

        [XmlIgnore]
        public double MinAmp { get; set; }

        [XmlIgnore]
        public byte MaxPhase { get; set; } = 255;

        [XmlIgnore]
        public byte MinPhase { get; set; }


        private bool _logScale = false;
        public bool LogScale
        {
            get => _logScale;
            set
            {
                _logScale = value;
                OnPropertyChanged(nameof(LogScale));
            }
        }

        private double _cableLength = 500;
        public double CableLength
        {
            get => _cableLength;
            set
            {
                _cableLength = value;
                OnPropertyChanged(nameof(CableLength));
            }
        }

        /// <summary>
        /// Stored as a fraction; VOPPercent below exposes the same field scaled by 100.
        /// </summary>
        private double _vOP = 0.5376344086021505;
        public double VOP
        {
            get => _vOP;
            set
            {
                _vOP = value;
                OnPropertyChanged(nameof(VOP));
            }
        }

        /// <summary>
        /// Percent view of _vOP: reading 53.76 means 0.5376 is stored, and setting 60 stores 0.6.
        /// It raises the VOP notification, and only VOP is serialized, so the value is written
        /// once.
        /// </summary>
        [XmlIgnore]
        public double VOPPercent
        {
            get => _vOP * 100;
            set
            {
                _vOP = value / 100;
                OnPropertyChanged(nameof(VOP));
            }
        }

        private bool _groupPulses = true;
        public bool GroupPulses
        {
            get => _groupPulses;
            set
            {
                _groupPulses = value;
                OnPropertyChanged(nameof(GroupPulses));
            }
        }

        private int _accumulate = 30;
        public int Accumulate
        {
            get => _accumulate;
            set
            {
                // Values below 1 are raised to 1, so setting 0 or -5 stores 1.
                _accumulate = Math.Max(value, 1);
                OnPropertyChanged(nameof(Accumulate));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Copies every stored value, including the XmlIgnore runtime fields, into a new instance;
        /// all are value types, so nothing is shared and no PropertyChanged subscribers are carried
        /// over. Accumulate passes through its setter, so the copy keeps the minimum of 1.
        /// </summary>
        public WaveformSettings Clone() => new WaveformSettings
        {
            Accumulate = Accumulate,
            CableLength = CableLength,
            GroupPulses = GroupPulses,
            IsEnabled = IsEnabled,
            IsRuntime = IsRuntime,
            LogScale = LogScale,
            MaxAmp = MaxAmp,
            MaxPhase = MaxPhase,
            MinAmp = MinAmp,
            MinPhase = MinPhase,
            VOP = VOP
        };
    }

    /// <summary>
    /// Sensor arrangement and speed of sound for location measurements, plus a runtime-only enabled
    /// flag.
    /// </summary>
    public class LocationSettings : INotifyPropertyChanged
    {
        private bool _isEnabled;
        [XmlIgnore]
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // Equal values return early, so bindings get no redundant change event.
                if (_isEnabled == value)
                    return;

                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        /// <summary>
        /// Default arrangement is Pyramid, and the wrapper gets GetSensorPosition to turn each enum
        /// value into translated text.
        /// </summary>
        private EnumWrapper<LocationSensorPosition> _sensorPosition = EnumWrapper<LocationSensorPosition>.Create(LocationSensorPosition.Pyramid, GetSensorPosition);
        public EnumWrapper<LocationSensorPosition> SensorPosition
        {
            get => _sensorPosition;
            set
            {
                _sensorPosition = value;
                // An assigned wrapper gets the translator attached again, so its text matches that
                // of the default wrapper.
                _sensorPosition.Setup(GetSensorPosition);
                OnPropertyChanged(nameof(SensorPosition));
            }
        }

        /// <summary>
        /// Maps each known arrangement to its translated name; any other value falls back to the
        /// enum member's name.
        /// </summary>
        public static string GetSensorPosition(LocationSensorPosition value)
        {
            switch (value)
            {
                case LocationSensorPosition.Square:
                    return Translate.Get(nameof(Translate.Square));
                case LocationSensorPosition.Pyramid:
                    return Translate.Get(nameof(Translate.Pyramid));
                case LocationSensorPosition.Other:
                    return Translate.Get(nameof(Translate.Other));
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Default 1400; this setter raises no change notification, so bound views see a new value
        /// only when they read it again.
        /// </summary>
        private double _speedOfSound = 1400;
        public double SpeedOfSound
        {
            get => _speedOfSound;
            set
            {
                _speedOfSound = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public partial class AppSettings : INotifyPropertyChanged
    {
        private bool _emc;
        public bool Emc
        {
            get => _emc;
            set
            {
                _emc = value;
                OnPropertyChanged(nameof(Emc));
            }
        }

        /// <summary>
        /// Nullable serial number, default 0; PfrName is built from it, so the setter announces
        /// both names after an early return on an equal value.
        /// </summary>
        private ushort? _pfrId = 0;
        public ushort? PfrId
        {
            get => _pfrId;
            set
            {
                if (_pfrId == value)
                    return;

                _pfrId = value;
                OnPropertyChanged(nameof(PfrId));
                OnPropertyChanged(nameof(PfrName));
            }
        }

        [XmlIgnore]
        public string PfrName
        {
            // Appends the serial number only while sync is External and an id is set. With
            // External sync and id 12 the text is the translated prompt followed by (S/N: 12);
            // with a null id or Internal sync it is just the prompt. The Sync setter does not
            // raise this name, and Invalidate does.
            get => ExternalSync && PfrId.HasValue ? $"{Translate.Get(nameof(Translate.SelectPfr))} (S/N: {PfrId.Value})" : Translate.Get(nameof(Translate.SelectPfr));
        }

        private bool _pfrSelectionEnabled;
        [XmlIgnore]
        public bool PfrSelectionEnabled
        {
            get => _pfrSelectionEnabled;
            set
            {
                _pfrSelectionEnabled = value;
                OnPropertyChanged(nameof(PfrSelectionEnabled));
                // PfrSelectionAvailable is announced too, though its getter below returns false
                // whatever this flag holds.
                OnPropertyChanged(nameof(PfrSelectionAvailable));
            }
        }

        [XmlIgnore]
        public bool PfrSelectionAvailable => false;

        private int _emcDelaySec = 2;
        public int EmcDelaySec
        {
            get => _emcDelaySec;
            set
            {
                _emcDelaySec = value;
                OnPropertyChanged(nameof(EmcDelaySec));
            }
        }

        private bool _displayPdExpertResult = true;
        public bool DisplayPdExpertResult
        {
            get => _displayPdExpertResult;
            set
            {
                _displayPdExpertResult = value;
                OnPropertyChanged(nameof(DisplayPdExpertResult));
            }
        }

        private string _dataFolder;
        public string DataFolder
        {
            get => _dataFolder;
            set
            {
                _dataFolder = value;
                OnPropertyChanged(nameof(DataFolder));
                // DataFolderRelative is computed from _dataFolder, so it is announced here to
                // refresh its text.
                OnPropertyChanged(nameof(DataFolderRelative));
            }
        }

        /// <summary>
        /// Text that DataFolderRelative returns when no data folder is set.
        /// </summary>
        public const string DataFolderEmpty = "~";

        private bool _singleMode;
        [XmlIgnore]
        public bool SingleMode
        {
            get => _singleMode;
            set
            {
                _singleMode = value;
                OnPropertyChanged(nameof(SingleMode));
            }
        }

        private double _singleModeThreshold = 10;
        public double SingleModeThreshold
        {
            get => _singleModeThreshold;
            set
            {
                _singleModeThreshold = value;
                OnPropertyChanged(nameof(SingleModeThreshold));
            }
        }

        /// <summary>
        /// Removes every occurrence of the file service root from the data folder. With root
        /// /data/app and folder /data/app/site1 it returns /site1. A folder equal to the root gives
        /// the translated root-folder name, and an unset folder gives ~.
        /// </summary>
        private string GetDataFolderRelative()
        {
            if (string.IsNullOrEmpty(_dataFolder)) return DataFolderEmpty;
            var relative = _dataFolder.Replace(DataModel.FileService.Path, string.Empty);
            if (string.IsNullOrEmpty(relative)) return Translate.Get(nameof(Translate.RootFolder));
            return relative;
        }

        private byte _userSelectedChannel;
        [XmlIgnore]
        public byte UserSelectedChannel
        {
            get => _userSelectedChannel;
            set
            {
                if (_userSelectedChannel == value)
                    return;

                _userSelectedChannel = value;
                OnPropertyChanged(nameof(UserSelectedChannel));
            }
        }

        private bool _useMaxAmp = true;
        public bool UseMaxAmp
        {
            get => _useMaxAmp;
            set
            {
                _useMaxAmp = value;
                OnPropertyChanged(nameof(UseMaxAmp));
            }
        }

        /// <summary>
        /// PDS404 gets its own translated text; every other sensor type gets the PDS405 text.
        /// </summary>
        private static string GetSensorType(AESensorType type)
        {
            if (type == AESensorType.PDS404) return Translate.Get(nameof(Translate.PDS404));
            return Translate.Get(nameof(Translate.PDS405));
        }

        /// <summary>
        /// Default sensor type is PDS405, with GetSensorType as the display translator.
        /// </summary>
        private EnumWrapper<AESensorType> _aeSensorType = EnumWrapper<AESensorType>.Create(AESensorType.PDS405, GetSensorType);
        public EnumWrapper<AESensorType> AeSensorType
        {
            get => _aeSensorType;
            set
            {
                _aeSensorType = value;
                // Reattaches the translator to an assigned wrapper, as the sensor position setter
                // in LocationSettings does.
                _aeSensorType.Setup(GetSensorType);
                OnPropertyChanged(nameof(AeSensorType));
            }
        }

        /// <summary>
        /// Scaling factors all default to 1 and are stored as given, without range checks.
        /// </summary>
        private double _fFactor = 1;
        public double FFactor
        {
            get => _fFactor;
            set
            {
                _fFactor = value;
                OnPropertyChanged(nameof(FFactor));
            }
        }

        private double _fFactor50 = 1;
        public double FFactor50
        {
            get => _fFactor50;
            set
            {
                _fFactor50 = value;
                OnPropertyChanged(nameof(FFactor50));
            }
        }

        private double _rmsFactor = 1;
        public double RmsFactor
        {
            get => _rmsFactor;
            set
            {
                _rmsFactor = value;
                OnPropertyChanged(nameof(RmsFactor));
            }
        }
        [XmlIgnore]
        public bool IsAdvancedMode
        {
            get => _isAdvancedMode;
            set
            {
                _isAdvancedMode = value;
                OnPropertyChanged(nameof(IsAdvancedMode));
            }
        }
        private bool _isAdvancedMode;

        [XmlIgnore]
        public string DataFolderRelative => GetDataFolderRelative();

        private bool _popupCommentBox;
        public bool PopupCommentBox
        {
            get => _popupCommentBox;
            set
            {
                _popupCommentBox = value;
                OnPropertyChanged(nameof(PopupCommentBox));
            }
        }

        private bool _limitTev;
        public bool LimitTev
        {
            get => _limitTev;
            set
            {
                _limitTev = value;
                OnPropertyChanged(nameof(LimitTev));
            }
        }

        /// <summary>
        /// Nested groups are created up front, so a new instance starts with non-null Waveform and
        /// Location; the setters replace a whole group and announce only the group's property name.
        /// </summary>
        private WaveformSettings _waveform = new WaveformSettings();
        public WaveformSettings Waveform
        {
            get => _waveform;
            set
            {
                _waveform = value;
                OnPropertyChanged(nameof(Waveform));
            }
        }

        private LocationSettings _location = new LocationSettings();
        public LocationSettings Location
        {
            get => _location;
            set
            {
                _location = value;
                OnPropertyChanged(nameof(Location));
            }
        }

        /// <summary>
        /// Plain runtime flag with no notification, unlike IsStreaming below, which raises an event
        /// only on a real change.
        /// </summary>
        [XmlIgnore]
        public bool Streaming { get; set; }

        private bool _isStreaming = false;
        [XmlIgnore]
        public bool IsStreaming
        {
            get => _isStreaming;
            set
            {
                if (_isStreaming == value) return;
                _isStreaming = value;
                OnPropertyChanged(nameof(IsStreaming));
            }
        }

        private bool _videoStreamingAvailable;

        /// <summary>
        /// Serialized as an XML attribute named canStream rather than as an element.
        /// </summary>
        [XmlAttribute("canStream")]
        public bool VideoStreamingAvailable
        {
            get => _videoStreamingAvailable;
            set
            {
                if (_videoStreamingAvailable == value) return;
                _videoStreamingAvailable = value;
                OnPropertyChanged(nameof(VideoStreamingAvailable));
            }
        }

        private bool _videoStreamVisible;
        [XmlIgnore]
        public bool VideoStreamVisible
        {
            get => _videoStreamVisible;
            set
            {
                if (_videoStreamVisible == value) return;
                _videoStreamVisible = value;
                OnPropertyChanged(nameof(VideoStreamVisible));
            }
        }

        private bool _measurementRestart = true;
        public bool MeasurementRestart
        {
            get => _measurementRestart;
            set
            {
                _measurementRestart = value;
                OnPropertyChanged(nameof(MeasurementRestart));
            }
        }

        [XmlIgnore]
        public bool CanGoBackAfterRestart { get; set; }
    }

    public partial class AppSettings
    {
        /// <summary>
        /// The same file name is used in both the Personal and Settings folders, for loading and
        /// for saving.
        /// </summary>
        private const string FILENAME = "pdunitappsettings.xml";

        /// <summary>
        /// Phase shift in degrees; the PhaseShift setter keeps it a multiple of 15.
        /// </summary>
        private int _phaseShift;

        /// <summary>
        /// The 25 selectable shifts from -180 to 180 in steps of 15, built for each instance.
        /// </summary>
        [XmlIgnore]
        public PhaseValue[] PhaseShifts { get; } = GetPhases().ToArray();

        [XmlIgnore]
        public PhaseValue SelectedShift
        {
            // Picks the list entry closest to the stored shift. A stored 30 gives the 30° entry,
            // and 195, which the setter allows, gives 180.
            get => PhaseShifts.OrderBy(p => Math.Abs(p.Value - _phaseShift)).FirstOrDefault();
            set
            {
                // A null selection leaves the shift unchanged.
                if (value == null)
                    return;

                PhaseShift = value.Value;
            }
        }

        /// <summary>
        /// Rounds away from zero to the next multiple of step, but values strictly between -step
        /// and step become 0. With step 15, 22 gives d = 7 - 15 = -8 and returns 30; 16 also
        /// returns 30; -22 gives c = -7 + 15 = 8 and returns -30; 7 returns 0. An exact multiple
        /// moves a full step, so 30 would give 45, and the caller passes only values off the grid.
        /// </summary>
        private static int Nearest(int value, int step = 15)
        {
            if (value > -step && value < step)
                return 0;

            if (value < 0)
            {
                var c = (value % step) + step;
                return value - c;
            }
            var d = (value % step) - step;
            return value - d;
        }

        /// <summary>
        /// Yields -180, -165 and so on up to 180, each with display text such as -180°.
        /// </summary>
        private static IEnumerable<PhaseValue> GetPhases()
        {
            for (int i = -180; i <= 180; i += 15)
            {
                yield return new PhaseValue
                {
                    Value = i,
                    Text = $"{i}°"
                };
            }
        }

        public int PhaseShift
        {
            get => _phaseShift;
            set
            {
                // Only off-grid values go through Nearest. There is no clamp to plus or minus 180,
                // so 190 is stored as 195.
                var fix = value;
                if (value % 15 != 0)
                {
                    fix = Nearest(value);
                }

                // Returns before notifying when rounding lands on the current value, so setting 7
                // while at 0 raises nothing.
                if (_phaseShift == fix) return;
                _phaseShift = fix;

                OnPropertyChanged(nameof(PhaseShift));
                // PhaseShiftText formats _phaseShift, for example as (-45°), so it is announced
                // along with it.
                OnPropertyChanged(nameof(PhaseShiftText));
            }
        }

        [XmlIgnore]
        public string PhaseShiftText => $"({_phaseShift}°)";

        public string SN { get; set; }

        private string _fileServer;
        public string FileServer
        {
            get => _fileServer;
            set
            {
                _fileServer = value;
                OnPropertyChanged(nameof(FileServer));
            }
        }

        private string _fileServerUserName;
        public string FileServerUserName
        {
            get => _fileServerUserName;
            set
            {
                _fileServerUserName = value;
                OnPropertyChanged(nameof(FileServerUserName));
            }
        }

        private string _fileServerUserDisplayName;
        public string FileServerUserDisplayName
        {
            get => _fileServerUserDisplayName;
            set
            {
                _fileServerUserDisplayName = value;
                OnPropertyChanged(nameof(FileServerUserDisplayName));
            }
        }

        private ushort _prpdAccumulation = 5;
        public ushort PrpdAccumulation
        {
            get => _prpdAccumulation;
            set
            {
                _prpdAccumulation = value;
                OnPropertyChanged(nameof(PrpdAccumulation));
            }
        }

        /// <summary>
        /// Fixed choices for PrpdAccumulation; its setter stores any value without checking it
        /// against this list.
        /// </summary>
        public ushort[] PrpdAccumulationValues { get; } = new ushort[] { 1, 2, 5, 10, 20, 30 };

        private ushort _featureModeAccumulation = 1;
        public ushort FeatureModeAccumulation
        {
            get => _featureModeAccumulation;
            set
            {
                _featureModeAccumulation = value;
                OnPropertyChanged(nameof(FeatureModeAccumulation));
            }
        }

        private string _deviceFilter;
        public string DeviceFilter
        {
            get => _deviceFilter;
            set
            {
                _deviceFilter = value;
                OnPropertyChanged(nameof(DeviceFilter));
            }
        }
    }

    public partial class AppSettings
    {
        /// <summary>
        /// Shared instance filled by the static constructor; IsDefault compares against it by
        /// reference.
        /// </summary>
        public static AppSettings Default { get; set; }

        static AppSettings()
        {
            // The lock is created first because FromLocation, called just below, locks on it.
            SevaLock = new object();

            try
            {
                // The copy in the Personal folder comes first, and the Settings folder is read
                // only when that yields nothing. A fresh instance with field defaults is the last
                // resort, and any exception also ends in a fresh instance, so this constructor
                // leaves Default non-null.
                Default = FromLocation(DataModel.FileService.Personal);

                if (Default == null)
                {
                    Default = FromLocation(DataModel.FileService.Settings);
                }

                if (Default == null)
                {
                    Default = new AppSettings();
                }
            }
            catch
            {
                Default = new AppSettings();
            }
        }

        /// <summary>
        /// Returns null for a null or empty folder, a missing file, or any read or parse error, so
        /// callers can chain fallbacks as the static constructor does. Holding the lock keeps a
        /// load from overlapping a Save in this process.
        /// </summary>
        public static AppSettings FromLocation(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            lock (SevaLock)
            {
                try
                {
                    var itemPath = Path.Combine(path, FILENAME);
                    if (File.Exists(itemPath))
                    {
                        return itemPath.FileDeserializeAs<AppSettings>();
                    }

                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Per-sensor groups, each created with its own defaults; replacing a group through its
        /// setter announces only that group's property name.
        /// </summary>
        private AppSettingsAC _ac = new AppSettingsAC();
        public AppSettingsAC Ac
        {
            get => _ac;
            set
            {
                _ac = value;
                OnPropertyChanged(nameof(Ac));
            }
        }

        private AppSettingsUHF _uhf = new AppSettingsUHF();
        public AppSettingsUHF Uhf
        {
            get => _uhf;
            set
            {
                _uhf = value;
                OnPropertyChanged(nameof(Uhf));
            }
        }

        private AppSettingsTEV _tev = new AppSettingsTEV();
        public AppSettingsTEV Tev
        {
            get => _tev;
            set
            {
                _tev = value;
                OnPropertyChanged(nameof(Tev));
            }
        }

        private AppSettingsHF _hf = new AppSettingsHF();
        public AppSettingsHF Hf
        {
            get => _hf;
            set
            {
                _hf = value;
                OnPropertyChanged(nameof(Hf));
            }
        }

        /// <summary>
        /// Maps Internal and External sync to translated labels, and any other value to its enum
        /// name.
        /// </summary>
        private static string GetSync(SyncSource value)
        {
            switch (value)
            {
                case SyncSource.Internal:
                    return Translate.Get(Translate.Get(nameof(Translate.PhaseSyncInt)));
                case SyncSource.External:
                    return Translate.Get(Translate.Get(nameof(Translate.PhaseSyncExt)));
            }

            return value.ToString();
        }

        /// <summary>
        /// Default sync source is Internal; FrequencyEnabled and ExternalSync read this wrapper's
        /// Value.
        /// </summary>
        private EnumWrapper<SyncSource> _sync = EnumWrapper<SyncSource>.Create(SyncSource.Internal, GetSync);
        public EnumWrapper<SyncSource> Sync
        {
            get => _sync;
            set
            {
                _sync = value;
                // Reattaches GetSync to an assigned wrapper. The derived FrequencyEnabled,
                // ExternalSync and PfrName are not announced here; Invalidate announces them.
                _sync.Setup(GetSync);
                OnPropertyChanged(nameof(Sync));
            }
        }

        private bool _useFilters = true;
        public bool UseFilters
        {
            get => _useFilters;
            set
            {
                _useFilters = value;
                OnPropertyChanged(nameof(UseFilters));
            }
        }

        private double _frequency = 50;
        public double Frequency
        {
            get => _frequency;
            set
            {
                _frequency = value;
                // Clamped to the range 20 to 500: setting 10 stores 20 and setting 600 stores 500.
                if (_frequency < 20) _frequency = 20; // limit
                if (_frequency > 500) _frequency = 500; // exceed
                OnPropertyChanged(nameof(Frequency));
            }
        }

        private bool _autoSync = true;
        public bool AutoSync
        {
            get => _autoSync;
            set
            {
                _autoSync = value;
                OnPropertyChanged(nameof(AutoSync));
            }
        }

        private double _autoSyncThreshold = 0.5;
        public double AutoSyncThreshold
        {
            get => _autoSyncThreshold;
            set
            {
                _autoSyncThreshold = value;
                // Clamped to the range 0.01 to 1: setting 0 stores 0.01 and setting 1.5 stores 1.
                if (_autoSyncThreshold < 0.01) _autoSyncThreshold = 0.01; // limit
                if (_autoSyncThreshold > 1) _autoSyncThreshold = 1; // exceed
                OnPropertyChanged(nameof(AutoSyncThreshold));
            }
        }

        private int _autoSyncBufferCount = 5;
        public int AutoSyncBufferCount
        {
            get => _autoSyncBufferCount;
            set
            {
                _autoSyncBufferCount = value;
                // Clamped to the range 1 to 20: setting 0 stores 1 and setting 25 stores 20.
                if (_autoSyncBufferCount < 1) _autoSyncBufferCount = 1; // limit
                if (_autoSyncBufferCount > 20) _autoSyncBufferCount = 20; // exceed
                OnPropertyChanged(nameof(AutoSyncBufferCount));
            }
        }

        /// <summary>
        /// Both read false while _sync is null.
        /// </summary>
        [XmlIgnore]
        public bool FrequencyEnabled => _sync != null && _sync.Value == SyncSource.Internal;

        [XmlIgnore]
        public bool ExternalSync => _sync != null && _sync.Value == SyncSource.External;

        /// <summary>
        /// Lists the change-notifying objects of the tree in a fixed order. It yields this root,
        /// the four sensor groups, their Scale objects and Location, then the enum wrappers found
        /// by reflection on this, Ac, Tev and Uhf.
        /// </summary>
        public IEnumerable<INotifyPropertyChanged> GetALLINPCProperties()
        {
            yield return this;
            yield return Ac;
            yield return Tev;
            yield return Uhf;
            yield return Hf;
            yield return Ac.Scale;
            yield return Tev.Scale;
            yield return Uhf.Scale;
            yield return Hf.Scale;
            yield return Location;

            foreach (var wrapper in GetIEnumWrapperInternalINpc(this)) yield return wrapper;
            foreach (var wrapper in GetIEnumWrapperInternalINpc(Ac)) yield return wrapper;
            foreach (var wrapper in GetIEnumWrapperInternalINpc(Tev)) yield return wrapper;
            foreach (var wrapper in GetIEnumWrapperInternalINpc(Uhf)) yield return wrapper;
        }

        /// <summary>
        /// Reads every public property of obj by reflection, static ones included, and yields the
        /// values that are IEnumWrapper instances; null values and values of other types are
        /// skipped.
        /// </summary>
        public static IEnumerable<INotifyPropertyChanged> GetIEnumWrapperInternalINpc(object obj)
        {
            foreach (var objProp in obj.GetType().GetProperties())
            {
                if (objProp.GetValue(obj) is IEnumWrapper wrapper)
                    yield return wrapper;
            }
        }

        /// <summary>
        /// Yields only the Sync wrapper, unlike the full list above.
        /// </summary>
        public IEnumerable<INotifyPropertyChanged> GetINPCProperties()
        {
            yield return Sync;
        }

        /// <summary>
        /// Writes the file to the Personal folder, then to the Settings folder, under the shared
        /// lock. SaveTo swallows a failure at one target, so the other target is still tried.
        /// </summary>
        private void Save()
        {
            lock (SevaLock)
            {
                try
                {
                    SaveTo(Path.Combine(DataModel.FileService.Personal, FILENAME));
                    SaveTo(Path.Combine(DataModel.FileService.Settings, FILENAME));
                }
                catch { }
            }
        }

        private void SaveTo(string path)
        {
            if (string.IsNullOrEmpty(path)) return;

            try
            {
                this.FileSerializeAs<AppSettings>(path);
            }
            catch { }
        }

        /// <summary>
        /// Runs on the thread pool and copies the settings by serializing to a string and reading
        /// it back, so the copy shares no objects with this one. Any failure returns null instead
        /// of throwing, and the copy's IsDefault is false.
        /// </summary>
        public async Task<AppSettings> CloneAsync()
        {
            return await Task.Run(() =>
            {
                try
                {
                    return this.StringSerializeAs<AppSettings>().StringDeserializeAs<AppSettings>();
                }
                catch
                {
                    return null;
                }
            });
        }

        /// <summary>
        /// List entry pairing a phase shift in degrees with its display text.
        /// </summary>
        public class PhaseValue
        {
            public int Value { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Re-raises the values derived from Sync and PfrId, because the Sync setter does not
        /// announce them itself.
        /// </summary>
        public void Invalidate()
        {
            OnPropertyChanged(nameof(FrequencyEnabled));
            OnPropertyChanged(nameof(ExternalSync));
            OnPropertyChanged(nameof(PfrName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// True only for the very instance held in Default; a clone or a separately loaded copy is
        /// false even when every value is equal.
        /// </summary>
        [XmlIgnore]
        public bool IsDefault => ReferenceEquals(this, Default);


        /// <summary>
        /// Lock shared by FromLocation and Save, so loading and writing the settings file do not
        /// overlap within this process.
        /// </summary>
        [XmlIgnore]
        private static object SevaLock { get; }

        /// <summary>
        /// Runs Save as a thread-pool task that the caller can await; errors are swallowed inside
        /// Save and never reach the caller.
        /// </summary>
        public async Task SaveAsync()
        {
            await Task.Factory.StartNew(() => { Save(); });
        }
    }
}
