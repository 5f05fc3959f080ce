using netExtensionLib;
using System.Collections.Generic;

namespace JalvaRel.Vibration.Data
{
    /// <summary>
    /// Base interface for any setting of this library
    /// </summary>
    public interface IBaseSettings
    {
        /// <summary>
        /// Отобразить настройки в виде XML
        /// </summary>
        /// <returns>Возвращает XML-текст</returns>
        string ToXml();

        /// <summary>
        /// Key-value pairs that ByKey and TryGetValue look up.
        /// </summary>
        List<KVParam> Items { get; set; }

        string ByKey(string key);

        /// <summary>
        /// Gives a non-throwing lookup to use instead of ByKey.
        /// </summary>
        bool TryGetValue(string key, out string value);
    }
}
