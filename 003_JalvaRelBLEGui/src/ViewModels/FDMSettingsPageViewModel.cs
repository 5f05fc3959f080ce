/*
 * Edits an FDM device's settings structure and uploads it over BLE as raw firmware. The
 * constructor deserializes the given bytes into T_FDM_Settings and copies the name, speed and two
 * counts into properties. Upload writes them back, seals the buffer with a CRC and sends it
 * wrapped in a Bluetooth firmware header.
 */
using JalvaRel.Data;
using Plugin.Firmware;
using Plugin.Screenshot;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

namespace JalvaRel.BLE.Gui.ViewModels
{
    public class FDMSettingsPageViewModel : BaseViewModel
	{
		public RAK811DefaultSettins Lora { get; } = new RAK811DefaultSettins();

		String _name;
		ushort _rpm;
		ushort _bCount1;
		ushort _bCount2;

		public OperationToken Token { get; } = new OperationToken();
		public FDMSettingsPageViewModel(BleDevice device, byte[] data)
		{
			Device = device;
			Settings = data.Deserialize<T_FDM_Settings>();
			// The name is the ASCII tech index with trailing zero bytes removed.
			Name = System.Text.Encoding.ASCII.GetString(Settings.TechIndex).TrimEnd('\0');
			Rpm = Settings.Nr;
			BCount1 = Settings.Nbals1;
			BCount2 = Settings.Nbals2;
		}
		public String Name
		{
			get => _name;
			set
			{
				_name = value;
				OnPropertyChanged(nameof(Name));
			}
		}
		public ushort Rpm
		{
			get => _rpm;
			set
			{
				_rpm = value;
				OnPropertyChanged(nameof(Rpm));
			}
		}
		public ushort BCount1
		{
			get => _bCount1;
			set
			{
				_bCount1 = value;
				OnPropertyChanged(nameof(BCount1));
			}
		}
		public ushort BCount2
		{
			get => _bCount2;
			set
			{
				_bCount2 = value;
				OnPropertyChanged(nameof(BCount2));
			}
		}
		public T_FDM_Settings Settings { get; }
		public BleDevice Device { get; }

		public async Task<bool> Upload()
		{
			try
			{
				IsBusy = true;
				var settings = Settings;

				// A fresh zeroed buffer of the same size is filled with the ASCII name, truncated
				// to fit. With an 8-byte field, a 10-character name keeps its first 8 bytes, while
				// a 3-character name leaves 5 zero bytes.
				settings.TechIndex = new byte[settings.TechIndex.Length];
				var ti = Encoding.ASCII.GetBytes(Name);
				Buffer.BlockCopy(ti, 0, settings.TechIndex, 0, Math.Min(settings.TechIndex.Length, ti.Length));
				settings.Nbals1 = BCount1;
				settings.Nbals2 = BCount2;
				settings.Nr = Rpm;
				var srr = Marshal.SizeOf<THDR_SOS>();
				var sr = Marshal.SizeOf<T_FDM_Settings>();
				// CRC is zeroed and Length set to the full structure size before serializing, so
				// the CRC is computed over a buffer with an empty CRC field; its two bytes then go
				// to offsets 4 and 5.
				settings.SysHeader.CRC = 0;
				settings.SysHeader.Length = (uint)sr;
				var senddata = settings.Serialize();
				var crc = PDUnit.Communication.Utils.CalculateCrc(senddata);
				senddata[4] = crc[0];
				senddata[5] = crc[1];
				try
				{
					// The service is stopped and given three seconds before connecting, and it is
					// re-initialised in the finally block even if the upload fails.
					BleService.Instance.Stop(500);
					await Task.Delay(3000);
					var conn = VersionReaderManager.GetConnectionInfo(Device);
					await CrossFirmwareManager.Current.UpdateRawFirmware(conn, new FirmwareInfo()
					{
						Raw = T_Bluetooth_FirmwareHeader.Wrap(senddata),
					}, Token);
					return true;
				}
				finally
				{
					await Task.Run(() =>
					{
						BleService.Instance.Init();
					});
				}
			}
			finally
			{
				IsBusy = false;
			}
		}
	}

}
