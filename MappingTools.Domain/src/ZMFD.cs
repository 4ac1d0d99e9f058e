/*
 * Maps an XML document with root element ZMDF to objects through XmlSerializer attributes. The
 * root has a version attribute and one MeasurementRun, which holds a device attribute, a Header
 * and a list of Measurement entries, each with RL values, markers, references, start and end GPS
 * positions and files. XML names come from the attributes, not from property names, so renaming a
 * property leaves the XML unchanged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MappingTools.Domain
{
    /// <summary>
    /// Namespace is empty, so the root must be ZMDF in no namespace; a root with another name or
    /// any namespace makes Deserialize throw.
    /// </summary>
    [XmlType(AnonymousType = true)]
    [XmlRoot("ZMDF", Namespace = "", IsNullable = false)]
    public class ZMFD
    {
        /// <summary>
        /// Stays null when the MeasurementRun element is absent, and a null value is left out when
        /// serializing.
        /// </summary>
        [XmlElement(ElementName = "MeasurementRun")]
        public ZMDFMeasurementRun MeasurementRun { get; set; }

        [XmlAttribute(AttributeName = "version")]
        public string Version { get; set; } = string.Empty;
    }


    [XmlType(AnonymousType = true)]
    public class ZMDFMeasurementRun
    {
        [XmlAttribute(AttributeName = "device")]
        public string Device { get; set; } = string.Empty;

        [XmlElement(ElementName = "Header")]
        public ZMDFHeader Header { get; set; }

        /// <summary>
        /// XmlArray writes one Measurements wrapper with a Measurement child per item.
        /// </summary>
        [XmlArray("Measurements")]
        [XmlArrayItem(ElementName = "Measurement")]
        public List<ZMDFMeasurement> Measurements { get; set; } = new List<ZMDFMeasurement>();
    }

    [XmlType(AnonymousType = true)]
    public class ZMDFHeader
    {
        /// <summary>
        /// SN, DeviceName, Name, Region and Street have no initializer, so they stay null and are
        /// left out of the output until set.
        /// </summary>
        [XmlElement(ElementName = "SN")]
        public string SerialNumber { get; set; }

        [XmlElement(ElementName = "DeviceName")]
        public string DeviceName { get; set; }

        /// <summary>
        /// XmlIgnore keeps the DateTime out of the XML; the Date string property is what is
        /// actually read and written.
        /// </summary>
        [XmlIgnore]
        public DateTime DateValue { get; set; }

        /// <summary>
        /// Converts between DateValue and text as day.month.year hour:minute:second on a 24-hour
        /// clock with invariant culture, so the text does not depend on the machine locale. Text
        /// that does not match this pattern exactly makes ParseExact throw a FormatException, which
        /// fails deserialization. Measurement.Date uses the same pattern.
        /// </summary>
        [XmlElement(ElementName = "Date")]
        public string Date
        {
            get => DateValue.ToString("dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // No time zone is written or read, so the parsed value has DateTimeKind.Unspecified.
            set => DateValue = DateTime.ParseExact(value, "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "Region")]
        public string Region { get; set; }

        [XmlElement(ElementName = "Street")]
        public string Street { get; set; }

        /// <summary>
        /// Direction and PositionOffset are ints, so XML text with a fraction in these elements
        /// fails to deserialize, unlike the double Interval.
        /// </summary>
        [XmlElement(ElementName = "Direction")]
        public int Direction { get; set; }

        [XmlElement(ElementName = "Interval")]
        public double Interval { get; set; }

        [XmlElement(ElementName = "PositionOffset")]
        public int PositionOffset { get; set; }

        [XmlElement(ElementName = "Line")]
        public string Line { get; set; } = string.Empty;

        [XmlElement(ElementName = "Side")]
        public string Side { get; set; } = string.Empty;

        [XmlElement(ElementName = "Comment")]
        public string Comment { get; set; } = string.Empty;

        [XmlElement(ElementName = "Driver")]
        public string Driver { get; set; } = string.Empty;

        /// <summary>
        /// Order and TechnicalInfo start as new objects, so their elements are written by default,
        /// with each empty string as an empty child element.
        /// </summary>
        [XmlElement(ElementName = "Order")]
        public ZMDFHeaderOrder Order { get; set; } = new ZMDFHeaderOrder();

        [XmlElement(ElementName = "MarkingPreSettings")]
        public string MarkingPreSettings { get; set; } = string.Empty;

        [XmlElement(ElementName = "TechnicalInformation")]
        public ZMDFHeaderTechnicalInfo TechnicalInfo { get; set; } = new ZMDFHeaderTechnicalInfo();
    }

    [XmlType(AnonymousType = true)]
    public class ZMDFHeaderOrder
    {
        [XmlElement(ElementName = "Date")]
        public string OrderDate { get; set; } = string.Empty;

        [XmlElement(ElementName = "ClientName")]
        public string ClientName { get; set; } = string.Empty;

        [XmlElement(ElementName = "Id")]
        public string OrderID { get; set; } = string.Empty;
    }

    [XmlType(AnonymousType = true)]
    public class ZMDFHeaderTechnicalInfo
    {
        [XmlElement(ElementName = "PCSoftware")]
        public string RetroGrabberVersion { get; set; } = string.Empty;

        [XmlElement(ElementName = "MKFirmware")]
        public string MKFirmware { get; set; } = string.Empty;

        [XmlElement(ElementName = "GPSModul")]
        public string GPSModule { get; set; } = string.Empty;

        [XmlElement(ElementName = "Device")]
        public string DeviceVersion { get; set; } = string.Empty;
    }

    [XmlType(AnonymousType = true)]
    public class ZMDFMeasurement
    {
        /// <summary>
        /// Defaults to auto for measurements built in code; when reading, a type attribute replaces
        /// it and a missing one leaves auto.
        /// </summary>
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; } = "auto";

        [XmlElement(ElementName = "Position")]
        public double Position { get; set; }

        [XmlIgnore]
        public DateTime DateValue { get; set; }

        [XmlElement(ElementName = "Date")]
        public string Date
        {
            get => DateValue.ToString("dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            set => DateValue = DateTime.ParseExact(value, "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        [XmlElement(ElementName = "Temperature")]
        public double Temperature { get; set; }

        [XmlElement(ElementName = "Humidity")]
        public double Humidity { get; set; }

        [XmlElement(ElementName = "Speed")]
        public double Speed { get; set; }

        [XmlElement(ElementName = "RLValues")]
        public ZMDFMeasurementRlValues RLValues { get; set; } = new ZMDFMeasurementRlValues();

        /// <summary>
        /// Markers, References and Files start as empty lists, so code can add items without a null
        /// check.
        /// </summary>
        [XmlArray("Markers")]
        [XmlArrayItem(ElementName = "Marker")]
        public List<ZMDFMeasurementMarker> Markers { get; set; } = new List<ZMDFMeasurementMarker>();

        [XmlArray("References")]
        [XmlArrayItem(ElementName = "Reference")]
        public List<ZMDFMeasurementReference> References { get; set; } = new List<ZMDFMeasurementReference>();

        /// <summary>
        /// GPSStart and GPSEnd are created up front and doubles are always serialized, so a new
        /// measurement writes both with lat and lng of 0 until they are set.
        /// </summary>
        [XmlElement(ElementName = "GPSStart")]
        public ZMDFMeasurementLatLng StartPosition { get; set; } = new ZMDFMeasurementLatLng();

        [XmlElement(ElementName = "GPSEnd")]
        public ZMDFMeasurementLatLng EndPosition { get; set; } = new ZMDFMeasurementLatLng();

        [XmlArray("Files")]
        [XmlArrayItem(ElementName = "File")]
        public List<ZMDFMeasurementFile> Files { get; set; } = new List<ZMDFMeasurementFile>();
    }

    [XmlType(AnonymousType = true)]
    public class ZMDFMeasurementRlValues
    {
        [XmlElement(ElementName = "RL")]
        public double RL { get; set; }

        [XmlElement(ElementName = "RLMin")]
        public double RLMin { get; set; }

        [XmlElement(ElementName = "RLMax")]
        public double RLMax { get; set; }

        [XmlElement(ElementName = "RLStdDev")]
        public double RLStdDev { get; set; }

        [XmlElement(ElementName = "RLPass")]
        public double RLPass { get; set; }

        [XmlElement(ElementName = "DC")]
        public int? DC { get; set; }

        /// <summary>
        /// XmlSerializer checks this ShouldSerialize method for DC; returning false when DC is null
        /// leaves the DC element out instead of writing it marked xsi:nil.
        /// </summary>
        public bool ShouldSerializeDC()
        {
            return DC != null;
        }
    }

    [XmlType(AnonymousType = true)]
    public class ZMDFMeasurementLatLng
    {
        [XmlAttribute(AttributeName = "lat")]
        public double Lat { get; set; }

        [XmlAttribute(AttributeName = "lng")]
        public double Lng { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class ZMDFMeasurementFile
    {
        /// <summary>
        /// XmlText makes FileName the element's text, so FileName a.jpg with Type photo gives a
        /// File element with type="photo" and text a.jpg.
        /// </summary>
        [XmlText]
        public string FileName { get; set; } = string.Empty;

        /// <summary>
        /// Has no initializer, so it stays null and the type attribute is left out until set.
        /// </summary>
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }
    }
}
