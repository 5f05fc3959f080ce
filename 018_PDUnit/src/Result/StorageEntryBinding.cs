using PDUnit.DataModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PDUnit.Result
{
    /// <summary>
    /// One attachment of a folder or measurement: a photo (Value is the image path), a text, ...
    /// </summary>
    public class StorageEntryBinding : INotifyPropertyChanged
    {
        private bool _canCheck;
        private bool _icChecked;

        public StorageEntryBindingType Type { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// The picture shown for the attachment: a photo shows itself.
        /// </summary>
        [XmlIgnore]
        public string Icon => Type == StorageEntryBindingType.Photo ? Value : null;

        [XmlIgnore]
        public bool CanCheck
        {
            get => _canCheck;
            set { _canCheck = value; OnPropertyChanged(nameof(CanCheck)); }
        }

        [XmlIgnore]
        public bool IcChecked
        {
            get => _icChecked;
            set { _icChecked = value; OnPropertyChanged(nameof(IcChecked)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
