using PDUnit.Communication;

namespace JalvaRel.BLE
{
    /// <summary>
    /// What is kept of a known device between runs: its address, the user's name and template.
    /// </summary>
    public class DeviceSaveInfo
    {
        public BleAddress Address { get; set; }
        public string Name { get; set; }
        public string TemplateName { get; set; }
    }
}
