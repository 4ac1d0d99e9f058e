/*
 * Runs the Excel export service against sample databases opened as the app opens them, and reads
 * the written files back with ClosedXML or as plain text. The constructor registers the replies to
 * the export's scope requests, and each test sets the job, checked jobs or selected measurements
 * those replies return before calling an export. The tests cover the .xlsx layout with field
 * order, colours and pictures, and the tab-separated output under the decimal separator and unit
 * settings. They also cover saving and reloading field settings, a ZDR export read back by the
 * import, and the failures of empty scopes.
 */
using ClosedXML.Excel;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Domain;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace MappingTools.Tests;

/// <summary>
/// The tests answer the export's requests for the selected job, measurements and checked jobs as
/// the data view does.
/// </summary>
public class ExcelExportServiceTests : IDisposable
{
    private readonly Sandbox _sandbox = new();
    /// <summary>
    /// A separate object owns the registrations, so Dispose removes exactly these. The field keeps
    /// the object alive, since WeakReferenceMessenger holds recipients weakly.
    /// </summary>
    private readonly object _dataView = new();
    /// <summary>
    /// Stays null until a test opens a job, and the selected-job reply passes that null on.
    /// </summary>
    private SelectedJob? _job;
    private List<object>? _selectedMeasurements;
    private List<SelectedJob> _checkedJobs = new();

    public ExcelExportServiceTests()
    {
        WeakReferenceMessenger.Default.Register<ExportExcelGetSelectedJobMessage>(_dataView, (_, m) => m.Reply(_job!));
        WeakReferenceMessenger.Default.Register<ExportExcelGetSelectedJobsMessage>(_dataView, (_, m) => m.Reply(_checkedJobs));
        WeakReferenceMessenger.Default.Register<ExportExcelGetSelectedMeasurementsMessage>(_dataView, (_, m) =>
        {
            // Without a job the request gets no reply at all. With a job, a missing selection is
            // sent as an empty list.
            if (_job != null) m.Reply(new Tuple<SelectedJob, List<object>>(_job, _selectedMeasurements ?? new List<object>()));
        });
    }

    public void Dispose()
    {
        WeakReferenceMessenger.Default.UnregisterAll(_dataView);
        _sandbox.Dispose();
    }

    private IExcelExportService Service => _sandbox.Get<IExcelExportService>();

    /// <summary>
    /// Only the scope is set; the other ExcelExportMode members keep their defaults.
    /// </summary>
    private static ExcelExportMode Mode(ExcelExportUnit unit) => new() { Unit = unit };

    /// <summary>
    /// Opens the file as the database view does and gives its jobs as the data view holds them.
    /// </summary>
    private async Task<List<SelectedJob>> OpenAsync(string fileName)
    {
        var service = _sandbox.Get<IOpenDatabaseService>();
        // OpenAsync returns every open database, so the one for this file is picked by its full
        // name.
        OpenDatabase database = (await service.OpenAsync(fileName)).Single(d => d.FullFilename == fileName);
        // The jobs' TempPath is where tests put pictures for the export, so the copy is made
        // before the jobs are built.
        await service.CopyDatabaseToTempAsync(database.TempId);
        // Each open job becomes a SelectedJob that carries its database's file, temp location and
        // device type, as the data view's replies do.
        return database.OpenJobs.Select(j => new SelectedJob
        {
            JobId = j.JobId, InfoId = database.InfoId, Name = j.Name, Path = database.Path, Filename = database.Filename,
            DeviceType = database.DeviceType, TempPath = database.TempPath, TempId = database.TempId
        }).ToList();
    }

    private static ExcelExportSettings Fields(params string[] keys)
    {
        var settings = new ExcelExportSettings();
        // Keys are appended in argument order, so the header follows that order unless a field is
        // moved.
        foreach (var key in keys) settings.AddFieldToSelected(key);
        return settings;
    }

    [Fact]
    public async Task ZrmJobAsXlsxHasHeaderOfSelectedFieldsInOrderAndOneRowPerMeasurement()
    {
        var sample = SampleData.CreateZsdf(_sandbox.File("road.zsdf"), "ZRM", 2, "Job A");
        // Each added set takes a minute offset and geometry values. The rows below show 57.5, the
        // mean of 55 and 60, and a single 300 with GeometryValue2 left blank.
        SampleData.AddMeasurementSet(sample, sample.Jobs[0], 10, 55, 60);
        SampleData.AddMeasurementSet(sample, sample.Jobs[0], 20, 300);
        _job = (await OpenAsync(sample.FileName)).Single();
        var pictures = Directory.CreateDirectory(Path.Combine(_job.TempPath, "ROAD_PICS")).FullName;
        // A picture named for the minute-20 set is placed in the temp copy's ROAD_PICS folder.
        using (var image = new Image<Rgba32>(40, 20)) image.SaveAsPng(Path.Combine(pictures, "set20.jpg"));
        var target = _sandbox.File("export.xlsx");

        var settings = Fields("AirTemperature", "DateTime", "GeometryValue1", "GeometryValue2");
        // Moving GeometryValue2 up one place puts it before GeometryValue1, as the header check
        // shows.
        settings.MoveUp("GeometryValue2");

        var (success, message) = await Service.ExportZrmAsync(Mode(ExcelExportUnit.JobAll), settings, true, true, true, target);

        Assert.True(success, message);
        using var workbook = new XLWorkbook(target);
        var sheet = workbook.Worksheet(1);
        Assert.Equal("Job A", sheet.Name);
        Assert.Equal(new[] { "AirTemperature", "DateTime", "GeometryValue2", "GeometryValue1" }, Enumerable.Range(1, 4).Select(c => sheet.Cell(1, c).GetString()));
        // The sheet has a header and three rows: the sample's own set plus the two added sets.
        Assert.Equal(4, sheet.LastRowUsed()!.RowNumber());
        // The sample set's 101.5 and 201.5 are means over its two measurements, for example 101
        // and 102.
        Assert.Equal(new object[] { 21d, SampleData.JobDate.AddMinutes(1), 201.5, 101.5 }, Row(sheet, 2));
        Assert.Equal(new object[] { 10.5, SampleData.JobDate.AddMinutes(10), "", 57.5 }, Row(sheet, 3));
        Assert.Equal(new object[] { 20.5, SampleData.JobDate.AddMinutes(20), "", 300d }, Row(sheet, 4));
        // Geometry values are coloured by their profile; the set's picture goes after the fields.
        var expectedColor = _sandbox.Get<IProfileService>().GetColorForValueZrm(0, 300);
        // Column 4 holds GeometryValue1 after the move, so row 4's cell carries the 300. ToArgb
        // formatted as eight hex digits matches the profile colour once its '#' is removed.
        Assert.Equal(expectedColor.TrimStart('#'), sheet.Cell(4, 4).Style.Fill.BackgroundColor.Color.ToArgb().ToString("X8"));
        var picture = Assert.Single(sheet.Pictures);
        // Row 4 is the minute-20 set, and column 5 is the first column after the four fields.
        Assert.Equal((4, 5), (picture.TopLeftCell.Address.RowNumber, picture.TopLeftCell.Address.ColumnNumber));
    }

    /// <summary>
    /// Cell values are turned into a number, a date or text so that rows compare as plain objects.
    /// An empty cell gives the empty string.
    /// </summary>
    private static object[] Row(IXLWorksheet sheet, int row) => Enumerable.Range(1, 4).Select(c => sheet.Cell(row, c).Value switch
    {
        var v when v.IsNumber => (object)v.GetNumber(),
        var v when v.IsDateTime => v.GetDateTime(),
        var v => v.ToString()
    }).ToArray();

    [Fact]
    public async Task CsvUsesTheDecimalSeparatorSettingAndHoldsTheChosenScope()
    {
        // The first file has Job A and Job B, and the second has Job C, each starting with one
        // measurement. Job A also gets a set at minute 10 whose location is Depot.
        var first = SampleData.CreateZsdf(_sandbox.File("first.zsdf"), "ZRM", 1, "Job A", "Job B");
        SampleData.AddMeasurementSet(first, first.Jobs[0], 10, 55);
        var second = SampleData.CreateZsdf(_sandbox.File("second.zsdf"), "ZRM", 1, "Job C");
        var jobs = await OpenAsync(first.FileName);
        // The checked jobs span both files, and JobsAll must cover them in one export.
        _checkedJobs = jobs.Concat(await OpenAsync(second.FileName)).ToList();
        _job = jobs.Single(j => j.Name == "Job A");
        var settings = Fields("AirTemperature", "Location");
        // Despite the .xls name, the output is read back as tab-separated text lines.
        var target = _sandbox.File("export.xls");

        // The comma setting turns 10.5 into 10,5 in the first data column.
        _sandbox.Get<ISettingsService>().SetAndSave("DecimalSeparatorUnit", (int)DecimalSeparatorUnit.Comma);
        var (success, message) = await Service.ExportZrmAsync(Mode(ExcelExportUnit.JobsAll), settings, false, false, false, target);

        Assert.True(success, message);
        var lines = File.ReadAllLines(target);
        Assert.Equal("AirTemperature\tLocation", lines[0]);
        // There are four rows: Job A's two sets, Job B and Job C. Ordinal sorting makes the check
        // independent of job order, and it puts 10,5 before 21.
        Assert.Equal(new[] { "10,5\tDepot", "21\tTown", "21\tTown", "21\tTown" }, lines.Skip(1).OrderBy(l => l, StringComparer.Ordinal));

        // The data view's job is open again after the other jobs were read; its row shows 10.5 °C
        // in °F, and the export converts the stored value once.
        _sandbox.Get<ISettingsService>().SetAndSave("DecimalSeparatorUnit", (int)DecimalSeparatorUnit.Dot);
        _sandbox.Get<ISettingsService>().SetAndSave("TemperatureUnit", (int)TemperatureUnit.Fahrenheit);
        var measurements = await _sandbox.Get<IMeasurementService>().GetMeasurementsZrmAsync(_job.JobId);
        var depot = measurements.Single(m => m.Location == "Depot");
        // 10.5 °C is 50.9 °F, so the selected row is given the value the view shows under the
        // Fahrenheit setting.
        depot.AirTemperature = 50.9;
        _selectedMeasurements = new List<object> { depot };
        (success, message) = await Service.ExportZrmAsync(Mode(ExcelExportUnit.JobSelected), settings, false, false, false, target);

        Assert.True(success, message);
        // Converting 50.9 a second time would give 123.62, so this line also shows the dot
        // separator set above.
        Assert.Equal(new[] { "AirTemperature\tLocation", "50.9\tDepot" }, File.ReadAllLines(target));
    }

    [Fact]
    public async Task SavedSettingsAreReadBackAndDefaultsListEveryColumn()
    {
        var zrm = await Service.GetSettingsZrmAsync();
        // The default field keys are ColumnsZrm's property names without their first four
        // characters, in the order GetProperties gives them.
        Assert.Equal(typeof(ColumnsZrm).GetProperties().Select(p => p.Name[4..]).ToList(), zrm.SelectedFields.Select(f => f.Key).ToList());
        Assert.Contains("SignCode", (await Service.GetSettingsZrsDefaultAsync()).SelectedFields.Select(f => f.Key));

        // Serial leaves the selected list and GeometryValue2 changes place, so the saved settings
        // differ from the defaults in both lists.
        zrm.MoveToAvailable("Serial");
        zrm.MoveUp("GeometryValue2");
        Assert.True(await Service.SaveSettingsZrmAsync(zrm));

        var read = await Service.GetSettingsZrmAsync();
        // Fields are compared by their Order values, not by their position in the list.
        Assert.Equal(zrm.SelectedFields.OrderBy(f => f.Order).Select(f => f.Key), read.SelectedFields.OrderBy(f => f.Order).Select(f => f.Key));
        Assert.Equal("GeometryValue2", read.SelectedFields.Single(f => f.Order == 1).Name);
        // Serial is the only available field, which also shows that the defaults leave none there.
        Assert.Equal("Serial", Assert.Single(read.AvailableFields).Key);
    }

    [Fact]
    public async Task ZdrExportIsReadBackByTheImport()
    {
        // The run has three readings with RL 30.5, 40 and 55.
        var run = SampleData.CreateZmdf(_sandbox.File("run.zmdf"), 30.5, 40, 55).MeasurementRun;
        _job = (await OpenAsync(_sandbox.File("run.zmdf"))).Single();
        var target = _sandbox.File("run.xls");
        _sandbox.Get<ISettingsService>().SetAndSave("DecimalSeparatorUnit", (int)DecimalSeparatorUnit.Comma);

        var (success, message) = await Service.ExportZdrAsync(target);

        Assert.True(success, message);
        Assert.False(_sandbox.Get<IDataBaseProviderZdr>().IsOpen());
        // The speed of 50 m/s is written in km/h.
        Assert.Equal(new[] { "0,010", "180" }, File.ReadAllLines(target)[20].Split('\t').Where((_, i) => i is 0 or 11));
        // Auto must detect the comma separator the export used.
        var imported = await _sandbox.Get<IImportZdrService>().ImportZdrAsync(target, DecimalSeparatorUnit.Auto);
        Assert.True(imported.Success, imported.ErrorMessage);
        var provider = _sandbox.Get<IDataBaseProviderZdr>();
        Assert.True(await provider.OpenAsync(Assert.Single(imported.Lines).Filename));
        // Header fields are packed into tuples so that one Equal compares them all.
        object Header(ZMDFHeader h) => (h.SerialNumber, h.DeviceName, h.DateValue, h.Name, h.Region, h.Street, h.Direction, h.Interval);
        Assert.Equal(Header(run.Header), Header(provider.GetHeader()));
        // Latitude is compared to nine decimals because it passes through text. The other values
        // must survive the round trip exactly.
        object Values(ZMDFMeasurement m) => (m.Position, m.DateValue, m.RLValues.RL, m.RLValues.RLMin, m.RLValues.RLMax, m.Speed, Math.Round(m.EndPosition.Lat, 9));
        Assert.Equal(run.Measurements.Select(Values), provider.GetMeasurements().Select(Values));
    }

    [Fact]
    public async Task AScopeWithNothingSelectedFailsWithItsMessage()
    {
        // Every case targets the same file, so the file's absence shows that no failed export
        // wrote it.
        var target = _sandbox.File("export.xlsx");
        var fields = Fields("GeometryValue1");

        // No job has been opened yet, so the selected-job reply is null.
        var noJob = await Service.ExportZrmAsync(Mode(ExcelExportUnit.JobAll), fields, true, false, false, target);
        var noZdr = await Service.ExportZdrAsync(target);
        _job = (await OpenAsync(SampleData.CreateZsdf(_sandbox.File("road.zsdf"), "ZRM", 1, "Job A").FileName)).Single();
        // JobSelected gets an empty list, as no measurements were selected.
        var noMeasurements = await Service.ExportZrmAsync(Mode(ExcelExportUnit.JobSelected), fields, true, false, false, target);
        _checkedJobs = new List<SelectedJob> { _job };
        // The only checked job is a ZRM job, which leaves nothing for a ZRS export.
        var noZrsJobs = await Service.ExportZrsAsync(Mode(ExcelExportUnit.JobsAll), fields, true, false, false, target);
        // Empty settings select no fields.
        var noFields = await Service.ExportZrmAsync(Mode(ExcelExportUnit.JobAll), new ExcelExportSettings(), true, false, false, target);

        var results = new[] { noJob, noZdr, noMeasurements, noZrsJobs, noFields };
        Assert.All(results, r => Assert.False(r.Item1));
        // Five distinct, non-blank messages show that each case reports its own reason.
        Assert.Equal(5, results.Select(r => r.Item2).Where(m => !string.IsNullOrWhiteSpace(m)).Distinct().Count());
        Assert.False(File.Exists(target));
    }
}
