using System.Collections.Generic;
using System.ComponentModel;

namespace JalvaRel.Engine.Wrappers
{
    /// <summary>
    /// An enum value that announces its changes, so a setting that holds it can mark itself
    /// changed. Only Value is serialized.
    /// </summary>
    public class EnumWrapper<T> : INotifyPropertyChanged
    {
        private T _value;

        public EnumWrapper()
        {
        }

        public EnumWrapper(T value)
        {
            _value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An equal value raises nothing.
        /// </summary>
        public T Value
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                    return;
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }
    }
}
