namespace PDUnit.Communication.Data;

using System.Text;
using System.Xml.Serialization;
using netExtensionLib.Xml;

/// <summary>Streams by streamer id (<see cref="Auth.UserInfo.StreamerId"/>): offered by owners or asked for by receivers</summary>
public class StreamList {
	[XmlElement("Stream")]
	public List<Guid> Streams { get; set; } = [];

	public byte[] ToByteArray(Encoding encoding) => encoding.GetBytes(this.StringSerializeAs());

	public static StreamList FromByteArray(byte[] data, Encoding encoding) => encoding.GetString(data).StringDeserializeAs<StreamList>();
}
