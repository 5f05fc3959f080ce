/*
 * Defines the result types of Function 73 commands and the data block they carry.
 * Function73ResultBlocks adds a list of F73Block items. Each block stores its bytes either raw or
 * compressed, and GetData returns the usable form.
 */
using JalvaRel.IO.Core;
using Modbus.Device;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.IO.F73
{
    public class Function73Result : IExecutionResult
    {
        /// <summary>
        /// Defaults to the moment the result object is created.
        /// </summary>
        private DateTime _time = DateTime.Now;

        public uint Command { get; set; }

        public DateTime Time
        {
            get { return _time; }
            set { _time = value; }
        }

        public byte[] Config { get; set; }

        public int ConfigCrc { get; set; }

        public object Tag { get; set; }

        public ModbusMaster Master { get; set; }
    }

    public sealed class Function73ResultBlocks : Function73Result
    {
        private readonly List<F73Block> _blocks = new List<F73Block>();

        public List<F73Block> Blocks { get { return _blocks; } }
    }

    public sealed class F73Block : Data.IDataBlock
    {
        private byte[] _data;

        public F73Block(IEnumerable<byte> data, int type, bool archived)
        {
            // ToArray builds a new array, so later changes to the source sequence do not affect
            // the block.
            _data = data.ToArray();
            Type = type;
            Archived = archived;
        }

        public ulong Id { get; set; }

        public DateTime SaveTime { get; set; }

        public int Type { get; private set; }

        public bool Archived { get; set; }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public bool HasData
        {
            get { return Data != null && Data.Length > 0; }
        }

        public bool IsArchived
        {
            get { return Archived; }
        }

        /// <summary>
        /// Archived blocks are decompressed through Utils.Decompress on every call; other blocks
        /// return the stored array itself.
        /// </summary>
        public byte[] GetData()
        {
            if (Archived)
            {
                return Utils.Decompress(Data);
            }
            return Data;
        }

        /// <summary>
        /// Null data shows as size 0; a type-3 block of 120 bytes prints "3: Size: 120".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}: Size: {1}", Type, Data != null ? Data.Length : 0);
        }
    }
}
