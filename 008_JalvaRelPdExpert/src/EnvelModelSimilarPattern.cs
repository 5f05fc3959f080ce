/*
 * Finds devices whose previous-data envelope patterns match each other near phases seen in the
 * current data, then accepts one device channel and lists others to discard. Process collects
 * per-channel phases from the first device with current data into CurrentDataResult. It then
 * rebuilds each device's Result from its previous data and runs CheckSimilar on every pair, which
 * reads CurrentDataResult and writes Similarities on both envelopes. Finally it groups all
 * similarities to choose the accepted channel. CheckSimilar depends on CurrentDataResult, so
 * calling it before any Process call adds nothing.
 */
using JalvaRel.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalvaRel.PdExpert
{
    public class EnvelModelSimilarPattern
    {
        public EnvelModelSimilarPattern(IEnumerable<EnvelModelDevice> devices)
        {
            Devices = devices.ToList();
        }
        public List<EnvelModelDevice> Devices { get; }
        public Dictionary<int,HashSet<double>> CurrentDataResult { get; } = new Dictionary<int, HashSet<double>>();
        /// <summary>
        /// Largest phase gap, in the units ShiftBack returns, for a pattern to count as near a
        /// current-data phase or another pattern's phase; the test is strict, so a gap of exactly 4
        /// fails.
        /// </summary>
        public double MinPhaseDiff { get; set; } = 4;
        /// <summary>
        /// Largest gap between the mean widths of two patterns; the test is strict, so a gap of
        /// exactly 15 fails.
        /// </summary>
        public double MinWidthDiff { get; set; } = 15;

        public EnvelModelSimilarPatternResult Process()
        {
            // Cleared so phases from an earlier call do not carry into this one.
            CurrentDataResult.Clear();
            // Only the first device with current data supplies reference phases; the current data
            // of later devices is ignored.
            var sourceDevice = Devices.FirstOrDefault(d => d.CurrentData != null);
            if (sourceDevice != null)
            {
                var envel = GetEnvels(sourceDevice.CurrentData);
                if (envel != null)
                {
                    var sourceEnvels = envel.Select(i => new EnvelModelDeviceEnvel(i, sourceDevice));
                    foreach (var source in sourceEnvels)
                    {
                        // A pattern's phase is the smaller of its two edges, A and B scaled by
                        // PhaseWindow and shifted by the channel phase. Shifted edges of 350 and
                        // 20 give 20, the same rule CheckSimilar applies, so the values compare
                        // directly.
                        foreach (var currentPattern in source.Source.ActualCombs)
                        {
                            var phase = Math.Min(
                                source.ShiftBack(currentPattern.A * currentPattern.Parent.PhaseWindow),
                                source.ShiftBack(currentPattern.B * currentPattern.Parent.PhaseWindow));
                            // Phases are keyed by channel number, so envelopes on the same channel
                            // share one set.
                            HashSet<double> phases;
                            if (!CurrentDataResult.TryGetValue(source.Source.Channel, out phases))
                            {
                                phases = new HashSet<double>();
                                CurrentDataResult.Add(source.Source.Channel, phases);
                            }

                            if (!phases.Contains(phase))
                            {
                                phases.Add(phase);
                            }
                        }
                    }
                }
            }

            // Each iteration clears and fills only its own device's Result, so devices run
            // concurrently. A device whose previous data has an empty matrix ends with an empty
            // Result.
            Parallel.ForEach(Devices, device =>
            {
                device.Result.Clear();
                var previous = device.PreviousData;
                var envel = previous.Matrix != null && previous.Matrix.Count > 0
                            ? GetEnvels(device.PreviousData) : null;
                if (envel != null)
                {
                    // An empty AllowedChannels set means no filtering, so every envelope is kept.
                    if (device.AllowedChannels.Count > 0)
                    {
                        device.Result.AddRange(
                            envel.Where(e => device.AllowedChannels.Contains(e.Channel))
                                 .Select(e => new EnvelModelDeviceEnvel(e, device)));
                    }
                    else
                    {
                        device.Result.AddRange(envel.Select(e => new EnvelModelDeviceEnvel(e, device)));
                    }
                }
            });

            // Pairs are checked one after another here, so the Similarities lists are appended to
            // without locking.
            var pairs = Devices.SelectMany(d => d.Result).AllCombinations();
            foreach (var pair in pairs)
            {
                CheckSimilar(pair[0], pair[1]);
            }

            // Matches from all envelopes are grouped by the phase group that CheckSimilar
            // assigned.
            var allPatterns = Devices.SelectMany(d => d.Result).SelectMany(r => r.Similarities)
                                     .GroupBy(s => s.Group);

            var result = new EnvelModelSimilarPatternResult();
            foreach (var group in allPatterns)
            {

                // Groups are visited in GroupBy order, and only a strictly higher amplitude
                // replaces Accept. Example: group 1 with maximum 5 becomes Accept. Group 2 with
                // maximum 8 replaces it, and since its group differs, Discard is emptied first.
                // Group 3 with maximum 3 leaves Accept unchanged.
                var maxInGroup = group.OrderByDescending(i => i.Amplitude).FirstOrDefault();
                if (result.Accept == null || result.Accept.Amplitude < maxInGroup.Amplitude)
                {
                    if (result.Accept != null && result.Accept.Group != maxInGroup.Group)
                    {
                        result.Discard.Clear();
                    }

                    result.Accept = EnvelModelSimilarPatternResult.DeviceChannel.FromPattern(maxInGroup);
                }

                // Members other than the group maximum go to Discard unless they share the
                // accepted device and channel or that device and channel is already listed. This
                // also runs for a group whose maximum lost, but that maximum itself is never
                // added.
                foreach (var p in group.Where(j => j != maxInGroup))
                {
                    var candidate = EnvelModelSimilarPatternResult.DeviceChannel.FromPattern(p);
                    if (candidate.Device != result.Accept.Device || candidate.Channel != result.Accept.Channel)
                    {
                        if (!result.Discard.Any(f => f.Channel == candidate.Channel && f.Device == candidate.Device))
                        {
                            result.Discard.Add(candidate);
                        }
                    }
                }
            }
            return result;
        }

        private static Envel[] GetEnvels(IPdDevice<IComplexPulse> device)
        {
            var model = new EnvelModel()
            {
                WidthThreshold = 0,
                PDChecks = false,
                CoronaFilter = false,
                AmpSplittingAllowed = false
            };

            // Only enabled matrix entries are used, ordered by channel.
            var computed = device.Matrix.Where(o => o.IsEnabled).OrderBy(o => o.Channel)
                                 .Select(e => e.GetEnvel())
                                 .ToArray();

            var result = model.ProcessEnvel(null, computed, 9, false);

            // Null when ProcessEnvel returns null; Process then skips the current-data phases or
            // leaves that device's Result empty.
            return result?.All;
        }

        /// <summary>
        /// Only a's channel must be present in CurrentDataResult; b's channel is never checked
        /// against the current data.
        /// </summary>
        public void CheckSimilar(EnvelModelDeviceEnvel a, EnvelModelDeviceEnvel b)
        {
            if (CurrentDataResult.TryGetValue(a.Source.Channel, out var data))
            {
                foreach (var patternA in a.Source.ActualCombs)
                {
                    var phaseA = Math.Min(
                        a.ShiftBack(patternA.A * patternA.Parent.PhaseWindow),
                        a.ShiftBack(patternA.B * patternA.Parent.PhaseWindow));

                    // A pattern of a must lie within MinPhaseDiff of at least one current phase
                    // before any pattern of b is compared.
                    if (data.Any(p => Math.Abs(phaseA - p) < MinPhaseDiff))
                    {

                        foreach (var patternB in b.Source.ActualCombs)
                        {
                            var phaseB = Math.Min(
                                b.ShiftBack(patternB.A * patternB.Parent.PhaseWindow),
                                b.ShiftBack(patternB.B * patternB.Parent.PhaseWindow));

                            // Phases are compared as plain numbers, so 359 and 1 differ by 358.
                            // Widths compare by mean: widths 10 and 20 give 15, widths 30 and 24
                            // give 27, and the gap of 12 passes against 15.
                            var phaseDiff = Math.Abs(phaseA - phaseB);
                            var widthDiff = Math.Abs((patternA.WidthA + patternA.WidthB) / 2d - (patternB.WidthA + patternB.WidthB) / 2d);
                            if (phaseDiff < MinPhaseDiff && widthDiff < MinWidthDiff)
                            {
                                // Both envelopes get a record pointing at the other's matching
                                // pattern, with the same group, so the match is visible from
                                // either side. Angle is the other pattern's phase truncated to an
                                // int.
                                var group = EnvelPattern.PhaseGroup(patternA, patternB);
                                a.Similarities.Add(new EnvelModelDeviceEnvelPattern(b, patternB)
                                {
                                    Angle = (int)phaseB,
                                    Group = group
                                });

                                b.Similarities.Add(new EnvelModelDeviceEnvelPattern(a, patternA)
                                {
                                    Angle = (int)phaseA,
                                    Group = group
                                });
                            }
                        }
                    }
                }
            }
        }
    }
}
