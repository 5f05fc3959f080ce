using System.ComponentModel;

namespace JalvaRel.BLE.Gui
{
    /// <summary>
    /// Marks an EnumWrapper whatever its enum type.
    /// </summary>
    public interface IEnumWrapper : INotifyPropertyChanged
    {
    }
}
