/*
 * Loads the core defaults, the task list and the action groups, from one XML file when
 * constructed. DeviceModel pairs the global device profile with the per-app profiles, which are
 * keyed by guid.
 */
using FenleRix.Models.Assignments;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace FenleRix.Models
{
    public enum DeviceType { Mouse }

    public class DeviceModel
    {
        public Device.Device Device { get; set; }

        /// <summary>The app profiles by guid; a null value is a profile with nothing saved.</summary>
        public Dictionary<string, Device.Device> AppProfileDict { get; } = new Dictionary<string, Device.Device>();
    }

    public class CoreModel
    {
        public CoreModel(string defaultsPath)
        {
            using (FileStream stream = File.OpenRead(defaultsPath))
            {
                // The file must exist and parse with a CoreDefaults root element, or the
                // constructor throws and no model is made.
                Defaults = (CoreDefaults)new XmlSerializer(typeof(CoreDefaults)).Deserialize(stream);
            }
        }

        public CoreDefaults Defaults { get; }
    }

    public class CoreDefaults
    {
        [XmlElement("Task")] public List<Task> Tasks { get; set; }
        [XmlElement("ActionGroup")] public List<ActionGroup> ActionGroups { get; set; }
    }
}
