// Stand-in for the SharpKml library (not served on NuGet here): only the members that
// GoogleEarthService calls, writing KML 2.2 XML with System.Xml.
using System.Globalization;
using System.Text;
using System.Xml;

namespace SharpKml.Base
{
    public abstract class Element
    {
        internal const string Namespace = "http://www.opengis.net/kml/2.2";

        internal abstract void Write(XmlWriter writer);

        internal static void WriteValue(XmlWriter writer, string name, object value)
        {
            if (value == null)
            {
                return;
            }

            writer.WriteStartElement(name, Namespace);
            var text = value switch
            {
                double d => d.ToString(CultureInfo.InvariantCulture),
                bool b => b ? "1" : "0",
                Enum e => char.ToLowerInvariant(e.ToString()[0]) + e.ToString()[1..],
                Uri u => u.OriginalString,
                _ => value.ToString()
            };
            // A value given as <![CDATA[...]]> is written as a CDATA section.
            if (text.StartsWith("<![CDATA[", StringComparison.Ordinal) && text.EndsWith("]]>", StringComparison.Ordinal))
            {
                writer.WriteCData(text[9..^3]);
            }
            else
            {
                writer.WriteString(text);
            }
            writer.WriteEndElement();
        }
    }

    public struct Vector
    {
        /// <summary>
        /// Takes no altitude, unlike SharpKml's Vector, which can carry one as a third coordinate;
        /// here coordinates are always written as longitude,latitude.
        /// </summary>
        public Vector(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        // KML writes longitude first.
        public override string ToString() => string.Create(CultureInfo.InvariantCulture, $"{Longitude},{Latitude}");
    }

    /// <summary>
    /// A colour in KML's aabbggrr order.
    /// </summary>
    public struct Color32
    {
        private readonly uint _abgr;

        private Color32(uint abgr)
        {
            _abgr = abgr;
        }

        public static Color32 Parse(string value) => new(uint.Parse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture));

        public override string ToString() => _abgr.ToString("x8", CultureInfo.InvariantCulture);
    }

    public class Serializer
    {
        public string Xml { get; private set; }

        public void Serialize(Element root)
        {
            var text = new Utf8StringWriter();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true }))
            {
                root.Write(writer);
            }
            Xml = text.ToString();
        }

        private sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => new UTF8Encoding(false);
        }
    }
}
