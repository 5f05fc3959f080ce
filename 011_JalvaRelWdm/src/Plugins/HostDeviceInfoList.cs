/*
 * Describes host device types as XML-serializable settings and maps slave devices to and from
 * dataset channels. HostDeviceInfoList is the root object read from the host info file. Each
 * HostDeviceInfo holds limits, addresses, plot descriptions and threshold templates made of groups
 * and items. The threshold classes derive from BaseModel so that edits raise change events, and
 * their XmlIgnore members hold only UI state such as selections and option lists. GetSlaves reads
 * one slave from each populated channel's named parameters, SetSlaves writes them back, and
 * RemoveSlave blanks a slave so that a later GetSlaves no longer lists it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using JalvaRel.BLE.Mapping;
using JalvaRel.Wdm.DataModel;
using netExtensionLib.Dataset;
using netExtensionLib.Xml;

namespace JalvaRel.Wdm.Plugins
{
	public class HostDeviceInfoList
	{
		public List<HostDeviceInfo> Items { get; set; } = new List<HostDeviceInfo>();
	}

	public class SlaveThresholdTemplate : BaseModel
	{
		private string _name;
		SlaveThresholdGroup _selectedGroup;

		[XmlAttribute("culture")]
		public string Culture { get; set; }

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

		[XmlAttribute("type")]
		public string Type { get; set; }

		public ObservableCollection<SlaveThresholdGroup> Groups { get; set; } = new ObservableCollection<SlaveThresholdGroup>();

		[XmlIgnore]
		public SlaveThresholdGroup SelectedGroup
		{
			get => _selectedGroup;
			set
			{
				_selectedGroup = value;
				OnPropertyChanged();
				// IsGroupSelected is derived from the selected group, so its change is raised
				// along with it.
				OnPropertyChanged(nameof(IsGroupSelected));
			}
		}

		[XmlIgnore]
		public bool IsGroupSelected => _selectedGroup != null;

		public override string ToString()
		{
			return Name;
		}
	}

	public class SlaveThresholdGroup : BaseModel
	{
		private string _name;
		private float _threshold;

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

		[XmlAttribute("delta")]
		public bool Delta { get; set; }

		[XmlAttribute("more")]
		public bool More { get; set; } = true;

		[XmlAttribute("less")]
		public bool Less { get; set; }

		[XmlAttribute("state")]
		public byte State { get; set; } = 2;

		[XmlAttribute("threshold")]
		public float Threshold
		{
			get => _threshold;
			set
			{
				_threshold = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<SlaveThresholdGroupItem> Items { get; set; } = new ObservableCollection<SlaveThresholdGroupItem>();

		[XmlIgnore]
		public ThresholdViewModelSign Sign
		{
			// Flags are checked in the order Delta, More, Less, so Delta wins when several are
			// true in the XML. With the defaults (More true) the sign is More, and with all three
			// false it falls back to Less.
			get
			{
				if (Delta)
					return ThresholdViewModelSign.Delta;
				if (More)
					return ThresholdViewModelSign.More;
				return ThresholdViewModelSign.Less;
			}
			set
			{
				// All three flags are cleared first, so for each of the three signs only its own
				// flag ends up set and the getter returns what was assigned.
				More = false;
				Less = false;
				Delta = false;
				switch (value)
				{
					case ThresholdViewModelSign.Delta:
						Delta = true;
						break;
					case ThresholdViewModelSign.More:
						More = true;
						break;
					case ThresholdViewModelSign.Less:
						Less = true;
						break;
				}
				OnPropertyChanged();
			}
		}

		[XmlIgnore]
		public ThresholdViewModelLevel Level
		{
			// Level is a plain cast of the serialized State byte. State defaults to 2, and setting
			// Level writes back the enum's numeric value.
			get => (ThresholdViewModelLevel)State;
			set
			{
				State = (byte)value;
				OnPropertyChanged();
			}
		}

		[XmlIgnore]
		public Array Signs { get; } = Enum.GetValues(typeof(ThresholdViewModelSign));

		[XmlIgnore]
		public Array Levels { get; } = Enum.GetValues(typeof(ThresholdViewModelLevel));
	}

	public class SlaveThresholdGroupItem : BaseModel
	{
		private object _selectedOption;

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlAttribute("index")]
		public int Index { get; set; }

		[XmlAttribute("types")]
		public string Types { get; set; }

		/// <summary>
		/// Splits Types on semicolons, trims each part and skips empty ones. For example " a; ;b"
		/// yields "a" and "b", and a null or empty Types yields nothing.
		/// </summary>
		public IEnumerable<string> EnumerateTypes()
		{
			if (!string.IsNullOrEmpty(Types))
			{
				foreach (var item in Types.Split(';'))
				{
					var t = item?.Trim();
					if (!string.IsNullOrEmpty(t))
						yield return t;
				}
			}
		}

		[XmlIgnore]
		public object SelectedOption
		{
			get => _selectedOption;
			set
			{
				_selectedOption = value;
				OnPropertyChanged();
			}
		}

		[XmlIgnore]
		public ObservableCollection<object> Options { get; set; } = new ObservableCollection<object>();

		[XmlAttribute("address")]
		public int Address { get; set; } = -1;
	}

	public class PlotInfo
	{
		[XmlAttribute("address")]
		public int Address { get; set; }

		[XmlAttribute("title")]
		public string Title { get; set; }

		[XmlAttribute("units")]
		public string Units { get; set; }

		[XmlAttribute("order")]
		public int Order { get; set; }
	}

	public class HostDeviceInfo
	{
		private HashSet<string> _hiddenSettingsList;

		[XmlAttribute("maxSlaves")]
		public int MaxSlaveCount { get; set; } = 64;

		[XmlAttribute("nameSize")]
		public int MaxNameSize { get; set; } = 9;

		/// <summary>
		/// These address and channel settings default to -1 when the attribute is absent; HasState
		/// treats any negative StateAddress as having no state.
		/// </summary>
		[XmlAttribute("prpdChannels")]
		public int PrpdChannels { get; set; } = -1;

		[XmlAttribute("templateRegistersStart")]
		public int TemplateRegistersStart { get; set; } = -1;

		[XmlAttribute("stateAddress")]
		public int StateAddress { get; set; } = -1;

		[XmlAttribute("hiddensettings")]
		public string HiddenSettings { get; set; }

		[XmlIgnore]
		public HashSet<string> HiddenSettingsList
		{
			get
			{
				try
				{
					if (_hiddenSettingsList == null)
					{
						_hiddenSettingsList = new HashSet<string>();
						if (!string.IsNullOrEmpty(HiddenSettings))
						{
							foreach (var item in HiddenSettings.Split(';'))
							{
								var t = item?.Trim();
								if (!string.IsNullOrEmpty(t))
									_hiddenSettingsList.Add(t);
							}
						}
					}
				}
				catch
				{
					return _hiddenSettingsList;
				}

				return _hiddenSettingsList;
			}
		}

		[XmlAttribute("type")]
		public string Type { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlIgnore]
		public bool SlavesAvailable => MaxSlaveCount > 0;

		[XmlAttribute("prpd")]
		public bool Prpd { get; set; }

		[XmlAttribute("data")]
		public bool HasData { get; set; }

		[XmlAttribute("typesThreshold")]
		public string TypesThreshold { get; set; }

		[XmlIgnore]
		public bool HasState => StateAddress >= 0;

		public List<PlotInfo> Plot { get; set; } = new List<PlotInfo>();

		public List<SlaveThresholdTemplate> ThresholdTemplates { get; set; } = new List<SlaveThresholdTemplate>();

		[XmlAttribute("waweform")]
		public bool Waveform { get; set; }

		public IEnumerable<string> EnumerateTypesThreshold()
		{
			if (!string.IsNullOrEmpty(TypesThreshold))
			{
				foreach (var item in TypesThreshold.Split(';'))
				{
					var t = item?.Trim();
					if (!string.IsNullOrEmpty(t))
						yield return t;
				}
			}
		}

		public string GetSubtypeName(string subtype)
		{
			// TemplateHelper.Templates must be set first, because ByType reads its items. A null
			// or empty subtype skips the lookup, and an unknown subtype is returned unchanged.
			if (!string.IsNullOrEmpty(subtype) && TemplateHelper.ByType(subtype, out SignalGroup group))
				return group.Name;
			return subtype;
		}

		public void RemoveSlave(SlaveDevice slave, MultipurposeDataset dataset)
		{
			// A zeroed six-byte address and serial 0 mark the slave as removed; GetSlaves skips
			// any channel whose "S" parameter reads 0.
			slave.Address = new SlaveDeviceAddress(new byte[6]);
			slave.Serial = 0;
			// Значения приводим к дефолтным
			MultipurposeDatasetChannel channel = dataset.GetOrCreate(slave.Channel);
			// Each parameter is updated in place when present and added otherwise, so the channel
			// ends up with both "S" and "Mc".
			if (channel.Parameters.TryGetValue("S", out MultipurposeDatasetParameter prm))
				prm.SetDouble(slave.Serial);
			else
				channel.AddUInt("S", slave.Serial);
			if (channel.Parameters.TryGetValue("Mc", out prm))
				prm.Data = slave.Address.Data;
			else
				channel.AddByteArray("Mc", slave.Address.Data);
		}

		public List<SlaveDevice> GetSlaves(HostDeviceBase parent, MultipurposeDataset dataset)
		{
			List<SlaveDevice> res = new List<SlaveDevice>();

			// Only channels 0 through 254 are scanned, and channel numbers missing from the
			// dataset are skipped.
			for (ushort ch = 0; ch < 255; ch++)
			{
				if (dataset.Channels.TryGetValue(ch, out MultipurposeDatasetChannel channel))
				{
					// Every scanned channel is marked non-permanent, including ones whose slave is
					// then dropped for a zero serial.
					channel.IsPermanent = false;
					SlaveDevice slave = new SlaveDevice() { Channel = ch };
					foreach (var kvp in channel.Parameters)
					{
						// Unknown keys are ignored, and any key absent from the channel leaves the
						// SlaveDevice default in place.
						switch (kvp.Key)
						{
							case "g1":
								slave.Group = (byte)kvp.Value.GetLong().Value;
								break;
							case "Iv":
								slave.AdInterval = (ushort)kvp.Value.GetLong().Value;
								break;

							case "Mi":
								// A missing numeric value gives 10000 here and 0 for "S" and "Bd".
								// The other numeric keys call Value, so they need the number to be
								// present.
								slave.StartAddressModbus = (ushort)kvp.Value.GetLong().GetValueOrDefault(10000);
								break;
							case "S":
								slave.Serial = (uint)kvp.Value.GetLong().GetValueOrDefault(0);
								break;
							case "Mc":
								slave.Address = new SlaveDeviceAddress(kvp.Value.Data.ToArray());
								break;
							case "Sn":
								slave.Name = SlaveDevice.GetName(kvp.Value.Data);
								break;
							case "Ke":
								slave.AesKey = kvp.Value.Data.ToArray();
								break;
							case "Bp":
								slave.IsPending = kvp.Value.GetBool();
								break;
							case "Bd":
								slave.EncryptionStatus = (SlaveDeviceEncryptionState)(byte)kvp.Value.GetLong().GetValueOrDefault(0);
								break;
							case "Br":
								slave.Rssi = kvp.Value.GetDouble();
								break;
							case "Dt":
								slave.Type = SlaveDevice.GetName(kvp.Value.Data);
								break;
							case "At":
								slave.SingleValueAddress = (byte?)kvp.Value.GetLong().Value;
								break;
							case "Vt":
								slave.SingleValue = (ushort?)kvp.Value.GetLong().Value;
								break;
						}
					}
					// A serial of 0 means the channel holds no slave, which is the state
					// RemoveSlave leaves behind.
					if (slave.Serial != 0)
					{
						slave.Parent = parent;
						res.Add(slave);
					}
				}
			}

			// Example: slaves with (Mi, S) of (20, 5), (10, 9) and (10, 3) come out as (10, 3),
			// (10, 9), (20, 5).
			return res.OrderBy(d => d.StartAddressModbus).ThenBy(d => d.Serial).ToList();
		}

		public void SetSlaves(MultipurposeDataset dataset, IEnumerable<SlaveDevice> slaves)
		{
			// Each slave writes to the channel numbered by its Channel, which is created if
			// absent.
			foreach (var slave in slaves)
			{
				MultipurposeDatasetChannel channel = dataset.GetOrCreate(slave.Channel);
				// "At", "Vt", "Bp", "g1" and "Iv" are updated only when the channel already has
				// them, and the nullable ones only when the slave has a value. "Mi", "S", "Mc",
				// "Dt" and "Ke" are added when missing.
				if (channel.Parameters.TryGetValue("At", out MultipurposeDatasetParameter prm))
				{
					if (slave.SingleValueAddress != null)
						prm.SetDouble(slave.SingleValueAddress.Value);
				}
				if (channel.Parameters.TryGetValue("Vt", out prm))
				{
					if (slave.SingleValue != null)
						prm.SetDouble(slave.SingleValue.Value);
				}
				if (channel.Parameters.TryGetValue("Mi", out prm))
					prm.SetDouble(slave.StartAddressModbus);
				else
					channel.AddUShort("Mi", slave.StartAddressModbus);
				if (channel.Parameters.TryGetValue("Bp", out prm))
					prm.SetDouble(slave.IsPending ? 1 : 0);
				if (channel.Parameters.TryGetValue("S", out prm))
					prm.SetDouble(slave.Serial);
				else
					channel.AddUInt("S", slave.Serial);
				if (channel.Parameters.TryGetValue("Mc", out prm))
					prm.Data = slave.Address.Data;
				else
					channel.AddByteArray("Mc", slave.Address.Data);
				// An existing name keeps its stored byte length. A new "Sn" is sized by
				// MaxNameSize and is created only for a non-empty name, whereas "Dt" is created
				// even for an empty type.
				if (channel.Parameters.TryGetValue("Sn", out prm))
					prm.Data = SlaveDevice.GetNameBytes(prm.Data.Length, slave.Name);
				else if (!string.IsNullOrEmpty(slave.Name))
					channel.AddByteArray("Sn", SlaveDevice.GetNameBytes(MaxNameSize, slave.Name));
				if (channel.Parameters.TryGetValue("Dt", out prm))
					prm.Data = SlaveDevice.GetNameBytes(prm.Data.Length, slave.Type);
				else
					channel.AddByteArray("Dt", SlaveDevice.GetNameBytes(MaxNameSize, slave.Type));
				if (channel.Parameters.TryGetValue("Ke", out prm))
					prm.Data = slave.AesKey;
				else
					channel.AddByteArray("Ke", slave.AesKey);
				if (channel.Parameters.TryGetValue("g1", out prm))
					prm.SetDouble(slave.Group);
				if (slave.AdInterval != null && channel.Parameters.TryGetValue("Iv", out prm))
					prm.SetDouble(slave.AdInterval.Value);
			}
		}
	}

}
