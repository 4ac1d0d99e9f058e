/*
 * Exports ZRM, ZRS and ZDR data as KMZ archives through the Google Earth service and inspects the
 * archive's KML and pictures. Helpers open sample files as the app does, save blank JPEGs as
 * pictures, and resolve each placemark's icon colour through its style map. The tests check
 * placemark positions and colours against the default profile, and picture widths per picture
 * mode. They also cover the KML entry name for an upper-case .kmz, the speed unit, a missing
 * profile and a job without GPS.
 */
using System.Globalization;
using System.IO.Compression;
using System.Xml.Linq;
using System.Xml.Serialization;
using Dapper;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;
using MappingTools.Domain;
using Microsoft.Data.Sqlite;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace MappingTools.Tests;

public class GoogleEarthServiceTests : IDisposable
{
    /// <summary>
    /// Placemarks and styles are looked up in the KML 2.2 namespace, so every element name below is
    /// qualified with it.
    /// </summary>
    private static readonly XNamespace K = "http://www.opengis.net/kml/2.2";
    private readonly Sandbox _sandbox = new();

    public void Dispose() => _sandbox.Dispose();

    private IGoogleEarthService Export => _sandbox.Get<IGoogleEarthService>();

    /// <summary>
    /// Opens the .zsdf's first job as the app does (provider on the temp copy), with every
    /// geometry profile set to the default profile.
    /// </summary>
    private async Task<(OpenDatabase Database, OpenJob Job)> OpenZsdfAsync(string fileName, string prefix)
    {
        // The provider is opened on FullTempFilename, the copy CheckAsync made, and not on the
        // original file.
        var database = await CheckAsync(fileName);
        Assert.True(_sandbox.Get<IDatabaseProvider>().OpenDatabase(database.FullTempFilename));
        var settings = _sandbox.Get<ISettingsService>();
        // Three geometry profile settings per device prefix, indices 0 to 2, all point at the
        // default profile, so every expected colour comes from that profile.
        for (int i = 0; i < 3; i++)
        {
            settings.Set($"Profile_{prefix}_{i}", _sandbox.Get<IProfileService>().GetDefault().Id);
        }
        return (database, database.OpenJobs[0]);
    }

    /// <summary>
    /// Opens the file into the list and copies it to temp, as checking its job does.
    /// </summary>
    private async Task<OpenDatabase> CheckAsync(string fileName)
    {
        var service = _sandbox.Get<IOpenDatabaseService>();
        var database = Assert.Single(await service.OpenAsync(fileName));
        // Copying to temp fills TempPath, where the tests put pictures and where the ZDR export is
        // pointed.
        await service.CopyDatabaseToTempAsync(database.TempId);
        return database;
    }

    private static async Task SaveJpegAsync(string fileName)
    {
        // The image is 800 pixels wide, so the resize to 400 or 250 shows in the archive.
        using var image = new Image<Rgb24>(800, 600);
        await image.SaveAsJpegAsync(fileName);
    }

    private static XDocument ReadKml(ZipArchive archive)
    {
        // Single fails the test if the archive holds no KML entry or more than one.
        using var stream = archive.Entries.Single(e => e.FullName.EndsWith(".kml")).Open();
        return XDocument.Load(stream);
    }

    /// <summary>
    /// Longitude, latitude and icon colour of each placemark, the colour followed from its
    /// style map to the normal style.
    /// </summary>
    private static List<(double Lng, double Lat, string Color)> Placemarks(XDocument kml, string? folder = null)
    {
        // Every element with an id is indexed. ToDictionary throws on a duplicate, so ids must be
        // unique in the document.
        var byId = kml.Descendants().Where(e => e.Attribute("id") != null).ToDictionary(e => (string)e.Attribute("id")!);
        // Follows an element's styleUrl, with its leading '#' dropped, to the element that has
        // that id.
        XElement Target(XElement element) => byId[element.Element(K + "styleUrl")!.Value.TrimStart('#')];
        var result = new List<(double, double, string)>();
        // With no folder name given, every folder's placemarks are read in document order.
        foreach (var placemark in kml.Descendants(K + "Folder").Where(f => folder == null || f.Element(K + "name")!.Value == folder).Elements(K + "Placemark"))
        {
            // KML coordinates are longitude,latitude[,altitude], so the first two numbers are the
            // placemark's longitude and latitude.
            var lngLat = placemark.Descendants(K + "coordinates").Single().Value.Split(' ', ',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            // Goes from the placemark to its style map, then to the normal pair, then to that
            // pair's style; the highlight pair is ignored.
            var style = Target(Target(placemark).Elements(K + "Pair").Single(p => p.Element(K + "key")!.Value == "normal"));
            result.Add((lngLat[0], lngLat[1], style.Element(K + "IconStyle")!.Element(K + "color")!.Value));
        }
        return result;
    }

    [Fact]
    public async Task ZrmJobGivesAPlacemarkPerMeasurementAndChosenGeometryWithItsPicturesResized()
    {
        var sample = SampleData.CreateZsdf(_sandbox.File("road.zsdf"), "ZRM", 3, "Job A");
        var (database, job) = await OpenZsdfAsync(sample.FileName, "Zrm");
        string pictures = Directory.CreateDirectory(Path.Combine(database.TempPath, "ROAD_PICS")).FullName;
        foreach (var measurement in sample.Measurements)
        {
            await SaveJpegAsync(Path.Combine(pictures, measurement.Picture));
        }
        var sets = await _sandbox.Get<IMeasurementService>().GetMeasurementsZrmAsync(job.JobId);

        string kmz = _sandbox.File("road.kmz");
        Assert.True(await Export.CreateKmzFileForZrmAsync(kmz, job.JobId, job.TempId, "ROAD_PICS", true, true, false, false, null!, true, KmlPictureMode.Big));

        using var archive = ZipFile.OpenRead(kmz);
        var kml = ReadKml(archive);
        // One row per measurement set; its averages fall in the default profile's [100,150) and [200,250).
        Assert.Equal(sets.Select(m => (m.GPSLong!.Value, m.GPSLat!.Value, "ffff5b4f")), Placemarks(kml, "RL"));
        // Both geometry folders hold one placemark per set at the set's GPS position, each
        // coloured by its own range.
        Assert.Equal(sets.Select(m => (m.GPSLong!.Value, m.GPSLat!.Value, "ff3b9c1a")), Placemarks(kml, "Qd"));
        var images = archive.Entries.Where(e => e.FullName.StartsWith("files/")).ToList();
        // Every measurement's picture is stored under files/ by its own name.
        Assert.Equal(sample.Measurements.Select(m => "files/" + m.Picture).Order(), images.Select(e => e.FullName).Order());
        // Big mode halves the 800-pixel pictures to 400 pixels wide.
        Assert.All(images, e => Assert.Equal(400, Image.Identify(e.Open()).Width));
    }

    [Fact]
    public async Task ZrsJobGivesAPlacemarkPerMeasurementForTheChosenGeometry()
    {
        var sample = SampleData.CreateZsdf(_sandbox.File("sign.zsdf"), "ZRS", 2, "Job S");
        var (_, job) = await OpenZsdfAsync(sample.FileName, "Zrs");
        var sets = await _sandbox.Get<IMeasurementService>().GetMeasurementsZrsAsync(job.JobId);

        string kmz = _sandbox.File("sign.kmz");
        Assert.True(await Export.CreateKmzFileForZrsAsync(kmz, job.JobId, job.TempId, "SIGN_PICS", false, true, false, false, null!, false, KmlPictureMode.Small));

        using var archive = ZipFile.OpenRead(kmz);
        var kml = ReadKml(archive);
        // Placemarks are read from all folders and must match the sets one to one, so only one
        // geometry's placemarks are written.
        Assert.Equal(sets.Select(m => (m.GPSLong!.Value, m.GPSLat!.Value, "ff3b9c1a")), Placemarks(kml));
        // No picture files exist for this job, and the archive holds no JPEG.
        Assert.DoesNotContain(archive.Entries, e => e.Name.EndsWith(".jpg"));
    }

    [Fact]
    public async Task ZdrFileGivesALinePerReadingColouredByItsRlWithItsPictureResized()
    {
        var zmdf = SampleData.CreateZmdf(_sandbox.File("run.zmdf"), 30, 120, 260);
        // The second reading gets an image file entry, and the file is rewritten so the opened run
        // includes that entry.
        zmdf.MeasurementRun.Measurements[1].Files.Add(new ZMDFMeasurementFile { Type = "image", FileName = "shot.jpg" });
        using (var stream = File.Create(_sandbox.File("run.zmdf")))
        {
            new XmlSerializer(typeof(ZMFD)).Serialize(stream, zmdf);
        }
        var database = await CheckAsync(_sandbox.File("run.zmdf"));
        // The picture goes into the temp folder, which is the path handed to the ZDR export.
        await SaveJpegAsync(Path.Combine(database.TempPath, "shot.jpg"));

        string kmz = _sandbox.File("run.kmz");
        Assert.True(await Export.CreateKmzFileForZdrAsync(kmz, database.TempPath, false, null!, true, KmlPictureMode.Small));

        using var archive = ZipFile.OpenRead(kmz);
        var kml = ReadKml(archive);
        // Default profile: 30 in [1,50), 120 in [100,150), 260 in [250,100000).
        Assert.Equal(new[] { (11.5, 48.1, "ff8080ff"), (11.5, 48.1 + 1 / 1000d, "ffff5b4f"), (11.5, 48.1 + 2 / 1000d, "6901ff01") }, Placemarks(kml));
        // The KML has one LineString per reading.
        Assert.Equal(3, kml.Descendants(K + "LineString").Count());
        // Small mode resizes the picture to 250 pixels wide.
        Assert.Equal(250, Image.Identify(archive.GetEntry("files/shot.jpg")!.Open()).Width);
    }

    [Fact]
    public async Task ZdrExportToAnUpperCaseKmzNameHoldsAKmlDocumentWithSpeedInTheChosenUnit()
    {
        var zmdf = SampleData.CreateZmdf(_sandbox.File("run.zmdf"), 120);
        zmdf.MeasurementRun.Measurements[0].Speed = 13.89;
        using (var stream = File.Create(_sandbox.File("run.zmdf")))
        {
            new XmlSerializer(typeof(ZMFD)).Serialize(stream, zmdf);
        }
        var database = await CheckAsync(_sandbox.File("run.zmdf"));
        _sandbox.Get<ISettingsService>().Set("SpeedUnit", SpeedUnit.KilometerPerHour);

        string kmz = _sandbox.File("Survey.KMZ");
        // The KML entry is named after the .kmz with its extension replaced, even though the
        // extension here is upper case.
        Assert.True(await Export.CreateKmzFileForZdrAsync(kmz, database.TempPath, false, null!, false, KmlPictureMode.Small));

        using var archive = ZipFile.OpenRead(kmz);
        var kml = XDocument.Load(archive.GetEntry("Survey.kml")!.Open());
        var speed = kml.Descendants(K + "Data").Single(d => (string?)d.Attribute("name") == "Speed");
        // 13.89 m/s × 3.6 = 50.004 km/h, which is written with one decimal as 50.0.
        Assert.Equal("50.0", speed.Element(K + "value")!.Value);
    }

    [Fact]
    public async Task ZrmProfileThatNoLongerExistsColoursByTheDefaultProfile()
    {
        var sample = SampleData.CreateZsdf(_sandbox.File("road.zsdf"), "ZRM", 2, "Job A");
        var (_, job) = await OpenZsdfAsync(sample.FileName, "Zrm");
        // A fresh Guid names no existing profile, so the first geometry must be coloured by the
        // default profile.
        _sandbox.Get<ISettingsService>().Set("Profile_Zrm_0", Guid.NewGuid());
        var sets = await _sandbox.Get<IMeasurementService>().GetMeasurementsZrmAsync(job.JobId);

        string kmz = _sandbox.File("road.kmz");
        Assert.True(await Export.CreateKmzFileForZrmAsync(kmz, job.JobId, job.TempId, "ROAD_PICS", true, false, false, false, null!, false, KmlPictureMode.Small));

        using var archive = ZipFile.OpenRead(kmz);
        // This is the same colour the default profile gives in the first ZRM test, so the fallback
        // used the default profile.
        Assert.Equal(sets.Select(m => (m.GPSLong!.Value, m.GPSLat!.Value, "ffff5b4f")), Placemarks(ReadKml(archive), "RL"));
    }

    [Fact]
    public async Task JobWithoutGpsGivesNoPlacemarks()
    {
        var sample = SampleData.CreateZsdf(_sandbox.File("road.zsdf"), "ZRM", 2, "Job A");
        // Pooling=False releases the SQLite file when the connection is disposed, before the file
        // is opened and copied below.
        using (var connection = new SqliteConnection($"Data Source={sample.FileName};Pooling=False"))
        {
            // Clearing every measurement's coordinates leaves the export nothing to place.
            connection.Execute("UPDATE [Measurement] SET GPSLat = NULL, GPSLong = NULL");
        }
        var (_, job) = await OpenZsdfAsync(sample.FileName, "Zrm");

        string kmz = _sandbox.File("road.kmz");
        Assert.True(await Export.CreateKmzFileForZrmAsync(kmz, job.JobId, job.TempId, "ROAD_PICS", true, true, false, false, null!, true, KmlPictureMode.Small));

        using var archive = ZipFile.OpenRead(kmz);
        var kml = ReadKml(archive);
        // The export still succeeds, but it writes no placemark.
        Assert.Empty(kml.Descendants(K + "Placemark"));
    }
}
