/*
 * Holds the ViPen 2 measurement setup used by the UI and persists it as XML in the app root
 * folder. Load returns saved settings, or defaults when the file is missing or unreadable, and
 * Save writes the current values. One shared lock keeps a load and a save in this process from
 * touching the file at once. Each enum option is wrapped with a formatter that produces its
 * display label, and every setter raises PropertyChanged for data binding.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Xml.Serialization;
using netExtensionLib.Xml;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui;

public class ViPen2Settings : INotifyPropertyChanged
{
    /// <summary>
    /// Defaults for a fresh or unreadable configuration: spectrum, averaging of 4, velocity, the
    /// 2560 Hz range and 1024 lines.
    /// </summary>
    private EnumWrapper<MEAS_TYPE> _measType = EnumWrapper<MEAS_TYPE>.Create(MEAS_TYPE.SPECTRUM, GetMeasType);
    private int _serial;
    private bool _isEnabled = true;
    private bool _isBusy;
    private bool _isFull;
    private EnumWrapper<SETUP_AVG> _avg = EnumWrapper<SETUP_AVG>.Create(SETUP_AVG.AVG_4_STOP, GetAvg);
    private EnumWrapper<MEAS_UNITS> _units = EnumWrapper<MEAS_UNITS>.Create(MEAS_UNITS.VELOCITY, GetUnits);
    private EnumWrapper<SETUP_DX> _dx = EnumWrapper<SETUP_DX>.Create(SETUP_DX.DX_2560_HZ, GetDx);
    private EnumWrapper<SETUP_ALLX> _allX = EnumWrapper<SETUP_ALLX>.Create(SETUP_ALLX.ALLX_1K, GetAllX);

    private static string SettingsPath { get; } = System.IO.Path.Combine(FileSystemTools.RootPath, "vipen-2-config.xml");
    private static object FileLock { get; } = new();

    public static async Task<ViPen2Settings> Load()
    {
        try
        {
            // Any deserialization failure falls through to the catch, so callers always get an
            // instance and never an exception.
            return System.IO.File.Exists(SettingsPath) ? await Task.Run(() =>
                {
                    lock (FileLock)
                    {
                        return SettingsPath.FileDeserializeAs<ViPen2Settings>();
                    }
                })
                : new();
        }
        catch
        {
            return new();
        }
    }

    public async void SaveNoWait()
    {
        // Fire-and-forget wrapper for event handlers; Save swallows its own errors, so nothing
        // escapes this async void.
        await Save();
    }

    public async Task Save()
    {
        try
        {
            await Task.Run(() =>
            {
                lock (FileLock)
                {
                    // Write errors such as a locked or unwritable file are ignored, and the
                    // previous file stays as it was.
                    this.FileSerializeAs(SettingsPath);
                }
            });
        }
        catch
        {
        }
    }


    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
    {
        // CallerMemberName supplies the calling property's name, so setters call this without an
        // argument.
        PropertyChanged?.Invoke(this, new(propertyName));
    }

    public EnumWrapper<MEAS_TYPE> MeasType
    {
        get => _measType;
        set
        {
            _measType = value;
            // The formatter is reattached to every assigned wrapper, including one built by the
            // XML serializer, so its labels stay translated.
            _measType.Setup(GetMeasType);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Serial, IsEnabled and IsBusy are runtime state and are not written to the XML file; IsFull
    /// is persisted.
    /// </summary>
    [XmlIgnore]
    public int Serial
    {
        get => _serial;
        set
        {
            _serial = value;
            OnPropertyChanged();
        }
    }

    [XmlIgnore]
    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            _isEnabled = value;
            OnPropertyChanged();
        }
    }

    [XmlIgnore]
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged();
        }
    }

    public bool IsFull
    {
        get => _isFull;
        set
        {
            _isFull = value;
            OnPropertyChanged();
        }
    }

    private static string GetMeasType(MEAS_TYPE value)
    {
        // Labels come from translations; any value not listed falls back to the enum name.
        return value switch
        {
            MEAS_TYPE.SPECTRUM => Translate.Get(nameof(Translate.MEAS_TYPE_SPECTRUM)).Get(),
            MEAS_TYPE.WAVEFORM => Translate.Get(nameof(Translate.MEAS_TYPE_WAVEFORM)).Get(),
            MEAS_TYPE.SPECTRUM_SLOW => Translate.Get(nameof(Translate.MEAS_TYPE_SPECTRUM_SLOW)).Get(),
            MEAS_TYPE.WAVEFORM_SLOW => Translate.Get(nameof(Translate.MEAS_TYPE_WAVEFORM_SLOW)).Get(),
            MEAS_TYPE.SPECTRUM_ENV => Translate.Get(nameof(Translate.MEAS_TYPE_SPECTRUM_ENV)).Get(),
            MEAS_TYPE.WAVEFORM_ENV => Translate.Get(nameof(Translate.MEAS_TYPE_WAVEFORM_ENV)).Get(),
            _ => value.ToString()
        };
    }

    public EnumWrapper<SETUP_AVG> Avg
    {
        get => _avg;
        set
        {
            _avg = value;
            _avg.Setup(GetAvg);
            OnPropertyChanged();
        }
    }

    private static string GetAvg(SETUP_AVG value)
    {
        // The two stop-averaging options show their counts directly, while no-averaging and the
        // 999 option use translated text.
        return value switch
        {
            SETUP_AVG.AVG_NO => Translate.Get(nameof(Translate.SETUP_AVG_AVG_NO)).Get(),
            SETUP_AVG.AVG_4_STOP => "4",
            SETUP_AVG.AVG_10_STOP => "10",
            SETUP_AVG.AVG_999 => Translate.Get(nameof(Translate.SETUP_AVG_AVG_999)).Get(),
            _ => value.ToString()
        };
    }

    public EnumWrapper<MEAS_UNITS> Units
    {
        get => _units;
        set
        {
            _units = value;
            _units.Setup(GetUnits);
            OnPropertyChanged();
        }
    }

    private static string GetUnits(MEAS_UNITS value)
    {
        return value switch
        {
            MEAS_UNITS.VELOCITY => Translate.Get(nameof(Translate.MEAS_UNITS_VELOCITY)).Get(),
            MEAS_UNITS.ACCELERATION => Translate.Get(nameof(Translate.MEAS_UNITS_ACCELERATION)).Get(),
            MEAS_UNITS.DISPLACEMENT => Translate.Get(nameof(Translate.MEAS_UNITS_DISPLACEMENT)).Get(),
            _ => value.ToString()
        };
    }

    public EnumWrapper<SETUP_DX> Dx
    {
        get => _dx;
        set
        {
            _dx = value;
            _dx.Setup(GetDx);
            OnPropertyChanged();
        }
    }

    private static string GetDx(SETUP_DX value)
    {
        return value switch
        {
            SETUP_DX.DX_25600_HZ => Translate.Get(nameof(Translate.SETUP_DX_DX_25600_HZ)).Get(),
            SETUP_DX.DX_6400_HZ => Translate.Get(nameof(Translate.SETUP_DX_DX_6400_HZ)).Get(),
            SETUP_DX.DX_2560_HZ => Translate.Get(nameof(Translate.SETUP_DX_DX_2560_HZ)).Get(),
            SETUP_DX.DX_640_HZ => Translate.Get(nameof(Translate.SETUP_DX_DX_640_HZ)).Get(),
            SETUP_DX.DX_256_HZ => Translate.Get(nameof(Translate.SETUP_DX_DX_256_HZ)).Get(),
            _ => value.ToString()
        };
    }

    public EnumWrapper<SETUP_ALLX> AllX
    {
        get => _allX;
        set
        {
            _allX = value;
            _allX.Setup(GetAllX);
            OnPropertyChanged();
        }
    }

    private static string GetAllX(SETUP_ALLX value)
    {
        // Line counts are shown as numbers, so ALLX_1K displays as 1024.
        return value switch
        {
            SETUP_ALLX.ALLX_8K => "8192",
            SETUP_ALLX.ALLX_2K => "2048",
            SETUP_ALLX.ALLX_1K => "1024",
            SETUP_ALLX.ALLX_256 => "256",
            _ => value.ToString()
        };
    }
}
