/*
 * Finds .zsdf and .zmdf files on the USB drives the messenger reports and lets the user add more
 * files by hand. The user picks a target folder, and the selected files are copied there with
 * their pictures folders. Each copy is then opened through IOpenDatabaseService, and the resulting
 * list goes to DataBaseViewModel. AddDatabase keeps one entry per full path, so a file found on a
 * drive and then picked by hand is only marked selected. Each messenger request is checked with
 * HasReceivedResponse, so an unanswered request leaves the state as it was.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using Microsoft.Extensions.Logging;

namespace MappingTools.ViewModels;

/// <summary>
/// Copies databases from USB drives, with their pictures folders, into a local folder and opens
/// the copies.
/// </summary>
public partial class CopyViewModel : BaseViewModel
{
    private readonly ILogger<CopyViewModel> _logger;
    private readonly ISettingsService _settingsService;
    private readonly IOpenDatabaseService _openDatabaseService;
    private readonly DataBaseViewModel _dataBaseViewModel;

    [ObservableProperty] private ObservableCollection<CopyDatabaseItem> _databases;
    [ObservableProperty] private string _targetFolder;

    public CopyViewModel(ILogger<CopyViewModel> logger, ISettingsService settingsService,
        IOpenDatabaseService openDatabaseService, DataBaseViewModel dataBaseViewModel)
    {
        _logger = logger;
        _settingsService = settingsService;
        _openDatabaseService = openDatabaseService;
        _dataBaseViewModel = dataBaseViewModel;

        Databases = [];
        TargetFolder = string.Empty;
    }

    /// <summary>
    /// Lists the databases found on the USB drives, in all their folders.
    /// </summary>
    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);
        // Yields once, so the caller regains control before the whole-drive scan starts.
        await Task.Delay(1);

        TargetFolder = _settingsService.Get<string>("Copy_LastFolder", string.Empty);
        // Cleared on every initialization, which also drops files picked by hand earlier.
        Databases = [];

        var request = WeakReferenceMessenger.Default.Send(new UsbDrivePathListMessage());
        if (request.HasReceivedResponse)
        {
            // IgnoreInaccessible skips folders that cannot be read instead of throwing part way
            // through a drive.
            var options = new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true };
            foreach (var drivePath in request.Response)
            {
                // Every file is enumerated and filtered by IsDatabase, so the extension test is
                // case-insensitive.
                foreach (var file in Directory.EnumerateFiles(drivePath, "*", options).Where(IsDatabase))
                {
                    // Files found on drives start unselected; files picked by hand start selected.
                    AddDatabase(file, false);
                }
            }
        }
    }

    [RelayCommand]
    public void SelectDatabase()
    {
        var request = WeakReferenceMessenger.Default.Send(new SelectDatabaseMessage());
        if (request.HasReceivedResponse && !string.IsNullOrWhiteSpace(request.Response))
        {
            AddDatabase(request.Response, true);
        }
    }

    [RelayCommand]
    public void SelectFolder()
    {
        var request = WeakReferenceMessenger.Default.Send(new SelectFolderMessage(TargetFolder));
        if (request.HasReceivedResponse && !string.IsNullOrWhiteSpace(request.Response))
        {
            TargetFolder = request.Response;
        }
    }

    /// <summary>
    /// Copies each selected database and its pictures folder into the target folder, remembers
    /// the folder, opens the copies into the list and closes the window.
    /// </summary>
    [RelayCommand]
    public async Task Copy()
    {
        var selected = Databases.Where(c => c.IsSelected).ToList();
        if (!selected.Any() || string.IsNullOrWhiteSpace(TargetFolder))
            return;

        IsBusy = true;
        try
        {
            List<OpenDatabase>? dbs = null;
            foreach (var item in selected)
            {
                // With overwrite on, two selected databases with the same file name from different
                // folders end up as the last one copied.
                var target = Path.Combine(TargetFolder, item.FileName);
                File.Copy(item.FullFileName, target, true);

                var picturesFolder = GetPicturesFolderName(item.FileName);
                var picturesPath = Path.Combine(item.Path, picturesFolder);
                if (Directory.Exists(picturesPath))
                {
                    // CreateDirectory also returns an existing folder; only the folder's top-level
                    // files are copied, not its subfolders.
                    var targetPicturesPath = Directory.CreateDirectory(Path.Combine(TargetFolder, picturesFolder)).FullName;
                    foreach (var file in Directory.GetFiles(picturesPath))
                    {
                        File.Copy(file, Path.Combine(targetPicturesPath, Path.GetFileName(file)), true);
                    }
                }
                _logger.LogInformation("Database copied. Source: {Source}, Target: {Target}", item.FullFileName, target);

                // Only the list returned by the last OpenAsync call is kept and given to
                // DataBaseViewModel.
                dbs = await _openDatabaseService.OpenAsync(target, true);
            }

            // Reached only when every copy succeeded; an exception skips saving and closing,
            // leaving the window open with an alert.
            _settingsService.SetAndSave("Copy_LastFolder", TargetFolder);
            if (dbs != null) _dataBaseViewModel.OpenDatabases = new ObservableCollection<OpenDatabase>(dbs);

            WeakReferenceMessenger.Default.Send(new CloseCopyWindowMessage());
        }
        catch (Exception e)
        {
            // Files already copied before the failure stay in the target folder.
            _logger.LogError(e, "Error while copying databases to {TargetFolder}", TargetFolder);
            WeakReferenceMessenger.Default.Send(new AlertMessage(MappingTools.Properties.Text.Err_Title, e.Message));
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    public void Cancel()
    {
        WeakReferenceMessenger.Default.Send(new CloseCopyWindowMessage());
    }

    private void AddDatabase(string fullFileName, bool isSelected)
    {
        var item = Databases.FirstOrDefault(c => c.FullFileName == fullFileName);
        if (item == null)
        {
            item = new CopyDatabaseItem
            {
                FileName = Path.GetFileName(fullFileName),
                Path = Path.GetDirectoryName(fullFileName)!,
                FullFileName = fullFileName
            };
            Databases.Add(item);
        }
        // The OR keeps an existing selection when the same path is added again unselected.
        item.IsSelected |= isSelected;
    }

    private static bool IsDatabase(string fileName)
    {
        var extension = Path.GetExtension(fileName).ToLowerInvariant();
        return extension == ".zsdf" || extension == ".zmdf";
    }

    /// <summary>
    /// The pictures folder beside a database, named as OpenDatabaseService names it: "Site.zsdf"
    /// has "SITE_PICS", and "Site_L1.zmdf" to "Site_L3.zmdf" share "SITE".
    /// </summary>
    private static string GetPicturesFolderName(string fileName)
    {
        var name = fileName.ToLowerInvariant();
        if (name.EndsWith(".zmdf"))
        {
            // "Site_L2.zmdf" becomes "site_l2.zmdf", then "site", then "SITE"; a .zmdf without an
            // _l1 to _l3 suffix, such as "x.zmdf", keeps its extension as "X.ZMDF".
            return name.Replace("_l1.zmdf", "").Replace("_l2.zmdf", "").Replace("_l3.zmdf", "").ToUpperInvariant();
        }

        // "Site.zsdf" becomes "site", then "SITE_PICS"; Replace removes ".zsdf" wherever it
        // appears in the name.
        return name.Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
    }
}
