/*
 * Feeds hand-written ZDR text exports to the import service and checks the .zmdf files it writes
 * by opening them with the ZDR provider. Rows follow the layout given in WriteExport's summary,
 * with positions in km and tab-separated fields. The tests cover a two-row import, a .txt source
 * that is kept with its .zmdf written beside it, and a header that lacks the RL column.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;

namespace MappingTools.Tests;

public class ImportZdrServiceTests : IDisposable
{
    private readonly Sandbox _sandbox = new();

    public void Dispose() => _sandbox.Dispose();

    /// <summary>
    /// A ZDR text export: 18 metadata lines, a tab-separated header, then one row per position
    /// (position in km, date, one RL block, then markers, climate, speed, references and GPS).
    /// </summary>
    private string WriteExport(string header, params string[] rows) => WriteExportAs("export.xls", header, rows);

    private string WriteExportAs(string name, string header, params string[] rows)
    {
        // Eighteen metadata lines, blank ones included, put the header on the nineteenth line. The
        // Line entry 1 matches the Line1 result and the _L1 file name below.
        var lines = new List<string>
        {
            "Device\tZDR 6020 S/N 0042", "Date\t2024-05-03 10:00:00", "Name\tRun A", "Region\tNorth", "Street\tB12",
            "Direction\t0", "Line\t1", "Start\t0", "Interval\t0.01", "Side\tright", "", "Comment\tdry", "Driver\tAnn",
            "Client\tCity", "Order\t77", "Order date\t2024-05-01", "Presettings\t-", "", header
        };
        lines.AddRange(rows);
        string fileName = _sandbox.File(name);
        File.WriteAllLines(fileName, lines);
        return fileName;
    }

    /// <summary>
    /// There are sixteen columns, in the order the rows below fill them.
    /// </summary>
    private const string Header = "Position\tDate\tRL\tRLMin\tRLMax\tRLStdDev\tRLPass\tMarker\tTemperature\tHumidity\tSpeed\tReference\tStartLong\tStartLat\tEndLong\tEndLat";

    [Fact]
    public async Task ImportWritesZmdfThatOpensWithTheImportedMeasurements()
    {
        // The second row carries the marker text 0.005_A, and the Reference column is empty in
        // both rows.
        string fileName = WriteExport(Header,
            "0.000\t2024-05-03 10:00:01\t250\t240\t260\t3.5\t1\t\t20\t55\t36\t\t11.5\t48.1\t11.5\t48.2",
            "16.150\t2024-05-03 10:00:02\t180.5\t170\t190\t4\t0\t0.005_A\t21\t56\t36\t\t11.5\t48.2\t11.5\t48.3");

        // Auto must detect the dot separator from the rows.
        ImportZdrResult result = await _sandbox.Get<IImportZdrService>().ImportZdrAsync(fileName, DecimalSeparatorUnit.Auto);

        Assert.True(result.Success, result.ErrorMessage);
        ImportZdrLine line = Assert.Single(result.Lines);
        Assert.Equal(ImportZdrLineType.Line1, line.LineType);
        var provider = _sandbox.Get<IDataBaseProviderZdr>();
        Assert.True(await provider.OpenAsync(line.Filename));
        // The info ID is the serial number after S/N in the Device line.
        Assert.Equal("0042", provider.GetInfo().InfoID);
        Assert.Equal("Run A", provider.GetHeader().Name);
        Assert.Equal(new[] { 250d, 180.5 }, provider.GetMeasurements().Select(m => m.RLValues.RL));
        // 16.150 km is 16150 m, not the 16149 a truncation of 16149.999... gives.
        Assert.Equal(new[] { 0d, 16150d }, provider.GetMeasurements().Select(m => m.Position));
        // The file's speed of 36 reads back as 10, which is 36 ÷ 3.6, compared to six decimal
        // places.
        Assert.Equal(10, _sandbox.Get<IMeasurementService>().GetMeasurementZdr(16150, DistanceUnit.Meter).Speed!.Value, 6);
        // The marker text 0.005_A yields one marker named A at that position.
        Assert.Equal("A", Assert.Single(provider.GetMeasurement(16150).Markers).Name);
    }

    [Fact]
    public async Task TextExportWithoutXlsInItsNameIsKeptAndGivesAZmdfBesideIt()
    {
        string fileName = WriteExportAs("export.txt", Header,
            "0.000\t2024-05-03 10:00:01\t250\t240\t260\t3.5\t1\t\t20\t55\t36\t\t11.5\t48.1\t11.5\t48.2");

        ImportZdrResult result = await _sandbox.Get<IImportZdrService>().ImportZdrAsync(fileName, DecimalSeparatorUnit.Auto);

        Assert.True(result.Success, result.ErrorMessage);
        Assert.Equal(_sandbox.File("export_L1.zmdf"), Assert.Single(result.Lines).Filename);
        // The source still begins with its Device line, so the import kept it.
        Assert.StartsWith("Device\t", File.ReadAllText(fileName));
    }

    [Fact]
    public async Task HeaderWithoutRlColumnFailsWithItsMessage()
    {
        // Renaming the RL column to Value leaves the header without an RL column.
        string fileName = WriteExport(Header.Replace("\tRL\t", "\tValue\t"),
            "0.000\t2024-05-03 10:00:01\t250\t240\t260\t3.5\t1\t\t20\t55\t36\t\t11.5\t48.1\t11.5\t48.2");

        // The separator is set explicitly here, so the missing RL column is what fails the import.
        ImportZdrResult result = await _sandbox.Get<IImportZdrService>().ImportZdrAsync(fileName, DecimalSeparatorUnit.Dot);

        Assert.False(result.Success);
        // The error message names the missing column, and no line is produced.
        Assert.Contains("RL", result.ErrorMessage);
        Assert.Empty(result.Lines);
    }
}
