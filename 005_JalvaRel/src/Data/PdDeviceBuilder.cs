using System;

namespace JalvaRel.Data
{
    /// <summary>
    /// Creates the channels of a device model from a measurement header: count channels numbered
    /// from 0, enabled as the header says, each set up by setup.
    /// </summary>
    internal static class PdDeviceBuilder
    {
        public static PdChannelCollection<IComplexPulse> Create(int count, double frequency, Func<int, bool> enabled, Action<int, PdChannel<IComplexPulse>> setup)
        {
            var device = new PdChannelCollection<IComplexPulse>
            {
                MaxChannels = count,
                Period = 1 / frequency
            };
            for (var i = 0; i < count; i++)
            {
                var channel = new PdChannel<IComplexPulse>(i, device) { IsEnabled = enabled(i) };
                setup(i, channel);
                device.Add(i, channel);
            }
            return device;
        }
    }
}
