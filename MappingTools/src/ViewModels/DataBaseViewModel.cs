/*
 * Keeps the tree of open database files and their jobs, and turns tree actions into
 * WeakReferenceMessenger messages for other views. InitializeAsync must run first: it fills the
 * device-type filter list, loads the databases already open from IOpenDatabaseService and
 * registers the message handlers. Whenever a job is selected, removed or checked, a SelectedJob is
 * built by pairing the OpenJob with the OpenDatabase that has the same TempId. The open, import
 * and export flows each show a file dialog, check the chosen path against USB drives, then replace
 * OpenDatabases with the service's result. SelectionChanged and CheckedSelectionChanged return
 * early while IsBusy is set, and several handlers set IsBusy while they change selection or check
 * state.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Settings = MappingTools.Properties.Settings;

namespace MappingTools.ViewModels;

public partial class DataBaseViewModel : BaseViewModel
{
    /// <summary>
    /// Services injected by the constructor; the import, export and open flows reach files and
    /// databases only through them.
    /// </summary>
    private readonly IDatabaseProvider _databaseProvider;
    private readonly IDatabaseInfoService _databaseInfoService;
    private readonly IJobService _jobService;
    private readonly ILogger<DataBaseViewModel> _logger;
    private readonly IOpenDatabaseService _openDatabaseService;
    private readonly IImportZdrService _importZdrService;
    private readonly ISettingsService _settingsService;
    private readonly IExcelExportService _excelExportService;

    /// <summary>
    /// Only stores the services and creates empty collections; nothing is loaded until
    /// InitializeAsync runs.
    /// </summary>
    public DataBaseViewModel(
        IDatabaseProvider databaseProvider,
        IDatabaseInfoService databaseInfoService,
        IJobService jobService,
        ILogger<DataBaseViewModel> logger,
        IOpenDatabaseService openDatabaseService,
        IImportZdrService importZdrService,
        ISettingsService settingsService,
        IExcelExportService excelExportService)
    {
        _databaseProvider = databaseProvider;
        _databaseInfoService = databaseInfoService;
        _jobService = jobService;
        _logger = logger;
        _openDatabaseService = openDatabaseService;
        _importZdrService = importZdrService;
        _settingsService = settingsService;
        _excelExportService = excelExportService;

        // Both collections start empty and are later replaced as a whole rather than edited item
        // by item.
        OpenDatabases = new ObservableCollection<OpenDatabase>();
        DeviceTypes = new ObservableCollection<SelectedDeviceType>();
        SelectedJob = null;
    }

    /// <summary>
    /// Runs the same dialog flow that OpenDatabaseHandler runs when an OpenDatabaseMessage arrives.
    /// </summary>
    [RelayCommand]
    public async Task OpenDatabase()
    {
        await OpenDatabaseAsync();
    }

    /// <summary>
    /// Handles three shapes of event args: a swap (one removed, one added), a first selection (none
    /// removed, one added) and a clear (one removed, none added); any other counts are ignored.
    /// </summary>
    [RelayCommand]
    public void SelectionChanged(SelectionChangedEventArgs args)
    {
        if (IsBusy) return;

        // Swap case: if the newly selected item is a checked job, JobSelectedInDatabaseViewMessage
        // is sent as well, which the first-selection branch below never does.
        if (args.RemovedItems.Count == 1 && args.AddedItems.Count == 1)
        {
            var added = args.AddedItems[0];

            if (added is OpenJob openJob)
            {
                // A job is now selected, so the menu's database selection is cleared before the
                // job is published.
                WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(null));

                // The parent database is found by TempId; if none matches, no job message is sent
                // and SelectedJob keeps its old value.
                var od = OpenDatabases
                    .FirstOrDefault(x => x.TempId == openJob.TempId);

                if (od != null)
                {
                    var tempSelectedJob = new SelectedJob
                    {
                        JobId = openJob.JobId,
                        InfoId = od.InfoId,
                        Name = openJob.Name,
                        Path = od.Path,
                        Filename = od.Filename,
                        DeviceType = od.DeviceType,
                        TempPath = od.TempPath,
                        TempId = od.TempId
                    };

                    // IsChecked is nullable, so both null and false skip the extra message; only
                    // true sends it.
                    if (openJob.IsChecked.HasValue)
                    {
                        if (openJob.IsChecked.Value)
                            WeakReferenceMessenger.Default.Send(new JobSelectedInDatabaseViewMessage(tempSelectedJob));
                    }

                    SelectedJob = tempSelectedJob;
                    WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(SelectedJob)); // Must be sent here, instead of SelectedJob change, because of audiolog
                }
            }

            // When the added item is a database, the cast succeeds and it becomes the menu's
            // database; for an OpenJob the cast gives null and nothing is sent here.
            var addedDatabase = args.AddedItems[0] as OpenDatabase;

            if (addedDatabase != null) WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(addedDatabase));
        }

        // First selection: same steps as the swap case, without the
        // JobSelectedInDatabaseViewMessage.
        if (args.RemovedItems.Count == 0 && args.AddedItems.Count == 1)
        {
            var added = args.AddedItems[0];

            if (added is OpenJob openJob)
            {
                WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(null));

                var od = OpenDatabases
                    .FirstOrDefault(x => x.TempId == openJob.TempId);

                if (od != null)
                {
                    var selectedJob = new SelectedJob
                    {
                        JobId = openJob.JobId,
                        InfoId = od.InfoId,
                        Name = openJob.Name,
                        Path = od.Path,
                        Filename = od.Filename,
                        DeviceType = od.DeviceType,
                        TempPath = od.TempPath,
                        TempId = od.TempId
                    };

                    SelectedJob = selectedJob;
                    WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(SelectedJob)); // Must be sent here, instead of SelectedJob change, because of audiolog
                }
            }

            var addedDatabase = args.AddedItems[0] as OpenDatabase;

            if (addedDatabase != null) WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(addedDatabase));
        }

        // Nothing selected any more, so both the job and the database menu selections are cleared.
        if (args.RemovedItems.Count == 1 && args.AddedItems.Count == 0)
        {
            SelectedJob = null;
            WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(SelectedJob));
            WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(null));
        }
    }

    /// <summary>
    /// Rebuilds the full list of checked jobs across every open database on each call, instead of
    /// tracking which checkbox changed.
    /// </summary>
    [RelayCommand]
    public async Task CheckedSelectionChanged()
    {
        if (IsBusy) return;
        try
        {
            IsBusy = true;

            // Yields once so the rest of the method runs as a continuation after IsBusy has been
            // set.
            await Task.Delay(1);

            var selectedJobsList = new List<SelectedJob>();

            foreach (var openDatabase in OpenDatabases)
            {
                foreach (var job in openDatabase.OpenJobs)
                {
                    if (job.IsChecked.HasValue)
                    {
                        if (job.IsChecked.Value)
                        {
                            // One SelectedJob per checked job; a database with three checked jobs
                            // adds three entries that share its path and TempId.
                            selectedJobsList.Add(new SelectedJob
                            {
                                JobId = job.JobId,
                                InfoId = openDatabase.InfoId,
                                Name = job.Name,
                                Path = openDatabase.Path,
                                Filename = openDatabase.Filename,
                                DeviceType = openDatabase.DeviceType,
                                TempPath = openDatabase.TempPath,
                                TempId = openDatabase.TempId
                            });

                            // Called once per checked job, so a database with two checked jobs is
                            // copied to temp twice with the same TempId.
                            await _openDatabaseService.CopyDatabaseToTempAsync(openDatabase.TempId, true);
                        }
                    }
                }
            }

            await Task.Delay(500);

            // Receivers get the complete current set, which is an empty list when no job is
            // checked.
            WeakReferenceMessenger.Default.Send(new JobCheckedSelectionChangedMessage(selectedJobsList));
        }
        catch
        {
            // ignored
        }
        finally
        {
            // IsBusy is cleared even when a copy throws, otherwise later selection and check
            // events would keep returning early.
            IsBusy = false;
        }
    }

    /// <summary>
    /// Does not change OpenDatabases itself; it only sends a database or job selection message
    /// whose second argument is true.
    /// </summary>
    [RelayCommand]
    public void RemoveFromList(object value)
    {
        if (value is OpenDatabase database)
        {
            WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(database, true));
        }
        else
        {
            // Any value that is neither an OpenDatabase nor an OpenJob is ignored.
            if (value is OpenJob openJob)
            {
                var parentDatabase = OpenDatabases
                    .FirstOrDefault(x => x.TempId == openJob.TempId);

                if (parentDatabase != null)
                {
                    // Same SelectedJob shape as in SelectionChanged, so receivers get the database
                    // path and temp location along with the job.
                    var selectedJob = new SelectedJob
                    {
                        JobId = openJob.JobId,
                        InfoId = parentDatabase.InfoId,
                        Name = openJob.Name,
                        Path = parentDatabase.Path,
                        Filename = parentDatabase.Filename,
                        DeviceType = parentDatabase.DeviceType,
                        TempPath = parentDatabase.TempPath,
                        TempId = parentDatabase.TempId
                    };

                    WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(selectedJob, true));
                }
            }
        }
    }

    /// <summary>
    /// Both branches open the database file path through the shell; for a job, the parent
    /// database's path is used.
    /// </summary>
    [RelayCommand]
    public void OpenInExplorer(object value)
    {
        if (value is OpenDatabase database)
        {
            var path = database.Path;

            // UseShellExecute lets the operating system pick the program associated with the path
            // instead of starting it as an executable.
            var startInfo = new ProcessStartInfo
            {
                FileName = path,
                UseShellExecute = true
            };

            Process.Start(startInfo);
        }
        else
        {
            if (value is OpenJob openJob)
            {
                var parentDatabase = OpenDatabases
                    .FirstOrDefault(c => c.TempId == openJob.TempId);

                if (parentDatabase != null)
                {
                    var path = parentDatabase.Path;

                    var startInfo = new ProcessStartInfo
                    {
                        FileName = path,
                        UseShellExecute = true
                    };

                    Process.Start(startInfo);
                }
            }
        }
    }

    /// <summary>
    /// Order matters: the filter list and the "All" choice are set before the databases are loaded,
    /// so replacing OpenDatabases reapplies a known filter.
    /// </summary>
    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);
        await Task.Delay(1);

        // The key "All" is the literal that OnSelectedDeviceTypeChanged checks to clear the
        // filter; only the shown Name is localized.
        DeviceTypes.Add(new SelectedDeviceType { DeviceType = "All", Name = MappingTools.Properties.Text.Common_All });
        DeviceTypes.Add(new SelectedDeviceType { DeviceType = "ZRM", Name = "ZRM" });
        DeviceTypes.Add(new SelectedDeviceType { DeviceType = "ZRS", Name = "ZRS" });
        DeviceTypes.Add(new SelectedDeviceType { DeviceType = "ZDR", Name = "ZDR" });

        // Setting this runs OnSelectedDeviceTypeChanged, which removes any filter from the view.
        SelectedDeviceType = DeviceTypes.First(x => x.DeviceType == "All");

        var dbs = await _openDatabaseService.GetAsync();

        // A null result keeps the empty collection made in the constructor.
        if (dbs != null) OpenDatabases = new ObservableCollection<OpenDatabase>(dbs);

        // WeakReferenceMessenger throws if the same recipient registers twice for one message
        // type, so each registration is checked first.
        if (!WeakReferenceMessenger.Default.IsRegistered<OpenDatabaseMessage>(this))
            WeakReferenceMessenger.Default.Register<OpenDatabaseMessage>(this, OpenDatabaseHandler);

        if (!WeakReferenceMessenger.Default.IsRegistered<ImportZdrMessage>(this))
            WeakReferenceMessenger.Default.Register<ImportZdrMessage>(this, ImportZdrHandler);

        if (!WeakReferenceMessenger.Default.IsRegistered<ExportZdrMessage>(this))
            WeakReferenceMessenger.Default.Register<ExportZdrMessage>(this, ExportZdrHandler);

        if (!WeakReferenceMessenger.Default.IsRegistered<JobClosedMessage>(this))
            WeakReferenceMessenger.Default.Register<JobClosedMessage>(this, JobClosedHandler);

        if (!WeakReferenceMessenger.Default.IsRegistered<OpenJobHasChangesMessage>(this))
            WeakReferenceMessenger.Default.Register<OpenJobHasChangesMessage>(this, OpenJobHasChangesHandler);

        if (!WeakReferenceMessenger.Default.IsRegistered<JobSelectedMessage>(this))
            WeakReferenceMessenger.Default.Register<JobSelectedMessage>(this, JobSelectedHandler);
    }

    /// <summary>
    /// Mirrors a job selected elsewhere into the tree: every job's IsSelected is cleared, then only
    /// the job matching both TempId and JobId is marked and its database node expanded.
    /// </summary>
    private void JobSelectedHandler(object recipient, JobSelectedMessage message)
    {
        try
        {
            // Set so that SelectionChanged returns early if the view raises it while these flags
            // change.
            IsBusy = true;
            
            foreach (var openDatabase in OpenDatabases)
            {
                foreach (var job in openDatabase.OpenJobs)
                {
                    job.IsSelected = false;
                }
            }

            // A null value only clears the selection marks.
            if (message.Value != null)
            {
                var openDatabase = OpenDatabases
                    .FirstOrDefault(x => x.TempId == message.Value.TempId);

                if (openDatabase != null)
                {
                    var openJob = openDatabase.OpenJobs
                        .FirstOrDefault(x => x.JobId == message.Value.JobId);

                    if (openJob != null)
                    {
                        openJob.IsSelected = true;
                        openDatabase.IsExpanded = true;
                    }
                }
            }
        }
        catch
        {
            // ignored
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Item1 identifies the job by TempId and JobId and Item2 is the new flag; the tree item is
    /// updated, then the flag is passed to the service with the same keys.
    /// </summary>
    private void OpenJobHasChangesHandler(object recipient, OpenJobHasChangesMessage message)
    {
        var database = OpenDatabases
            .FirstOrDefault(x => x.TempId == message.Value.Item1.TempId);

        if (database != null)
        {
            var openJob = database.OpenJobs
                .FirstOrDefault(x => x.JobId == message.Value.Item1.JobId);

            if (openJob != null)
            {
                openJob.HasChanges = message.Value.Item2;

                _openDatabaseService.SetJobHasChangesAsync(
                    message.Value.Item1.TempId,
                    message.Value.Item1.JobId,
                    message.Value.Item2);
            }
        }
    }

    /// <summary>
    /// Matches the database by InfoId, unlike the other handlers, which match on TempId.
    /// </summary>
    private void JobClosedHandler(object recipient, JobClosedMessage message)
    {
        if (OpenDatabases == null) return;

        IsBusy = true;

        var database = OpenDatabases
            .FirstOrDefault(x => x.InfoId == message.Value.InfoId);

        if (database != null)
        {
            var openJob = database.OpenJobs
                .FirstOrDefault(x => x.JobId == message.Value.JobId);

            if (openJob != null)
            {
                // Unchecks the closed job; SelectedJob is cleared and the menu told only when the
                // closed job is the selected one.
                openJob.IsChecked = false;

                if (SelectedJob != null)
                    if (openJob.JobId == SelectedJob.JobId)
                    {
                        SelectedJob = null;
                        WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(SelectedJob));
                    }
            }
        }

        IsBusy = false;
    }

    /// <summary>
    /// Messenger handlers must return void, so the three handlers below are async void wrappers
    /// around the Task-returning flows.
    /// </summary>
    private async void OpenDatabaseHandler(object o, OpenDatabaseMessage openDatabaseMessage)
    {
        await OpenDatabaseAsync();
    }

    private async void ImportZdrHandler(object o, ImportZdrMessage importZdrMessage)
    {
        await ImportZdrAsync();
    }

    private async void ExportZdrHandler(object o, ExportZdrMessage exportZdrMessage)
    {
        await ExportZdrAsync();
    }

    /// <summary>
    /// Removing a database's last job also removes the database node; a database with no jobs is
    /// removed even when jobId did not match.
    /// </summary>
    public void RemoveJob(Guid tempId, Guid jobId)
    {
        var database = OpenDatabases
            .FirstOrDefault(x => x.TempId == tempId);

        if (database != null)
        {
            var job = database.OpenJobs
                .FirstOrDefault(x => x.JobId == jobId);

            if (job != null) database.OpenJobs.Remove(job);

            if (database.OpenJobs.Count == 0) OpenDatabases.Remove(database);
        }
    }

    /// <summary>
    /// Does nothing when no database has that TempId.
    /// </summary>
    public void RemoveDatabase(Guid tempId)
    {
        var database = OpenDatabases
            .FirstOrDefault(x => x.TempId == tempId);

        if (database != null) OpenDatabases.Remove(database);
    }

    /// <summary>
    /// Shows the open dialog, refuses USB paths when the setting forbids them, then replaces
    /// OpenDatabases with the full list the service returns.
    /// </summary>
    private async Task OpenDatabaseAsync()
    {
        // Runs the dialog on the dispatcher of the calling thread.
        await Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "jallaren Databases|*.zsdf;*.zmdf"
            };

            // ShowDialog returns bool?, so a closed or cancelled dialog (null or false) does
            // nothing.
            if (openFileDialog.ShowDialog().GetValueOrDefault())
            {
                var selectedFile = openFileDialog.FileName;

                // When the setting forbids direct USB access, the USB drive roots are requested by
                // message; if no recipient answers, the file counts as not on a USB drive.
                if (!Settings.Default.USB_AllowDirectAccess)
                {
                    var isOnUsbDrive = false;

                    var request = WeakReferenceMessenger.Default.Send(new UsbDrivePathListMessage());

                    if (request.HasReceivedResponse)
                    {
                        var drivePathsList = request.Response;
                        // Case-insensitive prefix test: a drive root "E:\" matches
                        // "e:\data\a.zsdf".
                        if (drivePathsList.Any() && drivePathsList.Any(item => selectedFile.ToLowerInvariant().StartsWith(item.ToLowerInvariant())))
                            isOnUsbDrive = true;
                    }

                    if (isOnUsbDrive)
                    {
                        WeakReferenceMessenger.Default.Send(new AlertMessage(MappingTools.Properties.Text.Err_Title,
                            MappingTools.Properties.Text.Usb_DirectAccessNotAllowed));
                        return;
                    }
                }

                // The service returns the whole list of open databases, not just the new one, so
                // the collection is replaced and the filter reapplied.
                var dbs = await _openDatabaseService.OpenAsync(openFileDialog.FileName, true);
                if (dbs != null) OpenDatabases = new ObservableCollection<OpenDatabase>(dbs);
            }
        });
    }

    /// <summary>
    /// Imports a spreadsheet, then opens each database file named by a successful result line;
    /// failed lines are skipped without an alert.
    /// </summary>
    private async Task ImportZdrAsync()
    {
        await Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "Retro Grabber XLS (*.xls)|*.xls"
            };

            if (openFileDialog.ShowDialog().GetValueOrDefault())
            {
                var selectedFile = openFileDialog.FileName;

                if (!Settings.Default.USB_AllowDirectAccess)
                {
                    var isOnUsbDrive = false;

                    var request = WeakReferenceMessenger.Default.Send(new UsbDrivePathListMessage());

                    if (request.HasReceivedResponse)
                    {
                        var drivePathsList = request.Response;
                        if (drivePathsList.Any() && drivePathsList.Any(item => selectedFile.ToLowerInvariant().StartsWith(item.ToLowerInvariant())))
                            isOnUsbDrive = true;
                    }

                    if (isOnUsbDrive)
                    {
                        WeakReferenceMessenger.Default.Send(new AlertMessage(MappingTools.Properties.Text.Err_Title,
                            MappingTools.Properties.Text.Usb_DirectAccessNotAllowed));
                        return;
                    }
                }

                // The decimal separator comes from settings, defaulting to Comma when none is
                // stored.
                var decimalSeparator = _settingsService.Get<DecimalSeparatorUnit>("DecimalSeparatorUnit", DecimalSeparatorUnit.Comma);
                var result = await _importZdrService.ImportZdrAsync(openFileDialog.FileName, decimalSeparator);

                if (!result.Success)
                {
                    // A fallback text is shown when the service gives no error message.
                    WeakReferenceMessenger.Default.Send(new AlertMessage(MappingTools.Properties.Text.Err_Title, result.ErrorMessage ?? "Error importing ZDR data."));
                    return;
                }

                var first = true;

                foreach (var line in result.Lines)
                {
                    if (!line.Success) continue;

                    // Only the first opened file passes true; later ones pass false. Each
                    // successful open replaces OpenDatabases with the returned list.
                    var dbs = await _openDatabaseService.OpenAsync(line.Filename, first);
                    if (dbs != null) OpenDatabases = new ObservableCollection<OpenDatabase>(dbs);

                    first = false;
                }
            }
        });
    }

    /// <summary>
    /// Same dialog and USB check as opening, then writes the export to the chosen path and shows an
    /// alert if it fails.
    /// </summary>
    private async Task ExportZdrAsync()
    {
        await Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "Retro Grabber XLS (*.xls)|*.xls"
            };

            if (saveFileDialog.ShowDialog().GetValueOrDefault())
            {
                var selectedFile = saveFileDialog.FileName;

                if (!Settings.Default.USB_AllowDirectAccess)
                {
                    var isOnUsbDrive = false;

                    var request = WeakReferenceMessenger.Default.Send(new UsbDrivePathListMessage());

                    if (request.HasReceivedResponse)
                    {
                        var drivePathsList = request.Response;
                        if (drivePathsList.Any() && drivePathsList.Any(item => selectedFile.ToLowerInvariant().StartsWith(item.ToLowerInvariant())))
                            isOnUsbDrive = true;
                    }

                    if (isOnUsbDrive)
                    {
                        WeakReferenceMessenger.Default.Send(new AlertMessage(MappingTools.Properties.Text.Err_Title,
                            MappingTools.Properties.Text.Usb_DirectAccessNotAllowed));
                        return;
                    }
                }

                _settingsService.Get<DecimalSeparatorUnit>("DecimalSeparatorUnit", DecimalSeparatorUnit.Comma);
                var (success, errorMessage) = await _excelExportService.ExportZdrAsync(selectedFile);
                if (!success)
                {
                    // A fallback text is shown when the export returns no error message.
                    WeakReferenceMessenger.Default.Send(new AlertMessage(MappingTools.Properties.Text.Err_Title, errorMessage ?? "Error exporting ZDR data."));
                }
            }
        });
    }

    /// <summary>
    /// Choices for the device-type filter, filled by InitializeAsync.
    /// </summary>
    [ObservableProperty] private ObservableCollection<SelectedDeviceType> _deviceTypes = [];

    [ObservableProperty] private SelectedDeviceType? _selectedDeviceType;

    /// <summary>
    /// The filter is set on the default view of the current OpenDatabases instance; for example
    /// "ZRS" shows only databases whose DeviceType is "ZRS". A null choice leaves the current
    /// filter unchanged.
    /// </summary>
    partial void OnSelectedDeviceTypeChanged(SelectedDeviceType? value)
    {
        if (value == null) return;

        if (value.DeviceType == "All")
            CollectionViewSource.GetDefaultView(OpenDatabases).Filter = null;
        else
            CollectionViewSource.GetDefaultView(OpenDatabases).Filter = x => ((OpenDatabase)x).DeviceType == value.DeviceType;
    }

    /// <summary>
    /// Replaced as a whole by the open and import flows rather than edited in place.
    /// </summary>
    [ObservableProperty] private ObservableCollection<OpenDatabase>? _openDatabases;

    /// <summary>
    /// A new collection instance has its own default view without a filter, so the current
    /// device-type choice is applied again.
    /// </summary>
    partial void OnOpenDatabasesChanged(ObservableCollection<OpenDatabase>? value)
    {
        if (SelectedDeviceType != null) OnSelectedDeviceTypeChanged(SelectedDeviceType);
    }

    /// <summary>
    /// Set by SelectionChanged and cleared by JobClosedHandler; changing it sends no message by
    /// itself, so callers send JobSelectedForMenuMessage explicitly.
    /// </summary>
    [ObservableProperty] private SelectedJob? _selectedJob;
}
