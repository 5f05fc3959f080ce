/*
 * Holds the device error-message collections in an observable list; it is the root type read from
 * the error-message XML file.
 */
using System.Collections.ObjectModel;

namespace JalvaRel.IO.Core
{
    public class DeviceConditionResolvers
    {
        private ObservableCollection<DeviceErrorMessageCollection> _items = new ObservableCollection<DeviceErrorMessageCollection>();

        public ObservableCollection<DeviceErrorMessageCollection> Items { get { return _items; } set { _items = value; } }
    }
}
