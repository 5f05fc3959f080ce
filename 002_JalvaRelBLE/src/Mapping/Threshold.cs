namespace JalvaRel.BLE.Mapping
{
    /// <summary>
    /// A level that puts a signal in State when reached (at or above Value, or at or below it when
    /// the signal's thresholds are inverted).
    /// </summary>
    public class Threshold
    {
        public ThresholdState State { get; set; }
        public bool IsEnabled { get; set; }
        public float Value { get; set; }

        public Threshold Clone()
        {
            return new Threshold { State = State, IsEnabled = IsEnabled, Value = Value };
        }
    }
}
