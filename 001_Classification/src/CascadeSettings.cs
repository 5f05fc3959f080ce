/*
 * Holds the settings of one stage in a cascade of classifiers: the classes the stage handles, its
 * trained network as raw bytes in Net, and an optional next stage in Cascade. The object
 * round-trips as UTF-8 text through Save and Load, while the network instance and the lookup
 * tables are marked XmlIgnore and rebuilt lazily from that data. ClassMappings turns the class
 * list into output indices, ClassMappingsIndex looks those up by index, and CascadeClassesIndex
 * looks classes up by name. Each lazy member builds its cache once under _lock, so changing
 * CascadeClasses or Net after a first read does not refresh it.
 */
using System;
using System.Xml.Serialization;
using netExtensionLib.Xml;
using Accord.Neuro;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using JalvaRel.PdExpert;

namespace Classification
{
    public class CascadeSettings
    {
        #region Реализация кэширования элементов

        /// <summary>
        /// Guards every lazy cache; ClassMappingsIndex reads ClassMappings while already holding
        /// it, which works because C# locks are reentrant.
        /// </summary>
        private readonly object _lock = new object();
        private ActivationNetwork _instance;
        private Dictionary<string, CascadeClassInfo> _cascadeClassesIndex;
        private Dictionary<int, ClassMapping> _classMappingsIndex;
        private Dictionary<string, ClassMapping> _classMappings;
        public const string NOCLASS = "#NOCLASS";

        /// <summary>
        /// Load expects the bytes produced here, since both sides go through the same UTF-8 text
        /// form.
        /// </summary>
        public byte[] Save()
        {
            return Encoding.UTF8.GetBytes(this.StringSerializeAs());
        }

        public static CascadeSettings Load(byte[] data)
        {
            return Encoding.UTF8.GetString(data).StringDeserializeAs<CascadeSettings>();
        }
        public byte[] Net
        {
            get;
            set;
        }

        [XmlIgnore]
        public ActivationNetwork Instance
        {
            get
            {
                lock (_lock)
                {
                    // With no bytes stored, null is returned without caching anything, so a later
                    // Net assignment can still be loaded.
                    if (_instance == null && Net == null)
                        return null;
                    // Net is deserialized only on the first read; the as cast gives null for a
                    // stored network that is not an ActivationNetwork.
                    if (_instance == null)
                        using (MemoryStream ms = new MemoryStream(Net))
                            _instance = Network.Load(ms) as ActivationNetwork;
                    return _instance;
                }
            }
        }

        public List<CascadeClassInfo> CascadeClasses
        {
            get;
            set;
        }

        public void Check()
        {
            // Reading both properties forces both indexes to be built; they are null only while
            // CascadeClasses is null.
            if (this.CascadeClassesIndex == null || this.ClassMappingsIndex == null)
                throw new Exception("Can't build index");
        }

        [XmlIgnore]
        public Dictionary<string, CascadeClassInfo> CascadeClassesIndex
        {
            get
            {
                lock (_lock)
                {
                    if (_cascadeClassesIndex == null && CascadeClasses != null)
                    {
                        _cascadeClassesIndex = new Dictionary<string, CascadeClassInfo>();
                        foreach (var item in this.CascadeClasses)
                        {
                            // On a repeated class name the first entry wins and later ones are
                            // ignored.
                            if (!_cascadeClassesIndex.ContainsKey(item.Class))
                                _cascadeClassesIndex.Add(item.Class, item);
                        }
                    }
                    return _cascadeClassesIndex;
                }
            }
        }

        [XmlIgnore]
        public Dictionary<int, ClassMapping> ClassMappingsIndex
        {
            get
            {
                lock (_lock)
                {
                    if (_classMappingsIndex == null && ClassMappings != null)
                    {
                        _classMappingsIndex = new Dictionary<int, ClassMapping>();
                        foreach (var item in this.ClassMappings.Values)
                        {
                            if (!_classMappingsIndex.ContainsKey(item.Class))
                                _classMappingsIndex.Add(item.Class, item);
                        }
                    }
                    return _classMappingsIndex;
                }
            }
        }

        [XmlIgnore]
        public Dictionary<string, ClassMapping> ClassMappings
        {
            get
            {
                lock (_lock)
                {
                    if (CascadeClasses != null && _classMappings == null)
                    {
                        _classMappings = new Dictionary<string, ClassMapping>();
                        // Only classes flagged IsCascadeClass become outputs, or every class if
                        // none is flagged; each gets its position as index, e.g. flagged A and C
                        // give A→0 and C→1. A repeated name at this step makes Dictionary.Add
                        // throw.
                        var cc = (from c in CascadeClasses where c.IsCascadeClass select c).ToArray();
                        if (cc.Length == 0)
                            cc = CascadeClasses.ToArray();
                        for (int i = 0; i < cc.Length; i++)
                            _classMappings.Add(cc[i].Class, new ClassMapping() { Class = i, Name = cc[i].Class });
                        // A lone class gets NOCLASS as index 1, so the stage still has two
                        // outputs.
                        if (this._classMappings.Count == 1)
                            _classMappings.Add(NOCLASS, new ClassMapping() { Class = 1, Name = NOCLASS });
                    }
                    return _classMappings;
                }
            }
        }


        #endregion

        public CascadeSettings Cascade
        {
            get;
            set;
        }

        public bool AllSampleTraining { get; set; }

        public void GetDescription(StringBuilder builder, int level)
        {
            // Classes are joined through their ToString, skipping NOCLASS; each nested stage adds
            // one more line with level raised by one, e.g. "1). ..." then "2). ...".
            var name = from i in this.CascadeClasses where i.Class != NOCLASS select i;
            builder.AppendLine($"{level}). {string.Join(",", name)}");
            if (this.Cascade != null)
            {
                level++;
                this.Cascade.GetDescription(builder, level);
            }
        }
    }
}
