/*
 * A device profile: its numeric id and its features, read from and written to XML.
 */
using FenleRix.Models.Device.Features;
using GarlanixUIUtilities.Helpers;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenleRix.Models.Device
{
    public class Device
    {
        [XmlIgnore] public uint Id { get; set; }
        [XmlElement("Feature")] public List<Feature> Features { get; set; }

        /// <summary>
        /// The XML keeps the id as bare lowercase hex, so 0x6b023 is written as "6b023", and
        /// reading accepts it with or without a 0x prefix.
        /// </summary>
        [XmlAttribute("Id")]
        public string IdAsString { get => Id.ToString("x"); set => Id = NumberHelper.ConvertHexStringToUint(value); }
    }
}
