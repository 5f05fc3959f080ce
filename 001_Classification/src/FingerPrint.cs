using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace Security
{
	/// <summary>
	/// The identity of this machine that a product key is issued for.
	/// </summary>
	public static class FingerPrint
	{
		/// <summary>
		/// SHA-256 (hex) of the machine name, processor count, OS, the machine id where the
		/// system keeps one, and the hardware addresses of the network adapters. The same
		/// machine gives the same value.
		/// </summary>
		public static string Value()
		{
			var sb = new StringBuilder();
			sb.Append(Environment.MachineName).Append('|');
			sb.Append(Environment.ProcessorCount).Append('|');
			sb.Append(RuntimeInformation.OSDescription).Append('|');
			foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
			{
				if (File.Exists(path))
				{
					sb.Append(File.ReadAllText(path).Trim()).Append('|');
					break;
				}
			}
			try
			{
				var macs = NetworkInterface.GetAllNetworkInterfaces()
					.Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					.Select(n => n.GetPhysicalAddress().ToString())
					.Where(m => m.Length > 0)
					.OrderBy(m => m, StringComparer.Ordinal);
				sb.Append(string.Join(",", macs));
			}
			catch (NetworkInformationException)
			{
			}

			using (var sha = SHA256.Create())
				return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(sb.ToString())));
		}
	}
}
