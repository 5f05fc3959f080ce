/*
 * Result states of audio analysis; AudioPD uses them for both of its presence flags.
 */
namespace JalvaRel.Data
{
    /// <summary>
    /// Состояние аудиоанализа
    /// </summary>
    public enum AudioPDState
    {
        NotInitialized = 0,
        Undefined = 1,
        Exist = 2,
        NotExist = 3,
    }
}
