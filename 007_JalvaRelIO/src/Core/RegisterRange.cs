using System.Collections.Generic;
using System.Linq;

namespace JalvaRel.IO.Core
{
    /// <summary>
    /// Набор регистров с диапазоном значений
    /// </summary>
    public class RegisterRange : IEnumerable<ushort>
    {
        private readonly List<ushort> _source = new List<ushort>();

        /// <summary>
        /// Создает новый набор регистров с указанным диапазоном
        /// </summary>
        /// <param name="from">От</param>
        /// <param name="to">До</param>
        public RegisterRange(ushort from, ushort to)
        {
            // Bounds are inclusive, so (10, 12) gives 10, 11, 12, and from greater than to gives
            // nothing. The counter is an int, so to may be 65535 and the loop still ends.
            for (int i = from; i <= to; i++)
                _source.Add((ushort)i);
        }

        /// <summary>
        /// Создает новый набор регистров с указанным диапазоном за исключением указанных регистров
        /// </summary>
        /// <param name="from">От</param>
        /// <param name="to">До</param>
        /// <param name="except">Регистры, которые нужно исключить</param>
        public RegisterRange(ushort from, ushort to, IEnumerable<ushort> except)
            : this(from, to)
        {
            // Except also drops duplicates and keeps first-seen order. Excluded values outside the
            // range have no effect.
            _source = _source.Except(except).ToList();
        }

        #region IEnumerable<ushort> Members

        public IEnumerator<ushort> GetEnumerator()
        {
            return _source.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _source.GetEnumerator();
        }

        #endregion
    }
}
