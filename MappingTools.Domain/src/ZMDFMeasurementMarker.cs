/*
 * Two XmlSerializer shapes, identical in layout, map an element's position attribute to a double
 * and its text content to Name.
 */
namespace MappingTools.Domain
{
    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class ZMDFMeasurementMarker
    {
        /// <summary>
        /// The attribute is read as an XML double, in invariant format such as "2.5".
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("position")]
        public double Position { get; set; }

        /// <summary>
        /// Name starts as an empty string rather than null.
        /// </summary>
        [System.Xml.Serialization.XmlText]
        public string Name { get; set; } = string.Empty;
    }

    [System.Xml.Serialization.XmlType(AnonymousType = true)]
    public class ZMDFMeasurementReference
    {
        [System.Xml.Serialization.XmlAttribute("position")]
        public double Position { get; set; }

        [System.Xml.Serialization.XmlText]
        public string Name { get; set; } = string.Empty;
    }
}
