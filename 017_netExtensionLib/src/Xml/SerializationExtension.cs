using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace netExtensionLib.Xml
{
    /// <summary>
    /// XML (XmlSerializer) round trips of objects to strings, files and byte arrays.
    /// </summary>
    public static class SerializationExtension
    {
        public static object locker = new object();

        public static void FileSerializeAs<T>(this T item, string path)
        {
            lock (locker)
            {
                using (var fs = File.Open(path, FileMode.Create))
                {
                    var xs = new XmlSerializer(typeof(T));
                    xs.Serialize(fs, item);
                }
            }
        }

        public static T FileDeserializeAs<T>(byte[] data)
        {
            lock (locker)
            {
                using (var fs = new MemoryStream(data))
                {
                    var xs = new XmlSerializer(typeof(T));
                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    using (var reader = XmlReader.Create(fs, settings))
                        return (T)xs.Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// A missing file gives a new T.
        /// </summary>
        public static T FileDeserializeAs<T>(this string path)
        {
            lock (locker)
            {
                if (!File.Exists(path))
                    return (T)Activator.CreateInstance(typeof(T));

                using (var fs = File.Open(path, FileMode.Open, FileAccess.Read))
                {
                    var xs = new XmlSerializer(typeof(T));
                    return (T)xs.Deserialize(fs);
                }
            }
        }

        public static string StringSerializeAs<T>(this T item)
        {
            lock (locker)
            {
                using (var fs = new StringWriter())
                {
                    var xs = new XmlSerializer(typeof(T));
                    xs.Serialize(fs, item);
                    return fs.ToString();
                }
            }
        }

        /// <summary>
        /// An empty or null string gives a new T.
        /// </summary>
        public static T StringDeserializeAs<T>(this string xml)
        {
            lock (locker)
            {
                if (string.IsNullOrEmpty(xml))
                    return (T)Activator.CreateInstance(typeof(T));

                using (var fs = new StringReader(xml))
                {
                    var xs = new XmlSerializer(typeof(T));
                    return (T)xs.Deserialize(fs);
                }
            }
        }

        public static string ToXml<T>(this T item) => item.StringSerializeAs();
    }
}
