using System;
using System.Linq;
using JalvaRel.Lora;

namespace JalvaRel.BLE.Gui.ViewModels
{
    /// <summary>
    /// The ViBlock setup as the tools page edits it. Restore gives the structure to write back:
    /// the fields read, with the page's values and, when set, the new vpo and coefficients.
    /// </summary>
    public class ViBlockSetupViewModel : BaseViewModel
    {
        private string _timeInfo;

        public ViBlockSetupViewModel(stSetupViblock setup)
        {
            Setup = setup;
            Sn = setup.sn;
            Name = RAK811DefaultSettins.GetText(setup.name);
            MeasureType.Value = setup.measure_type;
            Equipment.Value = setup.equipment;
            Bearing.Value = setup.bearing;
            Freq1 = setup.freq1;
            Freq2 = setup.freq2;
            Rolling_count = setup.rolling_count;
            Fan_count = setup.fan_count;
            Measure_interval_min = setup.measure_interval_min;
            VelocityWarning = setup.velocity_warning;
            VelocityAlarm = setup.velocity_alarm;
            VelocityStartLevel = setup.velocity_start_level;
            IsBtEnabled = setup.bt_enabled != 0;
            IsLoraEnabled = setup.lora_enabled != 0;
            LoraEUI = setup.lora_eui == null ? string.Empty : BitConverter.ToString(setup.lora_eui).Replace("-", string.Empty);
            LoraDatarate.Value = setup.lora_datarate;
            LoraPower = RAK811DefaultSettins.GetLoraPower(setup.lora_power);
            LoraAdr = setup.lora_adr == eRAK811_ADRStatus.RAK811_ADR_On;
            Lora_send_min = setup.lora_send_min;
            SendHarmonics = setup.send_harmonics;
            Equipment.PropertyChanged += (s, e) =>
            {
                OnPropertyChanged(nameof(PoleText));
                OnPropertyChanged(nameof(ReductorCount_Visivle));
            };
            Bearing.PropertyChanged += (s, e) => OnPropertyChanged(nameof(Rolling_count_Visivle));
        }

        /// <summary>
        /// A placeholder until the unit's setup is read; it is never written.
        /// </summary>
        public static ViBlockSetupViewModel Empty()
        {
            return new ViBlockSetupViewModel(new stSetupViblock
            {
                name = new byte[16],
                lora_eui = new byte[8],
                vpo = new byte[3],
                coeff = new float[] { 1, 1, 1 }
            })
            { IsDummy = true };
        }

        public bool IsDummy { get; private set; }

        public stSetupViblock Setup { get; }

        public byte[] NewVpo { get; set; }

        public float[] NewCoeff { get; private set; }

        /// <summary>
        /// Makes sure NewCoeff holds the coefficients to write, starting from the ones read.
        /// </summary>
        public void CheckFactor()
        {
            if (NewCoeff == null)
                NewCoeff = (Setup.coeff ?? new float[] { 1, 1, 1 }).ToArray();
        }

        public stSetupViblock Restore()
        {
            var s = Setup;
            s.sn = Sn;
            s.name = new byte[16];
            RAK811DefaultSettins.SetName(Name, ref s.name);
            s.measure_type = MeasureType.Value;
            s.equipment = Equipment.Value;
            s.bearing = Bearing.Value;
            s.freq1 = (float)Freq1;
            s.freq2 = (float)Freq2;
            s.rolling_count = Rolling_count;
            s.fan_count = Fan_count;
            s.measure_interval_min = Measure_interval_min;
            s.velocity_warning = (float)VelocityWarning;
            s.velocity_alarm = (float)VelocityAlarm;
            s.velocity_start_level = (float)VelocityStartLevel;
            s.bt_enabled = (byte)(IsBtEnabled ? 1 : 0);
            s.lora_enabled = (byte)(IsLoraEnabled ? 1 : 0);
            s.lora_eui = ParseEui(LoraEUI);
            s.lora_datarate = LoraDatarate.Value;
            s.lora_power = RAK811DefaultSettins.SetLoraPower(LoraPower);
            s.lora_adr = LoraAdr ? eRAK811_ADRStatus.RAK811_ADR_On : eRAK811_ADRStatus.RAK811_ADR_Off;
            s.lora_send_min = Lora_send_min;
            s.send_harmonics = SendHarmonics;
            if (NewVpo != null)
                s.vpo = NewVpo.ToArray();
            if (NewCoeff != null)
                s.coeff = NewCoeff.ToArray();
            return s;
        }

        private static byte[] ParseEui(string text)
        {
            var ret = new byte[8];
            text = (text ?? string.Empty).Replace("-", string.Empty).Replace(":", string.Empty);
            for (var i = 0; i < ret.Length && i * 2 + 1 < text.Length; i++)
                ret[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            return ret;
        }

        public static string GetMeasureType(enMeasureType value) =>
            Translate.Get(value == enMeasureType.MEASURE_SLOW ? "VB_MEASURE_SLOW" : "VB_MEASURE_FAST");

        public static string GetEquipment(enEquipment value) => Translate.Get("A_" + value);

        public static string GetBearing(enBearing value) => Translate.Get("B_" + value);

        public EnumWrapper<enMeasureType> MeasureType { get; } = EnumWrapper<enMeasureType>.Create(enMeasureType.MEASURE_FAST, GetMeasureType);

        public EnumWrapper<enEquipment> Equipment { get; } = EnumWrapper<enEquipment>.Create(enEquipment.Motor, GetEquipment);

        public EnumWrapper<enBearing> Bearing { get; } = EnumWrapper<enBearing>.Create(enBearing.Friction, GetBearing);

        public EnumWrapper<eRAK811_DataRate> LoraDatarate { get; } = EnumWrapper<eRAK811_DataRate>.Create(eRAK811_DataRate.RAK811_DR0, RAK811DefaultSettins.GetDatarate);

        public string Version => $"{Translate.Get("Version")} {Setup.version >> 8}.{Setup.version & 0xFF}";

        /// <summary>
        /// The unit keeps a clock once its setup has been read.
        /// </summary>
        public bool TimeVisible => !IsDummy;

        public string TimeInfo
        {
            get => _timeInfo;
            set
            {
                _timeInfo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A motor is given by its pole count, other machines by their fan blades.
        /// </summary>
        public string PoleText => Translate.Get(Equipment.Value == enEquipment.Motor ? "PoleCount" : "Fan_count");

        public bool ReductorCount_Visivle => Equipment.Value == enEquipment.Reductor;

        public bool Rolling_count_Visivle => Bearing.Value == enBearing.Friction;

        public uint Sn { get; set; }
        public string Name { get; set; }
        public double Freq1 { get; set; }
        public double Freq2 { get; set; }
        public byte Rolling_count { get; set; }
        public byte Fan_count { get; set; }
        public ushort Measure_interval_min { get; set; }
        public double VelocityWarning { get; set; }
        public double VelocityAlarm { get; set; }
        public double VelocityStartLevel { get; set; }
        public bool IsBtEnabled { get; set; }
        public bool IsLoraEnabled { get; set; }
        public string LoraEUI { get; set; }
        public int LoraPower { get; set; }
        public bool LoraAdr { get; set; }
        public ushort Lora_send_min { get; set; }
        public byte SendHarmonics { get; set; }
    }
}
