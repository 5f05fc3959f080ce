using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.Data
{
    /// <summary>
    /// An acoustic measuring device: the list of its channels, each with Owner pointing back here.
    /// </summary>
    public class AcousticDevice : List<AcousticChannel>
    {
        /// <summary>
        /// Width in samples of the window a peak must top.
        /// </summary>
        private const int PeakRange = 32;

        /// <summary>
        /// The device as a PD device: a channel per acoustic channel (by Number), with a pulse at
        /// each peak of its samples.
        /// </summary>
        public IPdDevice<IComplexPulse> ToPdDevice()
        {
            var device = new PdChannelCollection<IComplexPulse> { MaxChannels = Count };
            foreach (var source in this)
            {
                if (source.Frequancy > 0)
                    device.Period = 1 / source.Frequancy;
                var channel = new PdChannel<IComplexPulse>(source.Number, device)
                {
                    IsEnabled = source.IsEnabled,
                    MeasurementType = MeasurementType.ACO_mV
                };
                foreach (var peak in source.FindPeaks(PeakRange).OrderBy(p => p.Time))
                    channel.Add(new AcousticPulse(peak, channel));
                device[source.Number] = channel;
            }
            return device;
        }
    }
}
