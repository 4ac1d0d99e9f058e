/*
 * Drives a dialog that builds an Excel export for a selected database and job.
 * SetJobAndDatabaseAsync loads the stored field settings for the device type. The Add, Remove, Up
 * and Down commands then move fields between the available and selected lists through
 * ExportSettings. Generate asks a messenger recipient for a target path, checks that it can write
 * there, saves the settings and runs the export through IExcelExportService. Results, errors and
 * the request to close the window all go out as messenger messages. ExportSettings must be loaded
 * before any field command or Generate runs, because they read it directly.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Helper;
using MappingTools.Properties;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MappingTools.ViewModels
{
    public partial class ExportExcelViewModel : BaseViewModel
    {
        private readonly ILogger<ExportExcelViewModel> _logger;
        private readonly IExcelExportService _excelExportService;

        [ObservableProperty]
        private OpenDatabase? _selectedDatabase;

        [ObservableProperty]
        private OpenJob? _selectedJob;

        [ObservableProperty]
        private ObservableCollection<ExcelExportMode> _exportModes;

        [ObservableProperty]
        private ExcelExportMode? _selectedExportMode;

        [ObservableProperty]
        private string _infoText1;

        [ObservableProperty]
        private string _infoText2;

        /// <summary>
        /// Holds both field lists. It stays unset until SetJobAndDatabaseAsync loads it for the
        /// device type.
        /// </summary>
        [ObservableProperty]
        private ExcelExportSettings _exportSettings;

        [ObservableProperty]
        private ExcelExportFieldSetting? _selectedAvailableField;

        [ObservableProperty]
        private ExcelExportFieldSetting? _selectedSelectedField;

        /// <summary>
        /// True while the selected list holds at least one field. It is recomputed after each add
        /// or remove and after settings are loaded.
        /// </summary>
        [ObservableProperty]
        private bool _hasSelection;

        /// <summary>
        /// Set at the start of Generate and cleared again on each of its return paths.
        /// </summary>
        [ObservableProperty]
        private bool _isGenerating;

        [ObservableProperty]
        private bool _generateXlsx;

        [ObservableProperty]
        private bool _insertPictures;

        [ObservableProperty]
        private bool _useColors;

        [ObservableProperty]
        private bool _startExcelAfterGeneration;

        /// <summary>
        /// Both flags start false. Export modes and settings are filled later by InitializeAsync
        /// and SetJobAndDatabaseAsync.
        /// </summary>
        public ExportExcelViewModel(ILogger<ExportExcelViewModel> logger, IExcelExportService excelExportService)
        {
            _logger = logger;
            _excelExportService = excelExportService;
            HasSelection = false;
            IsGenerating = false;
        }

        /// <summary>
        /// Moves the highlighted available field into the selected list and selects it there. The
        /// available-list highlight then moves to a neighbour, so repeated clicks walk down the
        /// list.
        /// </summary>
        [RelayCommand]
        public void AddField()
        {
            if (SelectedAvailableField != null)
            {
                string nextAvailableFieldKey = string.Empty;
                // Order is treated as a 1-based position in its list. A field before the last
                // hands the highlight to the one after it, the last field hands it to the one
                // before it, and a lone field finds no neighbour. Example: with five available
                // fields, moving order 3 highlights order 4 next, and moving order 5 also
                // highlights order 4.
                var order = SelectedAvailableField.Order;
                if (order < ExportSettings.AvailableFields.Count)
                {
                    nextAvailableFieldKey = ExportSettings.AvailableFields.First(c => c.Order == order + 1).Key;
                }
                else if (order > 1)
                {
                    nextAvailableFieldKey = ExportSettings.AvailableFields.First(c => c.Order == order - 1).Key;
                }

                // The neighbour key is taken before MoveToSelected, so the lookup runs against the
                // list as it was before the move.
                var key = SelectedAvailableField.Key;
                ExportSettings.MoveToSelected(key);
                // Both selections are looked up by key in the lists as they stand after the move.
                SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == key);
                SelectedAvailableField = ExportSettings.AvailableFields.FirstOrDefault(c => c.Key == nextAvailableFieldKey);
                HasSelection = ExportSettings.SelectedFields.Any();
            }
        }

        /// <summary>
        /// Mirror of AddField. It moves the highlighted selected field back to the available list
        /// and highlights it there. The selected-list highlight passes to the next field, or to the
        /// previous one when the moved field was last.
        /// </summary>
        [RelayCommand]
        public void RemoveField()
        {
            if (SelectedSelectedField != null)
            {
                string nextSelectedFieldKey = string.Empty;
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
            }
        }

        /// <summary>
        /// Moves the highlighted selected field one place up, then selects it again by key.
        /// </summary>
        [RelayCommand]
        public void UpField()
        {
            if (SelectedSelectedField != null)
            {
                var key = SelectedSelectedField.Key;
                ExportSettings.MoveUp(key);
                // Clearing first forces a change notification. The generated setter raises one
                // only when the value differs, so reassigning the same field would leave the
                // list's highlight stale after the reorder.
                SelectedSelectedField = null;
                SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == key);
            }
        }

        /// <summary>
        /// Same as UpField but one place down; the null-then-reselect step has the same purpose.
        /// </summary>
        [RelayCommand]
        public void DownField()
        {
            if (SelectedSelectedField != null)
            {
                var key = SelectedSelectedField.Key;
                ExportSettings.MoveDown(key);
                SelectedSelectedField = null;
                SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == key);
            }
        }

        /// <summary>
        /// Closing is left to whatever receives CloseExportExcelMessage; the view model holds no
        /// window reference.
        /// </summary>
        [RelayCommand]
        public void Close()
        {
            WeakReferenceMessenger.Default.Send(new CloseExportExcelMessage());
        }

        /// <summary>
        /// Runs the export: asks for a target path, checks write access, saves the current field
        /// settings and exports for the device type. It then either opens the file and closes the
        /// dialog or reports the failure. With no database or job, or no usable path, it only
        /// toggles IsGenerating.
        /// </summary>
        [RelayCommand]
        public async Task Generate()
        {
            IsGenerating = true;
            // The short delay yields so the busy state can be shown before the work starts.
            await Task.Delay(1);
            if (SelectedDatabase != null && SelectedJob != null)
            {
                // Get Excelsave filepath
                var exportFileResponse = WeakReferenceMessenger.Default.Send(new ExportExcelTargetMessage(GenerateXlsx));
                // A reply counts only if a recipient answered and the path is not blank; any other
                // outcome ends the run without a message.
                if (exportFileResponse.HasReceivedResponse && !string.IsNullOrWhiteSpace(exportFileResponse.Response))
                {
                    // The write test runs before any settings are saved, so an unwritable target
                    // aborts without touching the stored settings.
                    if (!await CanWriteToPathAsync(exportFileResponse.Response))
                    {
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed));
                        IsGenerating = false;
                        return;
                    }
                    try
                    {

                        // Get saved settings
                        Tuple<bool, string> exportRes;
                        // Only the exact device type "ZRM" takes the ZRM path; any other value,
                        // null included, uses the ZRS methods.
                        if (SelectedDatabase.DeviceType == "ZRM")
                        {
                            // Settings are saved before exporting, so the current field choice is
                            // kept even when the export then fails.
                            await _excelExportService.SaveSettingsZrmAsync(ExportSettings).ConfigureAwait(false);
                            exportRes = await _excelExportService.ExportZrmAsync(SelectedExportMode, ExportSettings,
                                                                                GenerateXlsx, InsertPictures, UseColors,
                                                                                exportFileResponse.Response).ConfigureAwait(false);
                        }
                        else
                        {
                            await _excelExportService.SaveSettingsZrsAsync(ExportSettings).ConfigureAwait(false);
                            exportRes = await _excelExportService.ExportZrsAsync(SelectedExportMode, ExportSettings,
                                                                                 GenerateXlsx, InsertPictures, UseColors,
                                                                                 exportFileResponse.Response).ConfigureAwait(false);
                        }

                        // Handle export result
                        if (exportRes.Item1)
                        {
                            // UseShellExecute hands the file to whatever program the shell
                            // associates with its extension.
                            if (StartExcelAfterGeneration)
                            {
                                // Open Excel
                                Process.Start(new ProcessStartInfo { FileName = exportFileResponse.Response, UseShellExecute = true });
                            }
                            // Success! Close window.
                            WeakReferenceMessenger.Default.Send(new CloseExportExcelMessage());
                        }
                        else
                        {
                            // Item1 is the success flag and Item2 an optional message. A blank
                            // message falls back to the generic export error text.
                            var msg = !string.IsNullOrWhiteSpace(exportRes.Item2) ? exportRes.Item2 : Text.Err_Export_Failed;
                            WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, msg));
                        }
                    }
                    catch (UnauthorizedAccessException ex) // Catch file-specific exceptions
                    {
                        // Handlers run from most to least specific: DirectoryNotFoundException
                        // derives from IOException, so it has to be caught first. Only access
                        // errors get their own message text; the others share the generic one.
                        _logger.LogError(ex, "Zugriffsfehler beim Exportieren nach {FileName}", exportFileResponse.Response);
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed_Access));
                    }
                    catch (DirectoryNotFoundException ex)
                    {
                        _logger.LogError(ex, "Verzeichnis nicht gefunden beim Exportieren nach {FileName}", exportFileResponse.Response);
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed));
                    }
                    catch (IOException ex)
                    {
                        _logger.LogError(ex, "IO-Fehler beim Exportieren nach {FileName}", exportFileResponse.Response);
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed));
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Unerwarteter Fehler beim Exportieren nach {FileName}", exportFileResponse.Response);
                        WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, Text.Err_Export_Failed));
                    }
                    finally
                    {
                        // IsGenerating is reset here and again below, so it is false on every path
                        // through the try block.
                        IsGenerating = false;
                        await Task.Delay(1);
                    }
                }
            }
            // Reached after the finally block and after the early exits for a missing selection or
            // path.
            IsGenerating = false;
        }

        /// <summary>
        /// Tests write access by creating and then deleting a uniquely named temporary file in the
        /// target directory. A missing directory is created as a side effect and stays in place
        /// even if the test then fails.
        /// </summary>
        private async Task<bool> CanWriteToPathAsync(string filePath)
        {
            try
            {
                // Für einen Schreibtest prüfen wir am besten das Verzeichnis selbst.

                string directory = Path.GetDirectoryName(filePath);
                // A bare file name or a root path has no directory part and counts as not
                // writable.
                if (string.IsNullOrEmpty(directory))
                {
                    return false;
                }

                // Wenn das Verzeichnis nicht existiert, versuchen wir es zu erstellen
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Test-Dateiname im Ziel-Verzeichnis
                string tempFileName = Path.Combine(directory, $"test_write_access_{Guid.NewGuid()}.tmp");

                // Versuche eine Testdatei zu schreiben und direkt wieder zu löschen
                await File.WriteAllTextAsync(tempFileName, "test");

                File.Delete(tempFileName);

                // Wenn wir hier ankommen, haben wir Schreibrechte.
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // Fehlende Berechtigungen
                return false;
            }
            catch (DirectoryNotFoundException)
            {
                return false;
            }
            catch (IOException)
            {
                // Pfad ungültig, Laufwerk gesperrt, USB entnommen, etc.
                return false;
            }
            catch (Exception)
            {
                // This last catch folds every other exception into false, so callers only ever get
                // a yes or no.
                return false;
            }
        }

        /// <summary>
        /// Runs base initialisation, yields once, then loads the export modes and preselects the
        /// first one. SelectedExportMode stays null when the list is empty.
        /// </summary>
        public override async Task InitializeAsync(object sender)
        {
            await base.InitializeAsync(sender);
            await Task.Delay(1);
            ExportModes = new ObservableCollection<ExcelExportMode>(UnitGenerator.GetExcelExportModes());
            SelectedExportMode = ExportModes.FirstOrDefault();
        }

        /// <summary>
        /// Each call resets the option flags to their defaults, sets the info texts and loads the
        /// stored field settings for the device type. With a null database or job, only the flags
        /// are reset, and the texts and settings keep their previous values.
        /// </summary>
        public async Task SetJobAndDatabaseAsync(OpenDatabase openDatabase, OpenJob openJob)
        {
            SelectedDatabase = openDatabase;
            SelectedJob = openJob;
            HasSelection = false;
            GenerateXlsx = true;
            InsertPictures = false;
            UseColors = false;
            StartExcelAfterGeneration = false;
            if (SelectedDatabase != null && SelectedJob != null)
            {
                // The label defaults to "ZRM" and becomes "ZRS" only for that exact type. The
                // settings below take the ZRM branch only for an exact "ZRM".
                var device = "ZRM";
                if (SelectedDatabase.DeviceType == "ZRS")
                {
                    device = "ZRS";
                }

                InfoText1 = string.Format(Text.ExportExcel_Info1, device);
                InfoText2 = string.Format(Text.ExportExcel_Info2, device);

                if (SelectedDatabase.DeviceType == "ZRM")
                {
                    ExportSettings = await _excelExportService.GetSettingsZrmAsync();
                }
                else
                {
                    ExportSettings = await _excelExportService.GetSettingsZrsAsync();
                }
                // Set only after the settings arrive, because it reads the selected list of the
                // newly loaded settings.
                HasSelection = ExportSettings.SelectedFields.Any();
            }
        }
    }
}
