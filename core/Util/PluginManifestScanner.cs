/*
 * Reads every XML manifest in the plugins folder once, at construction, and answers all queries
 * from that list in memory. It can tell which applications support a device, which device entry an
 * application has for it, and which core task a plugin task maps to. A missing folder gives an
 * empty list.
 */
using FenleRix.Models;
using FenleRix.Models.Assignments;
using GarlanixUIUtilities.Helpers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace FenleRix.Util
{
    public class PluginManifestScanner
    {
        private readonly List<PluginManifest> _manifests = new List<PluginManifest>();

        public PluginManifestScanner(string pluginsFolder)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PluginManifest));
            // Any file that is not a valid manifest makes the constructor throw.
            foreach (string path in Directory.Exists(pluginsFolder) ? Directory.GetFiles(pluginsFolder, "*.xml") : new string[0])
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    _manifests.Add((PluginManifest)serializer.Deserialize(stream));
                }
            }
        }

        /// <summary>
        /// Device ids are compared as numbers, so "6b023" and "0x6B023" both match 0x6b023.
        /// </summary>
        public List<PluginManifest> GetPluginApplicationsForDevice(uint devId) =>
            _manifests.Where((m) => m.Devices.Any((d) => NumberHelper.ConvertHexStringToUint(d.Id) == devId)).ToList();

        /// <summary>
        /// Returns the first matching device across all manifests with that guid, or null when none
        /// matches.
        /// </summary>
        public PluginDevice GetPluginDeviceByGuid(uint devId, string appGuid) =>
            _manifests.Where((m) => m.Guid == appGuid).SelectMany((m) => m.Devices).FirstOrDefault((d) => NumberHelper.ConvertHexStringToUint(d.Id) == devId);

        public bool IsPluginSupportedApplicationForDevice(uint devId, string appGuid) => GetPluginDeviceByGuid(devId, appGuid) != null;

        /// <summary>The core task a plugin task maps to; null for a null or unknown plugin task.</summary>
        public Task GetTaskFromCoreDefaults(List<Task> coreTasks, PluginTask pluginTask) =>
            pluginTask == null ? null : coreTasks.FirstOrDefault((t) => t.TaskId == pluginTask.TaskId);
    }
}
