namespace PrpsDX.ViewModels
{
    /// <summary>
    /// How amplitudes are drawn: unipolar (magnitudes from the floor) or bipolar (signed, zero in
    /// the middle).
    /// </summary>
    public enum PrpsType
    {
        Unipolar,
        Bipolar
    }
}
