/*
 * Controls waveform capture on a device. It reads and writes FIR filter parameters, starts
 * waveform or regular mode, and polls results one at a time or in batches. It also exposes pulse
 * groups, amplitude and phase windows for each polarity, the waveform length in points, and the
 * channel lists.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaRel.Data
{
    public interface IWaveformController : IDisposable
    {
        Task<FirFilterParameters> GetFirFilterParameters();

        Task SetFirFilterParameters(byte? filterType, float f1, float f2, bool waveformEnabled);

        Task StartWaveform();

        Task StartRegular();

        /// <summary>
        /// Nested concurrent dictionaries, keyed first by byte and then by int, so several threads
        /// can reach the groups without outside locks.
        /// </summary>
        ConcurrentDictionary<byte, ConcurrentDictionary<int, FixedPulseGroupDivider>> PulseGroups { get; }

        bool IsUpsampleEnabled { get; set; }

        int CurrentId { get; }

        void Clear();

        Task<WaveformControllerEventArgs> PollAsync(int? id, int channel);

        Task<List<WaveformControllerEventArgs>> PollManyAsync(int countLimit);

        List<int> GetEnabledChannels();

        WaveformWindow AmpP { get; set; }

        WaveformWindow AmpN { get; set; }

        WaveformWindow PhaseP { get; set; }

        WaveformWindow PhaseN { get; set; }

        int WaveformLenPoints { get; set; }

        List<WaveformChannelInfo> WaveformChannels { get; }
    }
}
