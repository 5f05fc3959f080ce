/*
 * Describes a database by title, description and category, and raises a change notification on
 * each property set. It round-trips the description through XML text and UTF-8 bytes. SaveBinary
 * encodes the XML from SaveAsXml, and LoadBinary decodes bytes back into the XML that LoadAsXml
 * parses, so the binary pair depends on the XML pair.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;
using netExtensionLib.Xml;

namespace netExtensionLib.DatabaseInfo
{
	public class DatabaseDescriptionCategory
	{
		public const string Default = "default";
		public const string Site = "site";
		public const string SiteBlank = "site-blank";
		public const string Test = "test";

		/// <summary>
		/// Yields the four category constants in a fixed order, with Default last; Categories on
		/// DatabaseDescription exposes this sequence.
		/// </summary>
		public static IEnumerable<string> All()
		{
			yield return Site;
			yield return SiteBlank;
			yield return Test;
			yield return Default;
		}
	}
	
	public class DatabaseDescription
	{
		public const string STRING_IDENTIFIER =	"DATABASE-INFO-ABSTRACT-DB";
		
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName fills in the calling property's name, so each setter raises
		/// PropertyChanged with its own name, even when the value did not change.
		/// </summary>
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private string title;
		public string Title
		{
			get => title;
		    set
			{
				title = value;
				OnPropertyChanged();
			}
		}

		private string _description;
		public string Description
		{
			get => _description;
		    set
			{
				_description = value;
				OnPropertyChanged();
			}
		}

		private static readonly Encoding ENCODING = new UTF8Encoding(true);
		
		private string _category = DatabaseDescriptionCategory.Default;
		public string Category
		{
			get => _category;
		    set
			{
				_category = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Marked XmlIgnore so the fixed category list is neither written to nor read from the XML.
		/// </summary>
		[XmlIgnore] public IEnumerable<string> Categories => DatabaseDescriptionCategory.All();

		public string SaveAsXml()
		{
			return this.StringSerializeAs<DatabaseDescription>();
		}

		public static DatabaseDescription LoadAsXml(string xml)
		{
			return xml.StringDeserializeAs<DatabaseDescription>();
		}

		public byte[] SaveBinary()
		{
			return ENCODING.GetBytes(SaveAsXml());
		}

		public static DatabaseDescription LoadBinary(byte[] data)
		{
			return LoadAsXml(ENCODING.GetString(data));
		}
	}
}
