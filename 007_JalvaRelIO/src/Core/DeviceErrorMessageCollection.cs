/*
 * Maps raw device register values to per-bit status messages. GetCondition unpacks a list of
 * 16-bit register values into one flat bit list. It then asks each DeviceErrorMessage that has at
 * least one text for the text that fits the current thread culture. Each text it finds becomes a
 * DeviceCondition: GotErrors if the message's bit is set, Good if it is clear. ErrorMessageText
 * entries hold the per-culture texts, and GetText chooses among them in a fixed fallback order.
 * Register, Extra, ServerOnly and the ErrorMessageText properties raise PropertyChanged; the
 * Messages and SupportedDevices setters do not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.ComponentModel;


namespace JalvaRel.IO.Core
{
    /// <summary>
    /// Контейнер сообщений об ошибках
    /// </summary>
    public class DeviceErrorMessageCollection : INotifyPropertyChanged
    {
        private int _register;
        /// <summary>
        /// Выбранный регистр устройства
        /// </summary>
        public int Register
        {
            get { return _register; }
            set { _register = value; OnPropertyChanged("Register"); }
        }


        /// <summary>
        /// Starts as an empty collection, so callers can add to it without a null check.
        /// </summary>
        private ObservableCollection<ExtraRegister> _extra = new ObservableCollection<ExtraRegister>();
        /// <summary>
        /// Список дополнительных регистров
        /// </summary>
        public ObservableCollection<ExtraRegister> Extra
        {
            get { return _extra; }
            set { _extra = value; OnPropertyChanged("Extra"); }
        }

        private ObservableCollection<string> _supportedDevices = new ObservableCollection<string>();
        /// <summary>
        /// Список поддерживаемых устройств
        /// </summary>
        public ObservableCollection<string> SupportedDevices
        {
            get { return _supportedDevices; }
            // Swapping the whole collection raises no PropertyChanged, so bindings keep showing
            // the old instance until they are refreshed.
            set { _supportedDevices = value; }
        }

        private ObservableCollection<DeviceErrorMessage> _messages = new ObservableCollection<DeviceErrorMessage>();
        /// <summary>
        /// Список сообщений для битов регистров
        /// </summary>
        public ObservableCollection<DeviceErrorMessage> Messages
        {
            get { return _messages; }
            set { _messages = value; }
        }

        /// <summary>
        /// Получить список состояний
        /// </summary>
        /// <param name="values">Значения регистров</param>
        public IEnumerable<DeviceCondition> GetCondition(List<ushort> values)
        {
            // Gets one entry per message that has a usable text. The list is empty when values is
            // empty, because every Bit index then fails the range check.
            List<DeviceCondition> ret = new List<DeviceCondition>();
            // Flat bit list in which register k supplies indexes k*16 to k*16+15.
            List<bool> bitList = new List<bool>();

            for (int i = 0; i < values.Count; i++)
            {
                // BitConverter writes bytes in the machine's byte order, and BitArray lists each
                // byte low bit first. On a little-endian host, values [0x0001, 0x8000] give bit 0
                // set and bit 31 set.
                BitArray arr = new BitArray(BitConverter.GetBytes(values[i]));
                bitList.AddRange(arr.Cast<bool>());
            }


            // Messages with no texts are skipped before any culture lookup.
            foreach (DeviceErrorMessage item in _messages.Where(m => m.Messages.Count > 0))
            {
                // Bits beyond the supplied registers are ignored. For example, two registers give
                // 32 bits, so a message for Bit 40 produces nothing.
                if (item.Bit < bitList.Count)
                {
                    string text = item.GetText();
                    // A message whose only texts are for other cultures, with no invariant entry,
                    // yields an empty string and is left out.
                    if (!string.IsNullOrEmpty(text))
                        ret.Add(new DeviceCondition(bitList[item.Bit] ? DeviceConditionMode.GotErrors : DeviceConditionMode.Good, text, item.Bit));
                }
            }
            return ret;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
    /// <summary>
    /// Сообщение об ошибке
    /// </summary>
    public class DeviceErrorMessage : INotifyPropertyChanged
    {
        /// <summary>
        /// Номер бита
        /// </summary>
        public int Bit { get; set; }

        private bool _serverOnly;
        /// <summary>
        /// Указывает, что показывать такое сообщение нужно только на сервере
        /// </summary>
        [XmlAttribute("ServerOnly")]
        public bool ServerOnly
        {
            get { return _serverOnly; }
            set { _serverOnly = value; OnPropertyChanged("ServerOnly"); }
        }

        private ObservableCollection<ErrorMessageText> _messages = new ObservableCollection<ErrorMessageText>();
        /// <summary>
        /// Список текстов сообщений
        /// </summary>
        public ObservableCollection<ErrorMessageText> Messages
        {
            get { return _messages; }
            set { _messages = value; }
        }

        /// <summary>
        /// Получить сообщение по текущей культуре интерфейса
        /// </summary>
        public string GetText()
        {
            IEnumerable<ErrorMessageText> cultureMessages = _messages.Where(m => !string.IsNullOrEmpty(m.Culture));

            // First pass: case-insensitive exact match, for example an "ru-RU" entry under the
            // ru-RU culture. Entries with an empty Culture were already filtered out.
            ErrorMessageText ret = cultureMessages.FirstOrDefault(m => System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToLowerInvariant() == m.Culture.ToLowerInvariant());
            if (ret == null)
                ret = cultureMessages.FirstOrDefault(m => System.Threading.Thread.CurrentThread.CurrentCulture.Name.ToLowerInvariant().Contains(m.Culture.ToLowerInvariant()));
            if (ret == null)
                ret = _messages.FirstOrDefault(i => i.InvariantCulture);
            // Returns an empty string, never null, when no entry fits.
            return (ret != null) ? ret.Text : string.Empty;
        }

        /// <summary>
        /// Возвращает собщение по умолчанию, либо NULL
        /// </summary>
        [XmlIgnore]
        public string Default
        {
            get
            {
                string ret = GetText();
                // Returns the literal text "NULL", not a null reference, so a bound view always
                // has something to display.
                return !string.IsNullOrEmpty(ret) ? ret : "NULL";
            }
        }

        /// <summary>
        /// Принудительно обновляет свойство Default
        /// </summary>
        public void UpdateDefault()
        {
            // Default has no backing field, so a culture or text change raises no notification by
            // itself. Calling this makes bindings read it again.
            OnPropertyChanged("Default");
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Выбрасывает событие PropertyChanged
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public override string ToString()
        {
            return string.Format("Bit {0}; {1} message(s)", Bit, _messages.Count);
        }
    }

    /// <summary>
    /// Текст сообщения
    /// </summary>
    public class ErrorMessageText : INotifyPropertyChanged
    {
        private string _culture;
        /// <summary>
        /// Культура. Примеры: en-US, ru-RU
        /// </summary>
        public string Culture
        {
            get { return _culture; }
            set { _culture = value; OnPropertyChanged("Culture"); }
        }

        private bool _invariantCulture;
        /// <summary>
        /// Применяет текст ко всем культурам
        /// </summary>
        public bool InvariantCulture
        {
            get { return _invariantCulture; }
            set { _invariantCulture = value; OnPropertyChanged("InvariantCulture"); }
        }

        private string _text;
        /// <summary>
        /// Текст сообщения
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; OnPropertyChanged("Text"); }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Выбрасывает событие PropertyChanged
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public override string ToString()
        {
            string cult = Culture;
            // The invariant flag takes precedence over Culture in the display.
            if (InvariantCulture) cult = "invariant";
            return string.Format("({0}): {1}", cult, Text);
        }
    }
}
