/*
 * Tells the GUI, per device type key, which detail views exist and builds the page for each. WS4
 * and WS3 both expose only settings and both open a WS4SettingsPage for them.
 */
using System;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui
{
	public interface IDetails
	{
		string DeviceType { get; }
		bool SettingsVisible { get; }
		bool DataVisible { get; }
		bool NameVisible { get; }

		Page GetDataPage(BleDevice device);
		Page GetSettingsPage(BleDevice device);
	}

	public class WS4Details : IDetails
	{
		public const string KEY = "WS4";
		public virtual string DeviceType => KEY;

		public bool SettingsVisible => true;

		public bool DataVisible => false;

		public bool NameVisible => false;

		public Page GetDataPage(BleDevice device)
		{
			throw new NotImplementedException();
		}

		public virtual Page GetSettingsPage(BleDevice device)
		{
			return new WS4SettingsPage(device);
		}
	}
	public class WS3Details : IDetails
	{
		public const string KEY = "WS3";

		public string DeviceType { get; } = KEY;

		/// <summary>
		/// Visible when there is no service instance or no demo devices. Hidden only while demo
		/// devices are loaded.
		/// </summary>
		public bool SettingsVisible => BleService.Instance?.DemoDevices == null;

		public bool DataVisible => false;

		public bool NameVisible => false;

		public Page GetDataPage(BleDevice device)
		{
			throw new NotImplementedException();
		}

		public Page GetSettingsPage(BleDevice device)
		{
			return new WS4SettingsPage(device);
		}
	}

}
