/*
 * The XML shape of a feature's standard gesture set, which names one action group and the task it
 * runs.
 */
using FenleRix.Models.Assignments;
using System.Xml.Serialization;

namespace FenleRix.Models.Device.Gestures
{
    public class GestureConfiguration
    {
        public GestureSet Standard { get; set; }
    }

    public class GestureSet
    {
        public GestureAction ActionGroup { get; set; }
    }

    public class GestureAction
    {
        [XmlAttribute] public string Id { get; set; }
        public Task Task { get; set; }
    }
}
