using System;
using System.Text;
using JalvaRel.BLE.Gui.ViewModels;
using JalvaRel.Lora;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The LoRa part of a sensor's settings as the settings pages show it, with the module's
    /// defaults, and the conversions between the page's values and the stored fields.
    /// </summary>
    public class RAK811DefaultSettins : BaseViewModel
    {
        /// <summary>
        /// The module's power steps: step n is MaxPower - 2·n dBm.
        /// </summary>
        public const int MaxPower = 20;

        private bool _isEnabled = true;
        private bool _loraAdr = true;
        private bool _confirmation;
        private int _loraPower = 14;
        private int _lora_send_min = 30;
        private string _devEUI;
        private string _appEUI;
        private string _appKEY;

        public EnumWrapper<eRAK811_DataRate> LoraDatarate { get; } = EnumWrapper<eRAK811_DataRate>.Create(eRAK811_DataRate.RAK811_DR0, GetDatarate);

        public static string GetDatarate(eRAK811_DataRate value) => "DR" + (byte)value;

        public static int GetLoraPower(byte step) => MaxPower - 2 * step;

        public static byte SetLoraPower(int power) => (byte)Math.Max(0, Math.Min(10, (MaxPower - power) / 2));

        /// <summary>
        /// A zero-padded ASCII field as text.
        /// </summary>
        public static string GetText(byte[] field) => field == null ? string.Empty : Encoding.ASCII.GetString(field).TrimEnd('\0');

        /// <summary>
        /// Writes the text into the field, cut to its length and zero padded.
        /// </summary>
        public static void SetName(string text, ref byte[] field)
        {
            var buf = new byte[field.Length];
            var src = Encoding.ASCII.GetBytes(text ?? string.Empty);
            Buffer.BlockCopy(src, 0, buf, 0, Math.Min(buf.Length, src.Length));
            field = buf;
        }

        public bool IsEnabled { get => _isEnabled; set { _isEnabled = value; OnPropertyChanged(); } }

        public bool LoraAdr { get => _loraAdr; set { _loraAdr = value; OnPropertyChanged(); } }

        public bool Confirmation { get => _confirmation; set { _confirmation = value; OnPropertyChanged(); } }

        public int LoraPower { get => _loraPower; set { _loraPower = value; OnPropertyChanged(); } }

        public int Lora_send_min { get => _lora_send_min; set { _lora_send_min = value; OnPropertyChanged(); } }

        public string DevEUI { get => _devEUI; set { _devEUI = value; OnPropertyChanged(); } }

        public string AppEUI { get => _appEUI; set { _appEUI = value; OnPropertyChanged(); } }

        public string AppKEY { get => _appKEY; set { _appKEY = value; OnPropertyChanged(); } }
    }
}
