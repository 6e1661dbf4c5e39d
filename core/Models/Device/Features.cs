/*
 * XML shapes for a device feature: its hex id, the tasks assigned to its controls and an optional
 * gesture configuration.
 */
using FenleRix.Models.Assignments;
using FenleRix.Models.Device.Gestures;
using GarlanixUIUtilities.Helpers;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenleRix.Models.Device.Features
{
    public class Feature
    {
        [XmlIgnore] public ushort FeatureId { get; set; }
        [XmlElement("ControlId")] public List<ControlId> ControlIds { get; set; }
        public GestureConfiguration Configuration { get; set; }

        /// <summary>
        /// Written as four lowercase hex digits, so feature 0x52 becomes "0052"; it is read through
        /// the same hex parser that device ids use.
        /// </summary>
        [XmlAttribute("Id")]
        public string IdAsString { get => FeatureId.ToString("x4"); set => FeatureId = (ushort)NumberHelper.ConvertHexStringToUint(value); }
    }

    public class ControlId
    {
        [XmlIgnore] public uint Id { get; set; }
        public Task Task { get; set; }

        [XmlAttribute("Id")]
        public string IdAsString { get => Id.ToString("x4"); set => Id = NumberHelper.ConvertHexStringToUint(value); }
    }
}
