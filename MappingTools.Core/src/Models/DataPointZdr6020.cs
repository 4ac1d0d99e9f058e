/*
 * Holds one measurement record: its values, its GPS start and end points, markers, references and
 * attached file paths. GetXElement turns the record into a Measurement XML element. That element
 * nests the RL figures, environment values, and position-attributed marker and reference children.
 * GPS start and end are written as lat and lng attributes, and sound and image paths are rewritten
 * relative to the directory of FileName. LatLng, Marker and Reference are small value holders
 * filled through their constructors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MappingTools.Core.Helper;

namespace MappingTools.Core.Models;

public class DataPointZdr6020
{
    /// <summary>
    /// The lists start empty rather than null, so GetXElement can enumerate them without checks; an
    /// empty list yields an empty Markers, References or Files element.
    /// </summary>
    public List<string> Images { get; set; } = new List<string>();
    public List<string> Speeches { get; set; } = new List<string>();
    public List<Marker> Markers { get; set; } = new List<Marker>();
    public List<Reference> References { get; set; } = new List<Reference>();
    public double Position { get; set; }
    public DateTime Date { get; set; }
    public LatLng EndPosition { get; set; }
    public LatLng StartPosition { get; set; }
    public double RL { get; set; }
    public double RLMin { get; set; }
    public double RLMax { get; set; }
    public double RLStdDev { get; set; }
    public double Speed { get; set; }
    public double Temperature { get; set; }
    public double Humidity { get; set; }
    public double RLPass { get; set; }
    /// <summary>
    /// DC is nullable. When it has no value, GetXElement passes null into RLValues, which XElement
    /// skips, so no DC child is written.
    /// </summary>
    public int? DC { get; set; }
    public DataPointZdr6020Type Type { get; set; }
    public string FileName { get; set; }

    /// <summary>
    /// Children are emitted in a fixed order, and any Type other than Auto is written as
    /// "snapshot". Date uses a fixed day-first pattern with the invariant culture. A missing GPS
    /// endpoint still produces its element, with empty lat and lng attributes rather than absent
    /// ones.
    /// </summary>
    public XElement GetXElement()
    {
        // Computed once and reused for every file entry, so all sound and image paths are
        // expressed relative to the folder that holds FileName.
        var directoryName = Path.GetDirectoryName(FileName);
        return new XElement("Measurement",
            new XAttribute("type", Type == DataPointZdr6020Type.Auto ? "auto" : "snapshot"),
            new XElement("Position", Position),
            new XElement("Date", Date.ToString("dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture)),
            new XElement("RLValues",
                new XElement("RL", RL),
                new XElement("RLMin", RLMin),
                new XElement("RLMax", RLMax),
                new XElement("RLStdDev", RLStdDev),
                new XElement("RLPass", RLPass),
                DC.HasValue ? new XElement("DC", DC.Value) : null
            ),
            new XElement("Temperature", Temperature),
            new XElement("Humidity", Humidity),
            new XElement("Speed", Speed),
            new XElement("Markers", Markers.Select(r => new XElement("Marker", new XAttribute("position", r.Position), r.Name))),
            new XElement("References", References.Select(r => new XElement("Reference", new XAttribute("position", r.Position), r.Name))),
            new XElement("GPSStart",
                new XAttribute("lat", StartPosition == null ? "" : StartPosition.Lat.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("lng", StartPosition == null ? "" : StartPosition.Lng.ToString(CultureInfo.InvariantCulture))),
            new XElement("GPSEnd",
                new XAttribute("lat", EndPosition == null ? "" : EndPosition.Lat.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("lng", EndPosition == null ? "" : EndPosition.Lng.ToString(CultureInfo.InvariantCulture))),
            new XElement("Files",
                Speeches.Select(r => new XElement("File", new XAttribute("type", "sound"), directoryName.RelativePathTo(r))),
                Images.Select(r => new XElement("File", new XAttribute("type", "image"), directoryName.RelativePathTo(r))))
        );
    }
}

/// <summary>
/// A plain coordinate pair; GetXElement writes Lat and Lng with the invariant culture, so the
/// decimal separator is always a point.
/// </summary>
public class LatLng
{
    public double Lat { get; set; }

    public double Lng { get; set; }

    //Constructor
    public LatLng(double lat, double lng)
    {
        this.Lat = lat;
        this.Lng = lng;
    }
}

public class Marker
{
    public double Position { get; set; }

    public string Name { get; set; }

    public Marker(double position, string name)
    {
        this.Position = position;
        this.Name = name;
    }
}

public class Reference
{
    public double Position { get; set; }

    public string Name { get; set; }

    public Reference(double position, string name)
    {
        this.Position = position;
        this.Name = name;
    }
}
