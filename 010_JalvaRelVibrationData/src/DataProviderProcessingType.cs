/*
 * Two processing modes that an IDataProvider reports through ProcessingMode.
 */
namespace JalvaRel.Vibration.Data
{
    public enum DataProviderProcessingType
    {
        FullParallel,
        SemiParallel
    }
}
