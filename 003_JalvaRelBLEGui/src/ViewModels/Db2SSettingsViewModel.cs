/*
 * View model for a DB2 device's settings, read and written as one TDB2Setup structure over BLE.
 * ReadSetup fetches the structure, keeps it in Setup and spreads its calibration, measurement,
 * LoRa and common fields into bindable properties and the Lora settings object. WriteSetup copies
 * those properties back into the structure and sends it whole. ReadSetup must run first, since
 * WriteSetup starts from Setup. Both stop the shared BleService before connecting and
 * re-initialise it after disconnecting.
 */
using PDUnit.Communication;
using JalvaRel.Lora;
using Plugin.Firmware;
using System;
using System.Threading.Tasks;
using static JalvaRel.BLE.Gui.RAK811DefaultSettins;

namespace JalvaRel.BLE.Gui.ViewModels
{
    public class Db2SSettingsViewModel : BaseViewModel
	{
		string _title;
		private bool _canWrite;

		/// <summary>
		/// Holds the LoRa radio options edited on the page; filled by ReadSetup and read back by
		/// WriteSetup.
		/// </summary>
		public RAK811DefaultSettins Lora { get; } = new RAK811DefaultSettins();

		public Db2SSettingsViewModel(BleDevice device)
		{
			Device = device;
			Title = device.Title;
		}
		public BleDevice Device { get; }

		public String Title
		{
			get => _title;
			set
			{
				_title = value;
				OnPropertyChanged(nameof(Title));
			}
		}
		public OperationToken Token { get; set; } = null;
		DeviceConnectionInfo GetConnection()
		{
			return new DeviceConnectionInfo()
			{
				DeviceId = Device.Type,
				Connection = Device.Address.Address,
			};
		}

		public bool CanWrite
		{
			get => _canWrite;
			set
			{
				_canWrite = value;
				OnPropertyChanged(nameof(CanWrite));
			}
		}
		/// <summary>
		/// Waits a second after stopping the service, then overwrites the stored setup's fields
		/// with the page values before connecting.
		/// </summary>
		public async Task WriteSetup()
		{
			using (var controller = DB2Manager.GetController())
			{
				try
				{
					await Task.Run(() =>
					{
						BleService.Instance.Stop(500);
					});
					IsBusy = true;
					await Task.Delay(1000);
					TDB2Setup setup = Setup;
					setup.Calibrations.I_K = (float)K;
					setup.Calibrations.I_B = (float)B;
					setup.MeasParams.MeasurePeriod_s = MeasurePeriod_s;
					// With StartBalance set the nominal current is written as 0; otherwise the
					// value read from the device is kept.
					if (StartBalance)
						setup.MeasParams.NominalCurrent_mA = 0f;
					
					setup.MeasParams.Phase = Phase.Value;
					setup.MeasParams.MinCurrent_mA = (float)MinCurrent_mA;
					setup.MeasParams.WarningThreshold = (float)WarningThreshold;
					setup.MeasParams.AlarmThreshold = (float)AlarmThreshold;
					setup.LoraParams.TxDefDR = Lora.LoraDatarate.Value;
					setup.LoraParams.TxPl = SetLoraPower(Lora.LoraPower);
					// The send period is raised to at least 30 minutes: 10 becomes 30, while 45
					// stays 45.
					setup.MeasParams.LoraSendPeriod_min = (byte)Math.Max(30, Lora.Lora_send_min);
					setup.LoraParams.PackType = this.Lora.Confirmation ? eRAK811_PackType.RAK811_PT_Confirm : eRAK811_PackType.RAK811_PT_Unconf;
					if (Lora.LoraAdr)
						setup.LoraParams.ADR = eRAK811_ADRStatus.RAK811_ADR_On;
					else
						setup.LoraParams.ADR = eRAK811_ADRStatus.RAK811_ADR_Off;
					// The device stores a disable flag, so the enabled switch is inverted: enabled
					// writes 0, disabled writes 1.
					setup.CommonParams.LoraDisable = Lora.IsEnabled ? (byte)0 : (byte)1;
					setup.CommonParams.DeviceNumber = Serial;
					// DisableBluetooth maps directly: true writes 1.
					setup.CommonParams.BluetoothDisable = DisableBluetooth ? (byte)1 : (byte)0;

					SetName(EquipmentId, ref setup.MeasParams.EquipDesc);
					await controller.ConnectAsync(GetConnection(), Token);
					await controller.WriteSetup(setup);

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
		bool _admin;

		public bool Admin
		{
			get => _admin;
			set
			{
				_admin = value;
				OnPropertyChanged(nameof(Admin));
			}
		}
		public TDB2Setup Setup { get; private set; }
		/// <summary>
		/// When connect is false the read goes to the controller without ConnectAsync. With
		/// resetBusy false the busy flag stays set after the read.
		/// </summary>
		public async Task ReadSetup(bool connect = true, bool resetBusy = true)
		{
			using (var controller = DB2Manager.GetController())
			{
				try
				{
					await Task.Run(() =>
					{
						BleService.Instance.Stop(500);
					});
					await Task.Delay(1000);
					IsBusy = true;
					if (connect)
						await controller.ConnectAsync(GetConnection(), Token);
					Setup = await controller.ReadSetup();
					// K and B start as NaN and get real values only here.
					K = Setup.Calibrations.I_K;
					B = Setup.Calibrations.I_B;
					MeasurePeriod_s = Setup.MeasParams.MeasurePeriod_s;
					NominalCurrent_mA = Setup.MeasParams.NominalCurrent_mA;
					MinCurrent_mA = Setup.MeasParams.MinCurrent_mA;
					WarningThreshold = Setup.MeasParams.WarningThreshold;
					AlarmThreshold = Setup.MeasParams.AlarmThreshold;
					Phase.Value = Setup.MeasParams.Phase;
					Lora.DevEUI = GetText(Setup.LoraParams.DevEUI);
					Lora.AppEUI = GetText(Setup.LoraParams.AppEUI);
					Lora.AppKEY = GetText(Setup.LoraParams.AppKEY);
					Lora.LoraAdr = Setup.LoraParams.ADR == eRAK811_ADRStatus.RAK811_ADR_On;
					Lora.LoraDatarate.Value = Setup.LoraParams.TxDefDR;
					Lora.LoraPower = GetLoraPower(Setup.LoraParams.TxPl);
					Lora.Lora_send_min = Setup.MeasParams.LoraSendPeriod_min;
					// Only a LoraDisable of 0 counts as enabled, and any nonzero BluetoothDisable
					// counts as disabled.
					Lora.IsEnabled = Setup.CommonParams.LoraDisable == 0;
					Lora.Confirmation = Setup.LoraParams.PackType == eRAK811_PackType.RAK811_PT_Confirm;
					DisableBluetooth = Setup.CommonParams.BluetoothDisable > 0;
					Serial = Setup.CommonParams.DeviceNumber;
					EquipmentId = GetText(Setup.MeasParams.EquipDesc);
					// CanWrite is set only here, so writing becomes possible after the first
					// successful read.
					CanWrite = true;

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
			}
		}
		bool _startBalance;

		public bool StartBalance
		{
			get => _startBalance;
			set
			{
				_startBalance = value;
				OnPropertyChanged(nameof(StartBalance));
			}
		}
		byte measurePeriod_s;

		public byte MeasurePeriod_s
		{
			get => measurePeriod_s;
			set
			{
				measurePeriod_s = value;
				OnPropertyChanged(nameof(MeasurePeriod_s));
			}
		}
		double _k = Double.NaN;

		public double K
		{
			get => _k;
			set
			{
				_k = value;
				OnPropertyChanged(nameof(K));
			}
		}
		double _b = Double.NaN;

		public double B
		{
			get => _b;
			set
			{
				_b = value;
				OnPropertyChanged(nameof(B));
			}
		}
		double nominalCurrent_mA;

		public double NominalCurrent_mA
		{
			get => nominalCurrent_mA;
			set
			{
				nominalCurrent_mA = value;
				OnPropertyChanged(nameof(NominalCurrent_mA));
			}
		}
		double _minCurrent_mA;

		public double MinCurrent_mA
		{
			get => _minCurrent_mA;
			set
			{
				_minCurrent_mA = value;
				OnPropertyChanged(nameof(MinCurrent_mA));
			}
		}
		double _warningThreshold;

		public double WarningThreshold
		{
			get => _warningThreshold;
			set
			{
				_warningThreshold = value;
				OnPropertyChanged(nameof(WarningThreshold));
			}
		}
		double _alarmThreshold;

		public double AlarmThreshold
		{
			get => _alarmThreshold;
			set
			{
				_alarmThreshold = value;
				OnPropertyChanged(nameof(AlarmThreshold));
			}
		}
		ushort _serial;

		public ushort Serial
		{
			get => _serial;
			set
			{
				_serial = value;
				OnPropertyChanged(nameof(Serial));
			}
		}
		/// <summary>
		/// The Al, Bl and Cl members are shown as lowercase a, b and c; every other member,
		/// including the default A, shows its enum name.
		/// </summary>
		public static string GetPhase(DB2Phase value)
		{
			switch (value)
			{
				case DB2Phase.Al:
					return "a";
				case DB2Phase.Bl:
					return "b";
				case DB2Phase.Cl:
					return "c";
			}
			return value.ToString();
		}
		/// <summary>
		/// Defaults to phase A until a read replaces the value.
		/// </summary>
		EnumWrapper<DB2Phase> _phase = EnumWrapper<DB2Phase>.Create(DB2Phase.A, GetPhase);

		public EnumWrapper<DB2Phase> Phase
		{
			get => _phase;
			set
			{
				_phase = value;
				_phase.Setup(GetPhase);
				OnPropertyChanged(nameof(Phase));
			}
		}

		bool _disableBluetooth;
		public bool DisableBluetooth
		{
			get => _disableBluetooth;
			set
			{
				_disableBluetooth = value;
				OnPropertyChanged(nameof(DisableBluetooth));
			}
		}
		string _equipmentId;

		public string EquipmentId
		{
			get => _equipmentId;
			set
			{
				_equipmentId = value;
				OnPropertyChanged(nameof(EquipmentId));
			}
		}
	}
}
