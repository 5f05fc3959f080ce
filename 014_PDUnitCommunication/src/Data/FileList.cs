/*
 * XML message for file operations. Items names the entries, while Action, Param and Arg describe
 * commands such as creating or renaming a directory.
 */
namespace PDUnit.Communication.Data;

using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using netExtensionLib.Xml;

public class FileList {
	public const string ActionRename    = "name";
	public const string ActionCreateDir = "mkdir";
	public static FileList Create(string directoryName) => new() {
		Action = ActionCreateDir, Param = directoryName,
	};

	public const string ActionGet = "get";
	public const string ActionOk  = "ok";

	public static FileList Rename(string directoryName, string newDirectoryName) => new() {
		Action = ActionRename,
		Param = directoryName,
		ActionArgument = newDirectoryName,
	};

	public string ToXml() => SerializationExtension.StringSerializeAs<FileList>(this);

	public string Param { get; set; }

	[XmlAttribute("Action")]
	public string Action { get; set; }

	[XmlAttribute("Arg")]
	public string ActionArgument { get; set; }

	public FileListType Type { get; set; }

	public FileList() { }

	public static FileList FromXml(string xml) => SerializationExtension.StringDeserializeAs<FileList>(xml);

	/// <summary>
	/// A null or empty path gives an empty list, which the data sources treat as a request for the
	/// user's root.
	/// </summary>
	public static FileList FromPath(string path, FileType type) {
		var tmp = new FileList();

		if (!string.IsNullOrEmpty(path)) {
			tmp.Items.Add(new File { Path = path, Type = type });
		}

		return tmp;
	}

	/// <summary>
	/// Only the file name is kept from the given path, stored as the single File entry of a Task
	/// list.
	/// </summary>
	public static FileList Auto(string file) {
		return new FileList {
			Type = FileListType.Task, Items = { new File {
				Type = FileType.File, Path = Path.GetFileName(file),
			} },
		};
	}

	[XmlElement("Items")]
	public List<File> Items { get; set; } = [];
}
