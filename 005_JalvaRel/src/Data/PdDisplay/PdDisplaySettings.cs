/*
 * Maps a device type string to the display options used for pulse data. Each IPdDisplaySettings
 * class pairs a list of type names with one preconfigured PdDisplaySettings instance. The manager
 * builds all of them once and returns the first whose list contains the requested type. Returned
 * objects are shared, so changing one alters it for every later caller of that device family.
 * Unknown types get a fresh default instance on each call.
 */
using System;
using System.Linq;

namespace JalvaRel.Data.PdDisplay
{
    /// <summary>
    /// Defaults favour full pulse display: time of arrival, frequency, custom filters and pulses
    /// are on and Mode is Both. Every other flag is false or the enum default. Device classes
    /// override only what differs.
    /// </summary>
    public class PdDisplaySettings
    {
        public bool IsTimeOfArrivalExists { get; set; } = true;

        public bool ReflectogramNeeded { get; set; }

        public RfmControlType ReflectogramType { get; set; }
        public bool SeparateReflectogramNeeded { get; set; }

        public bool CanUseCustomFilters { get; set; } = true;

        public RegistrationMode Mode { get; set; } = RegistrationMode.Both;

        public bool IsFrequencyExists { get; set; } = true;

        public bool AllowChannelRange { get; set; }
        public bool CanShowReferencedSettings { get; set; }
        public bool IgnoreEmptyPrpd { get; set; }
        public bool IgnoreScaleSettings { get; set; }

        public bool ContainsPulses { get; set; } = true;

        public bool MultisensorSync { get; set; }
    }
     

    /// <summary>
    /// Short useful common/handfull class for access to the settings of PD device displaying.
    /// </summary>
    public static class PdDisplaySettingsManager
    {
        /// <summary>
        /// Created once when the type is first used. Order matters only if a type name appears in
        /// more than one list, because the first match wins.
        /// </summary>
        private static readonly IPdDisplaySettings[] settings = Init();

        private static IPdDisplaySettings[] Init()
        {
            return new IPdDisplaySettings[]
            {
                new R2200DevicesSettings(),
                new OldPDMatrixDevicesSettings(),
                new PDMatrixDevicesSettings(),
                new CDMDevicesSettings(),
                new GISDMDevicesSettings(),
                new PD72DeviceSettings(),
                new AR700DevicesSettings(),
                new CDMV2DevicesSettings(),
                new SPDSDevicesSettings()
            };
        }

        public static PdDisplaySettings GetSettings(string deviceType)
        {
            // Matching uses exact, case-sensitive string equality, so "tim3" falls back to
            // defaults. A null type matches nothing.
            var s = settings.FirstOrDefault(x => x.DeviceTypes.Contains(deviceType));

            // The fallback is a new object per call, unlike the shared instances returned for
            // known types.
            return s == null ? new PdDisplaySettings() : s.Settings;
        }
    }

    class OldPDMatrixDevicesSettings : IPdDisplaySettings
    {
        readonly string[] _deviceTypes = { "TDMM4PD" };

        readonly PdDisplaySettings _settings = new PdDisplaySettings()
        {
            CanUseCustomFilters = false,
            Mode = RegistrationMode.HfOnly,
            AllowChannelRange = false,
            IsFrequencyExists = false,
            IsTimeOfArrivalExists = false,
            ReflectogramNeeded = false
        };

        public string[] DeviceTypes => _deviceTypes;
        public PdDisplaySettings Settings => _settings;
    }

    class PDMatrixDevicesSettings : IPdDisplaySettings
    {
        /// <summary>
        /// TIM3 here matches the type reported by Tim3SignalHandler.
        /// </summary>
        readonly string[] _deviceTypes = { "TIM3", "CT-Relay", "TDMM4PDv2" };

        readonly PdDisplaySettings _settings = new PdDisplaySettings()
        {
            CanUseCustomFilters = false,
            Mode = RegistrationMode.HfOnly,
            AllowChannelRange = false,
            IsFrequencyExists = true,
            IsTimeOfArrivalExists = false,
            ReflectogramNeeded = false
        };

        public string[] DeviceTypes => _deviceTypes;

        public PdDisplaySettings Settings => _settings;
    }

    class R2200DevicesSettings : IPdDisplaySettings
    {
        readonly string[] _deviceTypes = { "R2200" };

        readonly PdDisplaySettings _settings = new PdDisplaySettings()
        {
            CanUseCustomFilters = false,
            Mode = RegistrationMode.HfOnly,
            AllowChannelRange = false,
            IsFrequencyExists = true,
            IsTimeOfArrivalExists = false,
            ReflectogramNeeded = false,
            CanShowReferencedSettings = true
        };

        public string[] DeviceTypes => _deviceTypes;

        public PdDisplaySettings Settings => _settings;
    }

    class CDMDevicesSettings : IPdDisplaySettings
    {
        readonly string[] _deviceTypes = { "CDM-15", "CDM-30", "CDM-45", "IDR-10" };

        readonly PdDisplaySettings _settings = new PdDisplaySettings()
        {
            CanUseCustomFilters = false,
            Mode = RegistrationMode.HfOnly,
            AllowChannelRange = true,
            IsFrequencyExists = true,
            IsTimeOfArrivalExists = false,
            ReflectogramNeeded = false,
            SeparateReflectogramNeeded = true,
            ReflectogramType = RfmControlType.AveragedPulse
        };

        public string[] DeviceTypes => _deviceTypes;

        public PdDisplaySettings Settings => _settings;
    }

    class AR700DevicesSettings : IPdDisplaySettings
    {
        readonly string[] _deviceTypes = { "AR700" };

        /// <summary>
        /// CanUseCustomFilters is not set, so AR700 keeps the default true, unlike the other
        /// HF-only families.
        /// </summary>
        readonly PdDisplaySettings _settings = new PdDisplaySettings()
        {
            Mode = RegistrationMode.HfOnly,
            AllowChannelRange = true,
            IsFrequencyExists = true,
            IsTimeOfArrivalExists = false,
            ReflectogramNeeded = false
        };

        public string[] DeviceTypes => _deviceTypes;

        public PdDisplaySettings Settings => _settings;
    }

    class GISDMDevicesSettings : IPdDisplaySettings
    {
        /// <summary>
        /// TDMM3F and TDM-S match the types reported by the TDM handlers.
        /// </summary>
        readonly string[] _deviceTypes = { "PD61", "PDAnalyzer3", "PDAnalyzer", "DIMLOC", "GIS-DM", "CDR", "MDR", "TDMM3F", "TDM-S", "PD71T" };

        /// <summary>
        /// Mode and CanUseCustomFilters are left at their defaults, so these devices register both
        /// modes and allow custom filters.
        /// </summary>
        readonly PdDisplaySettings _settings = new PdDisplaySettings()
        {
            AllowChannelRange = false,
            IsFrequencyExists = true,
            IsTimeOfArrivalExists = true,
            ReflectogramNeeded = true
        };

        public string[] DeviceTypes => _deviceTypes;

        public PdDisplaySettings Settings => _settings;
    }

    class PD72DeviceSettings : IPdDisplaySettings
    {
        readonly string[] _deviceTypes = { "PD72" };

        /// <summary>
        /// Same as the GIS-DM group except that frequency data and the reflectogram are turned off.
        /// </summary>
        readonly PdDisplaySettings _settings = new PdDisplaySettings()
        {
            AllowChannelRange = false,
            IsFrequencyExists = false,
            IsTimeOfArrivalExists = true,
            ReflectogramNeeded = false
        };

        public string[] DeviceTypes => _deviceTypes;

        public PdDisplaySettings Settings => _settings;
    }

    class CDMV2DevicesSettings : IPdDisplaySettings
    {
        readonly string[] _deviceTypes = { "CDM-6/15/30/45", "TDMM4PDv3", "TDMM8OVM", "FILTERPD" };

        /// <summary>
        /// The only family that sets ContainsPulses to false. It also sets IgnoreEmptyPrpd to true.
        /// </summary>
        readonly PdDisplaySettings _settings = new PdDisplaySettings()
        {
            Mode = RegistrationMode.HfOnly,
            IgnoreEmptyPrpd = true,
            AllowChannelRange = true,
            IsFrequencyExists = true,
            IsTimeOfArrivalExists = false,
            ReflectogramNeeded = true,
            ContainsPulses = false,
            CanUseCustomFilters = false,
            SeparateReflectogramNeeded = true
        };

        public string[] DeviceTypes => _deviceTypes;

        public PdDisplaySettings Settings => _settings;
    }

    class SPDSDevicesSettings : IPdDisplaySettings
    {
        /// <summary>
        /// Uses getter-only auto properties instead of readonly fields, with the same effect: one
        /// shared array and one shared settings object per instance.
        /// </summary>
        public string[] DeviceTypes { get; } = { "GLB-DATMQTT", "SPDS" };

        /// <summary>
        /// Every flag is set explicitly, including those equal to the defaults. This is the only
        /// family with IgnoreScaleSettings and MultisensorSync turned on.
        /// </summary>
        public PdDisplaySettings Settings { get; } = new PdDisplaySettings()
        {
            Mode = RegistrationMode.Both,
            IgnoreEmptyPrpd = true,
            AllowChannelRange = false,
            IsFrequencyExists = false,
            IsTimeOfArrivalExists = true,
            ReflectogramNeeded = false,
            ReflectogramType = RfmControlType.IndependantPulse,
            ContainsPulses = true,
            CanUseCustomFilters = false,
            SeparateReflectogramNeeded = true,
            CanShowReferencedSettings = false,
            IgnoreScaleSettings = true,
            MultisensorSync = true
        };
    }

}
