/*
 * Models measurement series for display. AbstractValueListGroup owns an observable collection of
 * AbstractValueList series, each holding (x, y) points plus units, phase and check state. Both
 * types raise PropertyChanged so that bound views refresh. A group's check state is derived from
 * its enabled children, and each child tells its parent when its own check changes. A group can
 * also yield line-to-line voltages from its kilovolt phase series, and AbstractValueListGroupTools
 * searches and renames series across many groups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JalvaRel.Data
{
    public class AbstractValueListGroup : INotifyPropertyChanged
    {
        private readonly int _id;
        private string _name;
        private readonly System.Collections.ObjectModel.ObservableCollection<AbstractValueList> _children = new System.Collections.ObjectModel.ObservableCollection<AbstractValueList>();
        public AbstractValueListGroup(int id)
        {
            _id = id;
        }
        public System.Collections.ObjectModel.ObservableCollection<AbstractValueList> Children =>
            _children;        

        public int Id => _id;

        public string Name
        {
            get => _name;
            set
            {
                _name = value; 
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Reads as checked when every enabled child is checked. With no enabled children All
        /// returns true, so such a group reads as checked. Disabled children are neither read nor
        /// changed.
        /// </summary>
        public bool IsChecked
        {
            get { return _children.Where(c=>c.IsEnabled).All(c => c.IsChecked); }
            set
            {
                // Each child setter calls back OnChackedChanged, so the group raises IsChecked
                // once per enabled child and once more after the loop.
                foreach (var item in _children.Where(c=>c.IsEnabled)) item.IsChecked = value;
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        internal void OnChackedChanged()
        {
            OnPropertyChanged(nameof(IsChecked));
        }

        /// <summary>
        /// Runs lazily and yields, point by point, the difference of two kilovolt phases: phase 0
        /// gives phase 1 minus phase 0, phase 1 gives 2 minus 1, and phase 2 gives 0 minus 2. The x
        /// value comes from the first series of each pair. Any other phase number, or a missing
        /// phase series, yields nothing.
        /// </summary>
        public IEnumerable<Tuple<double, double>> GetConvertedVoltage(int phase)
        {
            switch (phase)
            {
                case 0:
                    var p0 = GetPhase(1);
                    var p1 = GetPhase(0);
                    if (p0 != null && p1 != null)
                    {
                        // Zip pairs points by position and stops at the shorter series; x values
                        // are not matched. For example, (0, 10) in phase 1 and (0, 4) in phase 0
                        // give (0, 6).
                        foreach (var t in p0.Children.Zip(p1.Children, (i0, i1) => new Tuple<double, double>(i0.Item1, i0.Item2 - i1.Item2)))
                        {
                            yield return t;
                        }
                    }
                    break;
                case 1:
                    var p2 = GetPhase(2);
                    var p3 = GetPhase(1);
                    if (p2 != null && p3 != null)
                    {
                        foreach (var t in p2.Children.Zip(p3.Children, (i0, i1) => new Tuple<double, double>(i0.Item1, i0.Item2 - i1.Item2)))
                        {
                            yield return t;
                        }
                    }
                    break;
                case 2:
                    var p4 = GetPhase(0);
                    var p5 = GetPhase(2);
                    if (p4 != null && p5 != null)
                    {
                        foreach (var t in p4.Children.Zip(p5.Children, (i0, i1) => new Tuple<double, double>(i0.Item1, i0.Item2 - i1.Item2)))
                        {
                            yield return t;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Only series in kilovolts count; returns the first match, or null if there is none.
        /// </summary>
        public AbstractValueList GetPhase(int phase)
        {
            return Children.FirstOrDefault(i => i.UnitKey == (int) CommonUnits.Kilovolts && i.Phase == phase);
        }
        
        public AbstractValueList GetList(int id)
        {
            return _children.FirstOrDefault(i => i.Id == id);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    public class AbstractValueList : INotifyPropertyChanged
    {
        private double _min;
        private double _max;
        private int _convertionMode;
        private readonly int _id;
        private string _units;
        private string _name;
        private bool _isChecked;
        public AbstractValueListGroup Parent { get; private set; }
        /// <summary>
        /// Points as (x, y) tuples. The list is handed out directly, and adding to it raises no
        /// change notification.
        /// </summary>
        public List<Tuple<double, double>> Children => _children;
        public double Min
        {
            get => _min;
            set
            {
                _min = value;
                OnPropertyChanged(nameof(Min));
            }
        }

        public double Max
        {
            get => _max;
            set
            {
                _max = value;
                OnPropertyChanged(nameof(Max));
            }
        }

        private readonly List<Tuple<double, double>> _children = new List<Tuple<double, double>>();
        private bool _isEnabled = true;

        public AbstractValueList(int id, int unitKey, AbstractValueListGroup parent)
        {
            _id = id;
            UnitKey = unitKey;
            Parent = parent;
        }

        public double? Value { get; set; }
        /// <summary>
        /// Rounds to two decimals using Math.Round's default round-half-to-even rule and adds units
        /// only when they are set. Value 3.14159 with Units "kV" gives "(3.14 kV)", without units
        /// it gives "(3.14)", and a null Value gives an empty string. Changing Value or Units
        /// raises no change for ValueText.
        /// </summary>
        public string ValueText => Value == null ? string.Empty : String.IsNullOrEmpty(Units) ? $"({Math.Round(Value.Value, 2)})" : $"({Math.Round(Value.Value, 2)} {Units})";
        public bool IsRelay { get; set; }
        public AbstractValueList(int id, CommonUnits units, AbstractValueListGroup parent): this(id, (int)units, parent){}
        public int ConvertionMode
        {
            get => _convertionMode;
            set
            {
                _convertionMode = value; 
                OnPropertyChanged(nameof(ConvertionMode));
                // Also signals IsChecked, so views bound to the check state read it again when the
                // mode changes.
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        /// <summary>
        /// These plain properties raise no PropertyChanged, so bound views do not see later changes
        /// to them.
        /// </summary>
        public bool GotToConvert { get; set; }
        public int Phase { get; set; }
        public int UnitKey { get; set; }
        public int Id => _id;



        public string Units
        {
            get => _units;
            set
            {
                _units = value; 
                OnPropertyChanged(nameof(Units));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value; 
                OnPropertyChanged(nameof(Name));
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged(nameof(IsChecked));
                // Parent must be set, or this throws; the group then raises its own derived
                // IsChecked.
                Parent.OnChackedChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    public static class AbstractValueListGroupTools
    {
        /// <summary>
        /// Задает имя заголовка
        /// </summary>
        public static void SetNameById(this IEnumerable<AbstractValueListGroup> source, int id, string name)
        {
            // Renames every group with this id, not only the first.
            foreach (var group in source.Where(e => e.Id == id))
            {
                group.Name = name;
            }
        }

        /// <summary>
        /// Задает имя многофазного измерения
        /// </summary>
        /// <param name="source"></param>
        /// <param name="units">Общая ед.изм.</param>
        /// <param name="phase">0..2</param>
        /// <param name="name"></param>
        public static void SetNameByUnitKey(this IEnumerable<AbstractValueListGroup> source, CommonUnits units, int phase, string name)
        {
            // Searches the series of all groups, so every matching series of that unit and phase
            // is renamed.
            foreach (var series in source.SelectMany(g => g.Children).Where(e => e.UnitKey == (int) units && e.Phase == phase))
            {
                series.Name = name;
            }
        }

        /// <summary>
        /// Задает единицы измерения у многофазного измерения
        /// </summary>
        /// <param name="source"></param>
        /// <param name="units">Общая ед.изм.</param>
        /// <param name="name"></param>
        public static void SetUnitsNyUnitKey(this IEnumerable<AbstractValueListGroup> source, CommonUnits units, string name)
        {
            // Applies to every series of that unit, whatever its phase.
            foreach (var series in source.SelectMany(g => g.Children).Where(e => e.UnitKey == (int)units))
            {
               series.Units = name;
            }
        }

        /// <summary>
        /// Получает список по идентификатору
        /// </summary>
        /// <param name="source"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static AbstractValueList GetListById(this IEnumerable<AbstractValueListGroup> source, int id)
        {
            // Returns the first match in group order, or null if none matches.
            return source.SelectMany(s => s.Children).FirstOrDefault(c => c.Id == id);
        }
    }
}
