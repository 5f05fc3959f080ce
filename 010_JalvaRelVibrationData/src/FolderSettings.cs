/*
 * Folder settings whose Type is read from the "type" pair.
 */
using System;

namespace JalvaRel.Vibration.Data
{
        public class FolderSettings : BaseSettings
        {
                [System.Xml.Serialization.XmlIgnore]
                public string Type { get => ByKey("type"); }
        }
}
