/*
 * Page-side helpers around BleKeyStorage. GenerateAESKey and ResetAESKey get the user-store
 * password through LocalStoragePassword and hand the key to a caller callback. They then write the
 * key into the user store under Lock, save the store encrypted, and drop the device from the cache
 * and pending sets. Finally they offer the keystore file for sharing. CheckImportKeystore merges a
 * pending external keystore into the user store. The remaining methods wrap DisplayAlert and
 * DisplayPromptAsync for questions, password prompts, info and errors.
 */
using JalvaRel.BLE.Mapping;
using JalvaRel.Data.Security;

using Forms9Patch;

using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalvaRel.BLE.Gui {
	static class BlePageHelper {
		/// <summary>
		/// The callback runs before the key is stored, so if it throws, the user store stays
		/// unchanged. Returns false only when the key storage is not a BleKeyStorage; password
		/// failures surface as exceptions.
		/// </summary>
		public static async Task<bool> GenerateAESKey(this BleDevice device, Page page, Func<byte[], Task> postGeneratedEvent) {
			if(BleService.Instance.KeyStorage is BleKeyStorage storage) {
				string password = await LocalStoragePassword(page, storage);

				byte[] key = AesEncryptionTools.GenerateKey(128);
				await postGeneratedEvent?.Invoke(key);

				lock(storage.Lock) {
					if(storage.UserKeyStorege == null) {
						storage.UserKeyStorege = new DeviceEncryptionInfo();
					}
					// Reuses an existing entry for this address and template, or adds one; either
					// way the timestamp and key are overwritten.
					DeciceTypeInfo item = storage.UserKeyStorege.GetKey(device.Address.Address, device.Template.TemplateKey);
					if(item == null) {
						item = new DeciceTypeInfo() {
							DeviceId = device.Address.Address,
							DeviceType = device.Template.TemplateKey
						};
						storage.UserKeyStorege.Devices.Add(item);
					}
					item.Timestamp = DateTime.Now.Ticks;
					item.Key = key;
				}

				await Task.Run(()=> FileSystemTools.SaveUserKeys(storage.UserKeyStorege.ToEncryptedDataArray(password)));

				// Clearing both sets makes the next TryGetPassord call read the new key from the
				// user store instead of a stale cached key or a pending state.
				storage.Items.TryRemove(device.Address.Address, out _);
				storage.PendingDevices.TryRemove(device.Address.Address, out _);

				await Info(page, Translate.Get("KeystoreSaveSuggestion"));
				await ShareLocalKeystore(page);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Same flow as GenerateAESKey, except the key is copied from the default store's entry for
		/// the template. Returns false when there is no default store or no such entry.
		/// </summary>
		public static async Task<bool> ResetAESKey(this BleDevice device, Page page, Func<byte[], Task> postGeneratedEvent) {
			if(BleService.Instance.KeyStorage is BleKeyStorage storage && storage.DefaultKeyStorege != null) {
				string password = await LocalStoragePassword(page, storage);
				DeciceTypeInfo def = storage.DefaultKeyStorege.Devices.FirstOrDefault(d => !d.HasDeviceId && d.DeviceType == device.Template.TemplateKey);
				if(def == null) {
					return false;
				}
				byte[] key = def.Key;
				await postGeneratedEvent?.Invoke(key);

				lock(storage.Lock) {
					if(storage.UserKeyStorege == null) {
						storage.UserKeyStorege = new DeviceEncryptionInfo();
					}
					DeciceTypeInfo item = storage.UserKeyStorege.GetKey(device.Address.Address, device.Template.TemplateKey);
					if(item == null) {
						item = new DeciceTypeInfo() {
							DeviceId = device.Address.Address,
							DeviceType = device.Template.TemplateKey
						};
						storage.UserKeyStorege.Devices.Add(item);
					}
					item.Timestamp = DateTime.Now.Ticks;
					item.Key = key;
				}

				await Task.Run(() => FileSystemTools.SaveUserKeys(storage.UserKeyStorege.ToEncryptedDataArray(password)));

				storage.Items.TryRemove(device.Address.Address, out _);
				storage.PendingDevices.TryRemove(device.Address.Address, out _);

				await Info(page, Translate.Get("KeystoreSaveSuggestion"));
				await ShareLocalKeystore(page);

				return true;
			}
			return false;
		}

		/// <summary>
		/// Shares a temporary copy of the keystore; when no copy path comes back, nothing is
		/// shared.
		/// </summary>
		public static async Task ShareLocalKeystore(this Page page) {
			string tempPath = await FileSystemTools.CretaeTempKeyStorageCopy();
			if(string.IsNullOrEmpty(tempPath)) {
				return;
			}
			await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest {
				Title = System.IO.Path.GetFileName(tempPath),
				File = new ShareFile(tempPath, "application/octet-stream")
			});
		}

		/// <summary>
		/// With no saved password, the user creates one. If a saved password exists and the
		/// keystore file decrypts with it, that password is returned with no prompt. In any other
		/// case the user is asked to enter the password, and an empty answer throws WrongPassword.
		/// </summary>
		private static async Task<string> LocalStoragePassword(Page page, BleKeyStorage storage) {
			string password = null;
			string existingPassword = await SecureStorage.GetAsync("user-keystore.drksi");
			if(string.IsNullOrEmpty(existingPassword)) {
				await PasswordDialod(page, Translate.Get("CreateUserStoragePassword"), (p) => {
					password = p;
					return Task.CompletedTask;
				});
			} else {
				if(FileSystemTools.LocalKeyStorageExists()) {
					try {
						// Only a decryption test; the loaded store is discarded and a failure
						// falls through to a prompt.
						await Task.Run(() => DeviceEncryptionInfo.FromFile(FileSystemTools.LocalKeyStoragePath, existingPassword));
						return existingPassword;
					} catch {
						await PasswordDialod(page, Translate.Get("EnterUserStoragePassword"), (p) => {
							password = p;
							return Task.CompletedTask;
						});
					}
				} else {
					await PasswordDialod(page, Translate.Get("EnterUserStoragePassword"), (p) => {
						password = p;
						return Task.CompletedTask;
					});
				}
			}
			if(string.IsNullOrEmpty(password)) {
				throw new Exception(Translate.Get("WrongPassword"));
			}
			// A password being created, or one entered while the user store is not loaded, must be
			// confirmed and is then saved. Example: the saved password is "a", the file failed to
			// decrypt, the store is null, and the user types "b" twice, so "b" replaces "a" in
			// SecureStorage.
			if(string.IsNullOrEmpty(existingPassword) || storage.UserKeyStorege == null) {
				string passwordConfirmation = null;
				await PasswordDialod(page, Translate.Get("ConfirmUserStoragePassword"), (p) => {
					passwordConfirmation = p;
					return Task.CompletedTask;
				});
				if(passwordConfirmation != password) {
					throw new Exception(Translate.Get("WrongPassword"));
				}
				await SecureStorage.SetAsync("user-keystore.drksi", password);
			} else {
				if(password != existingPassword) {
					throw new Exception(Translate.Get("WrongPassword"));
				}
			}
			return password;
		}
		/// <summary>
		/// Proceeds only when a pending keystore path is set, the file exists and the user agrees.
		/// It asks for the local password before the external one. The finally block clears
		/// PendingKeystore whatever the outcome, so the same file is not offered again.
		/// </summary>
		public static async Task CheckImportKeystore(this Page page) {
			try {
				IBleKeyStorage b = BleService.Instance.KeyStorage;
				if(b is BleKeyStorage storage) {
					if(string.IsNullOrEmpty(FileSystemTools.PendingKeystore)) {
						return;
					}

					if(!System.IO.File.Exists(FileSystemTools.PendingKeystore)) {
						return;
					}

					if(!await OutQuestion(page, Translate.Get("ImportExternalKeyStorage"))) {
						return;
					}

					string localPassword = await LocalStoragePassword(page, storage);

					string externalPassword = null;
					await PasswordDialod(page, Translate.Get("EnterExternalStoragePassword"), (p) => {
						externalPassword = p;
						return Task.CompletedTask;
					});

					if(string.IsNullOrEmpty(externalPassword)) {
						throw new Exception(Translate.Get("WrongPassword"));
					}

                    DeviceEncryptionInfo externalStorage = null;
					try {
						externalStorage = await Task.Run(() => DeviceEncryptionInfo.FromFile(FileSystemTools.PendingKeystore, externalPassword));
					} catch {
						await OutError(page, new Exception(Translate.Get("WrongPassword")));
                        return;
					}

					if(externalStorage == null) {
						return;
					}

					int changes = 0;
					lock(storage.Lock) {
						if(storage.UserKeyStorege == null) {
							storage.UserKeyStorege = new DeviceEncryptionInfo();
						}
						// The merge filters entries through VerifyCanMerge. When anything changed,
						// both caches are cleared so later lookups rebuild from the merged store,
						// and only then is the store saved.
						changes = storage.UserKeyStorege.Merge(externalStorage, VerifyCanMerge, true);
						if(changes > 0) {
							storage.Items.Clear();
							storage.PendingDevices.Clear();
						}
					}

					if(changes > 0) {
						await Task.Run(() => FileSystemTools.SaveUserKeys(storage.UserKeyStorege.ToEncryptedDataArray(localPassword)));
					}
				}
			} catch(Exception exc) {
				await OutError(page, exc);
			} finally {
				FileSystemTools.PendingKeystore = null;
			}

		}
		/// <summary>
		/// Blocks merging an entry whose device is cached, not pending, and was used in the last 30
		/// seconds. For example, a key last used 10 s ago returns false and one used 45 s ago
		/// returns true. Any exception allows the merge.
		/// </summary>
		public static bool VerifyCanMerge(DeciceTypeInfo device) {
			try {
				if(BleService.Instance.KeyStorage is BleKeyStorage s
					&& !s.PendingDevices.TryGetValue(device.DeviceId, out _)
					&& s.Items.TryGetValue(device.DeviceId, out BleAesKey k)
					) {
					if((DateTime.Now - k.LastAccess).TotalSeconds < 30) {
						return false;
					}
				}
				return true;
			} catch {
				return true;
			}
		}

		public static async Task<bool> AreYouSure(this Page page) {
			return await OutQuestion(page, Translate.Get("AreYouSure"));
		}
		public static async Task<bool> OutQuestion(this Page page, string message) {
			return await page.DisplayAlert(Translate.Get("Question"), message, Translate.Get("Yes"), Translate.Get("No"));
		}
		/// <summary>
		/// Repeats the prompt until an answer is handled. An empty answer or Cancel returns false,
		/// and a handler exception shows WrongPassword and prompts again.
		/// </summary>
		public static async Task<bool> PasswordDialod(this Page page, string question, Func<string, Task> passwordHandler) {
			while(true) {
				try {
					string password = await page.DisplayPromptAsync(Translate.Get("Question"), question, "OK", "Cancel");
					if(string.IsNullOrEmpty(password)) {
						break;
					}
					await passwordHandler(password);
					return true;
				} catch {

					await OutError(page, new Exception(Translate.Get("WrongPassword")));
				}
			}
			return false;
		}

		public static async Task Info(this Page page, string text) {
			await page.DisplayAlert(Translate.Get("Info"), text, Translate.Get("Ok"));
		}

		/// <summary>
		/// A Bluetooth exception, thrown directly or wrapped as the inner exception, gets a generic
		/// translated message; any other exception shows its own Message.
		/// </summary>
		public static async Task OutError(this Page page, Exception exc) {
			BluetoothExceprion bluetoothError = exc as BluetoothExceprion;
			if(bluetoothError == null) {
				bluetoothError = exc.InnerException as BluetoothExceprion;
			}

			if(bluetoothError == null) {
				// Any error...
				await page.DisplayAlert(Translate.Get("Error"), exc.Message, Translate.Get("Ok"));
			} else {
				await page.DisplayAlert(Translate.Get("Message"), Translate.Get("BluetoothError"), Translate.Get("Ok"));
			}
		}
	}
}
