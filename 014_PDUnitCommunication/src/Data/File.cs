/*
 * One file-system entry in a FileList: a relative path, a Type that defaults to Directory and an
 * optional info attribute.
 */
namespace PDUnit.Communication.Data;

using System.Xml.Serialization;

public class File {
	public File() { }

	[XmlElement("Path")]
	public string Path { get; set; }

	[XmlAttribute("info")]
	public string Info { get; set; }

	[XmlElement("Type")]
	public FileType Type { get; set; } = FileType.Directory;
}
