namespace JalvaRel.BLE.Mapping
{
    /// <summary>
    /// Text for a value, a value range (Value..To) or, when Bit is set, for bit number Value.
    /// </summary>
    public class SignalEnum
    {
        public bool Bit { get; set; }
        public int Value { get; set; }
        public int To { get; set; } = int.MinValue;
        public string Text { get; set; }

        public SignalEnum Clone()
        {
            return new SignalEnum { Bit = Bit, Value = Value, To = To, Text = Text };
        }
    }
}
