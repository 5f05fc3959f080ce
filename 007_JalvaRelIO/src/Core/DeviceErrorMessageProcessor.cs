/*
 * Loads device error-message collections once per process from deviceerrormessages.xml in the
 * entry assembly's folder, and finds the collection that lists a given device type. GetCurrent
 * builds the static Current instance when the class is first used: it deserializes the file as
 * DeviceConditionResolvers and takes its Items as the processor's list.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using netExtensionLib.Xml;
using System;
using System.Collections.Generic;

namespace JalvaRel.IO.Core
{
    public sealed class DeviceErrorMessageProcessor
    {
        private readonly List<DeviceErrorMessageCollection> _items;
        public const string ERROR_MESSAGE_LIST_FILENAME = "deviceerrormessages.xml";

        public static DeviceErrorMessageProcessor Current { get { return current; } }

        /// <summary>
        /// Returns null when the file is absent, but an empty processor when reading or
        /// deserializing throws, so users of Current must handle both.
        /// </summary>
        private static DeviceErrorMessageProcessor GetCurrent()
        {
            try
            {
                string path = Path.Combine(GetBaseDir(), ERROR_MESSAGE_LIST_FILENAME);
                if (File.Exists(path))
                {
                    return new DeviceErrorMessageProcessor(path.FileDeserializeAs<DeviceConditionResolvers>().Items);
                }
                return null;
            }
            catch
            {
                return new DeviceErrorMessageProcessor(new DeviceErrorMessageCollection[0]);
            }
        }

        public DeviceErrorMessageProcessor(IEnumerable<DeviceErrorMessageCollection> messages)
        {
            // Builds a new list from the sequence, so later changes to the source do not reach
            // this one.
            _items = new List<DeviceErrorMessageCollection>(messages);
        }

        public List<DeviceErrorMessageCollection> Items { get { return _items; } }

        public static string GetBaseDir()
        {
            FileInfo fileInfo = new FileInfo(Assembly.GetEntryAssembly().Location);
            return fileInfo.Directory.FullName;
        }

        public DeviceErrorMessageCollection GetCollection(string deviceType)
        {
            try
            {
                // Takes the first collection whose SupportedDevices contains the type, so list
                // order settles duplicates. An exception during the search gives null, as does no
                // match.
                return _items.FirstOrDefault(i => i.SupportedDevices.Contains(deviceType));
            }
            catch
            {
                return null;
            }
        }

        private static readonly DeviceErrorMessageProcessor current = GetCurrent();
    }
}
