using System.ComponentModel;

namespace PDUnit.Communication.Data
{
    /// <summary>
    /// Used by the AddEditNameComponent.
    /// </summary>
    public interface IEditName : INotifyPropertyChanged
    {
        /// <summary>
        /// Display name of component and editable text
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// True if name is currently edited
        /// </summary>
        bool IsEditing { get; set; }

        /// <summary>
        /// Finalize editing when true
        /// </summary>
        bool IsEditingDone { get; set; }
    }
}
