namespace JalvaRel.Data
{
    /// <summary>
    /// One channel read from a moisture scanner (IMoistScannerDataSource).
    /// </summary>
    public class MoistScannerData
    {
    }
}
