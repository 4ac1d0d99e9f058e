/*
 * View model behind a report export dialog that collects page, filter, logo and column choices and
 * hands them to IReportExportService. A host first calls SetJobAndDatabaseAsync, which loads the
 * field settings into ExportSettings, and InitializeAsync, which resets the options and restores
 * the logo choice from ISettingsService. The field commands move entries between the available and
 * selected lists of ExportSettings and keep the selected count within MaxColumnCount, which
 * depends on the page orientation. Generate asks a messenger recipient for a target path, checks
 * that it can be written, saves a map image and the settings, runs the export and then opens the
 * file or shows an alert.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Properties;
using System.Diagnostics;
using System.IO;

namespace MappingTools.ViewModels;

public partial class ExportReportViewModel : BaseViewModel
{
    private readonly ILogger<ExportReportViewModel> _logger;
    private readonly IReportExportService _exportService;
    private readonly ISettingsService _settingsService;

    [ObservableProperty]
    private OpenDatabase? _selectedDatabase;

    [ObservableProperty]
    private OpenJob? _selectedJob;

    [ObservableProperty]
    private bool _addLogo;

    [ObservableProperty]
    private string _logoFileName;

    [ObservableProperty]
    private bool _filterValues;

    [ObservableProperty]
    private double _minFilterValue;

    /// <summary>
    /// Keeps the range ordered: if Min is set to 7 while Max is 5, Max is raised to 7, and the Max
    /// callback then finds Min 7 not greater than 7 and stops, so the two handlers do not loop.
    /// </summary>
    partial void OnMinFilterValueChanged(double value)
    {
        if (MaxFilterValue < value)
        {
            MaxFilterValue = value;
        }
    }

    [ObservableProperty]
    private double _maxFilterValue;

    /// <summary>
    /// Mirror rule: lowering Max below Min pulls Min down to the same value.
    /// </summary>
    partial void OnMaxFilterValueChanged(double value)
    {
        if (MinFilterValue > value)
        {
            MinFilterValue = value;
        }
    }

    [ObservableProperty]
    private bool _isPortrait;

    /// <summary>
    /// Portrait allows 8 columns and landscape 10. When the limit drops, the last selected fields
    /// are moved back until the count fits: going from landscape with 10 fields to portrait moves
    /// the last two. The loop relies on MoveToAvailable removing the key from SelectedFields.
    /// ExportSettings can still be null before SetJobAndDatabaseAsync, which is why it is checked.
    /// </summary>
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
            if (ExportSettings.SelectedFields.Count > MaxColumnCount)
            {
                while (ExportSettings.SelectedFields.Count > MaxColumnCount)
                {
                    string key = ExportSettings.SelectedFields.Last().Key;
                    ExportSettings.MoveToAvailable(key);
                }
            }
            AddFieldEnabled = ExportSettings.SelectedFields.Count < MaxColumnCount;
        }
    }

    [ObservableProperty]
    private bool _dataTableEnabled;

    [ObservableProperty]
    private bool _hasSelection;

    [ObservableProperty]
    private bool _isGenerating;

    [ObservableProperty]
    private bool _addFieldEnabled;

    /// <summary>
    /// Upper bound for SelectedFields.Count; AddFieldEnabled is recomputed against it after every
    /// change to the selection.
    /// </summary>
    [ObservableProperty]
    private int _maxColumnCount;

    /// <summary>
    /// Null until SetJobAndDatabaseAsync loads it; the field commands dereference it without a
    /// check.
    /// </summary>
    [ObservableProperty]
    private ReportExportSettings _exportSettings;

    [ObservableProperty]
    private ReportExportFieldSetting? _selectedAvailableField;

    [ObservableProperty]
    private ReportExportFieldSetting? _selectedSelectedField;

    public ExportReportViewModel(ILogger<ExportReportViewModel> logger, IReportExportService exportService, ISettingsService settingsService)
    {
        _logger = logger;
        _exportService = exportService;
        _settingsService = settingsService;
    }

    [RelayCommand]
    public void Close()
    {
        // Closing is left to whoever receives this message.
        WeakReferenceMessenger.Default.Send<CloseExportReportMessage>();
    }

    [RelayCommand]
    public async Task Generate()
    {
        // The short delay yields once after IsGenerating is set, before the synchronous messenger
        // calls and the export begin.
        IsGenerating = true;
        await Task.Delay(1);
        // The logo flag is saved even if no export follows.
        _settingsService.Set("Report_AddLogo", AddLogo);
        _settingsService.Save();
        if (SelectedDatabase != null && SelectedJob != null)
        {

            // The recipient supplies the output file path; without a reply or with a blank path
            // nothing is exported.
            var exportReportResponse = WeakReferenceMessenger.Default.Send(new ExportReportTargetMessage());
            if (exportReportResponse.HasReceivedResponse && !string.IsNullOrWhiteSpace(exportReportResponse.Response))
            {
                // A write probe in the target directory turns missing permissions or unreachable
                // folders into one alert instead of a failure halfway through the export.
                if (!await CanWriteToPathAsync(exportReportResponse.Response))
                {
                    var msg = Text.Err_Export_Failed;
                    WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, msg));
                    IsGenerating = false;
                    return;
                }
                try
                {
                    // Export runs only for databases whose DeviceType equals "ZDR".
                    if (SelectedDatabase.DeviceType == "ZDR")
                    {
                        string? mapFileName = null;
                        // The map image gets a random name in the database's temp folder; if the
                        // recipient reports false, mapFileName stays null and the export gets no
                        // map.
                        string fileName = Path.Combine(SelectedDatabase.TempPath, Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".png");
                        var mapResponse = WeakReferenceMessenger.Default.Send(new SaveMapImageMessage(fileName));
                        if (mapResponse.Response)
                        {
                            mapFileName = fileName;
                        }
                        // Field order and selection are stored before exporting, so they persist
                        // even if the export fails.
                        await _exportService.SaveSettingsAsync(ExportSettings);
                        var result = await _exportService.ExportAsync(ExportSettings, AddLogo, LogoFileName, FilterValues, MinFilterValue, MaxFilterValue, IsPortrait, DataTableEnabled, mapFileName, exportReportResponse.Response);
                        // Item1 is the success flag and Item2 an optional error text used in the
                        // alert below.
                        if (result.Item1)
                        {
                            if (File.Exists(exportReportResponse.Response))
                            {
                                // With UseShellExecute the report opens in the application the
                                // system associates with its extension.
                                Process.Start(new ProcessStartInfo
                                {
                                    FileName = exportReportResponse.Response,
                                    UseShellExecute = true
                                });
                            }
                            WeakReferenceMessenger.Default.Send<CloseExportReportMessage>();
                        }
                        else
                        {
                            var resultErr = !string.IsNullOrWhiteSpace(result.Item2) ? result.Item2 : Text.Err_Export_Failed;
                            WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, resultErr));
                        }
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Keine Schreibrechte
                    _logger.LogError(ex, "Zugriffsfehler beim Exportieren nach {FileName}", exportReportResponse.Response);
                    var msg = Text.Err_Export_Failed_Access;
                    WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, msg));
                }
                catch (DirectoryNotFoundException ex)
                {
                    // Verzeichnis falsch/nicht gemountet/unerreichbar
                    _logger.LogError(ex, "Verzeichnis nicht gefunden beim Exportieren nach {FileName}", exportReportResponse.Response);
                    var msg = Text.Err_Export_Failed;
                    WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, msg));
                }
                catch (IOException ex)
                {
                    // Sonstige IO-Fehler (zB Netzwerk, Datei gesperrt/in Benutzung,…)
                    _logger.LogError(ex, "IO-Fehler beim Exportieren nach {FileName}", exportReportResponse.Response);
                    var msg = Text.Err_Export_Failed;
                    WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, msg));
                }
                catch (Exception ex)
                {
                    // Fallback
                    _logger.LogError(ex, "Unerwarteter Fehler beim Exportieren nach {FileName}", exportReportResponse.Response);
                    var msg = Text.Err_Export_Failed;
                    WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, msg));
                }
                finally
                {
                    // Cleared here so every handled outcome resets the busy state; the assignment
                    // after the block covers the paths that skip the try.
                    IsGenerating = false;
                    await Task.Delay(1);
                }
            }
        }
        IsGenerating = false;
    }

    /// <summary>
    /// Returns true only if a temporary file can be written and deleted in the target directory;
    /// any exception yields false. A bare name such as "report.pdf" has an empty directory part and
    /// fails at once. A directory created here stays even if the probe then fails.
    /// </summary>
    private async Task<bool> CanWriteToPathAsync(string filePath)
    {
        try
        {
            // Prüfe Zielverzeichnis
            string? directoryPath = Path.GetDirectoryName(filePath);
            if (string.IsNullOrEmpty(directoryPath))
            {
                return false;
            }

            // Versuche Verzeichnis zu erstellen
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath); // Wirft ggf. DirectoryNotFoundException oder UnauthorizedAccessException
            }

            // Versuche explizit zu schreiben
            string tempFileName = Path.Combine(directoryPath, $"test_write_access_{Guid.NewGuid()}.tmp");
            await File.WriteAllTextAsync(tempFileName, "test");
            File.Delete(tempFileName);

            return true;
        }
        catch (UnauthorizedAccessException)
        {
            // Keine Schreibrechte
            return false;
        }
        catch (DirectoryNotFoundException)
        {
            // Verzeichnis falsch/nicht gemountet/unerreichbar
            return false;
        }
        catch (IOException)
        {
            // Sonstige IO-Fehler (zB Netzwerk, Datei gesperrt,…)
            return false;
        }
        catch (Exception)
        {
            // Fallback
            return false;
        }
    }

    [RelayCommand]
    public void InsertLogo()
    {
        // A missing or blank reply clears the logo, and that empty value is persisted too.
        var response = WeakReferenceMessenger.Default.Send(new AddPictureMessage());
        if (response.HasReceivedResponse && !string.IsNullOrWhiteSpace(response.Response))
        {
            LogoFileName = response.Response;
        }
        else
        {
            LogoFileName = string.Empty;
        }
        _settingsService.Set("Report_Logo", LogoFileName);
        _settingsService.Save();
    }

    [RelayCommand]
    public void AddField()
    {
        // Orders are treated as running 1..Count: the next available field after the moved one is
        // preselected, or the previous one if it was last. With five fields, moving order 3
        // selects order 4 and moving order 5 selects order 4; a lone field leaves the key empty
        // and the selection null. First throws if no field has the looked-up order.
        if (SelectedAvailableField != null)
        {
            var nextAvailableFieldKey = string.Empty;
            var order = SelectedAvailableField.Order;
            if (order < ExportSettings.AvailableFields.Count)
            {
                nextAvailableFieldKey = ExportSettings.AvailableFields.First(c => c.Order == order + 1).Key;
            }
            else if (order > 1)
            {
                nextAvailableFieldKey = ExportSettings.AvailableFields.First(c => c.Order == order - 1).Key;
            }
            var key = SelectedAvailableField.Key;
            ExportSettings.MoveToSelected(key);
            // Lookups by key run after the move, so they find the entries in their new lists.
            SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == key);
            SelectedAvailableField = ExportSettings.AvailableFields.FirstOrDefault(c => c.Key == nextAvailableFieldKey);
            HasSelection = ExportSettings.SelectedFields.Any();
            AddFieldEnabled = ExportSettings.SelectedFields.Count < MaxColumnCount;
        }
    }

    [RelayCommand]
    public void RemoveField()
    {
        // Same neighbour rule as AddField, applied to the selected list, so the selection stays
        // near the removed field.
        if (SelectedSelectedField != null)
        {
            var oldNextAvailableFieldKey = string.Empty;
            var order = SelectedSelectedField.Order;
            if (order < ExportSettings.SelectedFields.Count)
            {
                oldNextAvailableFieldKey = ExportSettings.SelectedFields.First(c => c.Order == order + 1).Key;
            }
            else if (order > 1)
            {
                oldNextAvailableFieldKey = ExportSettings.SelectedFields.First(c => c.Order == order - 1).Key;
            }
            var key = SelectedSelectedField.Key;
            ExportSettings.MoveToAvailable(key);
            SelectedAvailableField = ExportSettings.AvailableFields.FirstOrDefault(c => c.Key == key);
            SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == oldNextAvailableFieldKey);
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
            // Clearing first forces a change notification, because setting the property to the
            // same object reference would raise none and the list would not refresh its highlight
            // after the reorder.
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
            SelectedSelectedField = null;
            SelectedSelectedField = ExportSettings.SelectedFields.FirstOrDefault(c => c.Key == key);
        }
    }

    /// <summary>
    /// Resets the options when either a database or a job is set, then restores the logo settings.
    /// The assignments raise the same change callbacks as user edits; IsPortrait = true triggers
    /// nothing if it was already true, which is why MaxColumnCount is also set directly.
    /// </summary>
    public override async Task InitializeAsync(object? sender)
    {
        await base.InitializeAsync(sender);
        await Task.Delay(1);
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
            MaxColumnCount = 8;
            // Stored values overwrite the defaults just set; these two keys are also written by
            // Generate and InsertLogo.
            AddLogo = _settingsService.Get<bool>("Report_AddLogo", false);
            LogoFileName = _settingsService.Get<string>("Report_Logo", string.Empty);
            if (!string.IsNullOrWhiteSpace(LogoFileName))
            {
                // A stored logo path whose file no longer exists is cleared and the cleared values
                // are saved.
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

    /// <summary>
    /// Settings are loaded only when both values are present; otherwise ExportSettings keeps its
    /// previous value. AddFieldEnabled uses the MaxColumnCount current at this call.
    /// </summary>
    public async Task SetJobAndDatabaseAsync(OpenDatabase? openDatabase, OpenJob? openJob)
    {
        this.SelectedDatabase = openDatabase;
        this.SelectedJob = openJob;
        if (SelectedDatabase != null && SelectedJob != null)
        {
            var settings = await _exportService.GetSettingsAsync();
            ExportSettings = settings;
            AddFieldEnabled = settings.SelectedFields.Count < MaxColumnCount;
        }
    }
}
