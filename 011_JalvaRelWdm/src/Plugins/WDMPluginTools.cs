/*
 * Loads shared static configuration from files next to the entry assembly: host device
 * descriptions keyed by type, and signal-group templates. WDMPluginTools.InitFromBaseDirectory
 * loads hosts, then templates, then dataset info. Init sets the first two from supplied objects
 * instead of files. Template lookups need Templates to be set beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using JalvaRel.BLE.Mapping;
using JalvaRel.Wdm.DataModel;
using netExtensionLib.Dataset;
using netExtensionLib.Xml;

namespace JalvaRel.Wdm.Plugins
{
	public static class HostDevicePluginManager
	{
		public static Dictionary<string, HostDeviceInfo> Items { get; } = new Dictionary<string, HostDeviceInfo>();

		private const string FILENAME = "host-device-info.xml";

		public static void InitFromBaseDirectory()
		{
			Reset(FromFileOrDefault(Path.Combine(GetBaseDir(), FILENAME)));
		}

		public static void Reset(HostDeviceInfoList info)
		{
			// Reset replaces the whole table. When Type values are duplicated the first entry is
			// kept, and a null list leaves the table empty.
			Items.Clear();
			if (info != null)
			{
				foreach (var item in info.Items)
				{
					if (!Items.ContainsKey(item.Type))
						Items.Add(item.Type, item);
				}
			}
		}

		public static string GetBaseDir()
		{
			var exe = new FileInfo(Assembly.GetEntryAssembly().Location);
			return exe.Directory.FullName;
		}

		public static HostDeviceInfoList FromFileOrDefault(string path)
		{
			// A missing or unreadable file yields an empty list rather than an exception.
			try
			{
				if (File.Exists(path))
					return path.FileDeserializeAs<HostDeviceInfoList>();
				return new HostDeviceInfoList();
			}
			catch
			{
				return new HostDeviceInfoList();
			}
		}

		public static bool Get(string type, out HostDeviceInfo plugin)
		{
			return Items.TryGetValue(type, out plugin);
		}

		public static bool GetTemplate(this HostDeviceBase device, out HostDeviceInfo plugin)
		{
			return Get(device.Type, out plugin);
		}

	}

	public static class TemplateHelper
	{
		static String GetBaseDir()
		{
			var exe = new System.IO.FileInfo(Assembly.GetEntryAssembly().Location);
			return exe.Directory.FullName;
		}

		public static SignalGroupCollection Templates { get; set; }

		public static bool ByType(string type, out SignalGroup template)
		{
			template = Templates.Items.FirstOrDefault(t => t.TemplateKey == type);
			return template != null;
		}

		public static bool GetTemplateByType(this IDeviceBase device, out SignalGroup template)
		{
			return ByType(device.Type, out template);
		}

		public static void InitFromBaseDirectory()
		{
			Templates = GetBaseTemplates();
		}

		private static SignalGroupCollection GetBaseTemplates()
		{
			try
			{
				var c = System.Threading.Thread.CurrentThread.CurrentCulture;
				// The search order is templates/templates.<two-letter language of the current
				// culture>.xml, then templates/templates.xml, then the first .xml that the
				// directory enumeration returns. For example, under a German culture
				// templates.de.xml is tried first.
				string customPath = Path.Combine(GetBaseDir(), "templates", "templates." + c.TwoLetterISOLanguageName + ".xml");
				if (System.IO.File.Exists(customPath))
					return customPath.FileDeserializeAs<SignalGroupCollection>();
				string defPath = Path.Combine(GetBaseDir(), "templates", "templates.xml");
				if (System.IO.File.Exists(defPath))
					return defPath.FileDeserializeAs<SignalGroupCollection>();
				foreach (var item in System.IO.Directory.EnumerateFiles(Path.Combine(GetBaseDir(), "templates"), "*.xml", System.IO.SearchOption.TopDirectoryOnly))
					return item.FileDeserializeAs<SignalGroupCollection>();
				return new SignalGroupCollection();
			}
			catch
			{
				// Any failure, including a missing templates directory, yields an empty
				// collection.
				return new SignalGroupCollection();
			}
		}

	}

	public static class WDMPluginTools
	{
		public static void InitFromBaseDirectory()
		{
			// Exceptions are swallowed, so a failure in one step skips the steps after it without
			// reporting.
			try
			{
				HostDevicePluginManager.InitFromBaseDirectory();
				TemplateHelper.InitFromBaseDirectory();
				MultipurposeDatasetInfo.InitFromBaseDirectory();
			}
			catch
			{
			}
		}

		/// <summary>
		/// True only when templates are loaded and at least one host type is known; an empty host
		/// file leaves it false.
		/// </summary>
		public static bool IsInitialized => TemplateHelper.Templates != null && HostDevicePluginManager.Items.Count > 0;

		public static void Init(SignalGroupCollection templates, HostDeviceInfoList info)
		{
			TemplateHelper.Templates = templates;
			HostDevicePluginManager.Reset(info);
		}
	}

}
