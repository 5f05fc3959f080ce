/*
 * XML serialization helpers built on XmlSerializer for files, byte arrays and strings. Every
 * method takes the same static lock, so calls from different threads run one at a time. When the
 * file is missing or the text is empty, the file and string readers return a new T instead of
 * failing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace UpdateInstaller
{
    public static class XmlHelper
    {
        /// <summary>
        /// Shared by every method. It is public, so other code that locks it also waits on these
        /// calls.
        /// </summary>
        public static object locker = new object();

        public static void FileSerializeAs<T>(this T item, string path)
        {
            lock (locker)
            {
                // FileMode.Create truncates an existing file, so the previous content is replaced.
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
                using (MemoryStream fs = new MemoryStream(data))
                {
                    try
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(T));

                        // Any DTD is skipped and no external resources are resolved while reading.
                        var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };

                        using (var reader = XmlReader.Create(fs, settings))
                            return (T)xs.Deserialize(reader);
                    }
                    finally
                    {
                        // The stream is closed here and disposed again by using; closing it twice
                        // has no further effect.
                        if (fs != null)
                            fs.Close();
                    }
                }
            }
        }

        public static T FileDeserializeAs<T>(string path)
        {
            lock (locker)
            {
                // A missing file gives a new T. Activator needs a public parameterless
                // constructor, so a T without one throws here.
                if (!File.Exists(path))
                    return (T)Activator.CreateInstance(typeof(T));

                using (var fs = File.Open(path, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(T));

                        return (T)xs.Deserialize(fs);
                    }
                    finally
                    {
                        if (fs != null)
                            fs.Close();
                    }
                }
            }
        }

        public static string StringSerializeAs<T>(this T item)
        {
            lock (locker)
            {
                string xml;

                using (var fs = new StringWriter())
                {
                    var xs = new XmlSerializer(typeof(T));
                    xs.Serialize(fs, item);
                    xml = fs.ToString();
                    fs.Close();
                }
                return xml;
            }
        }

        public static T StringDeserializeAs<T>(string xml)
        {
            lock (locker)
            {
                // Null or empty text gives a new T rather than a deserialization error.
                if (string.IsNullOrEmpty(xml))
                    return (T)Activator.CreateInstance(typeof(T));

                using (var fs = new StringReader(xml))
                {
                    try
                    {
                        XmlSerializer xs = new XmlSerializer(typeof(T));

                        return (T)xs.Deserialize(fs);
                    }
                    finally
                    {
                        if (fs != null)
                            fs.Close();
                    }
                }
            }
        }

    }
}
