/*
 * Value type describing one modeled echo: its delay in ns, amplitude, position, type and an
 * undefined-before flag. Because it is a struct, changing a property on a copy taken from a list
 * does not change the stored element.
 */
using System;
using System.Collections.Concurrent;

namespace JalvaRel.Data.RFM
{
    public struct RfmModelResult
    {
        private double _delay;
        private double _amp;
        private double _defect;
        private double _sourceMeters;
        private bool _isUndefinedBefore;
        private RfmModelResultType _type;

        /// <summary>
        /// The call to this() zeroes all fields first, which lets the constructor use the
        /// SourceMeters and Type setters; the isFarEnd argument supplies Type.
        /// </summary>
        public RfmModelResult(double delay, double amp, double defect, bool isUndefinedBefore, RfmModelResultType isFarEnd, double sourceMeters) : this()
        {
            SourceMeters = sourceMeters;
            _delay = delay;
            _amp = amp;
            _defect = defect;
            _isUndefinedBefore = isUndefinedBefore;
            Type = isFarEnd;
        }

        public double Delay
        {
            get => _delay;
            set => _delay = value;
        }

        public double Amp
        {
            get => _amp;
            set => _amp = value;
        }

        public double Defect
        {
            get => _defect;
            set => _defect = value;
        }

        public double SourceMeters
        {
            get => _sourceMeters;
            set => _sourceMeters = value;
        }

        public bool IsUndefinedBefore
        {
            get => _isUndefinedBefore;
            set => _isUndefinedBefore = value;
        }

        public RfmModelResultType Type
        {
            get => _type;
            set => _type = value;
        }
    }
}
