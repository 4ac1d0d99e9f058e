/*
 * Main-window view model that turns selection messages from the database tree and data views into
 * menu state, and passes most menu commands on as messenger messages for other parts of the UI to
 * handle. InitializeAsync must run first. It initializes the five child view models, loads the pin
 * states and registers the handlers that keep two selections current. SelectedDatabase/SelectedJob
 * drive saving and exports, while SelectedDatabaseEx/SelectedJobEx drive the explorer and
 * remove-from-list commands. Saving closes the database provider, copies a database's temp file
 * and picture folder back over the original, and then reopens the selected non-ZDR database. Pin
 * states are written to the settings service on every change, and the chart pane is tied to ZDR
 * databases and a remembered user choice.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Properties;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Text = MappingTools.Properties.Text;

namespace MappingTools.ViewModels
{
    /// <summary>
    /// MainViewModel implementiert das MVVM-Pattern für das Hauptfenster.
    /// Enthält alle UI-spezifischen Eigenschaften und Commands.
    /// </summary>
    public partial class MainViewModel : BaseViewModel
    {
        #region Fields
        private readonly IDatabaseProvider _databaseProvider;
        private readonly IDatabaseInfoService _databaseInfoService;
        private readonly IJobService _jobService;
        private readonly ISettingsService _settingsService;
        private readonly Microsoft.Extensions.Logging.ILogger<MainViewModel> _logger;
        /// <summary>
        /// Child view models of the docked panes. InitializeAsync initializes each one in turn, and
        /// DataBaseViewModel.OpenDatabases is the list every handler below searches by TempId.
        /// </summary>
        [ObservableProperty] private DataBaseViewModel _dataBaseViewModel;
        [ObservableProperty] private DataViewModel _dataViewModel;
        [ObservableProperty] private MapViewModel _mapViewModel;
        [ObservableProperty] private DetailsViewModel _detailsViewModel;
        [ObservableProperty] private ChartViewModel _chartViewModel;
        private readonly IOpenDatabaseService _openDatabaseService;

        /// <summary>
        /// Menu state bound by the view. Each selection handler first resets its flags and then
        /// sets them again from the database it finds, so a database that is not found leaves every
        /// entry disabled.
        /// </summary>
        [ObservableProperty] private string _menuSaveDatabase;
        [ObservableProperty] private bool _menuSaveDatabaseEnabled;
        [ObservableProperty] private bool _menuSaveDatabaseVisible;
        [ObservableProperty] private bool _menuSaveAllDatabasesEnabled;
        [ObservableProperty] private bool _menuOpenDatabaseInExplorer;
        [ObservableProperty] private bool _menuRemoveFromList;
        [ObservableProperty] private bool _menuExportKmz;
        [ObservableProperty] private bool _menuExportExcel;
        [ObservableProperty] private bool _menuExportExcelZdr;
        [ObservableProperty] private bool _menuExportReport;

        /// <summary>
        /// Main selection, set only by JobSelectedHandler and OpenJobHasChangesHandler and read by
        /// the save and export commands.
        /// </summary>
        [ObservableProperty] private OpenDatabase _selectedDatabase;
        [ObservableProperty] private OpenJob _selectedJob;
        /// <summary>
        /// Context-menu target, set by the *SelectedForMenu handlers and kept apart from the main
        /// selection so right-clicking an entry does not change what save and export act on.
        /// </summary>
        [ObservableProperty] private OpenDatabase _selectedDatabaseEx;
        [ObservableProperty] private OpenJob _selectedJobEx;

        [ObservableProperty] private string _language;
        [ObservableProperty] private StatusBarMean _statusBarMean;

        // Pin state for docking windows
        [ObservableProperty] private bool _isPinnedDatabase;
        [ObservableProperty] private bool _isPinnedMap;
        [ObservableProperty] private bool _isPinnedData;
        [ObservableProperty] private bool _isPinnedDetails;
        [ObservableProperty] private bool _isPinnedChart;
        /// <summary>
        /// True only while the selected job belongs to a ZDR database. OnIsPinnedChartChanged
        /// checks it to tell a user's toggle apart from the automatic show and hide.
        /// </summary>
        [ObservableProperty] private bool _isChartAvailable;

        #endregion


        #region Constructor
        /// <summary>
        /// Konstruktor mit Dependency Injection für alle benötigten Services.
        /// </summary>
        public MainViewModel(
            IDatabaseProvider databaseProvider,
            IDatabaseInfoService databaseInfoService,
            IJobService jobService,
            ISettingsService settingsService,
            Microsoft.Extensions.Logging.ILogger<MainViewModel> logger,
            DataBaseViewModel dataBaseViewModel,
            DataViewModel dataViewModel,
            MapViewModel mapViewModel,
            DetailsViewModel detailsViewModel,
            ChartViewModel chartViewModel,
            IOpenDatabaseService openDatabaseService)
        {
            _databaseProvider = databaseProvider;
            _databaseInfoService = databaseInfoService;
            _jobService = jobService;
            _settingsService = settingsService;
            _logger = logger;
            _dataViewModel = dataViewModel;
            _mapViewModel = mapViewModel;
            _detailsViewModel = detailsViewModel;
            _chartViewModel = chartViewModel;
            _openDatabaseService = openDatabaseService;

            var version = Assembly.GetExecutingAssembly().GetName().Version;
            if (version != null)
            {
                Title = $"MappingTools - {version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
            }
            else
            {
                Title = "MappingTools";
            }

            DataBaseViewModel = dataBaseViewModel;
            DataViewModel = dataViewModel;
            StatusBarMean = new StatusBarMean();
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
        #endregion


        #region Commands
        /// <summary>
        /// Closes the provider's open database before closing the main window.
        /// </summary>
        [RelayCommand]
        public void Exit()
        {
            _databaseProvider.CloseDatabase();
            Application.Current.MainWindow.Close();
        }

        /// <summary>
        /// This command and the other message-only commands do no work here. They send a message
        /// that a registered recipient elsewhere acts on, and nothing happens if no recipient is
        /// registered.
        /// </summary>
        [RelayCommand]
        public void OpenDatabase()
        {
            WeakReferenceMessenger.Default.Send(new OpenDatabaseMessage());
        }

        [RelayCommand]
        public void ImportZdr()
        {
            WeakReferenceMessenger.Default.Send(new ImportZdrMessage());
        }

        [RelayCommand]
        public void ExportZdr()
        {
            WeakReferenceMessenger.Default.Send(new ExportZdrMessage());
        }

        [RelayCommand]
        public void OpenSettings()
        {
            WeakReferenceMessenger.Default.Send(new OpenSettingsMessage());
        }

        [RelayCommand]
        public void OpenProfiles()
        {
            WeakReferenceMessenger.Default.Send(new OpenProfilesMessage());
        }

        [RelayCommand]
        public void OpenAbout()
        {
            WeakReferenceMessenger.Default.Send(new OpenAboutMessage());
        }

        [RelayCommand]
        public void OpenCopy()
        {
            WeakReferenceMessenger.Default.Send(new OpenCopyMessage());
        }

        [RelayCommand]
        public void MapExportImage()
        {
            WeakReferenceMessenger.Default.Send(new ExportMapAsImageMessage());
        }

        /// <summary>
        /// Guarded by the menu flag rather than by the command's CanExecute, so calling the command
        /// while the flag is false does nothing.
        /// </summary>
        [RelayCommand]
        public async Task SaveAllDatabases()
        {
            if (MenuSaveAllDatabasesEnabled)
            {
                foreach (var openDatabase in _dataBaseViewModel.OpenDatabases)
                {
                    if (openDatabase.HasChanges)
                    {
                        // SaveOpenDatabaseAsync closes the provider's database, so the loop may
                        // close it several times before the reopen below.
                        await SaveOpenDatabaseAsync(openDatabase);
                    }
                }

                // Reopens the selected database from its temp copy because saving closed the
                // provider. ZDR databases are skipped here, and the reopen happens even when no
                // database had changes.
                if (SelectedDatabase != null && SelectedDatabase.DeviceType != "ZDR")
                {
                    // Datenbank wieder öffnen
                    string tempDatabasePath = Path.Combine(SelectedDatabase.TempPath, SelectedDatabase.Filename);
                    _databaseProvider.OpenDatabase(tempDatabasePath);
                }
            }
        }

        /// <summary>
        /// Saves only when the menu entry is enabled and the selected database reports changes.
        /// </summary>
        [RelayCommand]
        public async Task SaveSelectedDatabase()
        {
            if (MenuSaveDatabaseEnabled && SelectedDatabase.HasChanges)
            {
                await SaveOpenDatabaseAsync(SelectedDatabase);

                string tempDatabasePath = Path.Combine(SelectedDatabase.TempPath, SelectedDatabase.Filename);
                // Same reopen as in SaveAllDatabases: the save closed the provider, so a non-ZDR
                // selection is opened again from TempPath plus Filename.
                if (SelectedDatabase.DeviceType != "ZDR")
                {
                    _databaseProvider.OpenDatabase(tempDatabasePath);
                }
            }
        }

        [RelayCommand]
        public void OpenExplorer()
        {
            if (SelectedDatabaseEx != null)
            {
                string path = SelectedDatabaseEx.Path;

                // Hands the path to the shell with UseShellExecute, so Windows opens it with its
                // default handler rather than starting it as an executable.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = path,
                    UseShellExecute = true
                });
            }
        }

        /// <summary>
        /// Removes either the context-menu job or, when no job is set, the whole context-menu
        /// database. A job removal that succeeds clears both Ex fields, and one that is declined or
        /// fails leaves SelectedJobEx set, so the second block never runs after the first has been
        /// entered.
        /// </summary>
        [RelayCommand]
        public async Task RemoveFromList()
        {
            if (SelectedJobEx != null && SelectedDatabaseEx != null)
            {
                // Sends the confirmation synchronously and reads the answer from the returned
                // message.
                var result = WeakReferenceMessenger.Default.Send(new ConfirmMessage(Text.Common_Question, string.Format(Text.Job_RemoveFromList_Question, SelectedJobEx.Name)));

                // Nothing is removed unless a recipient replied with true. A missing reply counts
                // as no.
                if (result.HasReceivedResponse && result.Response == true)
                {
                    // The service removes the job first. The two view models are updated only if
                    // it reports success, which keeps the lists in step with the service.
                    if (await _openDatabaseService.RemoveJobAsync(SelectedDatabaseEx.TempId, SelectedJobEx.JobId))
                    {
                        _dataBaseViewModel.RemoveJob(SelectedDatabaseEx.TempId, SelectedJobEx.JobId);
                        _dataViewModel.RemoveJob(SelectedDatabaseEx.TempId, SelectedJobEx.JobId);

                        // When the removed job is also the main selection, the main selection and
                        // its save entry are cleared so save and export cannot act on a job that
                        // is no longer listed.
                        if (SelectedDatabase != null && SelectedJob != null && SelectedDatabase.TempId == SelectedDatabaseEx.TempId && SelectedJob.JobId == SelectedJobEx.JobId)
                        {
                            MenuSaveDatabaseEnabled = false;
                            SelectedDatabase = null;
                            SelectedJob = null;
                        }

                        SelectedDatabaseEx = null;
                        SelectedJobEx = null;
                    }
                }
            }

            if (SelectedJobEx == null && SelectedDatabaseEx != null)
            {
                var result = WeakReferenceMessenger.Default.Send(new ConfirmMessage(Text.Common_Question, string.Format(Text.Database_RemoveFromList_Question, SelectedDatabaseEx.Filename)));

                if (result.HasReceivedResponse && result.Response == true)
                {
                    if (await _openDatabaseService.RemoveDatabaseAsync(SelectedDatabaseEx.TempId))
                    {
                        _dataBaseViewModel.RemoveDatabase(SelectedDatabaseEx.TempId);
                        _dataViewModel.RemoveDatabase(SelectedDatabaseEx.TempId);

                        // Removing a database clears the main selection if any of its jobs was
                        // selected, because only TempId is compared.
                        if (SelectedDatabase != null && SelectedDatabase.TempId == SelectedDatabaseEx.TempId)
                        {
                            MenuSaveDatabaseEnabled = false;
                            SelectedDatabase = null;
                            SelectedJob = null;
                        }

                        SelectedDatabaseEx = null;
                        SelectedJobEx = null;
                    }
                }
            }
        }

        /// <summary>
        /// Export commands need a main selection and send the database and job together as a tuple.
        /// Without a selection they do nothing.
        /// </summary>
        [RelayCommand]
        public void ExportGoogleEarth()
        {
            if (SelectedJob != null && SelectedDatabase != null)
            {
                WeakReferenceMessenger.Default.Send(new ExportGoogleEarthMessage(new Tuple<OpenDatabase, OpenJob>(SelectedDatabase, SelectedJob)));
            }
        }

        [RelayCommand]
        public void ExportExcel()
        {
            if (SelectedJob != null && SelectedDatabase != null)
            {
                WeakReferenceMessenger.Default.Send(new ExportExcelMessage(new Tuple<OpenDatabase, OpenJob>(SelectedDatabase, SelectedJob)));
            }
        }

        [RelayCommand]
        public void ExportReport()
        {
            if (SelectedJob != null && SelectedDatabase != null)
            {
                WeakReferenceMessenger.Default.Send(new ExportReportMessage(new Tuple<OpenDatabase, OpenJob>(SelectedDatabase, SelectedJob)));
            }
        }

        [RelayCommand]
        public void OpenHelp()
        {
            WeakReferenceMessenger.Default.Send(new OpenHelpMessage());
        }

        [RelayCommand]
        public void OpenLogFolder()
        {
            WeakReferenceMessenger.Default.Send(new OpenLogFolderMessage());
        }

        #endregion


        #region Initialize
        /// <summary>
        /// Initialisiert das ViewModel und seine Child-ViewModels.
        /// </summary>
        public override async Task InitializeAsync(object sender)
        {
            // The child view models are initialized one after another in this order. Each awaits
            // the previous one, so a failure stops the ones after it.
            await base.InitializeAsync(sender);
            await Task.Delay(1);

            // Child-ViewModels initialisieren
            await DataBaseViewModel.InitializeAsync(sender);
            await DataViewModel.InitializeAsync(sender);
            await MapViewModel.InitializeAsync(sender);
            await DetailsViewModel.InitializeAsync(sender);
            await ChartViewModel.InitializeAsync(sender);

            // Einstellungen laden
            Language = Settings.Default.Culture;
            // Loading a pin state that differs from the current value raises its OnIs...Changed
            // method, which writes the same value straight back to the settings.
            IsPinnedDatabase = _settingsService.Get<bool>("IsPinnedDatabase", true);
            IsPinnedMap = _settingsService.Get<bool>("IsPinnedMap", true);
            IsPinnedData = _settingsService.Get<bool>("IsPinnedData", true);
            IsPinnedDetails = _settingsService.Get<bool>("IsPinnedDetails", true);
            // Chart pin state is not read from the settings. It starts hidden and is set by
            // JobSelectedHandler when a ZDR job is selected.
            IsPinnedChart = false; // Chart startet standardmäßig versteckt
            IsChartAvailable = false;

            // Messages registrieren
            if (!WeakReferenceMessenger.Default.IsRegistered<StatusBarMessage>(this))
            {
                // Each status bar message replaces the whole StatusBarMean object with the
                // message's value.
                WeakReferenceMessenger.Default.Register<StatusBarMessage>(this, (_, message) => StatusBarMean = message.Value);
            }

            // The IsRegistered guards let InitializeAsync run more than once without registering
            // the same message type twice for this recipient, which the messenger does not allow.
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

        #endregion


        #region Property Changed Handlers
        /// <summary>
        /// Each pin change is saved immediately under its own key, so the docking layout survives a
        /// restart without any explicit save step.
        /// </summary>
        partial void OnIsPinnedDatabaseChanged(bool value)
        {
            _settingsService.SetAndSave<bool>("IsPinnedDatabase", value);
        }

        partial void OnIsPinnedMapChanged(bool value)
        {
            _settingsService.SetAndSave<bool>("IsPinnedMap", value);
        }

        partial void OnIsPinnedDataChanged(bool value)
        {
            _settingsService.SetAndSave<bool>("IsPinnedData", value);
        }

        partial void OnIsPinnedDetailsChanged(bool value)
        {
            _settingsService.SetAndSave<bool>("IsPinnedDetails", value);
        }

        /// <summary>
        /// Every chart toggle is saved, but it is recorded as a user choice only while the chart is
        /// available. JobSelectedHandler sets IsChartAvailable before it changes IsPinnedChart, so
        /// an automatic show writes UserHiddenByChoice false, an automatic hide writes true, and
        /// hiding for a non-ZDR database writes nothing.
        /// </summary>
        partial void OnIsPinnedChartChanged(bool value)
        {
            _settingsService.SetAndSave<bool>("View_IsPinnedChart", value);

            if (IsChartAvailable)
            {
                _settingsService.SetAndSave<bool>("Chart_UserHiddenByChoice", !value);
                _logger.LogDebug("Chart visibility changed by user. IsPinned: {IsPinned}, UserHiddenByChoice: {Hidden}", value, !value);
            }
        }
        #endregion


        #region Event Handlers
        /// <summary>
        /// Both menu entries are disabled first and enabled again only if the database in the
        /// message is still in OpenDatabases. A match sets it as the context-menu target with no
        /// job.
        /// </summary>
        private async void DatabaseSelectedForMenuHandler(object recipient, DatabaseSelectedForMenuMessage message)
        {
            MenuOpenDatabaseInExplorer = false;
            MenuRemoveFromList = false;

            if (message != null && message.Value != null)
            {
                var guid = message.Value.TempId;
                var oDatabase = _dataBaseViewModel.OpenDatabases.FirstOrDefault(x => x.TempId == guid);
                if (oDatabase != null)
                {
                    MenuOpenDatabaseInExplorer = true;
                    MenuRemoveFromList = true;
                    SelectedDatabaseEx = oDatabase;
                    SelectedJobEx = null;

                    // Lets the sender ask for removal right away. With no job set, RemoveFromList
                    // takes the database branch and asks for confirmation first.
                    if (message.ExecuteRemoveFromlist)
                    {
                        await RemoveFromList();
                    }
                }
            }
        }

        /// <summary>
        /// Same as the database handler, but also looks up the job by JobId inside the matched
        /// database.
        /// </summary>
        private async void JobSelectedForMenuHandler(object recipient, JobSelectedForMenuMessage message)
        {
            MenuOpenDatabaseInExplorer = false;
            MenuRemoveFromList = false;

            if (message != null && message.Value != null)
            {
                var guid = message.Value.TempId;
                var oDatabase = _dataBaseViewModel.OpenDatabases.FirstOrDefault(x => x.TempId == guid);
                if (oDatabase != null)
                {
                    MenuOpenDatabaseInExplorer = true;
                    MenuRemoveFromList = true;
                    SelectedDatabaseEx = oDatabase;
                    // If no job matches, SelectedJobEx becomes null, and a following
                    // RemoveFromList then offers to remove the whole database instead of the job.
                    SelectedJobEx = oDatabase.OpenJobs.FirstOrDefault(c => c.JobId == message.Value.JobId);

                    if (message.ExecuteRemoveFromlist)
                    {
                        await RemoveFromList();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all save, export and chart state from scratch for the newly selected job. A
        /// null Value leaves everything reset and hides the chart.
        /// </summary>
        private void JobSelectedHandler(object recipient, JobSelectedMessage message)
        {
            MenuSaveDatabase = string.Empty;
            MenuSaveDatabaseEnabled = false;
            MenuSaveDatabaseVisible = false;
            MenuSaveAllDatabasesEnabled = false;
            MenuExportKmz = false;
            MenuExportExcel = false;
            MenuExportExcelZdr = false;
            MenuExportReport = false;
            SelectedDatabase = null;
            SelectedJob = null;       
            IsChartAvailable = false;

            // Save-all depends on every open database, not on the selection, so it is computed
            // even when the message carries no job.
            MenuSaveAllDatabasesEnabled = _dataBaseViewModel.OpenDatabases.Count(x => x.HasChanges == true) > 0;

            if (message.Value != null)
            {
                var guid = message.Value.TempId;
                var oDatabase = _dataBaseViewModel.OpenDatabases.FirstOrDefault(x => x.TempId == guid);
                if (oDatabase != null)
                {
                    MenuSaveDatabase = Text.Button_Save + " " + oDatabase.Filename;
                    MenuSaveDatabaseEnabled = oDatabase.HasChanges;
                    MenuSaveDatabaseVisible = true;
                    // KMZ export is offered when the sender reports geo data or the database is
                    // ZDR. For example, a ZDR job without geo data still gets KMZ but no plain
                    // Excel export.
                    MenuExportKmz = message.HasGeoData || oDatabase.DeviceType == "ZDR";
                    SelectedDatabase = oDatabase;
                    SelectedJob = oDatabase.OpenJobs.FirstOrDefault(c => c.JobId == message.Value.JobId);
                    // Excel export for non-ZDR databases, and ZDR Excel and report for ZDR
                    // databases. All three also need the job to be found in the database's
                    // OpenJobs.
                    MenuExportExcel = SelectedJob != null && oDatabase.DeviceType != "ZDR";
                    MenuExportExcelZdr = SelectedJob != null && oDatabase.DeviceType == "ZDR";
                    MenuExportReport = SelectedJob != null && oDatabase.DeviceType == "ZDR";

                    // Chart is only available for ZDR databases
                    if (oDatabase.DeviceType == "ZDR")
                    {
                        IsChartAvailable = true;
                        
                        // Auto-show Chart wenn ZDR und User es nicht manuell versteckt hat
                        var userHiddenByChoice = _settingsService.Get<bool>("Chart_UserHiddenByChoice", false);
                        
                        // The stored user choice defaults to false, so the chart is shown for a
                        // ZDR job until the user has hidden it while a ZDR job was selected.
                        if (!userHiddenByChoice)
                        {
                            // User hat es nicht manuell versteckt → automatisch anzeigen
                            IsPinnedChart = true;
                            _logger.LogDebug("Chart auto-shown. DeviceType: {DeviceType}", oDatabase.DeviceType);
                        }
                        else
                        {
                            // User hatte es manuell versteckt → versteckt lassen
                            IsPinnedChart = false;
                            _logger.LogDebug("Chart auto-hidden (user preference). DeviceType: {DeviceType}", oDatabase.DeviceType);
                        }
                    }
                    else
                    {
                        // Nicht-ZDR Datenbank → Chart nicht verfügbar und verstecken
                        IsChartAvailable = false;
                        // IsChartAvailable is already false here, so this hide does not overwrite
                        // the stored user choice.
                        IsPinnedChart = false;
                    }
                }
            }
            else
            {
                // Kein Job mehr ausgewählt → Chart verstecken
                IsPinnedChart = false;
            }
        }

        /// <summary>
        /// Clears the save state and main selection at once and rebuilds them after a short delay
        /// from the database and job named in the message tuple's first item.
        /// </summary>
        private async void OpenJobHasChangesHandler(object recipient, OpenJobHasChangesMessage message)
        {
            MenuSaveDatabase = string.Empty;
            MenuSaveDatabaseEnabled = false;
            MenuSaveDatabaseVisible = false;
            MenuSaveAllDatabasesEnabled = false;
            SelectedDatabase = null;
            SelectedJob = null;

            // The 500 ms wait comes before HasChanges is read on the open databases. During the
            // wait the save entries stay disabled and the main selection stays empty.
            await Task.Delay(500);
            MenuSaveAllDatabasesEnabled = _dataBaseViewModel.OpenDatabases.Count(x => x.HasChanges == true) > 0;

            if (message.Value != null)
            {
                // Unlike JobSelectedHandler, this handler leaves the export flags and chart state
                // as they were.
                var oDatabase = _dataBaseViewModel.OpenDatabases.FirstOrDefault(x => x.TempId == message.Value.Item1.TempId);
                if (oDatabase != null)
                {
                    MenuSaveDatabase = Text.Button_Save + " " + oDatabase.Filename;
                    MenuSaveDatabaseEnabled = oDatabase.HasChanges;
                    MenuSaveDatabaseVisible = true;
                    SelectedDatabase = oDatabase;
                    SelectedJob = oDatabase.OpenJobs.FirstOrDefault(c => c.JobId == message.Value.Item1.JobId);
                }
            }
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Writes one database back to its original location. The steps are: close the provider,
        /// copy the temp file over FullFilename, empty the original picture folder, copy the temp
        /// picture files into it, then clear the change flags. Any exception is logged and shown as
        /// an alert, and the change flags stay set because they are cleared only after the copies.
        /// </summary>
        private async Task SaveOpenDatabaseAsync(OpenDatabase openDatabase)
        {
            if (openDatabase.HasChanges)
            {
                // Closes the database held by the provider. Callers that need it open again reopen
                // it afterwards.
                _databaseProvider.CloseDatabase();

                try
                {
                    // Overwrites an existing original file.
                    File.Copy(openDatabase.FullTempFilename, openDatabase.FullFilename, true);

                    string srcPath = openDatabase.Path;
                    // Picture folder name for standard databases, for example "Site.zsdf" gives
                    // "SITE_PICS". Lowercasing before Replace makes the extension match ignore
                    // case.
                    string srcFolderName = openDatabase.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    if (openDatabase.DeviceType == "ZDR")
                    {
                        // ZDR databases use a picture folder without the _PICS suffix, built from
                        // FullFilename with any level suffix removed.
                        srcFolderName = openDatabase.FullFilename.ToLowerInvariant().Replace("_l1.zmdf", "").ToUpperInvariant();
                        srcFolderName = srcFolderName.ToLowerInvariant().Replace("_l2.zmdf", "").ToUpperInvariant();
                        srcFolderName = srcFolderName.ToLowerInvariant().Replace("_l3.zmdf", "").ToUpperInvariant();
                    }

                    string srcFullPath = Path.Combine(srcPath, srcFolderName);
                    if (!Directory.Exists(srcFullPath))
                    {
                        Directory.CreateDirectory(srcFullPath);
                    }

                    string destPath = openDatabase.TempPath;
                    // Same naming applied to the temp folder, which is the source of the pictures.
                    string destFolderName = openDatabase.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    if (openDatabase.DeviceType == "ZDR")
                    {
                        // For example "Run_L2.zmdf" gives "RUN_L2.ZMDF" after the first step and
                        // "RUN" after the second, and the third step leaves it unchanged.
                        destFolderName = openDatabase.Filename.ToLowerInvariant().Replace("_l1.zmdf", "").ToUpperInvariant();
                        destFolderName = destFolderName.ToLowerInvariant().Replace("_l2.zmdf", "").ToUpperInvariant();
                        destFolderName = destFolderName.ToLowerInvariant().Replace("_l3.zmdf", "").ToUpperInvariant();
                    }

                    string destFullPath = Path.Combine(destPath, destFolderName);
                    if (!Directory.Exists(destFullPath))
                    {
                        Directory.CreateDirectory(destFullPath);
                    }

                    // Empties the original picture folder, including its subfolders, so pictures
                    // removed in the temp copy do not survive the save.
                    var srcDir = new DirectoryInfo(srcFullPath);
                    foreach (var srcFile in srcDir.GetFiles())
                    {
                        srcFile.Delete();
                    }
                    foreach (var srcSubDir in srcDir.GetDirectories())
                    {
                        srcSubDir.Delete(true);
                    }

                    // Copies only the top-level files of the temp folder. CopyTo does not
                    // overwrite, which works here because the target folder was emptied just
                    // before.
                    var destDir = new DirectoryInfo(destFullPath);
                    foreach (var file in destDir.GetFiles())
                    {
                        file.CopyTo(Path.Combine(srcFullPath, file.Name));
                    }

                    // Change flags are cleared on the database and all its jobs only after every
                    // copy has succeeded.
                    openDatabase.HasChanges = false;
                    foreach (var job in openDatabase.OpenJobs)
                    {
                        job.HasChanges = false;
                    }

                    // Disables the single-save entry only when the saved database is the main
                    // selection.
                    if (SelectedDatabase != null && SelectedDatabase.TempId == openDatabase.TempId)
                    {
                        MenuSaveDatabaseEnabled = false;
                    }

                    // Also resets the stored change state in the open-database service, then
                    // recomputes save-all from the remaining open databases.
                    await _openDatabaseService.SetOpenDatabaseHasChangesAsync(openDatabase.TempId, false);

                    MenuSaveAllDatabasesEnabled = _dataBaseViewModel.OpenDatabases.Count(x => x.HasChanges == true) > 0;
                }
                catch (Exception ex)
                {
                    // Errors are not rethrown. SaveAllDatabases therefore goes on with the next
                    // database after a failed one.
                    _logger.LogError(ex, "Fehler beim Speichern der Datenbank");
                    WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, string.Format(Text.Err_Save_Database, openDatabase.Filename)));
                }
            }
        }
        #endregion
    }
}
