using System.ComponentModel;

namespace PDUnit
{
    /// <summary>
    /// Marks an EnumWrapper of any enum, so the settings can find and hook every wrapper they hold.
    /// </summary>
    public interface IEnumWrapper : INotifyPropertyChanged
    {
    }
}
