/*
 * Loads a bundled XML list of version records once, when the class is first used, and indexes them
 * by device type, with each group's records ordered by Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using netExtensionLib.Xml;
using PDUnit.Communication;
using Xamarin.Forms;

namespace PDUnit
{
    public static class VersionManager
    {
        private static readonly Dictionary<string, VersionInfo[]> firmware;

        static VersionManager()
        {
            firmware = new Dictionary<string, VersionInfo[]>();

            // If reading or deserializing fails, the exception is swallowed, All stays null and
            // Firmware stays empty.
            try
            {
                All = DependencyService.Get<IFileSystemHelper>().GetAssetText("firmware/versioninfo.xml").StringDeserializeAs<List<VersionInfo>>();

                // GroupBy yields each key once, so each device type gets exactly one array.
                foreach (var group in All.GroupBy(a => a.DeviceType))
                {
                    if (!firmware.ContainsKey(group.Key))
                        firmware.Add(group.Key, group.OrderBy(i => i.Type).ToArray());
                }
            }
            catch 
            {

            }
        }

        public static List<VersionInfo> All { get; }

        public static Dictionary<string, VersionInfo[]> Firmware => firmware;
    }
}
