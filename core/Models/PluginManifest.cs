/*
 * XML shapes of a plugin manifest: the application, then for each device its default task per
 * control and for the thumbwheel rotation, and the plugin tasks it offers. Each plugin task links
 * to a core default task through its TaskId.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenleRix.Models
{
    /// <summary>A plugin's application (Guid is its app profile id) and its default tasks per device.</summary>
    public class PluginManifest
    {
        [XmlAttribute] public string Guid { get; set; }
        [XmlAttribute] public string Name { get; set; }
        /// <summary>
        /// Each Device element becomes one entry, and the scanner matches an entry to a device by
        /// parsing its Id as hex.
        /// </summary>
        [XmlElement("Device")] public List<PluginDevice> Devices { get; set; }
    }

    public class PluginDevice
    {
        /// <summary>The device id in hex.</summary>
        [XmlAttribute] public string Id { get; set; }
        public PluginDefaults Defaults { get; set; }
        public PluginTools Tools { get; set; }
    }

    public class PluginDefaults
    {
        /// <summary>
        /// Stays null, not an empty array, when Defaults contains no ControlId elements.
        /// </summary>
        [XmlElement("ControlId")] public PluginControlId[] ControlIds { get; set; }
        public PluginThumbwheel Thumbwheel { get; set; }
    }

    public class PluginControlId
    {
        /// <summary>
        /// Read from the attribute named IdAsString and kept as text.
        /// </summary>
        [XmlAttribute] public string IdAsString { get; set; }
        [XmlAttribute] public string DefaultTask { get; set; }
    }

    public class PluginThumbwheel
    {
        public PluginGesture Rotate { get; set; }
    }

    public class PluginGesture
    {
        [XmlAttribute] public string DefaultTask { get; set; }
    }

    public class PluginTools
    {
        [XmlElement("PluginTask")] public List<PluginTask> PluginTasks { get; set; }
    }

    public class PluginTask
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public string TaskId { get; set; }
    }
}
