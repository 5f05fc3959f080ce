/*
 * Groups signals under a name, template key, encryption flag, save mode and invariant name. Name
 * and TemplateKey notify listeners through PropertyChanged whenever they are assigned. Clone
 * copies these settings and gives the copy its own cloned signals.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace JalvaRel.BLE.Mapping
{
    public class SignalGroup : INotifyPropertyChanged
    {
        public List<Signal> Items
        {
            get { return _items; }
            set { _items = value; }
        }
        public bool IsEncrypted { get; set; }
        public string TemplateKey
        {
            get { return _templateKey; }
            set 
            { 
                // This setter raises PropertyChanged even when the new value equals the old one,
                // and the Name setter does the same.
                _templateKey = value;
                OnPropertyChanged(nameof(TemplateKey));
            }
        }
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
        public string InvariantName { get; set; }
        public SignalSaveMode SaveMode { get; set; }
        private List<Signal> _items = new List<Signal>();
        private string _templateKey;
        private string _name;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Возвращает копию группы сигналов
        /// </summary>
        public SignalGroup Clone()
        {
            // The settings are copied by the initializer, and Items is refilled below with a
            // Clone() of each signal. Editing a signal in the copy leaves the original group
            // unchanged, and PropertyChanged subscribers are not copied.
            var result = new SignalGroup
            {
                TemplateKey = TemplateKey,
                Name = Name,
                ZeroUndefined = ZeroUndefined,
                IsEncrypted = IsEncrypted,
                SaveMode = SaveMode,
                InvariantName = InvariantName
            };
            foreach (var item in _items)
                result.Items.Add(item.Clone());
            return result;
        }
        public bool ZeroUndefined { get; set; }
    }
}
