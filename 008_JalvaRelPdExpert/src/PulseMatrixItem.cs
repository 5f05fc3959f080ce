using System.Collections.Generic;
using JalvaRel.Data;
using System.Collections;

namespace JalvaRel.PdExpert
{
    /// <summary>
    /// Ячейка матрицы имульсов.
    /// </summary>
    public sealed class PulseMatrixItem
    {
        readonly List<IComplexPulse> _pulses = new List<IComplexPulse>();
        double _ampSum;
        double _ampAvg;
        double _FreqAvg;

        public PulseMatrixItem(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Импульсы ячейки.
        /// </summary>
        public IEnumerable<IComplexPulse> Pulses
        {
            get { return _pulses; }
        }

        /// <summary>
        /// Добавляет импульс без пересчёта данных ячейки.
        /// </summary>
        /// <param name="item">Новый импульс</param>
        public void AddNoRecalculate(IComplexPulse item)
        {
            // AmpSum, AmpAvg and FreqAvg stay stale until HandleChildrenChange is called.
            _pulses.Add(item);
        }

        /// <summary>
        /// Добавляет набор новых импульсов и вызывает пересчёт значений матрицы
        /// </summary>
        /// <param name="items">Набор новых импульсов</param>
        public void AddRange(IEnumerable<IComplexPulse> items)
        {
            _pulses.AddRange(items);
            HandleChildrenChange();
        }

        /// <summary>
        /// Totals are recomputed only when pulses exist and the first one has an owner; otherwise
        /// the previous values stay.
        /// </summary>
        internal void HandleChildrenChange()
        {
            if (_pulses.Count > 0 && _pulses[0].Owner != null)
            {
                double ampSum = _pulses.AmpSum();
                // AmpSum holds the owner's PDI conversion of the amplitude sum, while AmpAvg uses
                // the raw sum.
                _ampSum = _pulses.Count == 0 ? 0 : _pulses[0].Owner.GetPdi(ampSum);
                _ampAvg = ampSum/Count;
                _FreqAvg = _pulses.FreqAvg();
            }
        }

        /// <summary>
        /// Количество импульсов в ячейке матрицы.
        /// </summary>
        public double Count
        {
            get { return _pulses.Count; }
        }

        /// <summary>
        /// Полная мощность импульсов в ячейке.
        /// </summary>
        public double AmpSum
        {
            get { return _ampSum; }
        }

        /// <summary>
        /// Мощность средняя от всех импульсов в ячейке.
        /// </summary>
        public double AmpAvg
        {
            get { return _ampAvg; }
        }

        /// <summary>
        /// Средняя частота переповторения импульсов в ячейке.
        /// </summary>
        public double FreqAvg
        {
            get { return _FreqAvg; }
        }

        /// <summary>
        /// Координата X ячейки матрицы.
        /// </summary>
        public int X
        {
            get;
            set;
        }

        /// <summary>
        /// Координата Y ячейки матрицы.
        /// </summary>
        public int Y
        {
            get;
            set;
        }

    }

}
