/*
 * Backs a report export dialog. It holds the report options (logo, a min/max value filter,
 * orientation, data table), moves fields between an available list and a selected list under a
 * column cap, and runs the export. SetJobAndDatabaseAsync loads the field settings from the export
 * service, and the field commands dereference them. InitializeAsync resets the options only if a
 * database or job has already been assigned. Generate gets a target path from the view through the
 * messenger and checks that the folder is writable. It then has the view save a map image, saves
 * the settings, calls the export service, and either opens the result and closes the dialog or
 * shows an alert.
 */
namespace MappingTools.ViewModels
{
    using System.Threading.Tasks;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;
    using Microsoft.Extensions.Logging;
    using MappingTools.Core.Interfaces;
    using MappingTools.Core.Messaging;
    using MappingTools.Core.Models;
    using MappingTools.Properties;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Telerik.Windows.Controls;

    public partial class ExportReportViewModel : BaseViewModel
    {
        private readonly ILogger<ExportReportViewModel> _logger;
        private readonly IReportExportService _exportService;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Generate does nothing unless both the database and the job are set.
        /// </summary>
        [ObservableProperty] private OpenDatabase? _selectedDatabase;
        [ObservableProperty] private OpenJob? _selectedJob;
        [ObservableProperty] private bool _addLogo;
        /// <summary>
        /// Holds the chosen logo path, or an empty string when there is no logo; it is persisted
        /// under "Report_Logo".
        /// </summary>
        [ObservableProperty] private string _logoFileName;
        [ObservableProperty] private bool _filterValues;
        /// <summary>
        /// The change hooks at the end of the class keep this value no greater than MaxFilterValue.
        /// </summary>
        [ObservableProperty] private double _minFilterValue;
        [ObservableProperty] private double _maxFilterValue;
        [ObservableProperty] private bool _isPortrait;
        [ObservableProperty] private bool _dataTableEnabled;
        [ObservableProperty] private bool _hasSelection;
        /// <summary>
        /// True while Generate runs; every exit path of Generate sets it back to false.
        /// </summary>
        [ObservableProperty] private bool _isGenerating;
        /// <summary>
        /// Recomputed after each field change as the selected count being below MaxColumnCount.
        /// </summary>
        [ObservableProperty] private bool _addFieldEnabled;
        /// <summary>
        /// 8 columns in portrait and 10 in landscape, set by OnIsPortraitChanged and by
        /// InitializeAsync.
        /// </summary>
        [ObservableProperty] private int _maxColumnCount;
        [ObservableProperty] private ReportExportSettings _exportSettings;
        [ObservableProperty] private ReportExportFieldSetting _selectedAvailableField;
        [ObservableProperty] private ReportExportFieldSetting _selectedSelectedField;
        public ExportReportViewModel(
            ILogger<ExportReportViewModel> logger,
            IReportExportService exportService,
            ISettingsService settingsService)
        {
            _logger = logger;
            _exportService = exportService;
            _settingsService = settingsService;
        }

        [RelayCommand]
        public void Close()
        {
            // The dialog closes only if something on the view side is registered for this message.
            WeakReferenceMessenger.Default.Send(new CloseExportReportMessage());
        }
        [RelayCommand]
        public async Task Generate()
        {
            IsGenerating = true;
            // Awaiting a short delay yields the UI thread, so the busy state can render before the
            // synchronous work that follows.
            await Task.Delay(1);

            // The logo choice is persisted even when no export takes place afterwards.
            _settingsService.Set("Report_AddLogo", AddLogo);
            _settingsService.Save();

            if (SelectedDatabase != null && SelectedJob != null)
            {
                // A request message: the view answers with the target file path, and
                // HasReceivedResponse stays false if no recipient replied.
                var exportReportResponse = WeakReferenceMessenger.Default.Send(new ExportReportTargetMessage());

                if (exportReportResponse.HasReceivedResponse == true &&
                    !string.IsNullOrWhiteSpace(exportReportResponse.Response) == true)
                {
                    // The folder is probed before any export work, so a bad target ends early with
                    // the generic failure alert.
                    if (!await CanWriteToPathAsync(exportReportResponse.Response))
                    {
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed));
                        IsGenerating = false;
                        return;
                    }

                    try
                    {
                        // Only the "ZDR" device type is exported; for any other type the try block
                        // does nothing, and the dialog stays open without an alert.
                        if (SelectedDatabase.DeviceType == "ZDR")
                        {
                            string? mapFileName = null;
                            // GetRandomFileName yields a random name with an extension; that
                            // extension is dropped and ".png" appended, giving a unique image path
                            // under the database's temp folder.
                            var tempPath = Path.Combine(SelectedDatabase.TempPath,
                                Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".png");

                            var saveMapImageResult = WeakReferenceMessenger.Default.Send(new SaveMapImageMessage(tempPath));
                            // If the view fails to save the map image, mapFileName stays null and
                            // the export still runs without it.
                            if (saveMapImageResult.Response)
                            {
                                mapFileName = tempPath;
                            }

                            // The field settings are saved before exporting, so the chosen columns
                            // are kept even if the export fails.
                            await _exportService.SaveSettingsAsync(ExportSettings);
                            var exportResult = await _exportService.ExportAsync(
                                ExportSettings, AddLogo, LogoFileName, FilterValues,
                                MinFilterValue, MaxFilterValue, IsPortrait, DataTableEnabled,
                                mapFileName, exportReportResponse.Response);

                            // Item1 is the success flag and Item2 an optional error message from
                            // the export service.
                            if (exportResult.Item1)
                            {
                                if (File.Exists(exportReportResponse.Response))
                                {
                                    // UseShellExecute opens the exported file with the application
                                    // the system associates with its type.
                                    Process.Start(new ProcessStartInfo(exportReportResponse.Response) { UseShellExecute = true });
                                }

                                WeakReferenceMessenger.Default.Send(new CloseExportReportMessage());
                            }
                            else
                            {
                                // Falls back to the generic text when the service returns no
                                // message.
                                var msg = !string.IsNullOrWhiteSpace(exportResult.Item2) ? exportResult.Item2 : Text.Err_Export_Failed;
                                WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, msg));
                            }
                        }
                    }
                    catch (UnauthorizedAccessException uaEx)
                    {
                        _logger.LogError(uaEx, "Zugriffsfehler beim Exportieren nach {FileName}", exportReportResponse.Response);
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed_Access));
                    }
                    catch (DirectoryNotFoundException dirEx)
                    {
                        // DirectoryNotFoundException derives from IOException, so this catch must
                        // stay ahead of the IOException catch or it would never be reached.
                        _logger.LogError(dirEx, "Verzeichnis nicht gefunden beim Exportieren nach {FileName}", exportReportResponse.Response);
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed));
                    }
                    catch (IOException ioEx)
                    {
                        _logger.LogError(ioEx, "IO-Fehler beim Exportieren nach {FileName}", exportReportResponse.Response);
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed));
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Unerwarteter Fehler beim Exportieren nach {FileName}", exportReportResponse.Response);
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed));
                    }
                    finally
                    {
                        // Resets the busy flag on success and on every caught error; the reset at
                        // the end of the method covers the paths that never enter the try.
                        IsGenerating = false;
                        await Task.Delay(1);
                    }
                }
            }

            IsGenerating = false;
        }
        /// <summary>
        /// Checks writability by writing and deleting a throwaway file in the target's folder,
        /// creating the folder first if it is missing. It returns true only if both the write and
        /// the delete succeed, and false on any exception. A bare file name such as "report.pdf"
        /// has an empty directory part and yields false.
        /// </summary>
        private async Task<bool> CanWriteToPathAsync(string filePath)
        {
            try
            {
                var directory = Path.GetDirectoryName(filePath);

                if (string.IsNullOrEmpty(directory))
                {
                    return false;
                }
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // A new Guid in the name keeps the probe from overwriting an existing file.
                var tempFileName = Path.Combine(directory, $"test_write_access_{Guid.NewGuid()}.tmp");
                await File.WriteAllTextAsync(tempFileName, "test");
                File.Delete(tempFileName);

                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        [RelayCommand]
        public void InsertLogo()
        {
            // Another request message; the view replies with the picked image path.
            var insertPictureResponse = WeakReferenceMessenger.Default.Send(new AddPictureMessage());

            if (insertPictureResponse.HasReceivedResponse == true &&
                !string.IsNullOrWhiteSpace(insertPictureResponse.Response) == true)
            {
                LogoFileName = insertPictureResponse.Response;
            }
            else
            {
                // A cancelled or empty pick clears any previous logo, and that cleared value is
                // persisted too.
                LogoFileName = string.Empty;
            }

            _settingsService.Set("Report_Logo", LogoFileName);
            _settingsService.Save();
        }
        [RelayCommand]
        public void AddField()
        {
            // Besides moving the field, it picks a neighbour in the available list to select next,
            // so the user can keep clicking Add.
            if (SelectedAvailableField != null)
            {
                var nextAvailableFieldKey = string.Empty;

                var order = SelectedAvailableField.Order;
                // The lookup depends on Order values running 1..Count without gaps, since First
                // throws when no match exists. Example: with 5 available fields, moving the one at
                // Order 3 selects Order 4, and moving Order 5 selects Order 4. With a single field
                // neither branch applies, so the key stays empty and the available selection
                // becomes null.
                if (order < ExportSettings.AvailableFields.Count)
                {
                    nextAvailableFieldKey = ExportSettings.AvailableFields.First(c => c.Order == order + 1).Key;
                }
                else if (order > 1)
                {
                    nextAvailableFieldKey = ExportSettings.AvailableFields.First(c => c.Order == order - 1).Key;
                }

                // The neighbour is recorded by key before the move, because both selections are
                // then found again by key, not by position.
                var key = SelectedAvailableField.Key;

                ExportSettings.MoveToSelected(key);

                SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == key);
                SelectedAvailableField = ExportSettings.AvailableFields.FirstOrDefault(c => c.Key == nextAvailableFieldKey);

                // After the lists change, these recompute whether any columns are selected and
                // whether another can be added.
                HasSelection = ExportSettings.SelectedFields.Any();
                AddFieldEnabled = ExportSettings.SelectedFields.Count < MaxColumnCount;
            }
        }
        [RelayCommand]
        public void RemoveField()
        {
            // Mirrors AddField in the other direction: the removed field becomes selected in the
            // available list, and its neighbour by Order becomes the next selection in the
            // selected list.
            if (SelectedSelectedField != null)
            {
                var nextSelectedFieldKey = string.Empty;

                var order = SelectedSelectedField.Order;
                if (order < ExportSettings.SelectedFields.Count)
                {
                    nextSelectedFieldKey = ExportSettings.SelectedFields.First(c => c.Order == order + 1).Key;
                }
                else if (order > 1)
                {
                    nextSelectedFieldKey = ExportSettings.SelectedFields.First(c => c.Order == order - 1).Key;
                }

                var key = SelectedSelectedField.Key;

                ExportSettings.MoveToAvailable(key);

                SelectedAvailableField = ExportSettings.AvailableFields.FirstOrDefault(c => c.Key == key);
                SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == nextSelectedFieldKey);

                HasSelection = ExportSettings.SelectedFields.Any();
                AddFieldEnabled = ExportSettings.SelectedFields.Count < MaxColumnCount;
            }
        }
        [RelayCommand]
        public void UpField()
        {
            if (SelectedSelectedField != null)
            {
                var key = SelectedSelectedField.Key;

                ExportSettings.MoveUp(key);

                // Clearing the property first forces a change notification: reassigning the same
                // instance alone would be seen as no change, and the view would not reselect the
                // moved row.
                SelectedSelectedField = null;
                SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == key);
            }
        }
        [RelayCommand]
        public void DownField()
        {
            if (SelectedSelectedField != null)
            {
                var key = SelectedSelectedField.Key;

                ExportSettings.MoveDown(key);

                // Same reselect-by-key step as in UpField, for the same reason.
                SelectedSelectedField = null;
                SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == key);
            }
        }

        public override async Task InitializeAsync(object? sender)
        {
            await base.InitializeAsync(sender);
            await Task.Delay(1);

            // The reset runs only once a database or job has been assigned.
            if (SelectedDatabase != null || SelectedJob != null)
            {
                LogoFileName = string.Empty;

                AddLogo = false;
                IsGenerating = false;
                HasSelection = true;
                FilterValues = false;
                MinFilterValue = 0;
                MaxFilterValue = 0;
                IsPortrait = true;
                DataTableEnabled = true;
                AddFieldEnabled = true;
                // Set directly because IsPortrait = true triggers OnIsPortraitChanged only when
                // the value actually changes.
                MaxColumnCount = 8;

                AddLogo = _settingsService.Get<bool>("Report_AddLogo", false);

                LogoFileName = _settingsService.Get<string>("Report_Logo", string.Empty);

                // A stored logo path whose file no longer exists is dropped, and AddLogo is turned
                // off and saved with it.
                if (!string.IsNullOrWhiteSpace(LogoFileName))
                {
                    if (!File.Exists(LogoFileName))
                    {
                        AddLogo = false;
                        LogoFileName = string.Empty;

                        _settingsService.Set("Report_AddLogo", AddLogo);
                        _settingsService.Set("Report_Logo", LogoFileName);

                        _settingsService.Save();
                    }
                }
            }
        }
        public async Task SetJobAndDatabaseAsync(OpenDatabase openDatabase, OpenJob openJob)
        {
            SelectedDatabase = openDatabase;
            SelectedJob = openJob;

            // Settings are loaded only when both values are non-null. AddFieldEnabled uses the
            // current MaxColumnCount, so it reflects whatever orientation is active.
            if (SelectedDatabase != null && SelectedJob != null)
            {
                var exportSettings = await _exportService.GetSettingsAsync();

                ExportSettings = exportSettings;

                AddFieldEnabled = exportSettings.SelectedFields.Count < MaxColumnCount;
            }
        }

        partial void OnMinFilterValueChanged(double value)
        {
            // Raising the minimum above the maximum drags the maximum up. Example: min 0, max 5,
            // set min to 7, and max becomes 7. The resulting max hook sees min 7, which is not
            // greater than 7, so the chain stops.
            if (MaxFilterValue < value)
            {
                MaxFilterValue = value;
            }
        }

        partial void OnMaxFilterValueChanged(double value)
        {
            // The reverse case: lowering the maximum below the minimum pulls the minimum down to
            // it.
            if (MinFilterValue > value)
            {
                MinFilterValue = value;
            }
        }
        partial void OnIsPortraitChanged(bool value)
        {
            if (value)
            {
                MaxColumnCount = 8;
            }
            else
            {
                MaxColumnCount = 10;
            }

            if (ExportSettings != null)
            {
                // When switching to portrait with more fields selected than allowed, fields are
                // moved back from the end of the selected list. Example: 10 selected in landscape
                // leaves 8, and the last two return to the available list.
                if (ExportSettings.SelectedFields.Count > MaxColumnCount)
                {
                    while (ExportSettings.SelectedFields.Count > MaxColumnCount)
                    {
                        var key = ExportSettings.SelectedFields.Last().Key;

                        ExportSettings.MoveToAvailable(key);
                    }
                }

                AddFieldEnabled = ExportSettings.SelectedFields.Count < MaxColumnCount;
            }
        }
    }
}
