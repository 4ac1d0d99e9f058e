/*
 * Checks the list of open databases that the open-database service builds from .zsdf and .zmdf
 * files and saves as databases.json in the roaming application-data folder, which the sandbox
 * points into its own folder. Each OpenAsync call returns the full list. ZSDF files yield one
 * entry per file with all their jobs, while ZMDF files yield one job named and keyed from their
 * header.
 */
using System.Text.Json;
using MappingTools.Core.Helper;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;

namespace MappingTools.Tests;

public class OpenDatabaseServiceTests : IDisposable
{
    private readonly Sandbox _sandbox = new();

    public void Dispose() => _sandbox.Dispose();

    /// <summary>
    /// This is evaluated on each access, so it resolves into the config folder that the current
    /// Sandbox set.
    /// </summary>
    private string DatabasesJson => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MappingTools", "databases.json");

    [Fact]
    public async Task OpeningZsdfListsItsJobsOnceAndPersistsTheList()
    {
        var sample = SampleData.CreateZsdf(_sandbox.File("road.zsdf"), "ZRM", 2, "Job A", "Job B");
        var service = _sandbox.Get<IOpenDatabaseService>();

        List<OpenDatabase> list = await service.OpenAsync(sample.FileName);

        OpenDatabase database = Assert.Single(list);
        Assert.Equal("SNZRM", database.InfoId);
        Assert.Equal("ZRM", database.DeviceType);
        // Names and ids are sorted before comparing because the order of OpenJobs is not asserted.
        Assert.Equal(new[] { "Job A", "Job B" }, database.OpenJobs.Select(j => j.Name).OrderBy(n => n));
        Assert.Equal(sample.Jobs.Select(j => j.JobId).OrderBy(g => g), database.OpenJobs.Select(j => j.JobId).OrderBy(g => g));
        // Opening a database that was not listed copies it to temp at once.
        Assert.True(File.Exists(database.FullTempFilename));
        // Copying a database that already has a temp copy leaves the temp file in place.
        await service.CopyDatabaseToTempAsync(database.TempId);
        Assert.True(File.Exists(database.FullTempFilename));

        var saved = JsonSerializer.Deserialize<List<OpenDatabase>>(File.ReadAllText(DatabasesJson))!;
        Assert.Equal(sample.FileName, Assert.Single(saved).FullFilename);

        // Opening an already listed file adds neither a second entry nor duplicate jobs.
        list = await service.OpenAsync(sample.FileName);
        Assert.Equal(2, Assert.Single(list).OpenJobs.Count);

        // The path was never created, and the list still holds only the one database.
        list = await service.OpenAsync(_sandbox.File("notes.txt"));
        Assert.Single(list);
    }

    [Fact]
    public async Task OpeningZmdfListsOneJobNamedFromItsInfoAndL2IsOneMinuteLater()
    {
        SampleData.CreateZmdf(_sandbox.File("run.zmdf"), 30, 40);
        SampleData.CreateZmdf(_sandbox.File("run_L2.zmdf"), 50);
        var service = _sandbox.Get<IOpenDatabaseService>();

        await service.OpenAsync(_sandbox.File("run.zmdf"));
        List<OpenDatabase> list = await service.OpenAsync(_sandbox.File("run_L2.zmdf"));

        Assert.Equal(2, list.Count);
        OpenJob first = Assert.Single(list[0].OpenJobs);
        Assert.Equal("Run A", first.Name);
        Assert.Equal("ZDR", list[0].DeviceType);
        // The job id is derived from the header date, and the _L2 file, whose header matches, gets
        // the date one minute later and the name suffix "_L2".
        Assert.Equal(SampleData.JobDate.ToGuid(), first.JobId);
        OpenJob second = Assert.Single(list[1].OpenJobs);
        Assert.Equal("Run A_L2", second.Name);
        Assert.Equal(SampleData.JobDate.AddMinutes(1).ToGuid(), second.JobId);
    }
}
