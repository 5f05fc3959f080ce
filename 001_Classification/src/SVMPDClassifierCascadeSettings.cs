/*
 * Packs the multiclass and two-class model bytes into one array by string-serializing this object
 * with StringSerializeAs and encoding the text as UTF-8; FromByteArray reverses both steps.
 */
using System.Text;
using System.Xml.Serialization;
using netExtensionLib.Xml;

namespace Classification
{
    public class SVMPDClassifierCascadeSettings
    {
        public byte[] Multiclass { get; set; }
        public byte[] TwoClass { get; set; }

        public byte[] ToByteArray()
        {
            return Encoding.UTF8.GetBytes(this.StringSerializeAs());
        }

        public static SVMPDClassifierCascadeSettings FromByteArray(byte[] data)
        {
            return Encoding.UTF8.GetString(data).StringDeserializeAs<SVMPDClassifierCascadeSettings>();
        }
    }
}
