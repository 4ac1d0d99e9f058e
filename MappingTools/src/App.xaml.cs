/*
 * Starts the WPF application. The constructor migrates saved user settings, builds a host whose
 * services are kept in the static ServiceProvider, and hooks the global exception handlers.
 * OnStartup applies the culture and theme, shows the main window, and opens a database path if one
 * is passed as the first argument. Both exception handlers write a crash report under the
 * machine-wide application data folder and show that folder to the user. Closing the main window
 * is held open while unsaved changes are confirmed, the database is closed and the temporary
 * folder is deleted; then the window is closed again.
 */
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Options;
using MappingTools.Persistence.SqlCe;
using MappingTools.Properties;
using MappingTools.Services;
using MappingTools.ViewModels;
using NLog.Extensions.Logging;
using Telerik.Windows.Controls;

namespace MappingTools;

public partial class App : Application
{
	/// <summary>
	/// Nullable because GetService returns null when no logger is registered, so every log call
	/// goes through ?. and does nothing in that case.
	/// </summary>
	private ILogger<App>? _logger;
	
	/// <summary>
	/// Assigned once in the constructor and read later by OnStartup, the closing handler and other
	/// callers; null! only silences nullability until that assignment.
	/// </summary>
	public static IServiceProvider ServiceProvider { get; private set; } = null!;

    public App()
    {
	    // Upgrade copies the values saved by a previous application version into the current
	    // settings. Clearing the flag and saving keeps the copy from running again on later
	    // starts.
	    if (MappingTools.Properties.Settings.Default.UpgradeRequired)
	    {
		    MappingTools.Properties.Settings.Default.Upgrade();
		    MappingTools.Properties.Settings.Default.UpgradeRequired = false;
		    MappingTools.Properties.Settings.Default.Save();
	    }
	    
        // Initialize DI container
        ServiceProvider = Host.CreateDefaultBuilder()
            .ConfigureAppConfiguration((context, builder) =>
            {
                // Configuration is read from the entry assembly's folder rather than the working
                // directory, so a launch from another folder still finds appsettings.json. The
                // file is not optional, so Build throws if it is missing.
                var appLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly()?.Location);
                builder.SetBasePath(appLocation!)
                    .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true);
            })
            .ConfigureServices((hostContext, services) =>
            {
                // Configure options
                services.Configure<LocalizationOptions>(
                    hostContext.Configuration.GetSection(nameof(LocalizationOptions)));
                
                // Register services as singleton
                services.AddSingleton<ISettingsService, SettingsService>();
                services.AddSingleton<IDatabaseProvider, DatabaseProvider>();
                services.AddSingleton<IDataBaseProviderZdr, DataBaseProviderZdr>();
                services.AddSingleton<IDatabaseInfoService, DatabaseInfoService>();
                services.AddSingleton<IJobService, JobService>();
                services.AddSingleton<IMeasurementService, MeasurementService>();
                services.AddSingleton<IOpenDatabaseService, OpenDatabaseService>();
                services.AddSingleton<ILanguageService, LanguageService>();
                services.AddSingleton<IGeometryInfoService, GeometryInfoService>();
                services.AddSingleton<IColumnHelperService, ColumnHelperService>();
                services.AddSingleton<IProfileService, ProfileService>();
                services.AddSingleton<IGoogleEarthService, GoogleEarthService>();
                services.AddSingleton<IExcelExportService, ExcelExportService>();
				services.AddSingleton<IReportExportService, ReportExportService>();
				services.AddSingleton<IImportZdrService, ImportZdrService>();

                // Register ViewModels as singleton
                services.AddSingleton<MainViewModel>();
                services.AddSingleton<DataBaseViewModel>();
                services.AddSingleton<DataViewModel>();
                services.AddSingleton<SettingsViewModel>();
                services.AddSingleton<MapViewModel>();
                services.AddSingleton<ChartViewModel>();
                services.AddSingleton<AboutViewModel>();
                services.AddSingleton<DetailsViewModel>();
                
                // Register ViewModels as transient
                services.AddTransient<PicturesViewModel>();
                services.AddTransient<ColorPickerViewModel>();
                services.AddTransient<CopyViewModel>();
                services.AddSingleton<ProfilesViewModel>();
                services.AddTransient<ExportGoogleEarthViewModel>();
                services.AddTransient<ExportExcelViewModel>();
                services.AddTransient<ExportReportViewModel>();
                services.AddTransient<HelpViewModel>();
                
                // Register Windows as singleton
                services.AddSingleton<AboutWindow>();
                services.AddSingleton<SettingsWindow>();
				// Transient windows and view models are created anew on every resolve. Singleton
				// ones are the same instance for the whole application lifetime.
				services.AddTransient<PicturesWindow>();
                services.AddSingleton<ProfilesWindow>();
                services.AddSingleton<ColorPickerWindow>();
                services.AddTransient<CopyWindow>();
                services.AddSingleton<MainWindow>();

                services.AddTransient<ExportGoogleEarthWindow>();
                services.AddTransient<ExportExcelWindow>();
                services.AddTransient<ExportReportWindow>();
                services.AddTransient<HelpWindow>();
            })
	        .ConfigureLogging((hostContext, logBuilder) =>
	        {
		        // Removes the host's default providers so that NLog, configured from the NLog
		        // section, is the only logging sink.
		        logBuilder.ClearProviders();
				// Load NLog configuration from the NLog section of the application configuration
		        var nlogConfig = new NLogLoggingConfiguration(hostContext.Configuration.GetSection("NLog"));
		        logBuilder.AddNLog(nlogConfig);
			})
            .Build().Services;
        
        // Resolved after Build because the logger needs the NLog setup above. Before this line
        // _logger is null and nothing is logged.
        _logger = ServiceProvider.GetService<ILogger<App>>();
        _logger?.LogInformation("MappingTools application initializing. Version: {Version}", 
	        System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
        
        // Global exception handling
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        // The dispatcher event covers UI-thread exceptions and can mark them handled. The
        // AppDomain event sees the rest and cannot stop termination, which is why only the
        // dispatcher handler offers to continue.
        DispatcherUnhandledException += OnDispatcherUnhandledException;
    }
    
    private void CurrentDomainOnUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
	    // ExceptionObject is typed object. A thrown value that is not an Exception is neither
	    // logged nor reported.
	    if (e.ExceptionObject is Exception exception)
	    {
		    _logger?.LogCritical(exception, "Unhandled exception in AppDomain. IsTerminating: {IsTerminating}", 
			    e.IsTerminating);
		    
		    // Enhanced crash reporting
		    try
		    {
			    SaveCrashReport(exception, "AppDomain");
		    }
		    catch (Exception logEx)
		    {
			    _logger?.LogError(logEx, "Failed to save crash report");
		    }
		    
			// The dialog appears only when the runtime is terminating, and its text includes the
			// crash folder so the user can find the report.
			if (e.IsTerminating)
			{
				MessageBox.Show(
					string.Format(Text.Err_CriticalException_Message, exception.Message, GetCrashReportDirectory()),
					Text.Err_CriticalException_Title,
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}

	    }
    }
    
    private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        _logger?.LogError(e.Exception, "Unhandled exception in Dispatcher thread");
        
        // Enhanced crash reporting
        try
        {
	        SaveCrashReport(e.Exception, "Dispatcher");
        }
        catch (Exception logEx)
        {
	        _logger?.LogError(logEx, "Failed to save crash report");
        }

        // Show user-friendly error message
        var result = MessageBox.Show(
		    string.Format(Text.Err_UnhandledException_Message, e.Exception.Message, GetCrashReportDirectory()), Text.Err_UnhandledException_Title,
            MessageBoxButton.YesNo,
            MessageBoxImage.Error);

        // Yes marks the exception handled, so the dispatcher keeps running. No leaves it unhandled
        // and shuts the application down.
        if (result == MessageBoxResult.Yes)
        {
            e.Handled = true;
            _logger?.LogInformation("User chose to continue application after unhandled exception");
        }
        else
        {
	        _logger?.LogInformation("User chose to terminate application after unhandled exception");
            e.Handled = false;
            Current.Shutdown();
        }
    }

    protected override void OnStartup(StartupEventArgs e)
    {
	    var cultureName = MappingTools.Properties.Settings.Default.Culture;
	    // The culture name comes from saved settings, and a name CultureInfo does not recognise
	    // makes its constructor throw here.
	    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultureName);
	    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureName);
		
	    // WPF elements format with en-US by default whatever the thread culture is. Overriding the
	    // Language metadata makes bindings use the current culture, and this has to happen before
	    // any window is created.
	    FrameworkElement.LanguageProperty.OverrideMetadata(
		    typeof(FrameworkElement),
		    new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage
			    .GetLanguage(System.Globalization.CultureInfo.CurrentCulture.Name)));
	    
	    // Telerik controls take their built-in strings from LocalizationManager, which here reads
	    // the application's TelerikResources.
	    LocalizationManager.Manager = new LocalizationManager {
		    ResourceManager = MappingTools.Properties.TelerikResources.ResourceManager
		};
	    
	    // Any stored style other than Light falls through to the dark theme. Index 1 of the merged
	    // dictionaries is replaced with the theme file, so App.xaml must declare at least two
	    // merged dictionaries. The Telerik Windows11 palette is switched to match.
	    if (MappingTools.Properties.Settings.Default.SelectedStyle == (int)SelectedStyle.Light)
	    {
		    Current.Resources.MergedDictionaries[1].Source = new Uri("Resources/Styles/LightTheme.xaml", UriKind.RelativeOrAbsolute);
			Windows11Palette.LoadPreset(Windows11Palette.ColorVariation.Light);
	    }
	    else
	    {
		    Current.Resources.MergedDictionaries[1].Source = new Uri("Resources/Styles/DarkTheme.xaml", UriKind.RelativeOrAbsolute);
		    Windows11Palette.LoadPreset(Windows11Palette.ColorVariation.Dark);
	    }
	    
		var mainWindow = ServiceProvider.GetService<MainWindow>();
		if (mainWindow != null)
		{
			// Check if a database file (.zsdf or .zmdf) was passed as argument
			if (e.Args.Length > 0)
			{
				try
				{
					// Only the first argument is used, and only when it names an existing file.
					var databaseFilePath = e.Args[0];
					if (File.Exists(databaseFilePath))
					{
						var openDatabaseService = ServiceProvider.GetService<IOpenDatabaseService>();
						if (openDatabaseService != null)
						{
							// The task is discarded, so the window shows without waiting for the
							// open to finish. Exceptions stored in that task never reach the
							// surrounding catch.
							_ = openDatabaseService.OpenAsync(databaseFilePath, copyFiles: true);
						}
					}
				}
				catch
				{
					// Silently ignore errors if file doesn't exist or is inaccessible
				}
			}
			
			// Attached before Show so that every close of the main window goes through the
			// shutdown sequence.
			mainWindow.Closing += MainWindowOnClosing;
			mainWindow?.Show();
		}

        // Call base method for normal application startup flow
        base.OnStartup(e);
    }

    /// <summary>
    /// Being async void, this returns to WPF at its first await. The value of e.Cancel at that
    /// moment decides whether this close goes ahead, and later assignments no longer affect it.
    /// </summary>
    private async void MainWindowOnClosing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
	    _logger?.LogInformation("Application shutdown initiated by user");
	    
        // Check for unsaved changes
        var openDatabaseService = (IOpenDatabaseService?)ServiceProvider.GetService(typeof(IOpenDatabaseService));
        if (openDatabaseService != null)
        {
            // Held open while the async check runs; the window is closed again after cleanup.
            e.Cancel = true;
            var hasChanges = await openDatabaseService.HasChangesAsync();
            if (hasChanges)
            {
	            _logger?.LogInformation("Unsaved changes detected, prompting user");
	            
                var result = MessageBox.Show(
                    Text.Common_AppClose_UnsavedChanges, 
                    Text.Common_Info, 
                    MessageBoxButton.YesNo, 
                    MessageBoxImage.Warning);
                
                // User changed their mind. Cancel the app closing
                if (result == MessageBoxResult.No)
                {
                    _logger?.LogInformation("User cancelled shutdown due to unsaved changes");
                    // e.Cancel is already true. Returning skips the cleanup and the re-close, so
                    // the window and the database stay open.
                    e.Cancel = true;
                    return;
                }
                
                _logger?.LogInformation("User confirmed shutdown, discarding unsaved changes");
            }
        }

        // Always close database connections on app shutdown
        var databaseProvider = (IDatabaseProvider?)ServiceProvider.GetService(typeof(IDatabaseProvider));
        if (databaseProvider != null)
        {
	        _logger?.LogInformation("Closing database connections");
            // Runs whether or not changes existed, because every path that reaches here is
            // shutting down.
            databaseProvider.CloseDatabase();
            await Task.Delay(500); // Allow connections to fully close
        }

        // Clean up temporary directory
        var tempDir = Path.Combine(Path.GetTempPath(), "MappingTools");
        try
        {
            if (Directory.Exists(tempDir))
            {
                // Recursive deletion fails if any file under the folder is still locked. The
                // exception is only logged, so shutdown continues.
                Directory.Delete(tempDir, recursive: true);
                _logger?.LogInformation("Temporary directory cleaned: {TempPath}", tempDir);
            }
        }
        catch (Exception ex)
        {
            _logger?.LogWarning(ex, "Failed to delete temporary directory: {TempPath}", tempDir);
        }
        
        _logger?.LogInformation("Application shutdown completed");

        // Cancel is true here only when the open-database service held the window open. Detaching
        // the handler first stops Close from re-entering this method and cancelling again.
        if (e.Cancel && sender is Window window)
        {
            window.Closing -= MainWindowOnClosing;
            window.Close();
        }
    }
    
    private void SaveCrashReport(Exception exception, string source)
    {
	    try
	    {
		    var crashReportDir = GetCrashReportDirectory();
		    Directory.CreateDirectory(crashReportDir);

		    // The name has one-second resolution. Two crashes in the same second share a file
		    // name, and WriteAllText replaces the earlier report.
		    var timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
		    var filename = Path.Combine(crashReportDir, $"crash-{timestamp}.log");

		    var report = new System.Text.StringBuilder();
		    report.AppendLine("=== MappingTools Crash Report ===");
		    report.AppendLine($"Timestamp: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
		    report.AppendLine($"Version: {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}");
		    report.AppendLine($"Source: {source}");
		    report.AppendLine($"OS: {Environment.OSVersion}");
		    report.AppendLine($".NET Version: {Environment.Version}");
		    report.AppendLine();
		    report.AppendLine("=== Exception Details ===");
		    report.AppendLine($"Type: {exception.GetType().FullName}");
		    report.AppendLine($"Message: {exception.Message}");
		    report.AppendLine();
		    report.AppendLine("=== Stack Trace ===");
		    report.AppendLine(exception.StackTrace ?? "No stack trace available");
		    
		    // Include inner exceptions
		    var innerEx = exception.InnerException;
		    // Inner exceptions are numbered from 1 outward. An exception wrapping A, which wraps
		    // B, gives section 1 for A and section 2 for B.
		    var innerCount = 1;
		    while (innerEx != null)
		    {
			    report.AppendLine();
			    report.AppendLine($"=== Inner Exception {innerCount} ===");
			    report.AppendLine($"Type: {innerEx.GetType().FullName}");
			    report.AppendLine($"Message: {innerEx.Message}");
			    report.AppendLine($"Stack Trace: {innerEx.StackTrace ?? "No stack trace available"}");
				innerEx = innerEx.InnerException;
			    innerCount++;
		    }

			File.WriteAllText(filename, report.ToString(), System.Text.Encoding.UTF8);
		    _logger?.LogInformation("Crash report saved to: {FileName}", filename);
	    }
	    catch (Exception ex)
	    {
		    // The error is logged and swallowed, so a failed report never throws out of the
		    // exception handlers that call this.
		    _logger?.LogError(ex, "Failed to save crash report");
	    }
    }

	private string GetCrashReportDirectory()
	{
		// CommonApplicationData is machine-wide, so reports from every user land in the same
		// folder. The error dialogs show the same path.
		var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
		return Path.Combine(appDataPath, "MappingTools", "CrashReports");
    }

}
