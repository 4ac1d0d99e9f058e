/*
 * Runs a dialog that exports the chosen database and job to a KMZ file through the Google Earth
 * service. SetJobAndDatabase must come before InitializeAsync, because initialization fills the
 * info text, picture modes and geometry options only when both are set. Generate asks a messenger
 * recipient for the target path. It then picks one of three service calls by the database's device
 * type and closes the dialog on success. The geometry flags keep HasSelection in step through
 * their change handlers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Helper;
using MappingTools.Properties;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace MappingTools.ViewModels;

public partial class ExportGoogleEarthViewModel(
    ISettingsService settingsService,
    IGeometryInfoService geometryInfoService,
    IGoogleEarthService googleEarthService) : BaseViewModel
{
    private readonly IGeometryInfoService _geometryInfoService = geometryInfoService;
    private readonly IGoogleEarthService _googleEarthService = googleEarthService;

    [ObservableProperty]
    public partial string Info { get; set; } = null!;

    [ObservableProperty]
    public partial OpenDatabase SelectedDatabase { get; set; } = null!;

    [ObservableProperty]
    public partial OpenJob SelectedJob { get; set; } = null!;

    [ObservableProperty]
    public partial bool AddLogo { get; set; }

    [ObservableProperty]
    public partial string LogoFileName { get; set; } = null!;

    [ObservableProperty]
    public partial bool AddPictures { get; set; }

    [ObservableProperty]
    public partial ObservableCollection<PictureMode> PictureModes { get; set; } = null!;

    [ObservableProperty]
    public partial PictureMode SelectedPictureMode { get; set; } = null!;

    [ObservableProperty]
    public partial bool AddGeo1 { get; set; }

    [ObservableProperty]
    public partial string Geo1Name { get; set; } = null!;

    [ObservableProperty]
    public partial bool AddGeo2 { get; set; }

    [ObservableProperty]
    public partial string Geo2Name { get; set; } = null!;

    [ObservableProperty]
    public partial bool AddGeo3 { get; set; }

    [ObservableProperty]
    public partial string Geo3Name { get; set; } = null!;

    [ObservableProperty]
    public partial bool IsGenerating { get; set; }

    [ObservableProperty]
    public partial bool HasSelection { get; set; }

    [ObservableProperty]
    public partial bool IsZdr { get; set; }

    [ObservableProperty]
    public partial string TargetFileName { get; set; } = null!;

    [RelayCommand]
    public void InsertLogo()
    {
        // Sends a new request message; a registered recipient may reply with the chosen logo path.
        // No reply or a blank reply clears the logo name.
        AddPictureMessage returnTarget = WeakReferenceMessenger.Default.Send<AddPictureMessage>();

        if (returnTarget.HasReceivedResponse == true && !string.IsNullOrWhiteSpace(returnTarget.Response))
        {
            LogoFileName = returnTarget.Response;
        }
        else
        {
            LogoFileName = string.Empty;
        }
    }

    [RelayCommand]
    public void Close()
    {
        WeakReferenceMessenger.Default.Send<CloseExportGoogleEarthMessage>();
    }

    [RelayCommand]
    public async Task Generate()
    {
        // The target path comes from a messenger recipient. Without a non-blank reply, nothing is
        // generated.
        ExportGoogleEarthTargetMessage returnTarget = WeakReferenceMessenger.Default.Send(new ExportGoogleEarthTargetMessage());

        if (returnTarget.HasReceivedResponse == true && !string.IsNullOrWhiteSpace(returnTarget.Response))
        {
            TargetFileName = returnTarget.Response;

            IsGenerating = true;

            try
            {
                bool result = false;

                // ZDR exports use the database's temp path and ignore the job and geometry
                // options.
                if (SelectedDatabase.DeviceType == "ZDR")
                {
                    result = await _googleEarthService.CreateKmzFileForZdrAsync(TargetFileName, SelectedDatabase.TempPath, AddLogo, LogoFileName, AddPictures, SelectedPictureMode.Unit);
                }
                else
                {
                    // Lowercasing first lets the extension be removed whatever its case. For
                    // example "Site.ZSDF" becomes "site.zsdf", then "site", then "SITE_PICS".
                    string picsFilename = SelectedDatabase.Filename!.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    // Any device type other than ZDR or ZRM takes the Zrs call.
                    if (SelectedDatabase.DeviceType == "ZRM")
                    {
                        result = await _googleEarthService.CreateKmzFileForZrmAsync(TargetFileName, SelectedJob.JobId, SelectedJob.TempId, picsFilename, AddGeo1, AddGeo2, AddGeo3, AddLogo, LogoFileName, AddPictures, SelectedPictureMode.Unit);
                    }
                    else
                    {
                        result = await _googleEarthService.CreateKmzFileForZrsAsync(TargetFileName, SelectedJob.JobId, SelectedJob.TempId, picsFilename, AddGeo1, AddGeo2, AddGeo3, AddLogo, LogoFileName, AddPictures, SelectedPictureMode.Unit);
                    }
                }

                // A false result leaves the dialog open and shows no message.
                if (result)
                {
                    WeakReferenceMessenger.Default.Send<CloseExportGoogleEarthMessage>();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are shown as an alert instead of propagating, so the dialog stays
                // open.
                WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, ex.Message));
            }

            // Reached after success, a false result or a caught exception, so the busy flag is
            // cleared in each case.
            IsGenerating = false;
        }
        else
        {
            TargetFileName = string.Empty;
        }
    }
    
    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);
        await Task.Delay(1);

        // If either selection is missing, initialization does nothing and the properties keep
        // their unset defaults.
        if (SelectedDatabase != null && SelectedJob != null)
        {
            Info = string.Format(Text.Export_GoogleEarth_Info, SelectedJob.Name, SelectedDatabase.Filename);

            IsZdr = SelectedDatabase.DeviceType == "ZDR";

            PictureModes = new ObservableCollection<PictureMode>(UnitGenerator.GetPictureModes());
            // Null if the generator returns no modes; Generate reads its Unit.
            SelectedPictureMode = PictureModes.FirstOrDefault()!;

            if (!IsZdr)
            {
                // The three fixed indexes need at least three geometry entries.
                var geometries = await _geometryInfoService.GetAllAsync();
                Geo1Name = geometries[0].Friendlyname;
                Geo2Name = geometries[1].Friendlyname;
                Geo3Name = geometries[2].Friendlyname;

                // Each assignment runs its change handler, which recomputes HasSelection.
                AddGeo1 = true;
                AddGeo2 = true;
                AddGeo3 = false;
                HasSelection = true;
            }
            else
            {
                // ZDR exports take no geometry flags, so a selection always counts as present.
                HasSelection = true;
            }

            LogoFileName = string.Empty;
            IsGenerating = false;
            AddPictures = true;
            TargetFileName = string.Empty;
        }
    }

    /// <summary>
    /// Call this before InitializeAsync, which reads both values.
    /// </summary>
    public void SetJobAndDatabase(OpenDatabase openDatabase, OpenJob openJob)
    {
        SelectedDatabase = openDatabase;
        SelectedJob = openJob;
    }

    /// <summary>
    /// HasSelection is true while at least one of the three geometry flags is set. Each handler
    /// reads all three flags, so the order of changes does not matter.
    /// </summary>
    partial void OnAddGeo1Changed(bool value)
    {
        HasSelection = AddGeo1 || AddGeo2 || AddGeo3;
    }

    partial void OnAddGeo2Changed(bool value)
    {
        HasSelection = AddGeo1 || AddGeo2 || AddGeo3;
    }

    partial void OnAddGeo3Changed(bool value)
    {
        HasSelection = AddGeo1 || AddGeo2 || AddGeo3;
    }
}
