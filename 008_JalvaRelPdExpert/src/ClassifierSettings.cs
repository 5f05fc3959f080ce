/*
 * Stores the classifier's setup: class-name mappings, a serialized processor with its type name,
 * and the optional two-class keep and replace pair.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using netExtensionLib;

namespace JalvaRel.PdExpert
{
    public class ClassifierSettings
    {
        public List<ClassMapping> ClassNameMappings { get; set; } = new List<ClassMapping>();
        public byte[] Processor { get; set; }

        public string ProcessorType { get; set; }
        public string ClassifierType { get; set; }

        // Специфичные для двухклассового классификатора
        public string KeepClass { get; set; }
        public string ReplaceClass { get; set; }

        /// <summary>
        /// Derived and not written to XML; true only when both KeepClass and ReplaceClass are
        /// non-empty.
        /// </summary>
        [XmlIgnore]
        public bool IsTwoClass => !String.IsNullOrEmpty(KeepClass) && !String.IsNullOrEmpty(ReplaceClass);
    }
}
