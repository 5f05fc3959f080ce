namespace JalvaRel.Engine.Fir
{
    /// <summary>
    /// Kind of FIR filter; None turns filtering off.
    /// </summary>
    public enum FirType
    {
        None,
        BandPass,
        BandStop,
        HighPass,
        LowPass
    }
}
