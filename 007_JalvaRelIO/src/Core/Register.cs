/*
 * Represents one Modbus register identified by its address, with a default read function and a
 * nullable value that stays null until set. Equality and hashing use only Address, so registers
 * with the same address but different functions or values count as equal. The class also serves as
 * its own IEqualityComparer.
 */
using System;
using System.Collections.Generic;

namespace JalvaRel.IO.Core
{
    public class Register : IEqualityComparer<Register>
    {
        public Register(ushort address)
        {
            Address = address;
        }

        public Register(ushort address, ModbusDefaultFunction function)
            : this(address)
        {
            _defaultFunction = function;
        }

        #region IEqualityComparer<Register> Members

        public bool Equals(Register x, Register y)
        {
            return x.Address.Equals(y.Address);
        }

        public int GetHashCode(Register obj)
        {
            return obj.Address.GetHashCode();
        }

        #endregion

        public override int GetHashCode()
        {
            return GetHashCode(this);
        }

        public override bool Equals(object obj)
        {
            // A non-Register argument, including null, compares unequal instead of throwing.
            Register conv = obj as Register;
            if (conv == null) return false;

            return Equals(this, conv);
        }

        private ModbusDefaultFunction _defaultFunction;
        public ModbusDefaultFunction DefaultFunction
        {
            get { return _defaultFunction; }
            set { _defaultFunction = value; }
        }

        public ushort? Value { get; set; }
        /// <summary>
        /// Адрес
        /// </summary>
        public ushort Address { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}", Address, Value);
        }
    }
}
