/*
 * Walks the .zsdf database provider from closed to open to closed, reading each level of one
 * sample file: jobs, their measurement sets and set info, the measurements in a set, and the
 * geometry values of one measurement. Reading jobs before OpenDatabase must throw, and
 * CloseDatabase leaves no database open.
 */
using MappingTools.Core.Interfaces;

namespace MappingTools.Tests;

public class DatabaseProviderTests : IDisposable
{
    private readonly Sandbox _sandbox = new();

    public void Dispose() => _sandbox.Dispose();

    [Fact]
    public async Task ReadsJobsSetsMeasurementsAndGeometriesOfTheOpenFile()
    {
        var sample = SampleData.CreateZsdf(_sandbox.File("road.zsdf"), "ZRM", 3, "Job A");
        var provider = _sandbox.Get<IDatabaseProvider>();

        await Assert.ThrowsAsync<InvalidOperationException>(provider.GetJobsAsync);
        Assert.True(provider.OpenDatabase(sample.FileName));
        Assert.True(provider.IsOpen(sample.FileName));

        var job = Assert.Single(await provider.GetJobsAsync());
        Assert.Equal(sample.Jobs[0].JobId, job.JobId);
        Assert.Equal(SampleData.JobDate, job.PlannedDateTime);
        var set = Assert.Single(await provider.GetMeasurementSetsAsync(job.JobId));
        Assert.Equal(sample.Sets[0].MeasurementSetID, set.MeasurementSetID);
        Assert.Equal("Town", (await provider.GetMeasurementSetInfoAsync(set.MeasurementSetID)).Location);

        var measurements = await provider.GetMeasurementsAsync(set.MeasurementSetID);
        // The sample was made with three measurements, numbered from 1 in list order.
        Assert.Equal(new[] { 1, 2, 3 }, measurements.Select(m => m.MeasurementNumber));
        Assert.True(measurements[0].GPSIsValid);
        Assert.Equal(3, await provider.CountMeasurementsAsync(set.MeasurementSetID));
        // Measurement number 2 is the second in the list, at index 1, so both lookups must give
        // the same ID.
        Assert.Equal(measurements[1].MeasurementID, (await provider.GetMeasurementAsync(set.MeasurementSetID, 2)).MeasurementID);

        var geometries = await provider.GetGeometriesAsync(measurements[2].MeasurementID);
        // The third measurement holds 103 and 203, one value per geometry, in that order.
        Assert.Equal(new[] { 103d, 203d }, geometries.Select(g => g.Value));
        Assert.Equal("Qd", (await provider.GetGeometryInfoAsync(1)).Friendlyname);

        provider.CloseDatabase();
        Assert.False(provider.IsOpen());
    }
}
