using PDUnit.Result;
using System.Collections.ObjectModel;

namespace PDUnit.DataModel
{
    /// <summary>
    /// The attachments of one folder or measurement, kept as XML in its bindings file.
    /// </summary>
    public class StorageEntryBindingCollection
    {
        public ObservableCollection<StorageEntryBinding> Items { get; set; } = new ObservableCollection<StorageEntryBinding>();
    }
}
