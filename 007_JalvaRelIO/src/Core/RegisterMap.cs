/*
 * Keeps registers keyed by address, and the map serves as both an execution context and an
 * execution result. Adding an address that is already present is ignored, so the first register
 * stored for an address wins. GetRows splits the registers into runs of consecutive addresses that
 * share a read function, capped at MAX_REGISTER_IN_ROW, for batched reads. The ValueOrDefault
 * overloads read stored values, falling back when the address is absent or the value is still
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalvaRel.IO.F73;
using Modbus.Device;

namespace JalvaRel.IO.Core
{
    public sealed class RegisterMap : IEnumerable<Register>, IExecutionContext, IExecutionResult
    {
        readonly Dictionary<ushort, Register> _items = new Dictionary<ushort, Register>();
        /// <summary>
        /// The largest number of registers GetRows puts in one row.
        /// </summary>
        public const int MAX_REGISTER_IN_ROW = 60;

        public RegisterMap()
        { }

        public int Count { get { return _items.Count; } }

        public RegisterMap(IEnumerable<Register> items)
        {
            AddRange(items);
        }

        public void Remove(ushort address)
        {
            // Removing an address that is not present does nothing.
            if (_items.ContainsKey(address))
                _items.Remove(address);
        }

        public void Add(Register item)
        {
            // A duplicate address is dropped silently and the existing register is kept.
            if (!_items.ContainsKey(item.Address))
                _items.Add(item.Address, item);
        }

        public void AddRange(IEnumerable<Register> items)
        {
            foreach (Register item in items)
                Add(item);
        }

        public Register Next(ushort current)
        {
            return AddAddr(current, 1);
        }

        public Register AddAddr(ushort current, uint add)
        {
            Register ret;
            // The sum is cut to 16 bits, so 65535 plus 1 looks up address 0. Returns null when
            // nothing is stored there.
            _items.TryGetValue((ushort)(current + add), out ret);
            return ret;
        }

        public List<RegisterRow> GetRows()
        {
            List<RegisterRow> ret = new List<RegisterRow>();
            // Rows never mix functions. Within a group, addresses are sorted so that adjacency can
            // be checked against the previous register.
            foreach (var group in this.GroupBy(e => e.DefaultFunction))
            {
                foreach (var item in group.OrderBy(r => r.Address))
                {
                    // Groups are handled one at a time, so the last row with this function is the
                    // row currently being filled.
                    RegisterRow row = ret.LastOrDefault(e => e.DefaultFunction == group.Key);
                    if (row != null)
                    {
                        var lr = row.LastOrDefault();
                        // A register extends the row only if it directly follows the row's last
                        // address and the row holds fewer than 60 registers. For example,
                        // addresses 10, 11, 12, 14 give rows [10-12] and [14], and 65 consecutive
                        // addresses give rows of 60 and 5.
                        if (lr == null || lr.Address == item.Address - 1 && row.Count < MAX_REGISTER_IN_ROW)
                        {
                            if (!row.Contains(item))
                                row.Add(item);
                        }
                        else
                        {
                            RegisterRow newItem = new RegisterRow() { DefaultFunction = group.Key };
                            newItem.Add(item);
                            ret.Add(newItem);
                        }
                    }
                    else
                    {
                        // The first register of each function always starts a new row.
                        RegisterRow newItem = new RegisterRow() { DefaultFunction = group.Key };
                        newItem.Add(item);
                        ret.Add(newItem);
                    }
                }
            }
            return ret;
        }

        public Register GetByAddress(ushort address)
        {
            Register ret;
            _items.TryGetValue(address, out ret);
            return ret;
        }

        public void Clear()
        {
            _items.Clear();
        }

        public IEnumerator<Register> GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _items.Values.GetEnumerator();
        }

        public ushort ValueOrDefault(ushort address, ushort defaultValue)
        {
            Register reg;
            if (_items.TryGetValue(address, out reg))
                return reg.Value.HasValue ? reg.Value.Value : defaultValue;
            return defaultValue;
        }

        public ushort ValueOrDefault(uint address, ushort defaultValue)
        {
            // The address is cut to 16 bits, so 65536 reads address 0.
            return ValueOrDefault((ushort)address, defaultValue);
        }

        public T ValueOrDefault<T>(uint address, T defaultValue, Func<ushort, T> convertor)
        {
            return ValueOrDefault((ushort)address, defaultValue, convertor);
        }

        public T ValueOrDefault<T>(ushort address, T defaultValue, Func<ushort, T> convertor)
        {
            Register reg;
            if (_items.TryGetValue(address, out reg))
            {
                // The converter is called only for a register that has a value.
                if (!reg.Value.HasValue) return defaultValue;
                return convertor(reg.Value.Value);
            }
            return defaultValue;
        }

        /// <summary>
        /// One batch of consecutive registers that are all read with the same function.
        /// </summary>
        public class RegisterRow : List<Register>
        {
            private ModbusDefaultFunction _defaultFunction;
            public ModbusDefaultFunction DefaultFunction
            {
                get { return _defaultFunction; }
                set { _defaultFunction = value; }
            }

            public override string ToString()
            {
                return string.Format("{0}: {1}", DefaultFunction, Count);
            }
        }
    }
}
