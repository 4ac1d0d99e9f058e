/*
 * Maps a header block to XML in two ways: the XmlElement attributes give element names for
 * XmlSerializer, while GetXElement builds a Header element tree by hand. GetXElement nests the
 * order fields under Order and the technical fields under TechnicalInformation, whereas the
 * attributes describe elements at a single level. DeviceType is kept only in memory.
 */
using System;

using System.Xml.Linq;
using System.Xml.Serialization;

namespace MappingTools.Core.Models {
    public class MetaZdr6020 {

        /// <summary>
        /// Several XML names differ from the property names; for example SerialNumber maps to SN
        /// and OrderID to Id.
        /// </summary>
        [XmlElement(ElementName = "SN")]
        public string SerialNumber { get; set; }

        [XmlElement(ElementName = "DeviceName")]
        public string DeviceName { get; set; }

        [XmlElement(ElementName = "Date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Excluded from serialization and not written by GetXElement.
        /// </summary>
        [XmlIgnore]
        public DeviceType DeviceType { get; set; }

        #region Order

        /// <summary>
        /// GetXElement writes OrderDate, ClientName and OrderID inside an Order element, while Name
        /// through Driver go directly under Header.
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; } = string.Empty;

        [XmlElement(ElementName = "Region")]
        public string Region { get; set; } = string.Empty;

        [XmlElement(ElementName = "Street")]
        public string Street { get; set; } = string.Empty;

        [XmlElement(ElementName = "Line")]
        public string Line { get; set; } = string.Empty;

        [XmlElement(ElementName = "Side")]
        public string Side { get; set; } = string.Empty;

        [XmlElement(ElementName = "Comment")]
        public string Comment { get; set; } = string.Empty;

        [XmlElement(ElementName = "Driver")]
        public string Driver { get; set; } = string.Empty;

        [XmlElement(ElementName = "Date")]
        public string OrderDate { get; set; } = string.Empty;

        [XmlElement(ElementName = "ClientName")]
        public string ClientName { get; set; } = string.Empty;

        [XmlElement(ElementName = "Id")]
        public string OrderID { get; set; } = string.Empty;

        #endregion Order

        [XmlElement(ElementName = "MarkingPreSettings")]
        public string MarkingPreSettings { get; set; } = string.Empty;

        #region Technical

        [XmlElement(ElementName = "PCSoftware")]
        public string RetroGrabberVersion { get; set; } = string.Empty;

        [XmlElement(ElementName = "MKFirmware")]
        public string MKFirmware { get; set; } = string.Empty;

        [XmlElement(ElementName = "GPSModul")]
        public string GPSModule { get; set; } = string.Empty;

        [XmlElement(ElementName = "Device")]
        public string DeviceVersion { get; set; } = string.Empty;

        #endregion Technical

        #region Unknown

        /// <summary>
        /// These value types default to false and 0 when absent, unlike the text fields, which
        /// start empty.
        /// </summary>
        [XmlElement(ElementName = "Direction")]
        public bool Direction { get; set; }

        [XmlElement(ElementName = "Interval")]
        public double Interval { get; set; }

        [XmlElement(ElementName = "PositionOffset")]
        public int PositionOffset { get; set; }

        #endregion Unknown

        /// <summary>
        /// Builds a new tree on each call. Elements appear in the order listed, not in property
        /// order: Direction, Interval and PositionOffset follow Street. Date is written as
        /// day.month.year with 24-hour time under the invariant culture, and Direction becomes "1"
        /// or "0" rather than true or false.
        /// </summary>
        public XElement GetXElement() {
            // Null strings give empty elements because XElement ignores null content. Interval and
            // PositionOffset are converted through XmlConvert, so 2.5 appears as "2.5" in any
            // culture.
            var r = new XElement("Header",
                new XElement("SN", SerialNumber),
                new XElement("DeviceName", DeviceName),
                new XElement("Date", Date.ToString("dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)),
                new XElement("Name", Name),
                new XElement("Region", Region),
                new XElement("Street", Street),
                new XElement("Direction", Direction ? "1" : "0"),
                new XElement("Interval", Interval),
                new XElement("PositionOffset", PositionOffset),
                new XElement("Line", Line),
                new XElement("Side", Side),
                new XElement("Comment", Comment),
                new XElement("Driver", Driver),
                new XElement("Order",
                    new XElement("Date", OrderDate),
                    new XElement("ClientName", ClientName),
                    new XElement("Id", OrderID)),
                new XElement("MarkingPreSettings", MarkingPreSettings),
                new XElement("TechnicalInformation",
                    new XElement("PCSoftware", RetroGrabberVersion),
                    new XElement("MKFirmware", MKFirmware),
                    new XElement("GPSModul", GPSModule),
                    new XElement("Device", DeviceVersion)
                )
                );
            return r;
        }
    }
}
