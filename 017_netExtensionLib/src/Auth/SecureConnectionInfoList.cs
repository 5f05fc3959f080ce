/*
 * Keeps a list of encrypted connection blobs, each made by SecureConnectionInfo.Save, writes the
 * list to a file, and looks up a connection string in such a file for a given user and password.
 * GetConnection reads the file and tries every blob with the given pair. It returns the first
 * matching connection string, or null when the file is missing or any step fails.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using netExtensionLib.Xml;

#endregion

namespace netExtensionLib.Auth
{
	public class SecureConnectionInfoList
	{
		public List<byte[]> Items { get; set; } = new List<byte[]>();
		public const string APP_CONFIG = "config-editor.ecs";
		public const string APP_MONITOR = "monitor.ecs";

		public static string FixedPath { get; set; }

		/// <summary>
		/// When FixedPath is set, ConfigPath and MonitorPath both return that same path.
		/// </summary>
		public static string ConfigPath => string.IsNullOrEmpty(FixedPath) ? Path.Combine(GetBaseDir(), APP_CONFIG) : FixedPath;
		public static string MonitorPath => string.IsNullOrEmpty(FixedPath) ? Path.Combine(GetBaseDir(), APP_MONITOR) : FixedPath;

		#region Methods

		public void Append(params SecureConnectionInfo[] items)
		{
			Append((IEnumerable<SecureConnectionInfo>)items);
		}

		public static bool Exists(string path)
		{
			return File.Exists(path);
		}

		public void Append(IEnumerable<SecureConnectionInfo> items)
		{
			foreach (var item in items)
				Items.Add(item.Save());
		}

		public static string GetBaseDir()
		{
			var pti = new FileInfo(Assembly.GetEntryAssembly().Location);
			return pti.Directory.FullName;
		}

		public void Save(string filePath)
		{
			this.FileSerializeAs(filePath);
		}
		public static async Task<SecureConnectionCheckResult> CheckAsync(string path, string user, string pass) {
			// Runs the synchronous file read and the decryption on a thread-pool thread.
			return await Task.Run(() => Check(path, user, pass));
		}
		public static bool Supported(string path)
		{
			try {
				return File.Exists(path) ;
			} catch {
				return false;
			}
		}
		public static SecureConnectionCheckResult Check(string path, string user, string pass)
		{
			// IsSupported only reports that the file exists; ConnectionString stays null when no
			// entry matches.
			var rs = new SecureConnectionCheckResult() { IsSupported = File.Exists(path) };
			if (rs.IsSupported) rs.ConnectionString = GetConnection(path, user, pass);
			return rs;
		}
		public static string GetConnection(string path, string user, string pass)
		{
			try {
				if (!File.Exists(path))
					return null;
				var lst = Xml.SerializationExtension.FileDeserializeAs<SecureConnectionInfoList>(path);
				if (lst == null)
					return null;
				foreach (var raw in lst.Items) {
					try {
						var rs = SecureConnectionInfo.Load(raw, user, pass);
						// Decrypting is not enough: the stored UserId and Password must also equal
						// the given ones before the entry counts as a match.
						if (rs !=null && rs.UserId == user && rs.Password == pass)
							return rs.ConnectionString;
					} catch {
						//bypass
					}
				}
				return null;
			} catch {
				return null;
			}
		}
		#endregion
	}
}
