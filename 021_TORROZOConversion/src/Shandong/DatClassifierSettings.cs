/*
 * Holds classifier thresholds loaded from XML as a tree of manufacturers, models and
 * per-unit/per-type Setting entries, plus several top-level values that default to 2. FromFile
 * deserializes the whole tree and returns null on any failure. The GetSetting overloads flatten
 * all models across manufacturers and select them by substring matching on the model name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace TORROZO.Conversion.Shandong
{
    public class DatClassifierSettings
    {

        /// <summary>
        /// Any exception during deserialization, such as a missing file or malformed XML, becomes
        /// null, so callers must check the result.
        /// </summary>
        public static DatClassifierSettings FromFile(string path)
        {
            try
            {
                return netExtensionLib.Xml.SerializationExtension.FileDeserializeAs<DatClassifierSettings>(path);
            }
            catch
            {
                return null;
            }

        }

        /// <summary>
        /// manufacturerName is not consulted. When modelName is empty, a model matches if its Name
        /// occurs inside fileName; otherwise it matches if its Name occurs inside modelName.
        /// Settings of every matching model are concatenated. The query is lazy, so a null fileName
        /// throws only when the result is enumerated.
        /// </summary>
        public IEnumerable<Setting> GetSetting(string manufacturerName, string modelName, string fileName)
        {
            if (string.IsNullOrEmpty(modelName))
            {
                return Manufacturers.SelectMany( m=> m.Models).Where(m => fileName.Contains(m.Name)).SelectMany(m => m.Settings);
            }
            
            return Manufacturers.SelectMany(m => m.Models).Where(m => modelName.Contains(m.Name)).SelectMany(m => m.Settings);
        }

        /// <summary>
        /// The containment runs the other way here: the stored model Name must contain the
        /// modelName argument. Returns the first setting with equal Unit and Type, or null.
        /// </summary>
        public Setting GetSetting(string manufacturerName, string modelName, int unit, int type)
        {
            return Manufacturers.SelectMany(m => m.Models).Where(m => m.Name.Contains(modelName)).SelectMany(m => m.Settings).FirstOrDefault(s => s.Unit==unit && s.Type == type);
        }

        public double Tdefault { get; set; } = 2;
        public double Tuhf { get; set; } = 2;
        public double Tae { get; set; } = 2;
        public double Taa { get; set; } = 2;
        public double Ttev { get; set; } = 2;

        /// <summary>
        /// Without an XmlAttribute, this list is read and written as child elements.
        /// </summary>
        public List<Manufacturer> Manufacturers { get; set; } = new List<Manufacturer>();
    }

    public class Manufacturer
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        public List<Model> Models { get; set; } = new List<Model>();
    }

    public class Model
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        public List<Setting> Settings { get; set; } = new List<Setting>();
    }

    public class Setting
    {
        [XmlAttribute(AttributeName = "unit")]
        public int Unit { get; set; }
        [XmlAttribute(AttributeName = "type")]
        public int Type { get; set; }
        [XmlAttribute(AttributeName = "countThr")]
        public double Count { get; set; }
        /// <summary>
        /// NaN defaults mark thresholds absent from the XML, as distinct from an explicit zero;
        /// Count has no such default and stays 0 when missing.
        /// </summary>
        [XmlAttribute(AttributeName = "ampThr")]
        public double Amp { get; set; } = double.NaN;
        [XmlAttribute(AttributeName = "ampThrFloating")]
        public double AmpFloating { get; set; } = double.NaN;
        [XmlAttribute(AttributeName = "gap")]
        public double Gap { get; set; } = double.NaN;
    }
}
