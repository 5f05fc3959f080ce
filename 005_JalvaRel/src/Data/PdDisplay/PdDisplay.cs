namespace JalvaRel.Data.PdDisplay
{
    /// <summary>
    /// Данные, необходимые для раобты класса PDSignal
    /// </summary>
    public interface IPdDisplaySettings
    {
        /// <summary>
        /// Типы устройств, к которым подключены каналы
        /// В соответствии со значениями в PDUnit.DeviceModel
        /// </summary>
        string[] DeviceTypes { get; }

        /// <summary>
        /// The settings object is exposed next to DeviceTypes so that both are read from one
        /// source.
        /// </summary>
        PdDisplaySettings Settings { get; }
    }

    /// <summary>
    /// These values are stored as a byte. Renumbering them changes how saved settings are read.
    /// </summary>
    public enum RegistrationMode : byte
    {
        HfOnly = 0,
        Both = 1,
    }

    public enum RfmControlType : byte
    {
        IndependantPulse = 0,
        AveragedPulse = 1,
    }
}
