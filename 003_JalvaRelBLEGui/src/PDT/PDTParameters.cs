using System;
using System.Linq;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// The PD tester's readings for the PDT page: amplitudes, gains and scale maxima of the LF, HF
    /// and UHF channels (index 0, 1, 2), battery, temperature, sync and the defect levels of each
    /// channel. HasChanges is set by every change; CMax values are the highest seen so far.
    /// </summary>
    public class PDTParameters
    {
        public class PDDefect
        {
            private readonly PDTParameters _owner;
            private int _noise;
            private int _corona;
            private int _floating;
            private int _pd;

            public PDDefect(PDTParameters owner)
            {
                _owner = owner;
            }

            public int Noise { get => _noise; set => _owner.Set(ref _noise, value); }
            public int Corona { get => _corona; set => _owner.Set(ref _corona, value); }
            public int Floating { get => _floating; set => _owner.Set(ref _floating, value); }
            public int Pd { get => _pd; set => _owner.Set(ref _pd, value); }

            public bool Any => Noise > 0 || Corona > 0 || Floating > 0 || Pd > 0;
        }

        private readonly int[] _amp = new int[3];
        private readonly int[] _cmax = new int[3];
        private readonly double[] _max = new double[3];
        private readonly double[] _gain = new double[3];
        private int _battery;
        private int _temperature;
        private bool _sync;

        public PDTParameters()
        {
            Defects = new[] { new PDDefect(this), new PDDefect(this), new PDDefect(this) };
        }

        public bool HasChanges { get; set; }

        public PDDefect[] Defects { get; }

        public int this[int index] => _amp[index];

        public int AmpLF { get => _amp[0]; set => SetAmp(0, value); }
        public int AmpHF { get => _amp[1]; set => SetAmp(1, value); }
        public int AmpUHF { get => _amp[2]; set => SetAmp(2, value); }

        public double MaxLF { get => _max[0]; set => Set(ref _max[0], value); }
        public double MaxHF { get => _max[1]; set => Set(ref _max[1], value); }
        public double MaxUHF { get => _max[2]; set => Set(ref _max[2], value); }

        public double GainLF { get => _gain[0]; set => Set(ref _gain[0], value); }
        public double GainHF { get => _gain[1]; set => Set(ref _gain[1], value); }
        public double GainUHF { get => _gain[2]; set => Set(ref _gain[2], value); }

        public int Battery { get => _battery; set => Set(ref _battery, value); }

        public int Temperature
        {
            get => _temperature;
            set
            {
                Set(ref _temperature, value);
                CMaxTemperature = Math.Max(CMaxTemperature, value);
            }
        }

        public int CMaxTemperature { get; private set; }

        public bool Sync { get => _sync; set => Set(ref _sync, value); }

        public double GetGain(int index) => _gain[index];

        public double GetMax(int index) => _max[index];

        public int GetCMax(int index) => _cmax[index];

        private void SetAmp(int index, int value)
        {
            Set(ref _amp[index], value);
            _cmax[index] = Math.Max(_cmax[index], value);
        }

        private void Set<T>(ref T field, T value)
        {
            if (Equals(field, value))
                return;
            field = value;
            HasChanges = true;
        }
    }
}
