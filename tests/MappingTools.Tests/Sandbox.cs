using MappingTools.Core.Interfaces;
using MappingTools.Persistence.SqlCe;
using MappingTools.Services;
using Microsoft.Extensions.DependencyInjection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MappingTools.Tests;

/// <summary>
/// Gives each test its own folder and points the user's temp and roaming settings folders into
/// it, then joins the services as App.xaml.cs registers them.
/// </summary>
public class Sandbox : IDisposable
{
    private static readonly string Base = Path.Combine(Path.GetTempPath(), "mappingtools-tests");

    public string Root { get; }
    public ServiceProvider Provider { get; }

    public Sandbox()
    {
        Root = Path.Combine(Base, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(Root, "tmp"));
        Directory.CreateDirectory(Path.Combine(Root, "data"));
        // GetFolderPath gives an empty path for a roaming folder that does not exist.
        Directory.CreateDirectory(Path.Combine(Root, "config"));
        Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(Root, "tmp"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        Environment.SetEnvironmentVariable("HOME", Path.Combine(Root, "home"));

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<ISettingsService, InMemorySettingsService>();
        services.AddSingleton<IDatabaseProvider, DatabaseProvider>();
        services.AddSingleton<IDataBaseProviderZdr, DataBaseProviderZdr>();
        services.AddSingleton<IDatabaseInfoService, DatabaseInfoService>();
        services.AddSingleton<IJobService, JobService>();
        services.AddSingleton<IMeasurementService, MeasurementService>();
        services.AddSingleton<IOpenDatabaseService, OpenDatabaseService>();
        services.AddSingleton<IGeometryInfoService, GeometryInfoService>();
        services.AddSingleton<IImportZdrService, ImportZdrService>();
        services.AddSingleton<IProfileService, ProfileService>();
        services.AddSingleton<IReportExportService, ReportExportService>();
        services.AddSingleton<IGoogleEarthService, GoogleEarthService>();
        services.AddSingleton<IExcelExportService, ExcelExportService>();
        Provider = services.BuildServiceProvider();
    }

    public T Get<T>() where T : notnull => Provider.GetRequiredService<T>();

    /// <summary>
    /// A path in the test's own data folder.
    /// </summary>
    public string File(string name) => Path.Combine(Root, "data", name);

    public void Dispose()
    {
        Provider.Dispose();
        try
        {
            Directory.Delete(Root, true);
        }
        catch (IOException)
        {
        }
    }
}
