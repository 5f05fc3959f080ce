using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JalvaRel.IO.OnlineTest
{
	/// <summary>
	/// A named set of thresholds; OnlineTestSettings.SelectedTemplate holds the Id of the one in use.
	/// </summary>
	public class OnlineTestTemplate : OnlineTestBase
	{
		private Guid _id = Guid.NewGuid();
		private string _name;
		private ObservableCollection<OnlineTestThreshold> _thresholds = new ObservableCollection<OnlineTestThreshold>();

		[XmlAttribute("id")]
		public Guid Id
		{
			get => _id;
			set
			{
				_id = value;
				OnPropertyChanged();
			}
		}

		[XmlAttribute("name")]
		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<OnlineTestThreshold> Thresholds
		{
			get => _thresholds;
			set
			{
				_thresholds = value;
				OnPropertyChanged();
			}
		}
	}
}
