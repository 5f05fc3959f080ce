using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace PDUnit
{
    /// <summary>
    /// Holds an enum value plus the list of choices a picker binds to. Only Value is serialized.
    /// </summary>
    public class EnumWrapper<T> : IEnumWrapper, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private T _value;
        public T Value
        {
            get { return _value; }
            set
            {
                // An equal value raises nothing, so rebinding the same value causes no change
                // events.
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                _value = value;
                OnPropertyChanged();
                // SelectedValue is derived from Value, so it must be announced too.
                OnPropertyChanged("SelectedValue");
            }
        }

        /// <summary>
        /// Sets the value without any change event. OnValueChanged afterwards raises only the Value
        /// notification.
        /// </summary>
        public void SetValyeNoPC(T value) => _value = value;

        public void OnValueChanged() => OnPropertyChanged(nameof(Value));

        [XmlIgnore]
        public EnumNameBase<T> AllValues { get; private set; }

        [XmlIgnore]
        public EnumAndName<T> SelectedValue
        {
            get
            {
                // Null before Setup runs, or when the value is one of the ignored ones.
                return AllValues?.Items.FirstOrDefault(i => Equals(i.Item, _value));
            }
            set
            {
                // A null selection, such as a cleared picker, leaves Value unchanged.
                if (value == null)
                    return;
                Value = value.Item;
                OnPropertyChanged();
            }
        }

        public void Setup(Func<T, string> nameSelector, params T[] ignore)
        {
            AllValues = new EnumNameBase<T>(nameSelector, ignore);
        }

        public static EnumWrapper<T> Create(T defaultValue, Func<T, string> nameSelector, params T[] ignore)
        {
            // Sets the field directly, so creation raises no events.
            var res = new EnumWrapper<T>() { _value = defaultValue };
            res.Setup(nameSelector, ignore);
            return res;
        }

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string ToString()
        {
            return SelectedValue?.ToString();
        }
    }

    public class EnumNameBase<T> : INotifyPropertyChanged, System.Collections.Generic.IEnumerable<EnumAndName<T>>
    {
        public List<EnumAndName<T>> Items { get; } = new List<EnumAndName<T>>();

        /// <summary>
        /// T must be an enum type, otherwise Enum.GetValues throws. Items keep the order that call
        /// returns.
        /// </summary>
        public EnumNameBase(Func<T, string> nameSelector, params T[] ignore)
        {
            foreach (var v in Enum.GetValues(typeof(T)))
            {
                if (ignore != null && ignore.Any(i => i.Equals(v)))
                    continue;
                if (v is T t)
                    Items.Add(new EnumAndName<T>() { Item = t, NameSelector = nameSelector });
            }
        }

        public System.Collections.Generic.IEnumerator<EnumAndName<T>> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }

    public class EnumAndName<T>
    {
        public T Item { get; set; }

        public Func<T, string> NameSelector { get; set; }

        public string Name
        {
            get
            {
                // Without a selector, the enum member name is shown.
                if (NameSelector == null)
                    return Item.ToString();

                return NameSelector(Item);
            }
        }

        public override string ToString() => Name;
    }
}
