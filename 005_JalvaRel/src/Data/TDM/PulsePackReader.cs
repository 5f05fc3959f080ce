using System.Runtime.InteropServices;

namespace JalvaRel.Data.TDM
{
    /// <summary>
    /// Reads a pulse block of the TDM pulse format into the device's channels: an stPulsePack, then
    /// Count stShortPulse records, then Count stSixPack arrival times (Toa in ms plus ToaOffset in
    /// µs). A pulse goes to the channel numbered by its PDChannel; pulses of absent channels are
    /// dropped.
    /// </summary>
    public static class PulsePackReader
    {
        public static void AddPulses(PdChannelCollection<IComplexPulse> device, byte[] data, double frequency)
        {
            var headerSize = Marshal.SizeOf<stPulsePack>();
            if (data == null || data.Length < headerSize)
                return;
            var pulseSize = Marshal.SizeOf<stShortPulse>();
            var toaSize = Marshal.SizeOf<stSixPack>();
            var count = Extensions.Deserialize<stPulsePack>(TdmDataConverter.Slice(data, 0, headerSize)).Count;
            for (var i = 0; i < count; i++)
            {
                var pulse = Extensions.Deserialize<stShortPulse>(TdmDataConverter.Slice(data, headerSize + i * pulseSize, pulseSize));
                var toa = Extensions.Deserialize<stSixPack>(TdmDataConverter.Slice(data, headerSize + count * pulseSize + i * toaSize, toaSize));
                if (!device.TryGetValue(pulse.PDChannel, out var channel))
                    continue;
                channel.Add(new TdmPulse(pulse, toa.Toa + toa.ToaOffset * 0.001, channel, frequency));
            }
        }
    }
}
