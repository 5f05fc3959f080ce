using System.Text;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui.SignalPages
{
    /// <summary>
    /// Which page a device opens, by its template key; any other device opens SignalPage, whose
    /// buttons open the pages DetailsManager holds for its type (settings, data).
    /// </summary>
    public static class SignalPageManager
    {
        public const string FDM = "FDM";
        public const string ViPen = "VPN";
        public const string ViPen2 = "VP2";
        public const string VS3 = "VS3";
        public const string GTI7 = "GT7";
        public const string PDT = "PDT";

        /// <summary>Payload kind of a packet that carries the device's own name.</summary>
        public const byte NamePacket = 1;

        public static Page GetPage(BleDevice device)
        {
            switch (device?.Template?.TemplateKey)
            {
                case FDM: return new FDMSignalPage(device);
                case ViPen: return new ViPenSiglalPage(device);
                case ViPen2: return new ViPen2SiglalPage(device);
                case VS3: return new VS3Page(device, DetailsManager.HasName(device));
                case GTI7: return new GTI7Page(device);
                case PDT: return new PDTSiglalPage(device);
                case ViBlockDetails.KEY: return new ViBlockDetails().GetDataPage(device);
            }
            return device == null ? null : new SignalPage(device);
        }

        /// <summary>
        /// The name a name packet carries (payload bytes from 1, ASCII, padded with NUL); false for
        /// any other packet.
        /// </summary>
        public static bool GetInternalName(BleDevice device, BleData data, out string name)
        {
            name = null;
            if (device == null || data?.Payload == null || data.Payload.Length < 2 || data.Payload[0] != NamePacket)
                return false;
            name = Encoding.ASCII.GetString(data.Payload, 1, data.Payload.Length - 1).TrimEnd('\0');
            return true;
        }
    }
}
