/*
 * Maps an id_sensor XML root holding an items array of sensor links.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace UpdateInstaller
{
    [XmlRoot("id_sensor")]
    public class SensorLinkList
    {
        [XmlArray("items")]
        public List<SensorLink> Items { get; set; } = new List<SensorLink>();
    }
}
