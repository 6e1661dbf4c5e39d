/*
 * XML-mapped task assignments: a task is named by an id and a class, and an action group holds
 * several tasks under one id.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenleRix.Models.Assignments
{
    public class Task
    {
        [XmlAttribute] public string TaskId { get; set; }
        [XmlAttribute] public string TaskClass { get; set; }
        [XmlAttribute] public string Name { get; set; }

        /// <summary>
        /// Keeps the core task's id and class but takes the plugin task's display name; coreTask
        /// must not be null, or reading its TaskId throws.
        /// </summary>
        public static Task ConvertFromPluginTask(Task coreTask, PluginTask pluginTask)
        {
            return new Task { TaskId = coreTask.TaskId, TaskClass = coreTask.TaskClass, Name = pluginTask.Name };
        }
    }

    public class ActionGroup
    {
        [XmlAttribute] public string Id { get; set; }
        [XmlElement("Task")] public List<Task> Actions { get; set; }
    }
}
