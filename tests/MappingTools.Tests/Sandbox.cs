using System.Reflection;
using System.Reflection.Emit;
using MappingTools.Core.Interfaces;
using MappingTools.Persistence.SqlCe;
using MappingTools.Properties;
using MappingTools.Services;
using MappingTools.ViewModels;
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

    /// <summary>
    /// The user's local folder, where Settings.Default saves user.config. ConfigurationManager
    /// works its path out once per process, so it is one folder for all tests of this run.
    /// </summary>
    public static string SettingsHome { get; } = Path.Combine(Base, $"settings-{Environment.ProcessId}");

    public string Root { get; }
    public ServiceProvider Provider { get; }

    static Sandbox()
    {
        Directory.CreateDirectory(SettingsHome);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", SettingsHome);
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(SettingsHome, true);

        // Settings.Designer.cs types one setting as WPF's WindowState, and WPF is not on Linux: the
        // settings class is given that enum under WPF's assembly name.
        var wpf = new Lazy<Assembly>(() =>
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            var windowState = assembly.DefineDynamicModule("PresentationFramework")
                .DefineEnum("System.Windows.WindowState", TypeAttributes.Public, typeof(int));
            windowState.DefineLiteral("Normal", 0);
            windowState.DefineLiteral("Minimized", 1);
            windowState.DefineLiteral("Maximized", 2);
            windowState.CreateType();
            return assembly;
        });
        AppDomain.CurrentDomain.AssemblyResolve += (_, args) =>
            new AssemblyName(args.Name).Name == "PresentationFramework" ? wpf.Value : null;
    }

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
        // Each test starts from the settings' defaults: Settings.Default lives once per process.
        foreach (var userConfig in Directory.GetFiles(SettingsHome, "user.config", SearchOption.AllDirectories))
        {
            System.IO.File.Delete(userConfig);
        }
        Settings.Default.Reload();

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddSingleton<IDatabaseProvider, DatabaseProvider>();
        services.AddSingleton<IDataBaseProviderZdr, DataBaseProviderZdr>();
        services.AddSingleton<IDatabaseInfoService, DatabaseInfoService>();
        services.AddSingleton<IJobService, JobService>();
        services.AddSingleton<IMeasurementService, MeasurementService>();
        services.AddSingleton<IOpenDatabaseService, OpenDatabaseService>();
        services.AddSingleton<IGeometryInfoService, GeometryInfoService>();
        services.AddSingleton<IColumnHelperService, ColumnHelperService>();
        services.AddSingleton<IImportZdrService, ImportZdrService>();
        services.AddSingleton<IProfileService, ProfileService>();
        services.AddSingleton<IReportExportService, ReportExportService>();
        services.AddSingleton<IGoogleEarthService, GoogleEarthService>();
        services.AddSingleton<IExcelExportService, ExcelExportService>();
        services.AddSingleton<DataBaseViewModel>();
        services.AddTransient<CopyViewModel>();
        services.AddSingleton<DetailsViewModel>();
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
