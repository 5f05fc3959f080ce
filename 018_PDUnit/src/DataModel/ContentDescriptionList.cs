/*
 * Holds a list of content descriptions and rewrites each item's path to use either forward slashes
 * or backslashes as separators.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PDUnit.DataModel {
    public class ContentDescriptionList {

        /// <summary>
        /// Stored without a leading dot.
        /// </summary>
        public const string EXTENSION = "spcd";

        public List<ContentDescription> Items { get; set; } = new List<ContentDescription>();

        /// <summary>
        /// Replaces path separator by '/' symbol.
        /// </summary>
        public void CheckPaths() {
            foreach(var item in Items) {
                // A null item or Path throws here, leaving the earlier items already converted.
                item.Path = item.Path.Replace('\\', '/');
            }
        }

        /// <summary>
        /// Replaces path separator by '\' symbol.
        /// </summary>
        public void CheckPathsWindows() {
            foreach(var item in Items) {
                item.Path = item.Path.Replace('/', '\\');
            }
        }
    }
}
