using System.Collections.Generic;
using System.Linq;
using JalvaRel.BLE.Gui.ViewModels;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Calibration of one channel: the unit is shaken at known velocities (steps 1 and 2) while
    /// its readings are collected; the factor is the mean of reference / reading over the steps
    /// that collected enough samples.
    /// </summary>
    public class ViBlockCalibration : BaseViewModel
    {
        private bool _calculated;
        private bool _tried;

        public ViBlockCalibration(int channel)
        {
            Channel = channel;
            Items = new List<ViBlockCalibrationItem>
            {
                new ViBlockCalibrationItem(0, 0),
                new ViBlockCalibrationItem(1, 10),
                new ViBlockCalibrationItem(2, 20)
            };
        }

        public int Channel { get; }

        public List<ViBlockCalibrationItem> Items { get; }

        public bool Calculated
        {
            get => _calculated;
            set
            {
                _calculated = value;
                _tried = true;
                OnPropertyChanged();
            }
        }

        public bool Enough => Items.Any(i => i.Valid);

        public double CalculateFactor() => Items.Where(i => i.Valid).Average(i => i.Reference / i.Accumulator.Average());

        public bool Good => _calculated;

        public bool Bad => _tried && !_calculated;

        public void UpdateState()
        {
            OnPropertyChanged(nameof(Good));
            OnPropertyChanged(nameof(Bad));
        }
    }

    public class ViBlockCalibrationItem
    {
        public const int MinSamples = 8;

        public ViBlockCalibrationItem(int step, double reference)
        {
            Step = step;
            Reference = reference;
        }

        public int Step { get; }

        /// <summary>
        /// The velocity the unit is shaken at, mm/s.
        /// </summary>
        public double Reference { get; }

        public string Tite => $"{Reference} {Translate.Get("MMpS")}";

        public int ValueAddress { get; set; }

        public List<double> Accumulator { get; } = new List<double>();

        public bool Valid { get; private set; }

        /// <summary>
        /// The step counts when it has enough samples and none of them is zero or not a number.
        /// </summary>
        public void Verify()
        {
            Valid = Reference > 0 && Accumulator.Count >= MinSamples && Accumulator.All(v => !double.IsNaN(v) && v != 0);
        }
    }
}
