/*
 * Models which channels each source channel is linked to for a filter, as a grid of source rows
 * and target channel entries. Default(n) fills n rows of n unchecked, enabled entries, so n = 3
 * gives 9 entries, and zero or a negative n gives an empty grid. Only Channel and IsChecked raise
 * change notifications. IsEnabled and HasAny are excluded from XML serialization.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JalvaRel.Data.PdFilter
{
    public class FilterChannelRelationCollection
    {
        private ObservableCollection<FilterChannelRelation> _items = new ObservableCollection<FilterChannelRelation>();

        public ObservableCollection<FilterChannelRelation> Items { get => _items; set => _items = value; }

        public static FilterChannelRelationCollection Default(int channelNumber)
        {
            var result = new FilterChannelRelationCollection();

            for (int i = 0; i < channelNumber; i++)
            {
                // Each row gets its own full set of entries, so ticking one source's link leaves
                // the other rows unchanged.
                result._items.Add(FilterChannelRelation.Default(channelNumber, i));
            }

            return result;
        }
    }

    public class FilterChannelRelation
    {
        private ObservableCollection<ChannelRelation> _relations = new ObservableCollection<ChannelRelation>();

        public int SourceChannel { get; set; }

        public ObservableCollection<ChannelRelation> Relations { get => _relations; set => _relations = value; }

        public static FilterChannelRelation Default(int channelNumber, int source)
        {
            var result = new FilterChannelRelation
            {
                SourceChannel = source
            };

            for (int i = 0; i < channelNumber; i++)
            {
                result._relations.Add(new ChannelRelation { Channel = i });
            }

            return result;
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool HasAny => _relations.Any(r => r.IsChecked);
    }

    public class ChannelRelation : INotifyPropertyChanged
    {
        private int _channel;

        private bool _isChecked;

        private bool _isEnabled = true;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsEnabled { get => _isEnabled; set => _isEnabled = value; }

        public int Channel { get => _channel; set { _channel = value; OnPropertyChanged("Channel"); } }

        public bool IsChecked { get => _isChecked; set { _isChecked = value; OnPropertyChanged("IsChecked"); } }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
