/*
 * Holds SignalGroup objects in Items. The list starts empty and can be replaced through the
 * setter.
 */
using System.Collections.Generic;

namespace JalvaRel.BLE.Mapping
{
    public class SignalGroupCollection
    {
        public List<SignalGroup> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        private List<SignalGroup> _items = new List<SignalGroup>();
    }
}
