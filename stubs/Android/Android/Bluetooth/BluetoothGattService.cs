// Stands in for Mono.Android's Android.Bluetooth.BluetoothGattService, BluetoothGattCharacteristic,
// BluetoothGattDescriptor and their enums: what discovery found on the GATT device stand-in, with the last value
// read, written or notified. Each characteristic has the client configuration descriptor (0x2902).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Java.Util;

namespace Android.Bluetooth
{
	[Register ("android/bluetooth/BluetoothGattService", DoNotGenerateAcw = true)]
	public partial class BluetoothGattService : Java.Lang.Object
	{
		readonly List<BluetoothGattCharacteristic> characteristics = new List<BluetoothGattCharacteristic> ();

		public BluetoothGattService (UUID uuid, GattServiceType serviceType)
		{
			Uuid = uuid;
			Type = serviceType;
		}

		public UUID Uuid { get; }

		public GattServiceType Type { get; }

		public IList<BluetoothGattCharacteristic> Characteristics => characteristics;

		public bool AddCharacteristic (BluetoothGattCharacteristic characteristic)
		{
			characteristic.Service = this;
			characteristics.Add (characteristic);
			return true;
		}

		public BluetoothGattCharacteristic GetCharacteristic (UUID uuid) => characteristics.FirstOrDefault (c => c.Uuid.Equals (uuid));
	}

	[Register ("android/bluetooth/BluetoothGattCharacteristic", DoNotGenerateAcw = true)]
	public partial class BluetoothGattCharacteristic : Java.Lang.Object
	{
		internal static readonly UUID ClientConfiguration = UUID.FromString ("00002902-0000-1000-8000-00805f9b34fb");

		readonly List<BluetoothGattDescriptor> descriptors = new List<BluetoothGattDescriptor> ();
		byte[] value;

		public BluetoothGattCharacteristic (UUID uuid, GattProperty properties, GattPermission permissions)
		{
			Uuid = uuid;
			Properties = properties;
			Permissions = permissions;
			AddDescriptor (new BluetoothGattDescriptor (ClientConfiguration, GattDescriptorPermission.Read | GattDescriptorPermission.Write));
		}

		public UUID Uuid { get; }

		public BluetoothGattService Service { get; internal set; }

		public GattProperty Properties { get; }

		public GattPermission Permissions { get; }

		public GattWriteType WriteType { get; set; } = GattWriteType.Default;

		public IList<BluetoothGattDescriptor> Descriptors => descriptors;

		public bool AddDescriptor (BluetoothGattDescriptor descriptor)
		{
			descriptor.Characteristic = this;
			descriptors.Add (descriptor);
			return true;
		}

		public BluetoothGattDescriptor GetDescriptor (UUID uuid) => descriptors.FirstOrDefault (d => d.Uuid.Equals (uuid));

		public byte[] GetValue () => value;

		public bool SetValue (byte[] value)
		{
			this.value = value;
			return true;
		}
	}

	[Register ("android/bluetooth/BluetoothGattDescriptor", DoNotGenerateAcw = true)]
	public partial class BluetoothGattDescriptor : Java.Lang.Object
	{
		byte[] value;

		public BluetoothGattDescriptor (UUID uuid, GattDescriptorPermission permissions)
		{
			Uuid = uuid;
			Permissions = permissions;
		}

		public static IList<byte> EnableNotificationValue { get; } = Array.AsReadOnly (new byte[] { 0x01, 0x00 });
		public static IList<byte> EnableIndicationValue { get; } = Array.AsReadOnly (new byte[] { 0x02, 0x00 });
		public static IList<byte> DisableNotificationValue { get; } = Array.AsReadOnly (new byte[] { 0x00, 0x00 });

		public UUID Uuid { get; }

		public GattDescriptorPermission Permissions { get; }

		public BluetoothGattCharacteristic Characteristic { get; internal set; }

		public byte[] GetValue () => value;

		public bool SetValue (byte[] value)
		{
			this.value = value;
			return true;
		}
	}

	public enum GattServiceType
	{
		Primary = 0,
		Secondary = 1,
	}

	[Flags]
	public enum GattProperty
	{
		Broadcast = 1,
		Read = 2,
		WriteNoResponse = 4,
		Write = 8,
		Notify = 16,
		Indicate = 32,
		SignedWrite = 64,
		ExtendedProps = 128,
	}

	[Flags]
	public enum GattPermission
	{
		Read = 1,
		ReadEncrypted = 2,
		Write = 16,
		WriteEncrypted = 32,
	}

	[Flags]
	public enum GattDescriptorPermission
	{
		Read = 1,
		Write = 16,
	}

	public enum GattWriteType
	{
		NoResponse = 1,
		Default = 2,
		Signed = 4,
	}
}
