using System.Xml.Serialization;

namespace PDUnit.Communication.Data
{
    /// <summary>
    ///     ClientStreamInformation - Class to contain stream information.
    /// </summary>
    public class ClientStreamInformation
    {
        /// <summary>
        ///     Gets or sets the link.
        /// </summary>
        [XmlAttribute("link")]
        public string Link { get; set; }
    }
}
