/*
 * Reads and writes device profiles through one shared XmlSerializer. CreateDevice prefers a saved
 * profile and falls back to the shipped defaults, which are only read, never written. Each save
 * first creates SettingsFolder and then overwrites the profile file named by the device's own Id
 * and the guid.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace FenleRix.Models.Device
{
    /// <summary>
    /// Device profiles: one XML file per device and profile in SettingsFolder (an empty guid is the global
    /// profile), and the shipped defaults in Data/Devices beside the program.
    /// </summary>
    public static class DeviceFactory
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Device));

        public static string SettingsFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FenleRix");

        /// <summary>
        /// Writes nothing, so the fallback stays unsaved until a SerializeDevice call, and
        /// LoadDevice keeps returning null until then.
        /// </summary>
        public static Device CreateDevice(uint devId, string guid) => LoadDevice(devId, guid) ?? CreateDefaultDevice(devId);

        /// <summary>The saved profile, or null when none was saved.</summary>
        public static Device LoadDevice(uint devId, string guid)
        {
            string path = ProfilePath(devId, guid);
            return File.Exists(path) ? Read(path) : null;
        }

        /// <summary>
        /// Throws when there is no shipped file for the id, because Read opens the path directly.
        /// </summary>
        public static Device CreateDefaultDevice(uint devId) =>
            Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Devices", devId.ToString("x") + ".xml"));

        /// <summary>
        /// Always saves to the global profile; indent changes only the layout of the file.
        /// </summary>
        public static void SerializeDevice(Device device, bool indent) => Write(device, null, indent);

        public static void SerializeDevice(Device device, string guid) => Write(device, guid, true);

        /// <summary>
        /// Id 0x6b023 with guid "app" gives 6b023_app.xml, while a null, empty or whitespace guid
        /// gives 6b023.xml, the global profile.
        /// </summary>
        private static string ProfilePath(uint devId, string guid) =>
            Path.Combine(SettingsFolder, devId.ToString("x") + (String.IsNullOrWhiteSpace(guid) ? "" : "_" + guid) + ".xml");

        private static Device Read(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return (Device)Serializer.Deserialize(stream);
            }
        }

        private static void Write(Device device, string guid, bool indent)
        {
            Directory.CreateDirectory(SettingsFolder);
            using (XmlWriter writer = XmlWriter.Create(ProfilePath(device.Id, guid), new XmlWriterSettings { Indent = indent }))
            {
                Serializer.Serialize(writer, device);
            }
        }
    }
}
