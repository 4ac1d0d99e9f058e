/*
 * Tests the measurement service against sample files that SampleData writes into a per-test
 * Sandbox. The service and both providers come from the same sandbox container as singletons, so
 * the service reads whatever database or run the providers have open. ZSDF tests therefore open a
 * file through IDatabaseProvider first, either the original or the temp copy made by the
 * open-database service. ZDR tests open a .zmdf through the ZDR provider before calling the
 * service's synchronous getters.
 */
using System.Globalization;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;

namespace MappingTools.Tests;

public class MeasurementServiceTests : IDisposable
{
    /// <summary>
    /// Field initialisers run before the constructor body, so the sandbox and its container exist
    /// when the constructor resolves services.
    /// </summary>
    private readonly Sandbox _sandbox = new();
    private readonly IMeasurementService _service;
    private readonly IDatabaseProvider _provider;
    private readonly IDataBaseProviderZdr _providerZdr;

    public MeasurementServiceTests()
    {
        _service = _sandbox.Get<IMeasurementService>();
        _provider = _sandbox.Get<IDatabaseProvider>();
        _providerZdr = _sandbox.Get<IDataBaseProviderZdr>();
    }

    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets a fresh sandbox folder and
    /// container, and both are removed here.
    /// </summary>
    public void Dispose() => _sandbox.Dispose();

    [Fact]
    public async Task CheckedJobLoadsItsZrmAndZrsSetsWithGeometryValuesPerSlot()
    {
        // Geometry values follow 100 * (slot + 1) + number: the ZRM set holds 101, 102, 103 and
        // 201, 202, 203, and the ZRS set holds 101, 102 and 201, 202.
        var zrm = SampleData.CreateZsdf(_sandbox.File("zrm.zsdf"), "ZRM", 3, "Job A");
        var zrs = SampleData.CreateZsdf(_sandbox.File("zrs.zsdf"), "ZRS", 2, "Job B");
        var openService = _sandbox.Get<IOpenDatabaseService>();
        await openService.OpenAsync(zrm.FileName);
        // OpenAsync returns the whole list of open databases, so after the second call index 0 is
        // the ZRM file and index 1 is the ZRS file.
        var databases = await openService.OpenAsync(zrs.FileName);

        // As a checked job: the database is copied to temp, and DataViewModel opens the copy.
        await openService.CopyDatabaseToTempAsync(databases[0].TempId);
        // The provider opens the temp copy, not the original file.
        Assert.True(_provider.OpenDatabase(databases[0].FullTempFilename));
        var setZrm = Assert.Single(await _service.GetMeasurementsZrmAsync(zrm.Jobs[0].JobId));
        Assert.Equal(zrm.Sets[0].MeasurementSetID, setZrm.MeasurementSetID);
        Assert.Equal(3, setZrm.MeasurementCount);
        // Geometry 0 fills slot 1: 102 is the mean of 101 to 103, with 101 and 103 as min and max.
        // Slot 3 is null because no geometry 2 rows exist.
        Assert.Equal((102d, 101d, 103d), (setZrm.GeometryValue1, setZrm.GeometryValue1Min, setZrm.GeometryValue1Max));
        Assert.Equal(202d, setZrm.GeometryValue2);
        Assert.Null(setZrm.GeometryValue3);
        // 48.101 is the first measurement's latitude (48.1 + 1 / 1000), "Town" comes from the set
        // info, and the serial is "SN" plus the device type.
        Assert.Equal((48.101, "Town", "SNZRM"), (setZrm.GPSLat, setZrm.Location, setZrm.Serial));
        var detailsZrm = await _service.GetMeasurementsBySetZrmAsync(setZrm.MeasurementSetID!.Value);
        // Details come back in measurement-number order, so index 2 is measurement 3, with
        // picture3.jpg and an air temperature of 20 + 3 = 23.
        Assert.Equal(new double?[] { 201, 202, 203 }, detailsZrm.Select(d => d.GeometryValue2));
        Assert.Equal("picture3.jpg", detailsZrm[2].Picture);
        Assert.Equal(23d, detailsZrm[2].AirTemperature);

        await openService.CopyDatabaseToTempAsync(databases[1].TempId);
        Assert.True(_provider.OpenDatabase(databases[1].FullTempFilename));
        var setZrs = Assert.Single(await _service.GetMeasurementsZrsAsync(zrs.Jobs[0].JobId));
        // The ZRS set has two measurements: (101 + 102) / 2 = 101.5, the slot 2 maximum is 202,
        // and "white" is the measurements' colour.
        Assert.Equal((101.5, 202d, "white"), (setZrs.GeometryValue1, setZrs.GeometryValue2Max, setZrs.Color));
        var detailsZrs = await _service.GetMeasurementsBySetZrsAsync(setZrs.MeasurementSetID!.Value);
        Assert.Equal(new double?[] { 101, 102 }, detailsZrs.Select(d => d.GeometryValue1));
    }

    [Fact]
    public async Task DeletesRemoveTheRowsOfEachLevelAndTheirPictureFiles()
    {
        var sample = SampleData.CreateZsdf(_sandbox.File("road.zsdf"), "ZRM", 3, "Job A");
        Guid setId = sample.Sets[0].MeasurementSetID;
        // The folder holds the three measurement pictures, a set picture and other.jpg, which no
        // row names and which must survive the deletes.
        string pictures = Directory.CreateDirectory(_sandbox.File("ROAD_PICS")).FullName;
        foreach (string name in new[] { "picture1.jpg", "picture2.jpg", "picture3.jpg", "set.jpg", "other.jpg" })
        {
            File.WriteAllText(Path.Combine(pictures, name), "jpg");
        }
        _provider.OpenDatabase(sample.FileName);

        Assert.True(await _service.SetPictureMeasurementSetInfoAsync(setId, "set.jpg"));
        Assert.Equal("set.jpg", (await _service.GetMeasurementZrmAsync(setId)).Picture);

        // Deleting measurement 1 removes its geometry rows and picture1.jpg, and the set count
        // drops from 3 to 2.
        Assert.True(await _service.DeleteMeasurementAsync(sample.Measurements[0].MeasurementID, pictures));
        Assert.Empty(await _provider.GetGeometriesAsync(sample.Measurements[0].MeasurementID));
        Assert.Equal(2, (await _service.GetMeasurementZrmAsync(setId)).MeasurementCount);
        Assert.False(File.Exists(Path.Combine(pictures, "picture1.jpg")));

        // Deleting the set removes the remaining measurements, their geometries, the set info, the
        // set row and the pictures picture2, picture3 and set.jpg.
        Assert.True(await _service.DeleteMeasurementSetAsync(setId, pictures));
        Assert.Empty(await _service.GetMeasurementsZrmAsync(sample.Jobs[0].JobId));
        Assert.Empty(await _provider.GetMeasurementsAsync(setId));
        Assert.Empty(await _provider.GetGeometriesAsync(sample.Measurements[2].MeasurementID));
        Assert.Null(await _service.GetSetInfoAsync(setId));
        Assert.Null(await _provider.GetMeasurementSetAsync(setId));
        Assert.Equal(new[] { "other.jpg" }, Directory.GetFiles(pictures).Select(Path.GetFileName));
    }

    [Fact]
    public async Task SetInfoKeyUpdateIsReadBackAndAnUnknownKeyIsRefused()
    {
        var sample = SampleData.CreateZsdf(_sandbox.File("signs.zsdf"), "ZRS", 1, "Job A");
        Guid setId = sample.Sets[0].MeasurementSetID;
        _provider.OpenDatabase(sample.FileName);

        Assert.True(await _service.UpdateMeasurementSetInfoAsync(setId, "SignCode", "205"));
        // A key that names no set-info field returns false. Street stays "Main street" because
        // only the named field changes.
        Assert.False(await _service.UpdateMeasurementSetInfoAsync(setId, "NoSuchField", "x"));

        var set = await _service.GetMeasurementZrsAsync(setId);
        Assert.Equal(("205", "Main street"), (set.SignCode, set.Street));
    }

    [Fact]
    public async Task ZdrMeasurementsKeepTheirPositionAndGiveSectionsInTheRequestedUnit()
    {
        string file = _sandbox.File("run.zmdf");
        // The RL values 30, 40 and 50 sit at positions 0, 10 and 20 m.
        SampleData.CreateZmdf(file, 30, 40, 50);
        await _providerZdr.OpenAsync(file);

        var metres = _service.GetMeasurementsZdr(DistanceUnit.Meter);
        var kilometres = _service.GetMeasurementsZdr(DistanceUnit.Kilometer);

        // In the list, Position stays in raw metres in any unit; only the Start and End texts are
        // converted.
        Assert.Equal(new double?[] { 0, 10, 20 }, kilometres.Select(m => m.Position));
        Assert.Equal(("20", "30"), (metres[2].StartPosition, metres[2].EndPosition));
        // Measurement 2 spans 20 to 30 m, which is 0.02 to 0.03 km formatted with the current
        // culture.
        Assert.Equal((0.02.ToString(CultureInfo.CurrentCulture), 0.03.ToString(CultureInfo.CurrentCulture)), (kilometres[2].StartPosition, kilometres[2].EndPosition));
        Assert.Equal((50d, 48.1 + 2 / 1000d, 48.1 + 3 / 1000d), (kilometres[2].RL, kilometres[2].StartGps.Lat, kilometres[2].EndGps.Lat));

        // The lookup key is the raw metre position 10, and only the returned Position is
        // converted, giving 0.01 km.
        var detail = _service.GetMeasurementZdr(10, DistanceUnit.Kilometer);
        Assert.Equal((0.01, 40d), (detail.Position, detail.RL));
        Assert.Equal(10d, _service.GetMeasurementZdr(10, DistanceUnit.Meter).Position);
    }

    [Fact]
    public async Task ZdrDeleteAndHeaderUpdateAreSavedToTheFile()
    {
        string file = _sandbox.File("run.zmdf");
        SampleData.CreateZmdf(file, 30, 40, 50);
        await _providerZdr.OpenAsync(file);

        // Deletion is by position: 10 exists, while 15 matches no measurement and returns false.
        Assert.True(await _service.DeleteMeasurementZdrAsync(10));
        Assert.False(await _service.DeleteMeasurementZdrAsync(15));
        var header = _service.GetMeasurementHeaderZdr();
        header.Street = "B13";
        header.Direction = true;
        Assert.True(await _service.UpdateMeasurementHeaderZdrAsync(header));
        // Closing and reopening shows that both the delete and the header change reached the file;
        // the unchanged Name and Interval are kept.
        await _providerZdr.CloseAsync();

        await _providerZdr.OpenAsync(file);
        Assert.Equal(new double?[] { 0, 20 }, _service.GetMeasurementsZdr(DistanceUnit.Meter).Select(m => m.Position));
        var saved = _service.GetMeasurementHeaderZdr();
        Assert.Equal(("B13", true, "Run A", 10d), (saved.Street, saved.Direction, saved.Name, saved.Interval));
    }
}
