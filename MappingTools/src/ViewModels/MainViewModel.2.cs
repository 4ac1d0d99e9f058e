using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Core.Interfaces;
using MappingTools.Properties;

namespace MappingTools.ViewModels;

/// <summary>
/// Central view model for the MappingTools application, managing database navigation, job selection,
/// export operations, and communication between view components.
/// </summary>
/// <remarks>
/// <para>
/// This view model serves as the orchestrator for the application's main interface, coordinating
/// the child view models (DataBaseViewModel, DataViewModel, MapViewModel,
/// DetailsViewModel, ChartViewModel). It uses the MVVM pattern with CommunityToolkit.Mvvm for
/// property change notification and command binding.
/// </para>
/// <para>
/// <strong>Architecture Overview:</strong>
/// </para>
/// <list type="bullet">
/// <item>Uses service layer (IDatabaseProvider, IDatabaseInfoService, IJobService, ISettingsService, IOpenDatabaseService)</item>
/// <item>Inherits from BaseViewModel for common ViewModel functionality</item>
/// <item>Utilizes WeakReferenceMessenger for loose coupling between ViewModels</item>
/// <item>Implements generated observable properties via [ObservableProperty] attribute</item>
/// <item>Provides commands via [RelayCommand] attribute for UI binding</item>
/// </list>
/// <para>
/// <strong>Key Responsibilities:</strong>
/// </para>
/// <list type="bullet">
/// <item><description><strong>Database Management:</strong> Coordinates opening, saving, and removing databases</description></item>
/// <item><description><strong>Job Navigation:</strong> Tracks the selected job within loaded databases</description></item>
/// <item><description><strong>Export Operations:</strong> Sends KMZ, Excel, and report export requests</description></item>
/// <item><description><strong>UI State Management:</strong> Controls panel visibility (pinned state), status bar, and menu enablement</description></item>
/// <item><description><strong>Child ViewModel Coordination:</strong> Initializes the child view models</description></item>
/// </list>
/// <para>
/// <strong>Messaging System:</strong>
/// The ViewModel registers for several WeakReferenceMessenger messages:
/// </para>
/// <list type="bullet">
/// <item><description><strong>StatusBarMessage:</strong> Updates status bar state from any ViewModel</description></item>
/// <item><description><strong>JobSelectedMessage:</strong> Reacts to job selection</description></item>
/// <item><description><strong>OpenJobHasChangesMessage:</strong> Reacts to modified job metadata</description></item>
/// <item><description><strong>JobSelectedForMenuMessage:</strong> Updates menu based on right-click context</description></item>
/// <item><description><strong>DatabaseSelectedForMenuMessage:</strong> Updates menu for database context operations</description></item>
/// </list>
/// <para>
/// <strong>Settings Persistence:</strong>
/// Pinned states (IsPinnedDatabase, IsPinnedMap, IsPinnedData, IsPinnedDetails, IsPinnedChart)
/// are automatically saved via service layer on property changes.
/// </para>
/// <para>
/// <strong>Export Commands:</strong>
/// Export operations (Google Earth KMZ, Excel, Report) require a selected job and
/// send export messages with the selected database and job.
/// </para>
/// <para>
/// <strong>Error Handling:</strong>
/// Save operations use try-catch blocks with logging and error message display.
/// </para>
/// <para>
/// <strong>Usage Example:</strong>
/// </para>
/// <code>
/// // Access via dependency injection
/// var viewModel = Ioc.Default.GetRequiredService&lt;MainViewModel&gt;();
/// 
/// // Initialize all child ViewModels
/// await viewModel.InitializeAsync(this);
/// 
/// // Commands can be bound in XAML
/// &lt;Button Command="{Binding ExitCommand}" Content="Exit" /&gt;
/// 
/// // Properties trigger UI updates automatically
/// viewModel.IsPinnedData = true; // Shows data panel
/// </code>
/// </remarks>
/// <seealso cref="DataBaseViewModel"/>
/// <seealso cref="DataViewModel"/>
/// <seealso cref="MapViewModel"/>
/// <seealso cref="DetailsViewModel"/>
/// <seealso cref="ChartViewModel"/>
/// <seealso cref="BaseViewModel"/>
public partial class MainViewModel : BaseViewModel
{
    private readonly IDatabaseProvider _databaseProvider;
    private readonly IDatabaseInfoService _databaseInfoService;
    private readonly IJobService _jobService;
    private readonly ISettingsService _settingsService;
    private readonly ILogger<MainViewModel> _logger;

    /// <summary>
    /// Child ViewModel responsible for database list management and job selection in the left panel.
    /// </summary>
    /// <value>
    /// The <see cref="DataBaseViewModel"/> instance managing the database tree view.
    /// </value>
    /// <remarks>
    /// <para>
    /// Contains the OpenDatabases list used to resolve selected databases and jobs.
    /// </para>
    /// </remarks>
    /// <seealso cref="DataBaseViewModel"/>
    [ObservableProperty]
    private DataBaseViewModel _dataBaseViewModel;

    /// <summary>
    /// Child ViewModel responsible for displaying job data in the data grid panel.
    /// </summary>
    /// <value>
    /// The <see cref="DataViewModel"/> instance managing job-specific data display.
    /// </value>
    /// <seealso cref="DataViewModel"/>
    [ObservableProperty]
    private DataViewModel _dataViewModel;

    /// <summary>
    /// Child ViewModel responsible for displaying the map panel.
    /// </summary>
    /// <value>
    /// The <see cref="MapViewModel"/> instance managing map display.
    /// </value>
    /// <seealso cref="MapViewModel"/>
    [ObservableProperty]
    private MapViewModel _mapViewModel;

    /// <summary>
    /// Child ViewModel responsible for displaying job details.
    /// </summary>
    /// <value>
    /// The <see cref="DetailsViewModel"/> instance managing job details display.
    /// </value>
    /// <seealso cref="DetailsViewModel"/>
    [ObservableProperty]
    private DetailsViewModel _detailsViewModel;

    /// <summary>
    /// Child ViewModel responsible for displaying charts.
    /// </summary>
    /// <value>
    /// The <see cref="ChartViewModel"/> instance managing chart visualization.
    /// </value>
    /// <seealso cref="ChartViewModel"/>
    [ObservableProperty]
    private ChartViewModel _chartViewModel;

    private readonly IOpenDatabaseService _openDatabaseService;

    /// <summary>
    /// Gets or sets the localized text for the "Save Database" menu item header.
    /// Format: "{SaveCommand} {Filename}" combining the generic save text with the specific database filename.
    /// </summary>
    /// <value>
    /// The localized menu item text for saving the currently selected database.
    /// </value>
    /// <remarks>
    /// <para>
    /// The save text is loaded from the Text resources.
    /// This property is updated when a job is selected via <see cref="JobSelectedHandler"/>
    /// or when a job reports changes via <see cref="OpenJobHasChangesHandler"/>.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private string _menuSaveDatabase;

    /// <summary>
    /// Gets or sets whether the "Save Database" menu item is enabled.
    /// True when the selected database has unsaved changes (HasChanges = true), false otherwise.
    /// </summary>
    /// <value>
    /// True if the save menu item should be clickable; otherwise, false.
    /// </value>
    /// <remarks>
    /// <para>
    /// Disabled by default to prevent saving unmodified databases. Enabled automatically
    /// when a job is selected and HasChanges flag is true.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private bool _menuSaveDatabaseEnabled;

    /// <summary>
    /// Gets or sets whether the "Save Database" menu item is visible.
    /// </summary>
    /// <value>
    /// True if the save menu item is visible in the UI; otherwise, false.
    /// </value>
    [ObservableProperty]
    private bool _menuSaveDatabaseVisible;

    /// <summary>
    /// Gets or sets whether the "Save All Databases" menu item is enabled.
    /// </summary>
    /// <value>
    /// True if at least one database has HasChanges = true; otherwise, false.
    /// </value>
    [ObservableProperty]
    private bool _menuSaveAllDatabasesEnabled;

    /// <summary>
    /// Gets or sets whether the "Open Database in Explorer" context menu item is enabled.
    /// </summary>
    /// <value>
    /// True if a database context menu is active; otherwise, false.
    /// </value>
    [ObservableProperty]
    private bool _menuOpenDatabaseInExplorer;

    /// <summary>
    /// Gets or sets whether the "Remove from List" context menu item is enabled.
    /// </summary>
    /// <value>
    /// True if a database context menu is active; otherwise, false.
    /// </value>
    [ObservableProperty]
    private bool _menuRemoveFromList;

    /// <summary>
    /// Gets or sets whether the "Export to KMZ" menu item is enabled.
    /// True when the selected job has geo data or the database is a ZDR database.
    /// </summary>
    /// <value>
    /// True if the "Export to KMZ" menu item should be clickable; otherwise, false.
    /// </value>
    [ObservableProperty]
    private bool _menuExportKmz;

    /// <summary>
    /// Gets or sets whether the "Export to Excel" menu item is enabled.
    /// True when a job is selected and the database DeviceType is not "ZDR".
    /// </summary>
    /// <value>
    /// True if the "Export to Excel" menu item should be clickable; otherwise, false.
    /// </value>
    [ObservableProperty]
    private bool _menuExportExcel;

    /// <summary>
    /// Gets or sets whether the "Export to Excel (ZDR)" menu item is enabled.
    /// True when a job of a ZDR database is selected.
    /// </summary>
    /// <value>
    /// True if the "Export to Excel ZDR" menu item should be clickable; otherwise, false.
    /// </value>
    [ObservableProperty]
    private bool _menuExportExcelZdr;

    /// <summary>
    /// Gets or sets whether the "Export Report" menu item is enabled.
    /// True when a job of a ZDR database is selected.
    /// </summary>
    /// <value>
    /// True if the "Export Report" menu item should be clickable; otherwise, false.
    /// </value>
    [ObservableProperty]
    private bool _menuExportReport;

    /// <summary>
    /// Gets or sets the currently selected database.
    /// </summary>
    /// <value>
    /// The <see cref="OpenDatabase"/> instance that is currently selected, or null when no database is selected.
    /// </value>
    /// <remarks>
    /// <para>
    /// Set from job selection messages and used by the save and export commands.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private OpenDatabase _selectedDatabase;

    /// <summary>
    /// Gets or sets the currently selected job within the selected database.
    /// </summary>
    /// <value>
    /// The <see cref="OpenJob"/> instance that is currently selected within the database, or null when no job is selected.
    /// </value>
    /// <remarks>
    /// <para>
    /// Used by the export commands, which are not sent while it is null.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private OpenJob _selectedJob;

    /// <summary>
    /// Gets or sets the database used for context menu operations (Open in Explorer, Remove from List).
    /// </summary>
    /// <value>
    /// The <see cref="OpenDatabase"/> instance from which the right-click context menu was triggered.
    /// </value>
    /// <remarks>
    /// <para>
    /// This is separate from SelectedDatabase to enable context menu operations on databases
    /// without changing the current selection.
    /// </para>
    /// <para>
    /// Set by <see cref="DatabaseSelectedForMenuHandler(object, DatabaseSelectedForMenuMessage)"/> and
    /// <see cref="JobSelectedForMenuHandler(object, JobSelectedForMenuMessage)"/>.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private OpenDatabase _selectedDatabaseEx;

    /// <summary>
    /// Gets or sets the job used for context menu operations (Remove from List).
    /// </summary>
    /// <value>
    /// The <see cref="OpenJob"/> instance from which the right-click context menu was triggered.
    /// </value>
    /// <remarks>
    /// <para>
    /// This is separate from SelectedJob to enable context menu operations on jobs without
    /// changing the current selection.
    /// </para>
    /// <para>
    /// Set by <see cref="JobSelectedForMenuHandler(object, JobSelectedForMenuMessage)"/>.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private OpenJob _selectedJobEx;

    /// <summary>
    /// Gets or sets the current UI language code (e.g., "en-US", "de-DE").
    /// </summary>
    /// <value>
    /// The culture code string for the active language.
    /// </value>
    /// <remarks>
    /// <para>
    /// Initialized during InitializeAsync from Settings.Default.Culture.
    /// </para>
    /// </remarks>
    /// <seealso cref="Settings"/>
    [ObservableProperty]
    private string _language;

    /// <summary>
    /// Gets or sets the current status bar state.
    /// Controls what is displayed in the status bar at the bottom of the window.
    /// </summary>
    /// <value>
    /// A <see cref="StatusBarMean"/> instance describing the status bar content.
    /// </value>
    /// <remarks>
    /// <para>
    /// Updated via <see cref="StatusBarMessage"/> messages from various ViewModels
    /// to communicate operation status to the user.
    /// </para>
    /// </remarks>
    /// <seealso cref="StatusBarMean"/>
    [ObservableProperty]
    private StatusBarMean _statusBarMean;

    /// <summary>
    /// Gets or sets whether the database list panel is pinned (visible) or hidden.
    /// </summary>
    /// <value>
    /// True if the database list panel should be visible; otherwise, false.
    /// This state is automatically persisted to application settings.
    /// </value>
    /// <remarks>
    /// <para>
    /// The pinned state is automatically saved under the "IsPinnedDatabase" setting
    /// via the OnIsPinnedDatabaseChanged partial method.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private bool _isPinnedDatabase;

    /// <summary>
    /// Gets or sets whether the map view panel is pinned (visible) or hidden.
    /// </summary>
    /// <value>
    /// True if the map view panel should be visible; otherwise, false.
    /// This state is automatically persisted to application settings.
    /// </value>
    /// <remarks>
    /// <para>
    /// The pinned state is automatically saved under the "IsPinnedMap" setting
    /// via the OnIsPinnedMapChanged partial method.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private bool _isPinnedMap;

    /// <summary>
    /// Gets or sets whether the data grid panel is pinned (visible) or hidden.
    /// </summary>
    /// <value>
    /// True if the data grid panel should be visible; otherwise, false.
    /// This state is automatically persisted to application settings.
    /// </value>
    /// <remarks>
    /// <para>
    /// The pinned state is automatically saved under the "IsPinnedData" setting
    /// via the OnIsPinnedDataChanged partial method.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private bool _isPinnedData;

    /// <summary>
    /// Gets or sets whether the job details panel is pinned (visible) or hidden.
    /// </summary>
    /// <value>
    /// True if the details panel should be visible; otherwise, false.
    /// This state is automatically persisted to application settings.
    /// </value>
    /// <remarks>
    /// <para>
    /// The pinned state is automatically saved under the "IsPinnedDetails" setting
    /// via the OnIsPinnedDetailsChanged partial method.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private bool _isPinnedDetails;

    /// <summary>
    /// Gets or sets whether the chart panel is pinned (visible) or hidden.
    /// </summary>
    /// <value>
    /// True if the chart panel should be visible; otherwise, false.
    /// This state is automatically persisted to application settings.
    /// </value>
    /// <remarks>
    /// <para>
    /// The pinned state is automatically saved under the "View_IsPinnedChart" setting
    /// via the OnIsPinnedChartChanged partial method.
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private bool _isPinnedChart;

    /// <summary>
    /// Gets or sets whether the chart section is available for the current device type.
    /// </summary>
    /// <value>
    /// True if the chart section should be visible; otherwise, false.
    /// </value>
    /// <remarks>
    /// <para>
    /// Automatically set based on the selected database's device type:
    /// - ZDR devices: true
    /// - Other devices: false
    /// </para>
    /// </remarks>
    [ObservableProperty]
    private bool _isChartAvailable;

    public MainViewModel(IDatabaseProvider databaseProvider, IDatabaseInfoService databaseInfoService, IJobService jobService,
        ISettingsService settingsService, ILogger<MainViewModel> logger, DataBaseViewModel dataBaseViewModel,
        DataViewModel dataViewModel, MapViewModel mapViewModel, DetailsViewModel detailsViewModel,
        ChartViewModel chartViewModel, IOpenDatabaseService openDatabaseService)
    {
        _databaseProvider = databaseProvider;
        _databaseInfoService = databaseInfoService;
        _jobService = jobService;
        _settingsService = settingsService;
        _logger = logger;
        // These fields are assigned directly, which bypasses change notification.
        // DataBaseViewModel and DataViewModel are set again through the properties below so that
        // bindings are notified; in this file, the _dataBaseViewModel field that the handlers read
        // is set only through its property.
        _dataViewModel = dataViewModel;
        _mapViewModel = mapViewModel;
        _detailsViewModel = detailsViewModel;
        _chartViewModel = chartViewModel;
        _openDatabaseService = openDatabaseService;

        var version = Assembly.GetExecutingAssembly().GetName().Version;
        Title = version != null ? $"MappingTools - {version.Major}.{version.Minor}.{version.Build}.{version.Revision}" : "MappingTools";

        DataBaseViewModel = dataBaseViewModel;
        DataViewModel = dataViewModel;

        StatusBarMean = new StatusBarMean();

        // Everything starts disabled and unselected. The handlers that change these values are
        // registered in InitializeAsync, not here.
        MenuSaveDatabase = string.Empty;
        MenuSaveDatabaseEnabled = false;
        MenuSaveDatabaseVisible = false;
        MenuSaveAllDatabasesEnabled = false;
        MenuOpenDatabaseInExplorer = false;
        MenuRemoveFromList = false;
        MenuExportKmz = false;
        MenuExportExcel = false;

        SelectedDatabase = null;
        SelectedJob = null;
    }

    /// <summary>
    /// Handles the Exit command by closing the database and the application.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Closes the database provider and then the main window via <c>Application.Current.MainWindow.Close()</c>.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void Exit()
    {
        // Close SQLite connection
        _databaseProvider.CloseDatabase();

        // Close
        Application.Current.MainWindow.Close();
    }

    /// <summary>
    /// Handles the Open Database command by sending a message to open the database dialog.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="OpenDatabaseMessage"/> to trigger the open database workflow.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void OpenDatabase()
    {
        WeakReferenceMessenger.Default.Send<OpenDatabaseMessage>();
    }

    /// <summary>
    /// Handles the Import ZDR command by sending a message to initiate the ZDR import workflow.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="ImportZdrMessage"/> to trigger the ZDR import dialog.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void ImportZdr()
    {
        WeakReferenceMessenger.Default.Send<ImportZdrMessage>();
    }

    /// <summary>
    /// Handles the Export ZDR command by sending a message to initiate the ZDR export workflow.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="ExportZdrMessage"/> to trigger the ZDR export process.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void ExportZdr()
    {
        WeakReferenceMessenger.Default.Send<ExportZdrMessage>();
    }

    /// <summary>
    /// Handles the Settings command by sending a message to open the application settings dialog.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="OpenSettingsMessage"/> to trigger the settings window or panel.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void OpenSettings()
    {
        WeakReferenceMessenger.Default.Send<OpenSettingsMessage>();
    }

    /// <summary>
    /// Handles the Profiles command by sending a message to open the profiles management dialog.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="OpenProfilesMessage"/> to trigger the profiles window or panel.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void OpenProfiles()
    {
        WeakReferenceMessenger.Default.Send<OpenProfilesMessage>();
        }

    /// <summary>
    /// Handles the About command by sending a message to open the About dialog.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="OpenAboutMessage"/> to trigger the About window or panel.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void OpenAbout()
    {
        WeakReferenceMessenger.Default.Send<OpenAboutMessage>();
    }

    /// <summary>
    /// Handles the Copy Protection command by sending a message to open the copy protection dialog.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="OpenCopyMessage"/> to trigger the copy protection window or panel.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void OpenCopy()
    {
        WeakReferenceMessenger.Default.Send<OpenCopyMessage>();
    }

    /// <summary>
    /// Handles the Map Export Image command by sending a message to export the map visualization as an image.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="ExportMapAsImageMessage"/> to trigger the map image export process.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void MapExportImage()
    {
        WeakReferenceMessenger.Default.Send<ExportMapAsImageMessage>();
    }

    /// <summary>
    /// Saves all databases that have pending changes by copying their temporary files back to their original locations.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Only saves databases where <see cref="OpenDatabase.HasChanges"/> is <c>true</c>.
    /// </para>
    /// <para>
    /// If the currently selected database (<see cref="SelectedDatabase"/>)
    /// is not a ZDR database, re-opens that database in the provider after saving to maintain connection state.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public async Task SaveAllDatabases()
    {
        // This is guarded by the menu flag, not by scanning the databases; while the flag is false
        // nothing is saved.
        if (MenuSaveAllDatabasesEnabled)
        {
            foreach (var openDatabase in _dataBaseViewModel.OpenDatabases)
            {
                if (openDatabase.HasChanges)
                {
                    await SaveOpenDatabaseAsync(openDatabase);
                }
            }

            // Each save closed the provider connection, so the selected database is reopened from
            // its temp copy even when it had no changes of its own. ZDR databases are not reopened
            // through the provider here.
            if(SelectedDatabase != null && SelectedDatabase.DeviceType != "ZDR")
            {
                // The provider works on the temp copy, not on the original that the save wrote to.
                var path = System.IO.Path.Combine(SelectedDatabase.TempPath, SelectedDatabase.Filename);
                _databaseProvider.OpenDatabase(path);
            }
            
        }
    }

    /// <summary>
    /// Saves the currently selected database and reopens it.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Saves only the <see cref="SelectedDatabase"/>
    /// if it has pending changes (<see cref="OpenDatabase.HasChanges"/>).
    /// </para>
    /// <para>
    /// After saving, re-opens a non-ZDR database in the database provider to maintain connection state.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public async Task SaveSelectedDatabase()
    {
        // The flag is checked before SelectedDatabase is dereferenced, and && stops there when the
        // flag is false.
        if (MenuSaveDatabaseEnabled && SelectedDatabase != null && SelectedDatabase.HasChanges)
        {
            await SaveOpenDatabaseAsync(SelectedDatabase);

            // The path is computed for both device types but used only for non-ZDR databases.
            var path = System.IO.Path.Combine(SelectedDatabase.TempPath, SelectedDatabase.Filename);

            if (SelectedDatabase.DeviceType != "ZDR")
            {
                _databaseProvider.OpenDatabase(path);
            }
        }
    }

    /// <summary>
    /// Opens the Windows File Explorer at the location of the selected database file.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Uses the <see cref="SelectedDatabaseEx"/> from the context menu.
    /// </para>
    /// <para>
    /// Uses <see cref="Process.Start(ProcessStartInfo)"/> with shell execution to open Explorer at the database path.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void OpenExplorer()
    {
        if (SelectedDatabaseEx != null)
        {
            // Path names the database's folder. Shell execution is needed to open a folder,
            // because .NET defaults UseShellExecute to false and a folder cannot be started as a
            // process.
            Process.Start(new ProcessStartInfo
            {
                FileName = SelectedDatabaseEx.Path,
                UseShellExecute = true
            });
        }
    }

    /// <summary>
    /// Removes the selected database or job from the application's open list.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If a job is selected (<see cref="SelectedJobEx"/> is not null), removes that job from the database's open jobs list.
    /// </para>
    /// <para>
    /// If no job is selected but a database is selected (<see cref="SelectedDatabaseEx"/>), removes the entire database from the list.
    /// </para>
    /// <para>
    /// Asks for confirmation before performing the removal operation.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public async Task RemoveFromList()
    {
        // The job branch runs first and clears both context fields on success. That makes the
        // database branch's condition false, so removing a job never also removes its database. If
        // the user declines or the removal fails, SelectedJobEx stays set and the database branch
        // is skipped as well.
        if (SelectedJobEx != null && SelectedDatabaseEx != null)
        {
            // ConfirmMessage is a request message. If no receiver replies, HasReceivedResponse is
            // false and the removal is treated as declined. Response is read only after that
            // check.
            var message = WeakReferenceMessenger.Default.Send(new ConfirmMessage(Text.Common_Question,
                string.Format(Text.Job_RemoveFromList_Question, SelectedJobEx.Name)));
            if (message.HasReceivedResponse && message.Response)
            {
                // The service removes the job first. The list view models are updated only when it
                // reports success, so a failed removal leaves both lists unchanged.
                var success = await _openDatabaseService.RemoveJobAsync(SelectedDatabaseEx.TempId, SelectedJobEx.JobId);
                if (success)
                {
                    _dataBaseViewModel.RemoveJob(SelectedDatabaseEx.TempId, SelectedJobEx.JobId);
                    _dataViewModel.RemoveJob(SelectedDatabaseEx.TempId, SelectedJobEx.JobId);
                    if (SelectedDatabase != null && SelectedJob != null)
                    {
                        // The main selection is cleared only when it is exactly the removed job,
                        // so removing another job keeps the current save and export targets.
                        if (SelectedDatabase.TempId == SelectedDatabaseEx.TempId && SelectedJob.JobId == SelectedJobEx.JobId)
                        {
                            SelectedDatabase = null;
                            SelectedJob = null;
                        }
                    }
                    SelectedDatabaseEx = null;
                    SelectedJobEx = null;
                }
            }
        }

        if (SelectedJobEx == null && SelectedDatabaseEx != null)
        {
            var message = WeakReferenceMessenger.Default.Send(new ConfirmMessage(Text.Common_Question,
                string.Format(Text.Database_RemoveFromList_Question, SelectedDatabaseEx.Filename)));
            if (message.HasReceivedResponse && message.Response)
            {
                var success = await _openDatabaseService.RemoveDatabaseAsync(SelectedDatabaseEx.TempId);
                if (success)
                {
                    _dataBaseViewModel.RemoveDatabase(SelectedDatabaseEx.TempId);
                    _dataViewModel.RemoveDatabase(SelectedDatabaseEx.TempId);
                    if (SelectedDatabase != null)
                    {
                        // Removing a database clears the main selection whenever one of its jobs
                        // was selected, because SelectedJob was taken from SelectedDatabase's
                        // OpenJobs.
                        if (SelectedDatabase.TempId == SelectedDatabaseEx.TempId)
                        {
                            SelectedDatabase = null;
                            SelectedJob = null;
                        }
                    }
                    SelectedDatabaseEx = null;
                    SelectedJobEx = null;
                }
            }
        }
    }

    /// <summary>
    /// Requests an export of the selected job data to Google Earth KMZ format.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="ExportGoogleEarthMessage"/> with a tuple containing the selected database and job.
    /// </para>
    /// <para>Validates that both <see cref="SelectedJob"/> and <see cref="SelectedDatabase"/> are not null before sending.</para>
    /// </remarks>
    [RelayCommand]
    public void ExportGoogleEarth()
    {
        if (SelectedJob != null && SelectedDatabase != null)
        {
            // These commands have no CanExecute, so the null check is what stops an export without
            // a selection. The receiver gets the database as Item1 and the job as Item2.
            WeakReferenceMessenger.Default.Send(new ExportGoogleEarthMessage(new Tuple<OpenDatabase, OpenJob>(SelectedDatabase, SelectedJob)));
        }
    }

    /// <summary>
    /// Requests an export of the selected job data to Excel spreadsheet format.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="ExportExcelMessage"/> with a tuple containing the selected database and job.
    /// </para>
    /// <para>Validates that both <see cref="SelectedJob"/> and <see cref="SelectedDatabase"/> are not null before sending.</para>
    /// </remarks>
    [RelayCommand]
    public void ExportExcel()
    {
        if (SelectedJob != null && SelectedDatabase != null)
        {
            WeakReferenceMessenger.Default.Send(new ExportExcelMessage(new Tuple<OpenDatabase, OpenJob>(SelectedDatabase, SelectedJob)));
        }

    }

    /// <summary>
    /// Requests an export of the selected job data as a report.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends <see cref="ExportReportMessage"/> with a tuple containing the selected database and job.
    /// </para>
    /// <para>Validates that both <see cref="SelectedJob"/> and <see cref="SelectedDatabase"/> are not null before sending.</para>
    /// </remarks>
    [RelayCommand]
    public void ExportReport()
    {
        if (SelectedJob != null && SelectedDatabase != null)
        {
            WeakReferenceMessenger.Default.Send(new ExportReportMessage(new Tuple<OpenDatabase, OpenJob>(SelectedDatabase, SelectedJob)));
        }

    }

    /// <summary>
    /// Opens the help documentation by sending a message to the view layer.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Sends an <see cref="OpenHelpMessage"/> to trigger opening the application help.
    /// </para>
    /// </remarks>
    [RelayCommand]
    public void OpenHelp()
    {
        WeakReferenceMessenger.Default.Send<OpenHelpMessage>();
    }

    [RelayCommand]
    public void OpenLogFolder()
    {
        WeakReferenceMessenger.Default.Send<OpenLogFolderMessage>();
    }

    /// <summary>
    /// Initializes the child view models, restores the panel states and registers the message handlers.
    /// </summary>
    /// <param name="sender">The initiating object.</param>
    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);
        // After the one-millisecond delay, the rest of the method continues from an awaited timer
        // instead of running synchronously inside the caller.
        await Task.Delay(1);

        // The child view models are initialized one after another, each awaited before the next
        // starts.
        await DataBaseViewModel.InitializeAsync(sender);
        await DataViewModel.InitializeAsync(sender);
        await MapViewModel.InitializeAsync(sender);
        await DetailsViewModel.InitializeAsync(sender);
        await ChartViewModel.InitializeAsync(sender);

        Language = Settings.Default.Culture;

        // Panels with no stored value default to shown. Assigning through the properties fires the
        // OnIsPinned…Changed methods, which save the value again whenever it differs from the
        // field's false default.
        IsPinnedDatabase = _settingsService.Get<bool>("IsPinnedDatabase", true);
        IsPinnedMap = _settingsService.Get<bool>("IsPinnedMap", true);
        IsPinnedData = _settingsService.Get<bool>("IsPinnedData", true);
        IsPinnedDetails = _settingsService.Get<bool>("IsPinnedDetails", true);
        // The chart always starts unpinned and unavailable, whatever is stored under
        // View_IsPinnedChart; it is shown once a ZDR job is selected. Because IsChartAvailable is
        // false, this does not write Chart_UserHiddenByChoice.
        IsPinnedChart = false;
        IsChartAvailable = false;

        // WeakReferenceMessenger throws when the same recipient registers twice for one message
        // type, so each registration is guarded and InitializeAsync can run more than once. The
        // messenger holds this instance weakly, so the handlers stay active only while something
        // else keeps the view model alive.
        if (!WeakReferenceMessenger.Default.IsRegistered<StatusBarMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<StatusBarMessage>(this, (_, message) =>
            {
                StatusBarMean = message.Value;
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<JobSelectedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<JobSelectedMessage>(this, JobSelectedHandler);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<OpenJobHasChangesMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<OpenJobHasChangesMessage>(this, OpenJobHasChangesHandler);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<JobSelectedForMenuMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<JobSelectedForMenuMessage>(this, JobSelectedForMenuHandler);
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<DatabaseSelectedForMenuMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<DatabaseSelectedForMenuMessage>(this, DatabaseSelectedForMenuHandler);
        }
    }

    /// <summary>
    /// Handles the <see cref="DatabaseSelectedForMenuMessage"/> to update the context menu state for a database.
    /// </summary>
    /// <param name="recipient">The recipient of the message (this instance).</param>
    /// <param name="message">The message containing the selected database.</param>
    /// <remarks>
    /// <para>
    /// Resolves the database by its TempId, enables the context menu items
    /// (OpenDatabaseInExplorer, RemoveFromList), sets <see cref="SelectedDatabaseEx"/> and clears
    /// <see cref="SelectedJobEx"/>. If requested by the message, removes the database from the list.
    /// </para>
    /// </remarks>
    /// <seealso cref="JobSelectedForMenuHandler"/>
    private async void DatabaseSelectedForMenuHandler(object recipient, DatabaseSelectedForMenuMessage message)
    {
        // Both context items are disabled first, so a message that cannot be resolved leaves them
        // off.
        MenuOpenDatabaseInExplorer = false;
        MenuRemoveFromList = false;

        if (message != null && message.Value != null)
        {
            var tempId = message.Value.TempId;
            var selectedDatabase = _dataBaseViewModel.OpenDatabases.FirstOrDefault(x => x.TempId == tempId);

            // If no open database has the message's TempId, both items stay disabled, and
            // SelectedDatabaseEx and SelectedJobEx keep their earlier values.
            if (selectedDatabase != null)
            {
                MenuOpenDatabaseInExplorer = true;
                MenuRemoveFromList = true;

                SelectedDatabaseEx = selectedDatabase;
                SelectedJobEx = null;

                // When the message asks for removal, it runs at once with the database just
                // resolved and no job, so the database branch of RemoveFromList is taken.
                if (message.ExecuteRemoveFromlist)
                {
                    await RemoveFromList();
                }
            }
        }
    }

    private async void JobSelectedForMenuHandler(object recipient, JobSelectedForMenuMessage message)
    {
        MenuOpenDatabaseInExplorer = false;
        MenuRemoveFromList = false;

        if (message != null && message.Value != null)
        {
            var tempId = message.Value.TempId;
            var selectedDatabase = _dataBaseViewModel.OpenDatabases.FirstOrDefault(x => x.TempId == tempId);

            if (selectedDatabase != null)
            {
                MenuOpenDatabaseInExplorer = true;
                MenuRemoveFromList = true;

                SelectedDatabaseEx = selectedDatabase;
                // SelectedJobEx is null when the JobId is not among OpenJobs. RemoveFromList then
                // takes the database branch and asks to remove the whole database.
                SelectedJobEx = selectedDatabase.OpenJobs.FirstOrDefault(c => c.JobId == message.Value.JobId);

                if (message.ExecuteRemoveFromlist)
                {
                    await RemoveFromList();
                }
            }

        }
    }

    /// <summary>
    /// Handles the <see cref="JobSelectedMessage"/> to update menu enablement and selection state.
    /// </summary>
    /// <param name="recipient">The recipient of the message (this instance).</param>
    /// <param name="message">The message containing the selected job.</param>
    /// <remarks>
    /// <para>
    /// When a job is selected in the tree view:
    /// 1. Resolves database using TempId
    /// 2. Updates Save menu visibility, text and enabled state
    /// 3. Updates the export menu items and chart availability based on device type
    /// </para>
    /// <para>
    /// MenuExportKmz is true if the job has geo data or the DeviceType is "ZDR".
    /// </para>
    /// <para>
    /// If DeviceType == "ZDR": MenuExportExcelZdr and MenuExportReport are true, the chart is available
    /// and pinned unless the user hid it.
    /// </para>
    /// <para>
    /// If DeviceType != "ZDR": MenuExportExcel is true, the chart is unavailable and unpinned.
    /// </para>
    /// </remarks>
    private void JobSelectedHandler(object recipient, JobSelectedMessage message)
    {
        // Initiales Dropdown
        MenuSaveDatabase = string.Empty;
        MenuSaveDatabaseEnabled = false;
        MenuSaveDatabaseVisible = false;
        MenuSaveAllDatabasesEnabled = false;

        MenuExportKmz = false;
        MenuExportExcel = false;
        MenuExportExcelZdr = false;
        MenuExportReport = false;

        // The selection is cleared before the message is resolved. A null job or an unknown TempId
        // therefore leaves no database or job selected and every save and export item disabled.
        SelectedDatabase = null;
        SelectedJob = null;

        // IsChartAvailable is cleared before any change to IsPinnedChart. OnIsPinnedChartChanged
        // records the user's chart preference only while the chart is available, so the automatic
        // unpinning in this handler does not overwrite that preference.
        IsChartAvailable = false;

        // This counts every open database, not only the selected one.
        MenuSaveAllDatabasesEnabled = _dataBaseViewModel.OpenDatabases.Count(x => x.HasChanges) > 0;

        if (message.Value != null)
        {
            var tempId = message.Value.TempId;
            var selectedDatabase = _dataBaseViewModel.OpenDatabases.FirstOrDefault(x => x.TempId == tempId);

            if (selectedDatabase != null)
            {
                // For example, this gives "Save SITE01.zsdf" when Text.Button_Save is "Save".
                MenuSaveDatabase = Text.Button_Save + " " + selectedDatabase.Filename;
                MenuSaveDatabaseEnabled = selectedDatabase.HasChanges;
                MenuSaveDatabaseVisible = true;

                // Menüs
                MenuExportKmz = message.HasGeoData || selectedDatabase.DeviceType == "ZDR" ? true : false;

                SelectedDatabase = selectedDatabase;
                // This is null when the JobId is not in the database's OpenJobs; the export
                // commands then send nothing.
                SelectedJob = selectedDatabase.OpenJobs.FirstOrDefault(c => c.JobId == message.Value.JobId);

                MenuExportExcel = SelectedJob != null && selectedDatabase.DeviceType != "ZDR" ? true : false;
                MenuExportExcelZdr = SelectedJob != null && selectedDatabase.DeviceType == "ZDR" ? true : false;
                MenuExportReport = SelectedJob != null && selectedDatabase.DeviceType == "ZDR" ? true : false;

                // Auto-show chart for ZDR devices (unless user explicitly hid it)
                if (selectedDatabase.DeviceType == "ZDR")
                {
                    // This is set before IsPinnedChart, so the pin change below passes through
                    // OnIsPinnedChartChanged with the chart available and writes
                    // Chart_UserHiddenByChoice. It writes back the value just read (pinned stores
                    // false, unpinned stores true), so the stored preference is kept. The write
                    // happens only when IsPinnedChart actually changes.
                    IsChartAvailable = true; // Enable chart for ZDR devices
                    if (!_settingsService.Get<bool>("Chart_UserHiddenByChoice", false))
                    {
                        IsPinnedChart = true;
                        _logger.LogDebug("Chart auto-shown. DeviceType: {DeviceType}", selectedDatabase.DeviceType);
                    }
                    else
                    {
                        IsPinnedChart = false;
                        _logger.LogDebug("Chart auto-hidden (user preference). DeviceType: {DeviceType}", selectedDatabase.DeviceType);
                    }
                }
                else
                {
                    // This is cleared before unpinning so that switching to a non-ZDR database
                    // does not store a hidden-by-choice preference.
                    IsChartAvailable = false; // Disable chart for other devices
                    IsPinnedChart = false;
                }
            }
        }
        else
        {
            // With no job in the message the chart is unpinned. IsChartAvailable is already false,
            // so the stored preference is not touched.
            IsPinnedChart = false;
        }
    }

    /// <summary>
    /// Handles the <see cref="OpenJobHasChangesMessage"/> to refresh the save menu state after a job was modified.
    /// </summary>
    /// <param name="recipient">The recipient of the message (this instance).</param>
    /// <param name="message">The message containing the changed job.</param>
    /// <remarks>
    /// <para>
    /// Resets the save menu, waits briefly, then recalculates whether any database has changes and
    /// restores the save menu and selection for the database and job named in the message.
    /// </para>
    /// </remarks>
    private async void OpenJobHasChangesHandler(object recipient, OpenJobHasChangesMessage message)
    {
        // Initiales Dropdown
        MenuSaveDatabase = string.Empty;
        MenuSaveDatabaseEnabled = false;
        MenuSaveDatabaseVisible = false;
        MenuSaveAllDatabasesEnabled = false;

        SelectedDatabase = null;
        SelectedJob = null;

        // The HasChanges flags are read only after this half-second pause. During the pause both
        // save items read as disabled and SelectedDatabase and SelectedJob are null, so save and
        // export commands issued meanwhile find nothing to act on.
        await Task.Delay(500);

        MenuSaveAllDatabasesEnabled = _dataBaseViewModel.OpenDatabases.Count(x => x.HasChanges) > 0;

        if (message.Value != null)
        {
            // Only Item1 of the tuple is read here; it supplies both the TempId and the JobId.
            var tempId = message.Value.Item1.TempId;
            var selectedDatabase = _dataBaseViewModel.OpenDatabases.FirstOrDefault(x => x.TempId == tempId);

            if (selectedDatabase != null)
            {
                MenuSaveDatabase = Text.Button_Save + " " + selectedDatabase.Filename;
                MenuSaveDatabaseEnabled = selectedDatabase.HasChanges;
                MenuSaveDatabaseVisible = true;

                SelectedDatabase = selectedDatabase;
                // Unlike JobSelectedHandler, this does not touch the export items or the chart
                // state; they keep the values from the last job selection.
                SelectedJob = selectedDatabase.OpenJobs.FirstOrDefault(c => c.JobId == message.Value.Item1.JobId);
            }
        }
    }
    
    /// <summary>
    /// Copies the temp working file over the original, then mirrors the temp photo folder into the
    /// photo folder next to the original. The provider connection is closed first so that no open
    /// connection holds the database file while it is copied. This method never reopens the
    /// connection, so the callers reopen the selected non-ZDR database afterwards. A database
    /// without changes is left untouched and the connection stays open.
    /// </summary>
    private async Task SaveOpenDatabaseAsync(OpenDatabase openDatabase)
    {
        if (openDatabase.HasChanges)
        {
            _databaseProvider.CloseDatabase();
            try
            {
                File.Copy(openDatabase.FullTempFilename, openDatabase.FullFilename, true);

                string picDirectorypath = openDatabase.Path;
                // The photo folder name for non-ZDR databases removes ".zsdf" without regard to
                // case and upper-cases the rest. For example, "Site01.ZSDF" becomes "site01.zsdf",
                // then "site01", then "SITE01_PICS". Replace removes every occurrence, not only a
                // trailing one.
                string picDirectoryName = openDatabase.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                if (openDatabase.DeviceType == "ZDR")
                {
                    picDirectoryName = openDatabase.FullFilename.ToLowerInvariant().Replace("_l1.zmdf", "").ToUpperInvariant();
                    picDirectoryName = picDirectoryName.ToLowerInvariant().Replace("_l2.zmdf", "").ToUpperInvariant();
                    picDirectoryName = picDirectoryName.ToLowerInvariant().Replace("_l3.zmdf", "").ToUpperInvariant();
                }

                string picDirectory = System.IO.Path.Combine(picDirectorypath, picDirectoryName);
                // The folder is created when missing, so the loops below always have a folder to
                // enumerate, even for a database that never had photos.
                if (!Directory.Exists(picDirectory))
                {
                    Directory.CreateDirectory(picDirectory);
                }

                string picTempDirectorypath = openDatabase.TempPath;
                string picTempDirectoryName = openDatabase.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                if (openDatabase.DeviceType == "ZDR")
                {
                    // For ZDR databases any "_l1.zmdf", "_l2.zmdf" or "_l3.zmdf" is removed and no
                    // "_PICS" is appended, so "Run_L2.ZMDF" becomes "RUN". Each step lower-cases
                    // again because the step before upper-cased the result.
                    picTempDirectoryName = openDatabase.Filename.ToLowerInvariant().Replace("_l1.zmdf", "").ToUpperInvariant();
                    picTempDirectoryName = picTempDirectoryName.ToLowerInvariant().Replace("_l2.zmdf", "").ToUpperInvariant();
                    picTempDirectoryName = picTempDirectoryName.ToLowerInvariant().Replace("_l3.zmdf", "").ToUpperInvariant();
                }

                string picTempDirectory = System.IO.Path.Combine(picTempDirectorypath, picTempDirectoryName);
                // The temp photo folder is created as well, so enumerating it below does not fail
                // when no photos were ever taken.
                if (!Directory.Exists(picTempDirectory))
                {
                    Directory.CreateDirectory(picTempDirectory);
                }

                // Alle Photos löschen und neu kopieren
                var directoryInfo = new DirectoryInfo(picDirectory);
                // The target photo folder is emptied first, files and subfolders alike, so photos
                // removed from the temp folder also disappear from the saved copy. Only top-level
                // files are copied back below, so no subfolders remain. If copying fails after
                // this point, the target folder holds only the photos copied so far.
                foreach (var image in directoryInfo.GetFiles())
                {
                    image.Delete();
                }
                foreach (var image in directoryInfo.GetDirectories())
                {
                    image.Delete(true);
                }

                var directoryTempInfo = new DirectoryInfo(picTempDirectory);
                foreach (var image in directoryTempInfo.GetFiles())
                {
                    // CopyTo does not overwrite, which works here because the folder was emptied
                    // above.
                    image.CopyTo(System.IO.Path.Combine(picDirectory, image.Name));
                }

                // The change flags are cleared only after the database file and every photo have
                // been copied. If any step throws, HasChanges stays true on the database and its
                // jobs, so the save items keep their state and the save can be run again.
                openDatabase.HasChanges = false;

                foreach (var job in openDatabase.OpenJobs)
                {
                    job.HasChanges = false;
                }

                // The single-database save item is turned off only when the saved database is the
                // selected one. Other databases get their save state from HasChanges when they are
                // selected.
                if (SelectedDatabase != null && SelectedDatabase.TempId == openDatabase.TempId)
                {
                    MenuSaveDatabaseEnabled = false;
                }

                // The cleared flag is persisted through the service after the files are in place.
                // If this call throws, the catch still reports a failed save, although the files
                // were already copied and the local flags already cleared.
                await _openDatabaseService.SetOpenDatabaseHasChangesAsync(openDatabase.TempId, false);

                // This is recomputed after each database, so "Save All" turns off once the last
                // changed database is saved.
                MenuSaveAllDatabasesEnabled = _dataBaseViewModel.OpenDatabases.Count(x => x.HasChanges) > 0;
                
            }
            catch (Exception err)
            {
                _logger.LogError(err, "Fehler beim Speichern der Datenbank");
                // The failure is not rethrown, so SaveAllDatabases goes on with the next database
                // after the alert.
                WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, string.Format(Text.Err_Save_Database, openDatabase.Filename)));
            }
        }
    }

    /// <summary>
    /// Handles partial property change notification for <see cref="IsPinnedDatabase"/>.
    /// Automatically persists the pinned state to application settings.
    /// </summary>
    /// <param name="value">The new pinned state value.</param>
    /// <remarks>
    /// <para>
    /// This method is automatically called by the ObservableProperty source generator
    /// when IsPinnedDatabase value changes. It persists the state under the "IsPinnedDatabase" setting.
    /// </para>
    /// </remarks>
    partial void OnIsPinnedDatabaseChanged(bool value)
    {
        // The generated setter calls this only on an actual change, so assigning the current value
        // saves nothing.
        _settingsService.SetAndSave("IsPinnedDatabase", value);
    }

    /// <summary>
    /// Handles partial property change notification for <see cref="IsPinnedMap"/>.
    /// Automatically persists the pinned state to application settings.
    /// </summary>
    /// <param name="value">The new pinned state value.</param>
    /// <remarks>
    /// <para>
    /// This method is automatically called by the ObservableProperty source generator
    /// when IsPinnedMap value changes. It persists the state under the "IsPinnedMap" setting.
    /// </para>
    /// </remarks>
    partial void OnIsPinnedMapChanged(bool value)
    {
        _settingsService.SetAndSave("IsPinnedMap", value);
    }

    /// <summary>
    /// Handles partial property change notification for <see cref="IsPinnedData"/>.
    /// Automatically persists the pinned state to application settings.
    /// </summary>
    /// <param name="value">The new pinned state value.</param>
    /// <remarks>
    /// <para>
    /// This method is automatically called by the ObservableProperty source generator
    /// when IsPinnedData value changes. It persists the state under the "IsPinnedData" setting.
    /// </para>
    /// </remarks>
    partial void OnIsPinnedDataChanged(bool value)
    {
        _settingsService.SetAndSave("IsPinnedData", value);
    }

    /// <summary>
    /// Handles partial property change notification for <see cref="IsPinnedDetails"/>.
    /// Automatically persists the pinned state to application settings.
    /// </summary>
    /// <param name="value">The new pinned state value.</param>
    /// <remarks>
    /// <para>
    /// This method is automatically called by the ObservableProperty source generator
    /// when IsPinnedDetails value changes. It persists the state under the "IsPinnedDetails" setting.
    /// </para>
    /// </remarks>
    partial void OnIsPinnedDetailsChanged(bool value)
    {
        _settingsService.SetAndSave("IsPinnedDetails", value);
    }

    /// <summary>
    /// Handles partial property change notification for <see cref="IsPinnedChart"/>.
    /// Automatically persists the pinned state to application settings and updates user preference.
    /// </summary>
    /// <param name="value">The new pinned state value of the chart.</param>
    /// <remarks>
    /// <para>
    /// This method is automatically called by the ObservableProperty source generator
    /// when IsPinnedChart value changes. It persists the state under the "View_IsPinnedChart" setting.
    /// </para>
    /// <para>
    /// When the chart pin state changes while chart is available,
    /// it updates the Chart_UserHiddenByChoice preference.
    /// </para>
    /// </remarks>
    partial void OnIsPinnedChartChanged(bool value)
    {
        // This also runs for changes made in code, such as those in JobSelectedHandler. The
        // generated setter calls it only when the value actually changes.
        _settingsService.SetAndSave("View_IsPinnedChart", value);
        
        // If user manually changes the chart pin state, update the preference
        if (IsChartAvailable)
        {
            // The value is stored inverted: pinning the chart saves false and unpinning saves
            // true. JobSelectedHandler reads it to decide whether to show the chart for ZDR jobs.
            _settingsService.SetAndSave("Chart_UserHiddenByChoice", !value);
            _logger.LogDebug("Chart visibility changed by user. IsPinned: {IsPinned}, UserHiddenByChoice: {Hidden}", value, !value);
        }
    }
}
