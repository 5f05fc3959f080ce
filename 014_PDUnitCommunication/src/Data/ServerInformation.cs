namespace PDUnit.Communication.Data;

using System.Xml.Serialization;

/// <summary>Информация о сервере</summary>
public class ServerInformation {
	/// <summary>Строка транслирования видеопотока</summary>
	[XmlAttribute("rtmp")]
	public string Rtmp { get; set; }
}
