/*
 * Checks that the ZDR details panel converts stored readings into whichever temperature and speed
 * units are set when a position is selected. A sample .zmdf is rewritten with a changed second
 * reading, and the panel is initialised and told of the ZDR job by message. Positions are then
 * selected under two different unit settings, and the converted values are compared.
 */
using System.Xml.Serialization;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Domain;
using MappingTools.Properties;
using MappingTools.ViewModels;

namespace MappingTools.Tests;

public class DetailsViewModelTests : IDisposable
{
    private readonly Sandbox _sandbox = new();

    public void Dispose() => _sandbox.Dispose();

    /// <summary>
    /// Selects the ZDR position as the data view does and waits for the details to load it.
    /// </summary>
    private static async Task<MeasurementDetailZdr> SelectAsync(DetailsViewModel details, int position)
    {
        // Remembering the current detail lets the loop below tell a fresh load from the one
        // already shown.
        var previous = details.SelectedMeasurementDetailZdr;
        WeakReferenceMessenger.Default.Send(new MeasurementZdrSelectedMessage(new MeasurementZdr { Position = position }));
        // Polls every 50 ms for at most 100 rounds, about five seconds, until a different detail
        // object appears. On timeout the old one is returned, and the assertions fail on its
        // values.
        for (var i = 0; i < 100 && (details.SelectedMeasurementDetailZdr == null || details.SelectedMeasurementDetailZdr == previous); i++) await Task.Delay(50);
        return details.SelectedMeasurementDetailZdr!;
    }

    [Fact]
    public async Task ZdrDetailsShowTemperatureAndSpeedInTheChosenUnits()
    {
        // Stored in °C and m/s: position 0 holds 0 °C and 50 m/s, position 10 holds 20 °C and 10 m/s.
        var zmdf = SampleData.CreateZmdf(_sandbox.File("run.zmdf"), 30, 40);
        zmdf.MeasurementRun.Measurements[1].Temperature = 20;
        zmdf.MeasurementRun.Measurements[1].Speed = 10;
        // Re-serialising the changed object overwrites the file CreateZmdf wrote, so the second
        // reading differs from the first.
        using (var stream = File.Create(_sandbox.File("run.zmdf"))) new XmlSerializer(typeof(ZMFD)).Serialize(stream, zmdf);
        // At startup the list of open databases creates the program's folder that holds profiles.json.
        await _sandbox.Get<IOpenDatabaseService>().GetAsync();
        var details = _sandbox.Get<DetailsViewModel>();
        await details.InitializeAsync(this);
        WeakReferenceMessenger.Default.Send(new JobSelectedMessage(new SelectedJob { DeviceType = "ZDR", TempPath = _sandbox.File(""), Filename = "run.zmdf" }));
        // The job loads asynchronously in response to the message, so this delay gives it time
        // before the first selection.
        await Task.Delay(200);

        Settings.Default.TemperatureUnit = (int)TemperatureUnit.Fahrenheit;
        Settings.Default.SpeedUnit = (int)SpeedUnit.MilesPerHour;
        // The units are set before each selection because the conversion happens when the detail
        // is loaded.
        var fahrenheitMph = await SelectAsync(details, 10);
        Settings.Default.TemperatureUnit = (int)TemperatureUnit.Celsius;
        Settings.Default.SpeedUnit = (int)SpeedUnit.KilometerPerHour;
        var celsiusKmh = await SelectAsync(details, 0);
        // Unregistering stops the panel from reacting to messages sent by later tests.
        WeakReferenceMessenger.Default.UnregisterAll(details);

        // 20 °C × 9/5 + 32 = 68 °F, and 10 m/s ÷ 0.44704 ≈ 22.37 mph when rounded to two places.
        // 50 m/s × 3.6 = 180 km/h.
        Assert.Equal((68d, 22.37), (fahrenheitMph.Temperature, fahrenheitMph.Speed));
        Assert.Equal((0d, 180d), (celsiusKmh.Temperature, celsiusKmh.Speed));
    }
}
