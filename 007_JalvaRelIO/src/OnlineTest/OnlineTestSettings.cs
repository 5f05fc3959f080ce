/*
 * Serializable settings for an online test: the devices to poll, the trend span, thresholds
 * grouped in templates, and PD channel choices. Every setter raises PropertyChanged, so a bound
 * view follows edits. The short XmlAttribute names are the saved format, and
 * OnlineTestPlayerComplex reads this format back from recorded file footers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace JalvaRel.IO.OnlineTest
{



	public class OnlineTestSettings : OnlineTestBase
	{

		private int _selectedPdChannel;
		private ushort _windingTemperatureAddress = 3950;
		private ObservableCollection<OnlineTestTemplate> _templates = new ObservableCollection<OnlineTestTemplate>();
		private Guid _selectedTemplate = Guid.Empty;
		/// <summary>
		/// Default of 300 seconds. The environment passes this value to Cleanup after each poll to
		/// trim stored values.
		/// </summary>
		private double _trendSpanSec = 5 * 60;


		[XmlAttribute("pdchannel")]
		public int SelectedPdChannel
		{
			get => _selectedPdChannel;
			set
			{
				_selectedPdChannel = value;
				OnPropertyChanged();
			}
		}

		[XmlAttribute("twinding")]
		public ushort WindingTemperatureAddress
		{
			get => _windingTemperatureAddress;
			set
			{
				_windingTemperatureAddress = value;
				OnPropertyChanged();
			}
		}

		[XmlAttribute("trendspan")]
		public double TrendSpanSec
		{
			get => _trendSpanSec;
			set
			{
				_trendSpanSec = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<OnlineTestTemplate> Templates
		{
			get => _templates;
			set 
			{
				_templates = value;
				OnPropertyChanged();
			}
		}

		[XmlAttribute("template")]
		public Guid SelectedTemplate
		{
			get => _selectedTemplate;
			set
			{
				_selectedTemplate = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The environment builds one data source per entry. Its Key selects the type, and its
		/// Connection and Interval are copied onto that source.
		/// </summary>
		public ObservableCollection<OnlineTestDevice> Deices { get; set; } = new ObservableCollection<OnlineTestDevice>();

		public List<int> AvailableTrends { get; set; } = new List<int>();
	}

	public class OnlineTestDevice : OnlineTestBase
	{
		private string _key;
		/// <summary>
		/// 250 ms. This replaces the 1000 ms default of a data source when the environment copies
		/// it over.
		/// </summary>
		private int _interval = 250;
		private ConnectionSettings _connection;
		[XmlAttribute("key")]
		public string Key { get => _key; set { _key = value; OnPropertyChanged(); } }

		[XmlAttribute("interval")]
		public int Interval { get => _interval; set { _interval = value; OnPropertyChanged(); } }

		public ConnectionSettings Connection { get => _connection; set { _connection = value; OnPropertyChanged(); } }
	}

	public class OnlineTestRange:OnlineTestBase
	{
		private double _min;
		private double _max;

		public OnlineTestRange()
		{
		}
		public OnlineTestRange(double min, double max)
		{
			Min = min;
			Max = max;
		}



		/// <summary>
		/// Half-open range, so Min is included and Max is excluded. Example: for 0 to 1000, a value
		/// of 1000 is outside the range.
		/// </summary>
		public bool IsIn(double value)
		{
			return value >= Min && value < Max;
		}

		

		[XmlAttribute("min")]
		public double Min
		{
			get => _min;
			set
			{
				_min = value;
				OnPropertyChanged();
			}
		}

		[XmlAttribute("max")]
		public double Max
		{
			get => _max;
			set
			{
				_max = value;
				OnPropertyChanged();
			}
		}
	}
}
