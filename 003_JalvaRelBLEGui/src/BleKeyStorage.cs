/*
 * Supplies AES keys for BLE devices by address, loading them lazily from two password-protected
 * keystores, a user store and a default store. TryGetPassord checks the in-memory cache first,
 * then the stores. If neither has a key, it records the device and its payload as pending and
 * raises PendingDeviceAdded. CheckAndRemovePending later retries the pending entries. Lock guards
 * loading and reading the stores, and the page helpers take the same lock when they edit the user
 * store. Store passwords live in SecureStorage under two fixed entry names.
 */
using JalvaRel.BLE.Mapping;
using JalvaRel.Data.Security;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;

namespace JalvaRel.BLE.Gui {
	public class BleKeyStorage : IBleKeyStorage {
		public DeviceEncryptionInfo DefaultKeyStorege { get; private set; }

		public DeviceEncryptionInfo UserKeyStorege { get; set; }

		/// <summary>
		/// The store is loaded before the password is saved, and a decryption failure is rethrown
		/// here, so a password that cannot open the default keys is never persisted.
		/// </summary>
		public async Task InitializeDefaultStorageAsync(string password) {
			await Task.Run(() => InitializeDefaultStorage(password));
			await SecureStorage.SetAsync("default-keystore.drksi", password);
		}

		private void InitializeDefaultStorage(string password) {
			lock(Lock) {
				DefaultKeyStorege = InitializeStorage(
					FileSystemTools.GetDefaultKeys,
					() => { return password; },
					true);
			}
		}

		/// <summary>
		/// Blocks until the SecureStorage read completes; any failure yields null, which
		/// InitializeStorage treats as having no password.
		/// </summary>
		public string PasswordFromSequreStorage(string name) {
			try {
				Task<string> t = SecureStorage.GetAsync(name);
				t.Wait();
				return t.Result;
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Returns null when the data or the password is missing; a decryption exception is
		/// rethrown only when throwError is true, otherwise it also becomes null.
		/// </summary>
		private DeviceEncryptionInfo InitializeStorage(Func<byte[]> dataSelector, Func<string> passwordSelector, bool throwError) {
			try {
				byte[] data = dataSelector();
				if(data == null) {
					return null;
				}
				string password = passwordSelector();
				if(string.IsNullOrEmpty(password)) {
					return null;
				}
				return DeviceEncryptionInfo.FromEncryptedDataArray(data, password);
			} catch {
				if(throwError) {
					throw;
				}
				return null;
			}
		}

		public async Task<int> CheckAndRemovePendingAsync() {
			return await Task.Run(() => CheckAndRemovePending());
		}

		/// <summary>
		/// Iterates over a snapshot of the keys so entries can be removed during the loop, and
		/// returns how many entries are still pending.
		/// </summary>
		private int CheckAndRemovePending() {
			foreach(string key in PendingDevices.Keys.ToArray()) {
				try {
					BlePendingEncrypted pending = PendingDevices[key];
					BleAesKey aes = GetKeyFromStorage(key, pending.Template);
					if(aes != null) {
						// The created set is discarded; the entry is removed only if Create does
						// not throw, and an exception leaves the device pending for the next pass.
						BleSignalSet.Create(new BleData() { Payload = pending.Payload }, pending.Template, aes);
						PendingDevices.TryRemove(key, out _);
					}
				} catch {
				}
			}
			return PendingDevices.Count;
		}

		/// <summary>
		/// Loads any store that is still null without throwing. A user entry for this address and
		/// template wins; otherwise it takes the default store's entry for the template that has no
		/// device id. Any exception yields null.
		/// </summary>
		private BleAesKey GetKeyFromStorage(string address, SignalGroup device) {
			lock(Lock) {
				try {
					DeciceTypeInfo item = null;
					if(UserKeyStorege == null) {
						UserKeyStorege = InitializeStorage(
							FileSystemTools.GetUserKeys,
							() => PasswordFromSequreStorage("user-keystore.drksi"),
							false);
					}
					if(DefaultKeyStorege == null) {
						DefaultKeyStorege = InitializeStorage(
							FileSystemTools.GetDefaultKeys,
							() => PasswordFromSequreStorage("default-keystore.drksi"),
							false);
					}

					item = UserKeyStorege?.GetKey(address, device.TemplateKey);
					if(item == null) {
						DeciceTypeInfo defaultEntry = DefaultKeyStorege?.Devices.FirstOrDefault(d => !d.HasDeviceId && d.DeviceType == device.TemplateKey);
						if(defaultEntry != null) {
							return new BleAesKey() { Key = defaultEntry.Key, Address = address };
						}
					}
					if(item != null) {
						return new BleAesKey() { Address = address, Key = item.Key };
					}
					return null;
				} catch {
					return null;
				}
			}
		}

		/// <summary>
		/// A cache hit refreshes LastAccess, which VerifyCanMerge reads. A device that is already
		/// pending returns null without another store lookup. A store hit is cached, and a miss
		/// makes the device pending.
		/// </summary>
		public BleAesKey TryGetPassord(string address, SignalGroup device, byte[] payload) {
			if(Items.TryGetValue(address, out BleAesKey aes)) {
				aes.LastAccess = DateTime.Now;
				return aes;
			}
			if(PendingDevices.ContainsKey(address)) {
				return null;
			}
			aes = GetKeyFromStorage(address, device);
			if(aes != null) {
				Items.TryAdd(address, aes);
				return aes;
			}
			AddPendingDevice(address, device, payload);
			return null;
		}

		public void AddPendingDevice(string address, SignalGroup device, byte[] payload) {
			if(!PendingDevices.ContainsKey(address)) {
				if(PendingDevices.TryAdd(address, new BlePendingEncrypted() {
					Payload = payload, Template = device, Serial = BitConverter.ToUInt32(payload, 1)
				})) {
					OnPendingDeviceAdded();
				}
			}
		}
		public event EventHandler PendingDeviceAdded;
		protected virtual void OnPendingDeviceAdded() {
			PendingDeviceAdded?.Invoke(this, new EventArgs());
		}
		public void RemovePendingDevice(string address) {
			if(PendingDevices.ContainsKey(address)) {
				PendingDevices.TryRemove(address, out _);
				// Removal raises the same PendingDeviceAdded event that adding does.
				OnPendingDeviceAdded();
			}
		}
		public object Lock { get; } = new object();

		public ConcurrentDictionary<string, BleAesKey> Items { get; } = new ConcurrentDictionary<string, BleAesKey>();
		public ConcurrentDictionary<string, BlePendingEncrypted> PendingDevices { get; } = new ConcurrentDictionary<string, BlePendingEncrypted>();
	}
}
