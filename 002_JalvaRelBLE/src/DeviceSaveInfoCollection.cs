/*
 * Holds DeviceSaveInfo entries in Items. The list starts empty, and the setter can replace it with
 * any list.
 */
using System.Collections.Generic;

namespace JalvaRel.BLE
{
    public class DeviceSaveInfoCollection
    {
        public List<DeviceSaveInfo> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        private List<DeviceSaveInfo> _items = new List<DeviceSaveInfo>();
    }
}
