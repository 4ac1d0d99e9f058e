/*
 * Backs a tree of open database files and their jobs. It loads the list from the open-database
 * service, filters it by device type, and turns tree selection and check-box changes into
 * messenger messages for menus and other views. InitializeAsync must run before the rest: it fills
 * the device-type list, selects "All", loads the open databases and registers the handlers that
 * open, import and export files and react to jobs being selected, changed or closed. Opening and
 * importing replace OpenDatabases with a new collection, and the change hook applies the current
 * filter again to that collection's view. SelectionChanged and CheckedSelectionChanged ignore
 * events while IsBusy is set, and other handlers set it while they change job flags.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Properties;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace MappingTools.ViewModels
{
    public partial class DataBaseViewModel : BaseViewModel
    {
        private readonly IDatabaseProvider _databaseProvider;
        private readonly IDatabaseInfoService _databaseInfoService;
        private readonly IJobService _jobService;
        private readonly ILogger<DataBaseViewModel> _logger;
        private readonly IOpenDatabaseService _openDatabaseService;
        private readonly IImportZdrService _importZdrService;
        private readonly ISettingsService _settingsService;
        private readonly IExcelExportService _excelExportService;

        /// <summary>
        /// All services arrive by constructor injection and are only stored here. Both collections
        /// start empty so bindings and the filter hook have a non-null source before
        /// InitializeAsync replaces or fills them.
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
            OpenDatabases = new ObservableCollection<OpenDatabase>();
            DeviceTypes = new ObservableCollection<SelectedDeviceType>();
            SelectedJob = null;
        }

        /// <summary>
        /// The toolkit generates a public DeviceTypes property from this field. InitializeAsync
        /// fills it with the four filter choices.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SelectedDeviceType> _deviceTypes;

        /// <summary>
        /// The generated property calls OnSelectedDeviceTypeChanged whenever a different value is
        /// assigned, which is what applies the list filter.
        /// </summary>
        [ObservableProperty]
        private SelectedDeviceType _selectedDeviceType;

        /// <summary>
        /// Open and import assign a whole new collection here rather than editing the old one, so
        /// OnOpenDatabasesChanged runs after each load.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<OpenDatabase> _openDatabases;

        /// <summary>
        /// The job last chosen in the tree. It is rebuilt from the OpenJob and its parent
        /// OpenDatabase so receivers get the file paths and ids together.
        /// </summary>
        [ObservableProperty]
        private SelectedJob _selectedJob;

        /// <summary>
        /// Filters the default collection view of OpenDatabases, which the bound tree shares. For
        /// example, choosing the "ZRS" entry hides every database whose DeviceType is not exactly
        /// "ZRS", and "All" removes the filter. A null value leaves the current filter in place.
        /// </summary>
        partial void OnSelectedDeviceTypeChanged(SelectedDeviceType value)
        {
            if (value is null)
            {
                return;
            }

            if (value.DeviceType == "All")
            {
                CollectionViewSource.GetDefaultView(OpenDatabases).Filter = null;
                return;
            }

            // The predicate captures value, so later changes to SelectedDeviceType need this
            // method to run again to take effect.
            CollectionViewSource.GetDefaultView(OpenDatabases).Filter = x => ((OpenDatabase)x).DeviceType == value.DeviceType;
        }

        /// <summary>
        /// A new collection gets a new default view with no filter, so the filter for the current
        /// device type is applied again here. Without this, loading databases would show every
        /// device type while the combo box still showed a narrower choice.
        /// </summary>
        partial void OnOpenDatabasesChanged(ObservableCollection<OpenDatabase> value)
        {
            if (SelectedDeviceType is not null)
            {
                OnSelectedDeviceTypeChanged(SelectedDeviceType);
            }
        }

        [RelayCommand]
        public async Task OpenDatabase()
        {
            await OpenDatabaseAsync();
        }

        [RelayCommand]
        public void SelectionChanged(SelectionChangedEventArgs args)
        {
            // JobSelectedHandler sets IsBusy while it changes IsSelected flags, so any selection
            // event raised meanwhile returns here without sending messages.
            if (IsBusy)
            {
                return;
            }

            // Moving from one item to another: a job clears the database menu target and becomes
            // SelectedJob, and a database becomes the menu target. Other count combinations, such
            // as several items added at once, match none of the three branches and send nothing.
            if (args.RemovedItems.Count == 1 && args.AddedItems.Count == 1)
            {
                var item = args.AddedItems[0];
                if (item is OpenJob openJob)
                {
                    WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(null));

                    // Jobs are matched to their parent by TempId. A job whose database is no
                    // longer in the list is ignored and SelectedJob keeps its old value.
                    var database = OpenDatabases.FirstOrDefault(x => x.TempId == openJob.TempId);
                    if (database is not null)
                    {
                        var selectedJob = new SelectedJob
                        {
                            JobId = openJob.JobId,
                            InfoId = database.InfoId,
                            Name = openJob.Name,
                            Path = database.Path,
                            Filename = database.Filename,
                            DeviceType = database.DeviceType,
                            TempPath = database.TempPath,
                            TempId = database.TempId,
                        };

                        // Only in this branch is a checked job also announced to the database
                        // view. IsChecked is a nullable bool, so null and false both skip the
                        // message.
                        if (openJob.IsChecked.HasValue)
                        {
                            if (openJob.IsChecked.Value)
                            {
                                WeakReferenceMessenger.Default.Send(new JobSelectedInDatabaseViewMessage(selectedJob));
                            }
                        }
                        
                        SelectedJob = selectedJob;
                        WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(SelectedJob));
                    }
                }
                else if (args.AddedItems[0] is OpenDatabase openDatabase)
                {
                    WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(openDatabase));
                }
            }

            // First selection with nothing previously selected: same as above but without the
            // checked-job message.
            if (args.RemovedItems.Count == 0 && args.AddedItems.Count == 1)
            {
                var item = args.AddedItems[0];
                if (item is OpenJob openJob)
                {
                    WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(null));

                    var database = OpenDatabases.FirstOrDefault(x => x.TempId == openJob.TempId);
                    if (database is not null)
                    {
                        var selectedJob = new SelectedJob
                        {
                            JobId = openJob.JobId,
                            InfoId = database.InfoId,
                            Name = openJob.Name,
                            Path = database.Path,
                            Filename = database.Filename,
                            DeviceType = database.DeviceType,
                            TempPath = database.TempPath,
                            TempId = database.TempId,
                        };

                        SelectedJob = selectedJob;
                        WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(SelectedJob));
                    }
                }
                else if (args.AddedItems[0] is OpenDatabase openDatabase)
                {
                    WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(openDatabase));
                }
            }

            // Selection cleared: both menu targets are reset by sending null for the job and the
            // database.
            if (args.RemovedItems.Count == 1 && args.AddedItems.Count == 0)
            {
                SelectedJob = null;
                WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(SelectedJob));
                WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(null));
            }
        }

        /// <summary>
        /// Rebuilds the full list of checked jobs across every open database and broadcasts it
        /// once. Unchecked and indeterminate (null) jobs are left out.
        /// </summary>
        [RelayCommand]
        public async Task CheckedSelectionChanged()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusy = true;
                // Gives control back to the caller for at least a millisecond after IsBusy is set,
                // before the loop starts.
                await Task.Delay(1);

                var selectedJobsList = new List<SelectedJob>();

                foreach (var openDatabase in OpenDatabases)
                {
                    foreach (var openJob in openDatabase.OpenJobs)
                    {
                        if (openJob.IsChecked.HasValue)
                        {
                            if (openJob.IsChecked.Value)
                            {
                                selectedJobsList.Add(new SelectedJob
                                {
                                    JobId = openJob.JobId,
                                    InfoId = openDatabase.InfoId,
                                    Name = openJob.Name,
                                    Path = openDatabase.Path,
                                    Filename = openDatabase.Filename,
                                    DeviceType = openDatabase.DeviceType,
                                    TempPath = openDatabase.TempPath,
                                    TempId = openDatabase.TempId,
                                });

                                // Runs once per checked job, so a database with two checked jobs
                                // is copied twice. An exception from any copy jumps to the empty
                                // catch, and then no list message is sent at all.
                                await _openDatabaseService.CopyDatabaseToTempAsync(openDatabase.TempId, true);
                            }
                        }
                    }
                }

                await Task.Delay(500);

                // Receivers get a fresh list; an empty list means no job is checked.
                WeakReferenceMessenger.Default.Send(new JobCheckedSelectionChangedMessage(selectedJobsList));
            }
            catch
            {
                // ignored
            }
            finally
            {
                // Always cleared, even after a swallowed exception, so later selection events are
                // handled again.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Does not remove anything itself: it sends the menu message with its second argument set
        /// to true and leaves the removal to the receiver. For a job, the parent database is looked
        /// up first, and if it is missing nothing is sent.
        /// </summary>
        [RelayCommand]
        public void RemoveFromList(object value)
        {
            if (value is OpenDatabase database)
            {
                WeakReferenceMessenger.Default.Send(new DatabaseSelectedForMenuMessage(database, true));
            }
            else if (value is OpenJob openJob)
            {
                var openDatabase = OpenDatabases.FirstOrDefault(x => x.TempId == openJob.TempId);
                if (openDatabase is not null)
                {
                    var selectedJob = new SelectedJob
                    {
                        JobId = openJob.JobId,
                        InfoId = openDatabase.InfoId,
                        Name = openJob.Name,
                        Path = openDatabase.Path,
                        Filename = openDatabase.Filename,
                        DeviceType = openDatabase.DeviceType,
                        TempPath = openDatabase.TempPath,
                        TempId = openDatabase.TempId,
                    };
                    WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(selectedJob, true));
                }
            }
        }
        
        /// <summary>
        /// Hands the database Path to the shell, which opens it with whatever the system associates
        /// with that path. A job uses its parent database's path, so both open the same target.
        /// </summary>
        [RelayCommand]
        public void OpenInExplorer(object value)
        {
            if (value is OpenDatabase database)
            {
                Process.Start(new ProcessStartInfo
                {
                    FileName = database.Path,
                    UseShellExecute = true
                });
            }
            else if (value is OpenJob openJob)
            {
                var openDatabase = OpenDatabases.FirstOrDefault(c => c.TempId == openJob.TempId);
                if (openDatabase is not null)
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = openDatabase.Path,
                        UseShellExecute = true
                    });
                }
            }
        }

        /// <summary>
        /// Must run before the view is used. The "All" entry is selected before the databases are
        /// loaded, so the first OpenDatabases assignment reapplies a null filter.
        /// </summary>
        public override async Task InitializeAsync(object sender)
        {
            await base.InitializeAsync(sender);

            await Task.Delay(1);
            // The DeviceType codes must match OpenDatabase.DeviceType exactly, because the filter
            // compares them with ==. Only the "All" entry takes its display name from localized
            // text.
            DeviceTypes.Add(new SelectedDeviceType
            {
                DeviceType = "All",
                Name = Text.Common_All
            });
            DeviceTypes.Add(new SelectedDeviceType
            {
                DeviceType = "ZRM",
                Name = "ZRM"
            });
            DeviceTypes.Add(new SelectedDeviceType
            {
                DeviceType = "ZRS",
                Name = "ZRS"
            });
            DeviceTypes.Add(new SelectedDeviceType
            {
                DeviceType = "ZDR",
                Name = "ZDR"
            });

            SelectedDeviceType = DeviceTypes.First(x => x.DeviceType == "All");

            // A null result keeps the empty collection created in the constructor.
            var openDatabases = await _openDatabaseService.GetAsync();
            if (openDatabases is not null)
            {
                OpenDatabases = new ObservableCollection<OpenDatabase>(openDatabases);
            }

            // WeakReferenceMessenger throws when the same recipient registers twice for one
            // message type, so each registration is guarded to let this method run again.
            if (!WeakReferenceMessenger.Default.IsRegistered<OpenDatabaseMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<OpenDatabaseMessage>(this, OpenDatabaseHandler);
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<ImportZdrMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ImportZdrMessage>(this, ImportZdrHandler);
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<ExportZdrMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ExportZdrMessage>(this, ExportZdrHandler);
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<JobClosedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<JobClosedMessage>(this, JobClosedHandler);
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<OpenJobHasChangesMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<OpenJobHasChangesMessage>(this, OpenJobHasChangesHandler);
            }

            if (!WeakReferenceMessenger.Default.IsRegistered<JobSelectedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<JobSelectedMessage>(this, JobSelectedHandler);
            }
        }

        /// <summary>
        /// Moves the tree highlight to the job named in the message. All IsSelected flags are
        /// cleared first, so at most one job ends up selected, and a null message value just clears
        /// them.
        /// </summary>
        private void JobSelectedHandler(object recipient, JobSelectedMessage message)
        {
            try
            {
                // Holds IsBusy while the flags change so SelectionChanged ignores the events they
                // may raise.
                IsBusy = true;
                foreach (var openDatabase in OpenDatabases)
                {
                    foreach (var openDatabaseOpenJob in openDatabase.OpenJobs)
                    {
                        openDatabaseOpenJob.IsSelected = false;
                    }
                }

                if (message.Value is not null)
                {
                    var openDatabase = OpenDatabases.FirstOrDefault(x => x.TempId == message.Value.TempId);
                    if (openDatabase is not null)
                    {
                        var openJob = openDatabase.OpenJobs.FirstOrDefault(x => x.JobId == message.Value.JobId);
                        if (openJob is not null)
                        {
                            openJob.IsSelected = true;
                            // Expands the parent so the newly selected job is visible.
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
        /// Item1 carries the job's ids and Item2 the new changed flag. The flag is set on the
        /// matching OpenJob and passed to the service under the same TempId and JobId. Nothing
        /// happens if either lookup fails.
        /// </summary>
        private void OpenJobHasChangesHandler(object recipient, OpenJobHasChangesMessage message)
        {
            var openDatabase = OpenDatabases.FirstOrDefault(x => x.TempId == message.Value.Item1.TempId);
            if (openDatabase is not null)
            {
                var openJob = openDatabase.OpenJobs.FirstOrDefault(x => x.JobId == message.Value.Item1.JobId);
                if (openJob is not null)
                {
                    openJob.HasChanges = message.Value.Item2;
                    _openDatabaseService.SetJobHasChangesAsync(message.Value.Item1.TempId, message.Value.Item1.JobId, message.Value.Item2);
                }
            }
        }

        /// <summary>
        /// Unchecks a closed job and, if it was the selected job, clears the selection and tells
        /// the menu. Unlike the other handlers, the database is matched by InfoId rather than
        /// TempId, so the message must carry the InfoId.
        /// </summary>
        private void JobClosedHandler(object recipient, JobClosedMessage message)
        {
            if (OpenDatabases is null)
            {
                return;
            }

            // IsBusy is set around the IsChecked change so selection and check handlers ignore the
            // resulting events.
            IsBusy = true;

            var database = OpenDatabases.FirstOrDefault(x => x.InfoId == message.Value.InfoId);
            if (database is not null)
            {
                var openJob = database.OpenJobs.FirstOrDefault(x => x.JobId == message.Value.JobId);
                if (openJob is not null)
                {
                    openJob.IsChecked = false;

                    if (SelectedJob is not null)
                    {
                        if (openJob.JobId == SelectedJob.JobId)
                        {
                            SelectedJob = null;
                            WeakReferenceMessenger.Default.Send(new JobSelectedForMenuMessage(SelectedJob));
                        }
                    }
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// Messenger handlers must return void, so these three wrappers use async void to start the
        /// matching file operations.
        /// </summary>
        private async void OpenDatabaseHandler(object o, OpenDatabaseMessage openDatabaseMessage)
        {
            await OpenDatabaseAsync();
        }

        private async void ImportZdrHandler(object o, ImportZdrMessage importZdrMessage)
        {
            await ImportZdrAsync();
        }

        private async void ExportZdrHandler(object o, ExportZdrMessage importZdrMessage)
        {
            await ExportZdrAsync();
        }

        /// <summary>
        /// Removes one job, then drops its database once no jobs are left. The count check runs
        /// even if the job was not found, so a database that already had no jobs is removed too.
        /// </summary>
        public void RemoveJob(Guid tempId, Guid jobId)
        {
            var openDatabase = OpenDatabases.FirstOrDefault(x => x.TempId == tempId);
            if (openDatabase is not null)
            {
                var openJob = openDatabase.OpenJobs.FirstOrDefault(x => x.JobId == jobId);
                if (openJob is not null)
                {
                    openDatabase.OpenJobs.Remove(openJob);
                }

                if (openDatabase.OpenJobs.Count == 0)
                {
                    OpenDatabases.Remove(openDatabase);
                }
            }
        }

        /// <summary>
        /// Unknown TempIds are ignored.
        /// </summary>
        public void RemoveDatabase(Guid tempId)
        {
            var openDatabase = OpenDatabases.FirstOrDefault(x => x.TempId == tempId);
            if (openDatabase is not null)
            {
                OpenDatabases.Remove(openDatabase);
            }
        }

        /// <summary>
        /// Lets the user pick a database file with the .zsdf or .zmdf extension and loads it
        /// through the service. The service returns the whole list of open databases, which
        /// replaces OpenDatabases.
        /// </summary>
        private async Task OpenDatabaseAsync()
        {
            await Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
            {
                var openFileDialog = new OpenFileDialog
                {
                    Filter = "jallaren Databases|*.zsdf;*.zmdf"
                };
                if (openFileDialog.ShowDialog() == true)
                {
                    var filename = openFileDialog.FileName;
                    
                    // When direct USB access is disabled, another component is asked for the USB
                    // drive root paths. If no recipient replies, the check is skipped and the file
                    // is opened.
                    if (!Settings.Default.USB_AllowDirectAccess)
                    {
                        var directAccessNotAllowed = false;
                        var usbDrivePathListResponse = WeakReferenceMessenger.Default.Send(new UsbDrivePathListMessage());
                        if (usbDrivePathListResponse.HasReceivedResponse)
                        {
                            var usbDrivePathList = usbDrivePathListResponse.Response;
                            // Case-insensitive prefix test: with "E:\" in the list,
                            // "e:\data\job.zsdf" is refused and an alert is shown instead of
                            // opening it.
                            if (usbDrivePathList.Any() &&
                                usbDrivePathList.Any(item => filename.ToLowerInvariant().StartsWith(item.ToLowerInvariant())))
                            {
                                directAccessNotAllowed = true;
                            }

                            if (directAccessNotAllowed)
                            {
                                WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Usb_DirectAccessNotAllowed));
                                return;
                            }
                        }
                    }
                    var openDatabases = await _openDatabaseService.OpenAsync(filename, true);
                    if (openDatabases is not null)
                    {
                        OpenDatabases = new ObservableCollection<OpenDatabase>(openDatabases);
                    }
                }
            });
        }

        /// <summary>
        /// Imports a spreadsheet through the import service, then opens each database file that the
        /// import reports as successful.
        /// </summary>
        private async Task ImportZdrAsync()
        {
            await Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
            {
                var openFileDialog = new OpenFileDialog
                {
                    Filter = "Retro Grabber XLS (*.xls)|*.xls"
                };
                if (openFileDialog.ShowDialog() == true)
                {
                    var filename = openFileDialog.FileName;
                    
                    if (!Settings.Default.USB_AllowDirectAccess)
                    {
                        var directAccessNotAllowed = false;
                        var usbDrivePathListResponse = WeakReferenceMessenger.Default.Send(new UsbDrivePathListMessage());
                        if (usbDrivePathListResponse.HasReceivedResponse)
                        {
                            var usbDrivePathList = usbDrivePathListResponse.Response;
                            if (usbDrivePathList.Any() &&
                                usbDrivePathList.Any(item => filename.ToLowerInvariant().StartsWith(item.ToLowerInvariant())))
                            {
                                directAccessNotAllowed = true;
                            }

                            if (directAccessNotAllowed)
                            {
                                WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Usb_DirectAccessNotAllowed));
                                return;
                            }
                        }
                    }
                    
                    // The stored decimal separator setting, with Both as the default when none is
                    // saved, tells the importer how to read numbers.
                    var decimalSeparatorUnit = _settingsService.Get("DecimalSeparatorUnit", Core.Models.DecimalSeparatorUnit.Both);
                    var importZdrResult = await _importZdrService.ImportZdrAsync(filename, decimalSeparatorUnit);
                    if (!importZdrResult.Success)
                    {
                        // An import failure without an error text falls back to a fixed English
                        // message.
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, importZdrResult.ErrorMessage ?? "Error importing ZDR data."));
                    }
                    else
                    {
                        // The first successful line passes true as OpenAsync's second argument and
                        // every later one passes false. Failed lines are skipped without an alert.
                        var notClearListFirstTime = true;
                        foreach (var importZdrLine in importZdrResult.Lines)
                        {
                            if (importZdrLine.Success)
                            {
                                var openDatabases = await _openDatabaseService.OpenAsync(importZdrLine.Filename, notClearListFirstTime);
                                if (openDatabases is not null)
                                {
                                    // Each successful line replaces the collection, so the list
                                    // shown at the end is the one returned by the last call.
                                    OpenDatabases = new ObservableCollection<OpenDatabase>(openDatabases);
                                }

                                notClearListFirstTime = false;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Asks for a target spreadsheet path, applies the same USB direct-access check as opening,
        /// and then runs the export service.
        /// </summary>
        private async Task ExportZdrAsync()
        {
            await Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
            {
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "Retro Grabber XLS (*.xls)|*.xls"
                };
                if (saveFileDialog.ShowDialog() == true)
                {
                    var filename = saveFileDialog.FileName;
                    
                    if (!Settings.Default.USB_AllowDirectAccess)
                    {
                        var directAccessNotAllowed = false;
                        var usbDrivePathListResponse = WeakReferenceMessenger.Default.Send(new UsbDrivePathListMessage());
                        if (usbDrivePathListResponse.HasReceivedResponse)
                        {
                            var usbDrivePathList = usbDrivePathListResponse.Response;
                            if (usbDrivePathList.Any() &&
                                usbDrivePathList.Any(item => filename.ToLowerInvariant().StartsWith(item.ToLowerInvariant())))
                            {
                                directAccessNotAllowed = true;
                            }

                            if (directAccessNotAllowed)
                            {
                                WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Usb_DirectAccessNotAllowed));
                                return;
                            }
                        }
                    }
                    
                    var decimalSeparatorUnit = _settingsService.Get("DecimalSeparatorUnit", Core.Models.DecimalSeparatorUnit.Both);

                    // The service reports success plus an optional message. On failure an alert is
                    // shown, using fixed English text when no message was given.
                    var (success, errorMessage) = await _excelExportService.ExportZdrAsync(filename);
                    if (!success)
                    {
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, errorMessage ?? "Error exporting ZDR data."));
                    }
                }
            });
        }
    }
}
