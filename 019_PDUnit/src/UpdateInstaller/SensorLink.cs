/*
 * Maps one XML element named item for XmlSerializer: id and name are read from attributes, and
 * trend and prps from child elements.
 */
using System.Xml.Serialization;


namespace UpdateInstaller
{
    [XmlTypeAttribute("item")]
    public class SensorLink
    {
        [XmlAttributeAttribute("id")]
        public string Id { get; set; }

        [XmlAttributeAttribute("name")]
        public string Name { get; set; }

        [XmlElementAttribute("trend")]
        public string Trend { get; set; }

        [XmlElementAttribute("prps")]
        public string Prps { get; set; }
    }
}
