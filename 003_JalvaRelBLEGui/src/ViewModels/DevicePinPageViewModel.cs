/*
 * Lists devices whose keys are still pending in the BLE key storage, one DevicePinViewModel per
 * entry, keyed by address. Each entry is matched to a discovered device by address. It offers
 * settings only when such a device exists and DetailsManager reports settings for it.
 */
using JalvaRel.Lora;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace JalvaRel.BLE.Gui.ViewModels
{
	public class DevicePinPageViewModel : BaseViewModel
	{
		public ObservableCollection<DevicePinViewModel> Items { get; } = new ObservableCollection<DevicePinViewModel>();
		public DevicePinPageViewModel(Action<Exception> errorHandler, Func<string, Task<bool>> canSaveCallback)
		{
			CanSaveCallback = canSaveCallback;
			ErrorHandler = errorHandler;
			foreach (var pending in BleService.Instance.KeyStorage.PendingDevices)
			{
				var bledevice = BleService.Instance.Devices.FirstOrDefault(d => d.Address.Address == pending.Key);
				Items.Add(new DevicePinViewModel(this, pending.Value, pending.Key) { SettingsAvailable = bledevice is not null && DetailsManager.HasSettings(bledevice) });
			}
		}

		public Func<string, Task<bool>> CanSaveCallback { get; }
		public Action<Exception> ErrorHandler { get; }
		public static void All()
		{

		}

		/// <summary>
		/// Any failure of secure storage yields null rather than an exception.
		/// </summary>
		public static async Task<string> GetPassword(string name)
		{
			try
			{
				return await SecureStorage.GetAsync(name);
			}
			catch
			{
				return null;
			}
		}
	}
	public class DevicePinViewModel : BaseViewModel
	{
		public DevicePinViewModel(DevicePinPageViewModel parent, BlePendingEncrypted source, string address)
		{
			Parent = parent;
			Source = source;
			Address = address;
		}
		/// <summary>
		/// Reads like S/N: 42, template name (address); the name part is empty when the source has
		/// no template.
		/// </summary>
		public string FullName => $"S/N: {Source.Serial}, {Name} ({Address})";
		public string Name => Source?.Template?.Name;
		public BlePendingEncrypted Source { get; }
		public DevicePinPageViewModel Parent { get; }
		public string Address { get; }
		public bool SettingsAvailable { get; set; }
		bool _settingsVisivle;
		public bool SettingsVisivle
		{
			get => _settingsVisivle;
			set
			{
				_settingsVisivle = value;
				OnPropertyChanged(nameof(SettingsVisivle));
				OnPropertyChanged(nameof(Settings));
			}
		}
		/// <summary>
		/// Settings appear only when the user expanded them and the device supports them; toggling
		/// SettingsVisivle re-announces both.
		/// </summary>
		public bool Settings => SettingsVisivle && SettingsAvailable;
	}
}
