/*
 * Holds per-culture metadata for dataset parameters, such as titles, groups, flags and enum
 * values, loaded from an XML file beside the entry assembly. Loading goes through
 * FromFileOrDefaultAndIndex, which deserializes the file and then fills each culture's Index by
 * parameter name, since the index is not part of the XML. Lookups pick a culture through the
 * fallback in ByCulture and then read that culture's Index. ByName and InfoByName use the current
 * thread's culture for both keys.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using netExtensionLib.Xml;

namespace netExtensionLib.Dataset
{
	public class MultipurposeDatasetCultire
	{
		[XmlAttribute("culture")]
		public string Culture { get; set; }

		public List<MultipurposeDatasetParameterInfo> Parameters { get; set; } = new List<MultipurposeDatasetParameterInfo>();

	    /// <summary>
	    /// Not serialized, so it is empty after deserialization until FromFileOrDefaultAndIndex
	    /// rebuilds it; lookups on an unindexed instance find nothing.
	    /// </summary>
	    [XmlIgnore] public ConcurrentDictionary<string, MultipurposeDatasetParameterInfo> Index { get; } = new ConcurrentDictionary<string, MultipurposeDatasetParameterInfo>();
	}

	public class MultipurposeDatasetParameterInfo
	{
		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlAttribute("title")]
		public string Title { get; set; }

		[XmlAttribute("type")]
		public byte Type { get; set; }
	    
		[XmlIgnore]
		public DeviceDataType ActualType => (DeviceDataType) Type;
	    
		[XmlAttribute("group")]
		public string Group { get; set; }

		[XmlAttribute("hidden")]
		public bool IsHidden { get; set; }
	    
		[XmlAttribute("bit")]
		public bool IsBoolean { get; set; }
	    
		[XmlAttribute("text")]
		public bool IsText { get; set; }
	    
		[XmlAttribute("readonly")]
		public bool IsReadOnly { get; set; }
		
		/// <summary>
		/// Named value choices for the parameter; a non-empty list makes IsEnum true.
		/// </summary>
		public List<MultipurposeDatasetEnum> Enum { get; set; } = new List<MultipurposeDatasetEnum>();
		
		[XmlIgnore]
		public bool IsEnum => Enum.Count > 0;
	}

	public class MultipurposeDatasetEnum
	{
		[XmlAttribute("name")]
		public string Name { get; set; }
		
		[XmlAttribute("value")]
		public string Value { get; set; }
	}

	public class MultipurposeDatasetInfo
	{
		public const string NAME = "mps-parameter-info.xml";
		
		public static void InitFromBaseDirectory()
		{
			Default = FromFileOrDefaultAndIndex(Path.Combine(GetBaseDir(), NAME));
		}
		
		/// <summary>
		/// Null until InitFromBaseDirectory runs or a caller assigns it.
		/// </summary>
		public static MultipurposeDatasetInfo Default { get; set; }
		
		public List<MultipurposeDatasetCultire> Cultures { get; set; } = new List<MultipurposeDatasetCultire>();

		
		
		public static string GetBaseDir()
		{
			var fileInfo = new FileInfo(Assembly.GetEntryAssembly().Location);
			return fileInfo.Directory.FullName;
		}
		public static MultipurposeDatasetInfo FromFileOrDefaultAndIndex(string path)
		{
			var result = FromFileOrDefault(path);
		    foreach (var culture in result.Cultures)
		    {
		        // Clearing first makes re-indexing repeatable; TryAdd keeps the first parameter
		        // when a name appears twice.
		        culture.Index.Clear();
		        foreach (var parameter in culture.Parameters)
		        {
		            culture.Index.TryAdd(parameter.Name, parameter);
		        }
		    }
		    return result;
		}
		/// <summary>
		/// A missing file or any error while reading yields an empty instance with no cultures, on
		/// which every lookup returns null.
		/// </summary>
		public static MultipurposeDatasetInfo FromFileOrDefault(string path)
		{
			try
			{
				if (File.Exists(path))
					return path.FileDeserializeAs<MultipurposeDatasetInfo>();
			}
			catch
			{
				return new MultipurposeDatasetInfo();
			}
			return new MultipurposeDatasetInfo();
		}

		/// <summary>
		/// Tries the full culture name (skipped when empty), then the main one, then a culture with
		/// no name. For the current culture "de-AT" that means "de-AT", then "de", then the unnamed
		/// entry, or null if none of them exists.
		/// </summary>
		public MultipurposeDatasetCultire ByCulture(string cultureMain, string culture = null)
		{
			MultipurposeDatasetCultire result = null;
			if (!string.IsNullOrEmpty(culture))
				result = Cultures.FirstOrDefault(c => c.Culture == culture);
			if (result == null)
				result = Cultures.FirstOrDefault(c => c.Culture == cultureMain);
			if (result == null)
			{
				result = Cultures.FirstOrDefault(c => string.IsNullOrEmpty(c.Culture));
			}
			return result;
		}

		public string GetTitle(string cultureMain, string culture, string name)
		{
		    return GetInfo(cultureMain, culture, name)?.Title;
		}
		
		public MultipurposeDatasetParameterInfo GetInfo(string cultureMain, string culture, string name)
		{
			MultipurposeDatasetCultire current = ByCulture(cultureMain, culture);
			if (current != null && current.Index.TryGetValue(name, out var info))
			{
				return info;
			}

			return null;
		}
		
		public string ByName(string name) => GetTitle(Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName, Thread.CurrentThread.CurrentCulture.Name, name);
		
		public MultipurposeDatasetParameterInfo InfoByName(string name) => GetInfo(Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName, Thread.CurrentThread.CurrentCulture.Name, name);
	}
}
