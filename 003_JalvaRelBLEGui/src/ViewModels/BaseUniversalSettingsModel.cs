/*
 * View models that read a device's universal settings dataset over BLE, let the user edit it
 * through bound properties, and write back only the parameters that changed. ReadSetup stores the
 * dataset and a clone as SettingsOriginal, then calls the virtual SetModelValuesFromSetup so
 * subclasses push values into their properties. WriteSetup calls SetSetupValuesFromModel to copy
 * properties back before diffing against the clone. Subclasses stack: the PIN model adds Pin and
 * its check, the Modbus model adds serial-line parameters and a HostDeviceBase, and the children
 * model lists that host's slaves. Reads and writes stop the shared BleService first and
 * re-initialise it afterward.
 */
using JalvaRel.Wdm.DataModel;
using netExtensionLib.Dataset;
using Plugin.Firmware;
using Plugin.Screenshot;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui.ViewModels
{
	public class BaseUniversalSettingsModel: BaseViewModel
	{
		bool _readSucess;
		/// <summary>
		/// Shared abort flag for connect, read and write; each read and write clears IsAborted
		/// before starting.
		/// </summary>
		public OperationToken Token { get; set; } = new OperationToken();
		public DateTime ReadTime { get; private set; } = DateTime.MinValue;

		public BaseUniversalSettingsModel(BleDevice device)
		{
			Device = device;
			// CanWrite is computed, so a change of IsBusy must be re-announced through this
			// handler for bindings to re-query it.
			PropertyChanged += BaseUniversalSettingsModel_PropertyChanged;
		}

		private void BaseUniversalSettingsModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(IsBusy))
			{
				RefreshCanWrite();
			}
		}

		public async Task<bool> GenerateAes(Page page)
		{
			return await BlePageHelper.GenerateAESKey(Device, page, WriteSetup);
		}

		public async Task<bool> ResetAes(Page page)
		{
			return await BlePageHelper.ResetAESKey(Device, page, WriteSetup);
		}

		public BleDevice Device { get; }

		public bool CanWrite => GetCanWrite();
		/// <summary>
		/// Writable only when a dataset is loaded, at least one parameter differs from the snapshot
		/// taken at the last read or write, and no operation is running.
		/// </summary>
		protected virtual bool GetCanWrite()
		{
			if (Settings is null)
				return false;
			var diff = SettingsOriginal.CreateDatasetsWithDistinctParameters(Settings);
			return diff.ParameterCount > 0 && !IsBusy;
		}
		/// <summary>
		/// Must be called after any edit to Settings, because CanWrite has no backing field and
		/// raises no event by itself.
		/// </summary>
		protected void RefreshCanWrite()
		{
			OnPropertyChanged(nameof(CanWrite));
		}

		public bool ReadSucess
		{
			get => _readSucess;
			set
			{
				_readSucess = value;
				OnPropertyChanged(nameof(ReadSucess));
			}
		}

		public MultipurposeDataset Settings { get; protected set; }
		public MultipurposeDataset SettingsOriginal { get; protected set; }

		private DeviceConnectionInfo GetConnection()
		{
			return new DeviceConnectionInfo()
			{
				DeviceId = Device.Type,
				Connection = Device.Address.Address,
			};
		}

		public bool IsReading { get; private set; }

		/// <summary>
		/// Returns null without doing anything while another read is running. It also returns null
		/// when the demo source supplied the data or the device returned nothing; otherwise it
		/// returns the new Settings.
		/// </summary>
		public async Task<MultipurposeDataset> ReadSetup(bool connect = true, bool resetBusy = true)
		{
			if (IsReading)
				return null;
			try
			{
				IsReading = true;
				Token.IsAborted = false;
				using (var controller = UniversalSettingsManager.GetController())
				{
					try
					{
						// With demo devices loaded, demo data replaces the BLE read; if the demo
						// has nothing for this device the real read still runs.
						if (BleService.Instance.DemoDevices is not null)
						{
							var settings = await Task.Run(() => BleService.Instance.DemoDevices.ReadData(Device));
							if (settings is not null)
							{
								SetNewSettings(settings);
								return null;
							}
						}

						ReadSucess = false;

						// The shared service is stopped before connecting and restarted in the
						// finally block, so it comes back even when connect or read throws.
						await Task.Run(() =>
						{
							BleService.Instance.Stop(500);
						});
						IsBusy = true;
						await controller.ConnectAsync(GetConnection(), Token);
						var res = await controller.ReadUniversalSettings(Token);
						if (res is null)
						{
							return null;
						}
						SetNewSettings(res);

					}
					finally
					{
						await controller.Disconnect();
						if (resetBusy)
							IsBusy = false;
						await Task.Run(() =>
						{
							BleService.Instance.Init();
						});
					}
					return Settings;
				}


			}
			finally
			{
				// Runs on every exit path, including the demo and early-null returns, so the read
				// guard and busy flag are cleared each time.
				RefreshCanWrite();
				IsReading = false;
				IsBusy = false;
			}
		}

		/// <summary>
		/// Keeps a clone as the baseline for later diffs, so right after a read CanWrite is false
		/// until a property is edited.
		/// </summary>
		private void SetNewSettings(MultipurposeDataset settings)
		{
			Settings = settings;
			SettingsOriginal = Settings.Clone();
			ReadTime = DateTime.Now;
			SetModelValuesFromSetup();
			RefreshCanWrite();
			ReadSucess = true;
		}

		/// <summary>
		/// Hook for subclasses to refresh their properties from Settings; overrides decide whether
		/// to call the base before or after their own work.
		/// </summary>
		protected virtual void SetModelValuesFromSetup()
		{

		}
		protected virtual void Verify()
		{

		}
		/// <summary>
		/// Does nothing until a read has succeeded, and Verify may throw before any connection is
		/// made. Only parameters that differ from SettingsOriginal are sent, and no connection is
		/// opened when nothing changed. The baseline is re-cloned only if nothing threw.
		/// </summary>
		public async Task WriteSetup(byte[] newAesKey = null)
		{
			if (!ReadSucess)
				return;
			Token.IsAborted = false;
			Verify();
			using (var controller = UniversalSettingsManager.GetController())
			{
				try
				{
					// When the demo source has data for this device the write is skipped entirely.
					if (BleService.Instance.DemoDevices is not null)
					{
						bool hasData = await Task.Run(() => BleService.Instance.DemoDevices.HasData(Device));
						if (hasData)
						{
							return;
						}
					}

					await Task.Run(() =>
					{
						BleService.Instance.Stop(500);
					});
					IsBusy = true;
					await Task.Delay(1000);
					// Model properties are copied into Settings first so the diff below includes
					// them.
					SetSetupValuesFromModel(newAesKey);
					var changes = SettingsOriginal.CreateDatasetsWithDistinctParameters(Settings);
					if (changes.ParameterCount > 0)
					{
						await controller.ConnectAsync(GetConnection(), Token);
						await controller.WriteUniversalSettings(changes, Token);
					}
					SettingsOriginal = Settings.Clone();
				}
				finally
				{
					await controller.Disconnect();
					IsBusy = false;
					await Task.Run(() =>
					{
						BleService.Instance.Init();
					});
				}
			}
		}

		/// <summary>
		/// A non-null key is stored as bytes under Ke in section 0xFFFF; subclasses call this after
		/// writing their own values.
		/// </summary>
		protected virtual void SetSetupValuesFromModel(byte[] newAesKey)
		{
			if (newAesKey is not null)
				Settings?.UpdateBytes(0xFFFF, "Ke", newAesKey);
		}
	}

	public class BaseUniversalSettingsModelWithPin : BaseUniversalSettingsModel
	{
		String _title;
		public BaseUniversalSettingsModelWithPin(BleDevice device) : base(device)
		{
			Title = device.Name;
		}

		/// <summary>
		/// Rejects PINs with more than six digits. 999999 passes, while 1000000 throws with the
		/// translated WrongPassword text, which stops WriteSetup before it connects.
		/// </summary>
		protected override void Verify()
		{
			if (Pin > 999999)
				throw new Exception(Translate.Get("WrongPassword"));
		}

		protected override void SetModelValuesFromSetup()
		{
			OnPropertyChanged(nameof(Pin));
			base.SetModelValuesFromSetup();
		}
		public String Title
		{
			get => _title;
			set
			{
				_title = value;
				OnPropertyChanged(nameof(Title));
			}
		}

		/// <summary>
		/// Stored numerically under Pn, and reads 0 before the first read or when the parameter is
		/// missing. Setting it before a read leaves the data untouched but still raises change
		/// events.
		/// </summary>
		public uint Pin
		{
			get
			{
				if (Settings is null)
					return 0;
				return (uint)(Settings.GetLong(0xFFFF, "Pn") ?? 0);
			}
			set
			{
				Settings?.UpdateDouble(0xFFFF, "Pn", value);
				OnPropertyChanged(nameof(Pin));
				RefreshCanWrite();
			}
		}
	}
	/// <summary>
	/// Adds the host's slave devices as a bindable list on top of the Modbus model.
	/// </summary>
	public class BaseUniversalSettingsModelChildren : BaseUniversalSettingsModelModbus
	{
		public ObservableCollection<JalvaRel.Wdm.DataModel.SlaveDevice> Children { get; } = new ObservableCollection<Wdm.DataModel.SlaveDevice>();
		public BaseUniversalSettingsModelChildren(BleDevice device) : base(device)
		{
		}

		public bool NoSensors
		{
			get
			{
				// True only after settings were loaded and the host has no slaves, so an unread
				// device is not reported as empty.
				return Settings is not null && !HasChildren;
			}
		}

		public bool HasChildren
		{
			get
			{
				return Children.Count > 0;
			}
		}

		/// <summary>
		/// Calls the base first because the Modbus override creates the HostDevice whose Slaves are
		/// listed here; the list is rebuilt on every read.
		/// </summary>
		protected override void SetModelValuesFromSetup()
		{
			base.SetModelValuesFromSetup();
			Children.Clear();
			foreach (var d in HostDevice.Slaves)
			{
				d.UpdateSingleValueText();
				Children.Add(d);
			}
			OnPropertyChanged(nameof(NoSensors));
			OnPropertyChanged(nameof(HasChildren));
		}
	}
	public class BaseUniversalSettingsModelModbus : BaseUniversalSettingsModelWithPin
	{
		/// <summary>
		/// Defaults shown before a read: one stop bit, no parity, 115200 baud.
		/// </summary>
		EnumWrapper<UniversalSettingsStopBits> _stops = EnumWrapper<UniversalSettingsStopBits>.Create(UniversalSettingsStopBits.B1, GetStop);
		EnumWrapper<UniversalSettingsParity> _parity = EnumWrapper<UniversalSettingsParity>.Create(UniversalSettingsParity.None, GetParity);
		EnumWrapper<UniversalSettingsBaudrate> _baudrate = EnumWrapper<UniversalSettingsBaudrate>.Create(UniversalSettingsBaudrate.B115200, GetBaudrate);
		public BaseUniversalSettingsModelModbus(BleDevice device) : base(device)
		{
			// One handler serves all three wrappers and writes all three values into Settings at
			// once.
			Stops.PropertyChanged += Stops_PropertyChanged;
			Parity.PropertyChanged += Stops_PropertyChanged;
			Baudrate.PropertyChanged += Stops_PropertyChanged;
		}

		/// <summary>
		/// Before the first read Settings is null, so the updates throw and the exception is
		/// ignored.
		/// </summary>
		private void Stops_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			try
			{
				Settings.UpdateDouble(0xFFFF, "Ms", (byte)Stops.Value);
				Settings.UpdateDouble(0xFFFF, "Mb", (byte)Baudrate.Value);
				Settings.UpdateDouble(0xFFFF, "Mp", (byte)Parity.Value);
				RefreshCanWrite();
			}
			catch
			{

			}
		}
		public byte ModbusAddress
		{
			get
			{
				// Defaults to 1 when no settings are loaded or the Ma parameter is absent.
				return (byte)(Settings?.GetLong(0xFFFF, "Ma") ?? 1);
			}
			set
			{
				Settings?.UpdateDouble(0xFFFF, "Ma", value);
				OnPropertyChanged(nameof(ModbusAddress));
				RefreshCanWrite();
			}
		}

		/// <summary>
		/// B1 and B2 become 1 and 2; any other value falls back to its enum name.
		/// </summary>
		public static string GetStop(UniversalSettingsStopBits value)
		{
			switch (value)
			{
				case UniversalSettingsStopBits.B1:
					return "1";
				case UniversalSettingsStopBits.B2:
					return "2";
			}
			return value.ToString();
		}

		public EnumWrapper<UniversalSettingsStopBits> Stops
		{
			get => _stops;
			set
			{
				_stops = value;
				_stops.Setup(GetStop);
				OnPropertyChanged(nameof(Stops));
			}
		}

		public static string GetParity(UniversalSettingsParity value)
		{
			return value.ToString();
		}

		public EnumWrapper<UniversalSettingsParity> Parity
		{
			get => _parity;
			set
			{
				_parity = value;
				_parity.Setup(GetParity);
				OnPropertyChanged(nameof(Parity));
			}
		}

		/// <summary>
		/// Maps each listed rate to its digits, for example B9600 to 9600; an unlisted value shows
		/// its enum name.
		/// </summary>
		public static string GetBaudrate(UniversalSettingsBaudrate value)
		{
			switch (value)
			{
				case UniversalSettingsBaudrate.B9600:
					return "9600";
				case UniversalSettingsBaudrate.B19200:
					return "19200";
				case UniversalSettingsBaudrate.B38400:
					return "38400";
				case UniversalSettingsBaudrate.B57600:
					return "57600";
				case UniversalSettingsBaudrate.B115200:
					return "115200";
			}
			return value.ToString();
		}

		public EnumWrapper<UniversalSettingsBaudrate> Baudrate
		{
			get => _baudrate;
			set
			{
				_baudrate = value;
				_baudrate.Setup(GetBaudrate);
				OnPropertyChanged(nameof(Baudrate));
			}
		}
		public HostDeviceBase HostDevice { get; private set; }
		/// <summary>
		/// Wraps the freshly read dataset in a HostDeviceBase typed by the device template key,
		/// then loads stop bits, baud rate and parity from Ms, Mb and Mp. Each of these must be
		/// present, since reading Value on a missing nullable parameter throws.
		/// </summary>
		protected override void SetModelValuesFromSetup()
		{
			if(Settings is not null)
			{
				HostDevice = new HostDeviceBase() { Type = Device.Template.TemplateKey };
				HostDevice.CurrentSettings = Settings;
			}
			if (HostDevice is null)
				return;

			Stops.Value = (UniversalSettingsStopBits)(byte)Settings.GetLong(0xFFFF, "Ms").Value;
			Baudrate.Value = (UniversalSettingsBaudrate)(byte)Settings.GetLong(0xFFFF, "Mb").Value;
			Parity.Value = (UniversalSettingsParity)(byte)Settings.GetLong(0xFFFF, "Mp").Value;
			OnPropertyChanged(nameof(ModbusAddress));
			base.SetModelValuesFromSetup();
		}
		/// <summary>
		/// Copies the three serial-line values back before the base adds the AES key; Settings must
		/// already be loaded here.
		/// </summary>
		protected override void SetSetupValuesFromModel(byte[] newAesKey)
		{
			Settings.UpdateDouble(0xFFFF, "Ms", (byte)Stops.Value);
			Settings.UpdateDouble(0xFFFF, "Mb", (byte)Baudrate.Value);
			Settings.UpdateDouble(0xFFFF, "Mp", (byte)Parity.Value);
			base.SetSetupValuesFromModel(newAesKey);
		}
	}
}
