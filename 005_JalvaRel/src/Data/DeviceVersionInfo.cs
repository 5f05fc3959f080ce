/*
 * Carries the device's Q02 calculation version as a settable integer.
 */
namespace JalvaRel.Data;

public class DeviceVersionInfo
{

    #region Properties

    public int Q02CalculationVersion { get; set; }


    #endregion
}
