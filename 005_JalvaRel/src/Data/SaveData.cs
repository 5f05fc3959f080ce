/*
 * Holds a device type, a save time and an ordered list of byte blocks, each tagged with an integer
 * type. Blocks starts as an empty list and can be replaced, even with null.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.Data
{
    public class SaveData
    {
        private List<SaveDataBlock> _blocks = new List<SaveDataBlock>();

        public string DeviceType { get; set; }

        public DateTime SaveTime { get; set; }

        public List<SaveDataBlock> Blocks
        {
            get { return _blocks; }
            set { _blocks = value; }
        }
    }

    public class SaveDataBlock
    {
        public byte[] Data { get; set; }

        public int Type { get; set; }
    }
}
