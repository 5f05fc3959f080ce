/*
 * Keeps settings as a list of key/value pairs that serialize to XML. The XmlInclude attributes let
 * the serializer accept the derived settings classes in place of this base type. Lookups take the
 * first pair whose key matches exactly, and SetValue updates that pair or appends a new one.
 * TryGetValue treats an empty value as missing, and GetBool builds on it by reading the value as
 * an integer. FromXml parses the base type and then copies its pairs into a new instance of the
 * requested settings type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using netExtensionLib.Xml;

namespace JalvaRel.Vibration.Data
{
        [System.Xml.Serialization.XmlInclude(typeof(FolderSettings))]
        [System.Xml.Serialization.XmlInclude(typeof(SourceSettings))]
        [System.Xml.Serialization.XmlInclude(typeof(TagSettings))]
        [System.Xml.Serialization.XmlInclude(typeof(TagEnumSettings))]
        public class BaseSettings : IBaseSettings
        {
                public List<KVParam> Items { get; set; } = new List<KVParam>();

                /// <summary>
                /// The first pair with a matching key wins. The result is null when no pair matches
                /// or when Items is null.
                /// </summary>
                public string ByKey(string key)
                {
                        return Items?.FirstOrDefault(t => t.Key == key)?.Value;
                }
                /// <summary>
                /// Writes into the first pair with this key, or appends a new pair at the end, so
                /// later lookups find the updated value.
                /// </summary>
                public void SetValue(string key, string value)
                {
                        var item = Items?.FirstOrDefault(t => t.Key == key);
                        if(item == null)
                        {
                                item = new KVParam()
                                {
                                        Key = key
                                };

                                Items.Add(item);
                        }

                        item.Value = value;
                }

                public bool? GetBool(string key)
                {
                        try
                        {
                                // For example, "1" or "5" gives true, while "0" or "-2" gives
                                // false. Text like "yes" makes Convert.ToInt32 throw, and the
                                // catch turns that into null. A missing or empty key also gives
                                // null.
                                if (TryGetValue(key, out string value))
                                        return Convert.ToInt32(value) > 0;

                                return null;
                        }catch { return null; }
                }
                public bool TryGetValue(string key, out string value)
                {
                        value = ByKey(key);
                        // An empty string counts as not set, the same as an absent key.
                        return string.IsNullOrEmpty(value) == false;
                }

                [System.Xml.Serialization.XmlIgnore]
                public string this[string key]
                {
                        get
                        {
                                return ByKey(key);
                        }
                        set
                        {
                                SetValue(key, value);
                        }
                }

                public string ToXml()
                {
                        return this.StringSerializeAs();
                }
                public static T FromXml<T>(string xml) where T: class, IBaseSettings
                {
                        // Parsed as the base type rather than T, so only the pairs carry over. Any
                        // other members of T keep the values set by its parameterless constructor.
                        var parsed = xml.StringDeserializeAs<BaseSettings>();
                        var result = Activator.CreateInstance<T>() as IBaseSettings;

                        // AddRange appends to whatever list T's constructor created, after any
                        // pairs that list already held.
                        result.Items.AddRange(parsed.Items);

                        return result as T;
                }
                public static string DefaultXml()
                {
                        // Serializes an instance whose Items list is empty.
                        var result = Activator.CreateInstance<BaseSettings>();
                        return result.ToXml();
                }
        }
}
