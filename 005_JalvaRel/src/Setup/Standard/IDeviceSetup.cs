namespace JalvaRel.Setup.Standard
{
    /// <summary>
    /// Marks a record that DeviceSetup.GetSetupStructure returns for a device's software type.
    /// </summary>
    public interface IDeviceSetup
    {
    }
}
