// Stand-in for the SharpKml library (not served on NuGet here): only the members that
// GoogleEarthService calls, writing KML 2.2 XML with System.Xml.
using System.Collections.ObjectModel;
using System.Xml;
using SharpKml.Base;

namespace SharpKml.Dom
{
    /// <summary>
    /// Holds only ClampToGround, whereas SharpKml's AltitudeMode also has RelativeToGround and
    /// Absolute.
    /// </summary>
    public enum AltitudeMode
    {
        ClampToGround
    }

    public enum StyleState
    {
        Normal,
        Highlight
    }

    public abstract class KmlObject : Element
    {
        public string Id { get; set; }

        internal void Start(XmlWriter writer, string name)
        {
            writer.WriteStartElement(name, Namespace);
            if (Id != null)
            {
                writer.WriteAttributeString("id", Id);
            }
        }
    }

    public class Kml : Element
    {
        public Feature Feature { get; set; }

        internal override void Write(XmlWriter writer)
        {
            writer.WriteStartElement("kml", Namespace);
            Feature?.Write(writer);
            writer.WriteEndElement();
        }
    }

    public abstract class Feature : KmlObject
    {
        public string Name { get; set; }
    }

    public abstract class Container : Feature
    {
        private readonly List<Feature> _features = new();

        public void AddFeature(Feature feature) => _features.Add(feature);

        internal void WriteFeatures(XmlWriter writer)
        {
            foreach (var feature in _features)
            {
                feature.Write(writer);
            }
        }
    }

    public class Document : Container
    {
        private readonly List<StyleSelector> _styles = new();

        public IEnumerable<StyleSelector> Styles => _styles;

        public void AddStyle(StyleSelector style) => _styles.Add(style);

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "Document");
            WriteValue(writer, "name", Name);
            foreach (var style in _styles)
            {
                style.Write(writer);
            }
            WriteFeatures(writer);
            writer.WriteEndElement();
        }
    }

    public class Folder : Container
    {
        internal override void Write(XmlWriter writer)
        {
            Start(writer, "Folder");
            WriteValue(writer, "name", Name);
            WriteFeatures(writer);
            writer.WriteEndElement();
        }
    }

    public class Placemark : Feature
    {
        public Uri StyleUrl { get; set; }

        public ExtendedData ExtendedData { get; set; }

        public Geometry Geometry { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "Placemark");
            WriteValue(writer, "name", Name);
            WriteValue(writer, "styleUrl", StyleUrl);
            ExtendedData?.Write(writer);
            Geometry?.Write(writer);
            writer.WriteEndElement();
        }
    }

    public class ExtendedData : KmlObject
    {
        private readonly List<Data> _data = new();

        public void AddData(Data data) => _data.Add(data);

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "ExtendedData");
            foreach (var data in _data)
            {
                data.Write(writer);
            }
            writer.WriteEndElement();
        }
    }

    public class Data : KmlObject
    {
        public string Name { get; set; }

        public string Value { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "Data");
            writer.WriteAttributeString("name", Name);
            WriteValue(writer, "value", Value ?? string.Empty);
            writer.WriteEndElement();
        }
    }

    public abstract class Geometry : KmlObject
    {
        public AltitudeMode? AltitudeMode { get; set; }

        public bool? Extrude { get; set; }
    }

    public class Point : Geometry
    {
        public Vector Coordinate { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "Point");
            WriteValue(writer, "extrude", Extrude);
            WriteValue(writer, "altitudeMode", AltitudeMode);
            WriteValue(writer, "coordinates", Coordinate);
            writer.WriteEndElement();
        }
    }

    public class LineString : Geometry
    {
        public CoordinateCollection Coordinates { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "LineString");
            WriteValue(writer, "extrude", Extrude);
            WriteValue(writer, "altitudeMode", AltitudeMode);
            WriteValue(writer, "coordinates", Coordinates == null ? null : string.Join(" ", Coordinates));
            writer.WriteEndElement();
        }
    }

    public class CoordinateCollection : Collection<Vector>
    {
    }

    public abstract class StyleSelector : KmlObject
    {
    }

    public class Style : StyleSelector
    {
        public IconStyle Icon { get; set; }

        public LabelStyle Label { get; set; }

        public LineStyle Line { get; set; }

        public BalloonStyle Balloon { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "Style");
            Icon?.Write(writer);
            Label?.Write(writer);
            Line?.Write(writer);
            Balloon?.Write(writer);
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Has only a colour and an icon link, unlike SharpKml's IconStyle, which also carries scale,
    /// heading and hotspot.
    /// </summary>
    public class IconStyle : KmlObject
    {
        public Color32? Color { get; set; }

        public IconLink Icon { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "IconStyle");
            WriteValue(writer, "color", Color);
            if (Icon != null)
            {
                writer.WriteStartElement("Icon", Namespace);
                WriteValue(writer, "href", Icon.Href);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public class IconLink
        {
            public IconLink(Uri href)
            {
                Href = href;
            }

            public Uri Href { get; }
        }
    }

    public class LineStyle : KmlObject
    {
        public Color32? Color { get; set; }

        public double? Width { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "LineStyle");
            WriteValue(writer, "color", Color);
            WriteValue(writer, "width", Width);
            writer.WriteEndElement();
        }
    }

    public class LabelStyle : KmlObject
    {
        public double? Scale { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "LabelStyle");
            WriteValue(writer, "scale", Scale);
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Writes only the text, while SharpKml's BalloonStyle also has background colour, text colour
    /// and display mode.
    /// </summary>
    public class BalloonStyle : KmlObject
    {
        public string Text { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "BalloonStyle");
            WriteValue(writer, "text", Text);
            writer.WriteEndElement();
        }
    }

    public class StyleMapCollection : StyleSelector
    {
        private readonly List<Pair> _pairs = new();

        public void Add(Pair pair) => _pairs.Add(pair);

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "StyleMap");
            foreach (var pair in _pairs)
            {
                pair.Write(writer);
            }
            writer.WriteEndElement();
        }
    }

    public class Pair : KmlObject
    {
        public StyleState? State { get; set; }

        public Uri StyleUrl { get; set; }

        internal override void Write(XmlWriter writer)
        {
            Start(writer, "Pair");
            WriteValue(writer, "key", State);
            WriteValue(writer, "styleUrl", StyleUrl);
            writer.WriteEndElement();
        }
    }
}
