/*
 * Groups pulse-matrix items from one channel and keeps a flattened pulse array, an amplitude sum
 * and a frequency average, all recomputed whenever children are added or joined. The pulse matrix
 * is either supplied or built lazily under a lock on first access. Enumeration and the shift
 * members work on the cached pulse array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.Data;

namespace JalvaRel.PdExpert
{
    public sealed class PDDomain : IEnumerable<IComplexPulse>
    {
        private PDMatrix _matrix;
        private double _ampSum;
        private double _FreqAvg;
        public bool IsPdLikeGroup { get; set; }
        readonly object _lock = new object();

        public PDDomain(int channel, IPdChannel<IComplexPulse> owner)
        {
            Channel = channel;
            Owner = owner ?? throw new ArgumentException("Owner cannot be NULL!");
        }

        public PDDomainClassifierResult ClassificationResult { get; set; }

        readonly List<PulseMatrixItem> _children = new List<PulseMatrixItem>();

        public PDDomain(int channel, IPdChannel<IComplexPulse> owner, IEnumerable<IComplexPulse> children) : this(channel, owner)
        {
            // All given pulses go into a single item at (0, 0), so the aggregates come from that
            // one child.
            var item = new PulseMatrixItem(0, 0);
            item.AddRange(children);
            Add(item);
        }

        public PDDomain(int channel, IPdChannel<IComplexPulse> owner, PDMatrix matrix) : this(channel, owner)
        {
            var item = new PulseMatrixItem(0, 0);
            Add(item);
            _matrix = matrix;
        }

        public EnvelPattern SourcePattern { get; set; }
        public TransferMatrix SourceTransferMatrix { get; set; }

        public PDMatrix Matrix
        {
            get
            {
                lock (_lock)
                {
                    // The conversion runs only once, inside the lock; the cached matrix is not
                    // rebuilt when children change later.
                    return _matrix ?? (_matrix = PDMatrix.Convert(this, 360, 128));
                }
            }
        }

        /// <summary>
        /// Reads the first pulse only and gives 0 for an empty group; ShiftGroup gives every pulse
        /// the same value.
        /// </summary>
        public double AdditionalShift => _pulses.Length > 0 ? _pulses[0].AdditionalShift : 0;

        public void ShiftGroup(double shift)
        {
            foreach (var pulse in _pulses)
                pulse.AdditionalShift = shift;
        }

        public IPdChannel<IComplexPulse> Owner { get; private set; }


        public ChannelPhase Phase => Owner.ChannelPhase;

        public int Channel { get; private set; }

        public IEnumerable<PulseMatrixItem> Children => _children;

        public void Add(PulseMatrixItem item)
        {
            _children.Add(item);
            HandleChildrenChange();
        }

        public void AddRange(IEnumerable<PulseMatrixItem> items)
        {
            _children.AddRange(items);
            HandleChildrenChange();
        }

        void HandleChildrenChange()
        {
            // Distinct keeps a pulse held by two children once. FreqAvg is an unweighted mean of
            // child averages: children at 10 and 30 give 20 whatever their pulse counts.
            _pulses = _children.SelectMany(c => c.Pulses).Distinct().ToArray();
            _ampSum = _children.Sum(c => c.AmpSum);
            _FreqAvg = _children.Average(c => c.FreqAvg);
        }

        /// <summary>
        /// A null list gives false; true needs at least one item flagged as a defect.
        /// </summary>
        public bool GotDefect => DefectDescription?.SelectMany(i => i.Items).Any(i => i.IsDefect) == true;

        public void Join(PDDomain group)
        {
            // Copies references to the other group's children; that group itself is left
            // unchanged.
            _children.AddRange(group._children);
            HandleChildrenChange();
        }

        // ReSharper disable once InconsistentlySynchronizedField
        List<DefectDiagnosticResult> _defectDescription = new List<DefectDiagnosticResult>();


        public List<DefectDiagnosticResult> DefectDescription
        {
            get => _defectDescription;
            set => _defectDescription = value;
        }


        public object Tag { get; set; }

        /// <summary>
        /// Counts results whether or not any item is flagged, unlike GotDefect.
        /// </summary>
        public bool IsDefectDetected => DefectDescription.Count > 0;

        // ReSharper disable once InconsistentlySynchronizedField
        IComplexPulse[] _pulses = new IComplexPulse[0];

        public bool Any => _pulses.Length > 0;

        public double AmpSum => _ampSum;

        public double FreqAvg => _FreqAvg;

        public IComplexPulse[] Pulses => _pulses;

        public IEnumerator<IComplexPulse> GetEnumerator()
        {
            // The loop holds the array that was current when it started, so an Add during
            // enumeration does not change the pulses it yields.
            foreach (var item in _pulses)
                yield return item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (var item in _pulses)
                yield return item;
        }
    }
}
