/*
 * Describes one switch output: a zero-based Number, an enable flag, the input it takes and a
 * level. Each setter raises PropertyChanged even when the value is unchanged. Switch215 turns
 * InputChannel 0 or 1 together with Level into a register value.
 */
namespace JalvaRel.IO.Switch
{
    public class SwitchOutputChannel
         : BaseViewModel
    {
        private ushort _number;
        private bool _isEnabled;
        private ushort _inputChannel;
        private int _level;

        public ushort Number
        {
            get { return _number; }
            set
            {
                _number = value;
                OnPropertyChanged(nameof(Number));
            }
        }


        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        public ushort InputChannel
        {
            get { return _inputChannel; }
            set
            {
                _inputChannel = value;
                OnPropertyChanged(nameof(InputChannel));
            }
        }

        public int Level
        {
            get { return _level; }
            set
            {
                _level = value;
                OnPropertyChanged(nameof(Level));
            }
        }

        /// <summary>
        /// Shown one-based, so Number 0 displays as "Out 1".
        /// </summary>
        public string Title => $"Out {Number + 1}";
    }
}
