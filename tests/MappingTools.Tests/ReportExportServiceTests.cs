/*
 * Exports PDF reports through the report export service and reads them back with PdfPig to check
 * their text, page size and image count. The service gets the selected job through
 * WeakReferenceMessenger: SelectZdrJobAsync registers this test as the responder, and Dispose
 * removes that registration. The constructor sets the decimal separator to a dot and distances to
 * metres, so the asserted number texts have a known form.
 */
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using UglyToad.PdfPig;

namespace MappingTools.Tests;

public class ReportExportServiceTests : IDisposable
{
    private readonly Sandbox _sandbox = new();
    private readonly IReportExportService _service;

    public ReportExportServiceTests()
    {
        _service = _sandbox.Get<IReportExportService>();
        _sandbox.Get<ISettingsService>().Set("DecimalSeparatorUnit", (int)DecimalSeparatorUnit.Dot);
        _sandbox.Get<ISettingsService>().Set("DistanceUnit", (int)DistanceUnit.Meter);
    }

    public void Dispose()
    {
        // The default messenger is shared by the whole process, so this test's reply handler must
        // be removed before the next test registers its own.
        WeakReferenceMessenger.Default.Unregister<ExportReportGetSelectedJobMessage>(this);
        _sandbox.Dispose();
    }

    /// <summary>
    /// Opens a ZDR file with RL 30, 55 and 90 and answers the selected-job request as
    /// DataViewModel does.
    /// </summary>
    private async Task SelectZdrJobAsync()
    {
        SampleData.CreateZmdf(_sandbox.File("run.zmdf"), 30, 55, 90);
        var openDatabaseService = _sandbox.Get<IOpenDatabaseService>();
        var database = (await openDatabaseService.OpenAsync(_sandbox.File("run.zmdf"))).Single();
        // The job handed to the service carries the temp copy's id and path, so the copy has to
        // exist.
        await openDatabaseService.CopyDatabaseToTempAsync(database.TempId);
        var job = new SelectedJob
        {
            JobId = database.OpenJobs[0].JobId, Name = database.OpenJobs[0].Name, DeviceType = database.DeviceType,
            Path = database.Path, Filename = database.Filename, TempPath = database.TempPath, TempId = database.TempId
        };
        // Each selected-job request is answered with the same job.
        WeakReferenceMessenger.Default.Register<ExportReportGetSelectedJobMessage>(this, (_, m) => m.Reply(job));
    }

    private string Picture(string name)
    {
        // The pixels do not matter; the tests only count the image in the PDF.
        using var image = new Image<Rgba32>(40, 20, new Rgba32(200, 0, 0));
        image.SaveAsPng(_sandbox.File(name));
        return _sandbox.File(name);
    }

    /// <summary>
    /// Width and Height come from the first page, Text joins every page, and Images is summed over
    /// all pages.
    /// </summary>
    private record Report(double Width, double Height, string Text, int Images);

    private async Task<Report> ExportAsync(ReportExportSettings settings, bool filter = false, bool portrait = true, bool logo = false, string map = "")
    {
        var target = _sandbox.File(Guid.NewGuid() + ".pdf");
        // 40 and 70 are the filter range. Item2 is the failure reason and serves as the assertion
        // message.
        var result = await _service.ExportAsync(settings, logo, logo ? Picture("logo.png") : "", filter, 40, 70, portrait, true, map, target);
        Assert.True(result.Item1, result.Item2);
        using var pdf = PdfDocument.Open(target);
        var pages = pdf.GetPages().ToList();
        return new Report(pages[0].Width, pages[0].Height, string.Concat(pages.Select(p => p.Text)), pages.Sum(p => p.GetImages().Count()));
    }

    [Fact]
    public async Task ReportOfZdrJobHoldsChosenHeaderFieldsLogoAndTableValues()
    {
        await SelectZdrJobAsync();
        var settings = await _service.GetSettingsDefaultAsync();
        // Street is the only chosen header field, so "B12" is printed and the region "North" is
        // not.
        settings.ColumnsMeta = new ColumnsZdrReportMeta { Street = true };

        Report page = await ExportAsync(settings, logo: true);

        Assert.Contains("B12", page.Text);
        Assert.DoesNotContain("North", page.Text);
        Assert.Contains("55.0", page.Text);
        Assert.Contains("90.0", page.Text);
        // The stored 50 m/s in the default unit km/h.
        Assert.Contains("Speed (km/h)", page.Text);
        // 50 m/s * 3.6 = 180 km/h.
        Assert.Contains("180.0", page.Text);
        // The single image is the logo; no map was given.
        Assert.Equal(1, page.Images);
    }

    [Fact]
    public async Task FilteringLeavesOutValuesOutsideTheRange()
    {
        await SelectZdrJobAsync();

        // With the range 40 to 70 only RL 55 remains, while 30 and 90 are dropped.
        Report page = await ExportAsync(await _service.GetSettingsDefaultAsync(), filter: true);

        Assert.Contains("55.0", page.Text);
        Assert.DoesNotContain("30.0", page.Text);
        Assert.DoesNotContain("90.0", page.Text);
    }

    [Fact]
    public async Task LandscapeIsWiderAndAMissingMapStillGivesAReport()
    {
        await SelectZdrJobAsync();
        var settings = await _service.GetSettingsDefaultAsync();

        // The map path does not exist, and the report is still written, with no image. The
        // landscape export has a real map and so holds one image.
        Report portrait = await ExportAsync(settings, map: _sandbox.File("missing.png"));
        Report landscape = await ExportAsync(settings, portrait: false, map: Picture("map.png"));

        Assert.True(portrait.Width < portrait.Height);
        Assert.Equal(0, portrait.Images);
        Assert.True(landscape.Width > portrait.Width);
        Assert.Equal(1, landscape.Images);
    }

    [Fact]
    public async Task WithoutSelectedJobTheExportFailsWithItsReason()
    {
        // No responder is registered, so the service has no job, returns false with a reason and
        // writes no file.
        var result = await _service.ExportAsync(new ReportExportSettings(), false, "", false, 0, 0, true, true, "", _sandbox.File("none.pdf"));

        Assert.False(result.Item1);
        Assert.Contains("No ZDR job", result.Item2);
        Assert.False(File.Exists(_sandbox.File("none.pdf")));
    }

    [Fact]
    public async Task SavedSettingsAreReadBackInsteadOfTheDefaults()
    {
        var settings = await _service.GetSettingsAsync();
        // The defaults hold 8 selected fields. Moving one field to the available list and clearing
        // Region must survive a save, while Street keeps its default.
        Assert.Equal(8, settings.SelectedFields.Count);
        settings.MoveToAvailable("Zdr_Date");
        settings.ColumnsMeta.Region = false;

        Assert.True(await _service.SaveSettingsAsync(settings));
        var saved = await _service.GetSettingsAsync();

        Assert.DoesNotContain(saved.SelectedFields, f => f.Key == "Zdr_Date");
        Assert.Contains(saved.AvailableFields, f => f.Key == "Zdr_Date" && f.Name == "Date");
        Assert.False(saved.ColumnsMeta.Region);
        Assert.True(saved.ColumnsMeta.Street);
    }
}
