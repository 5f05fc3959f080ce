/*
 * A signal handler that also extracts PdSetupInfo from header and setup bytes.
 */
namespace JalvaRel.Data
{
    public interface IPdSetupInfoResolver<T> : IDeviceSignalHandler<T> where T : IComplexPulse
    {
        PdSetupInfo GetPdSetupInfo(byte[] header, byte[] setup);
    }
}
