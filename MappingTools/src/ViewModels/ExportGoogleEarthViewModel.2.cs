/*
 * Drives a dialog that exports a selected database or job to a KMZ file, and talks to the view
 * through WeakReferenceMessenger request and notification messages. The caller passes the database
 * and job to SetJobAndDatabase before InitializeAsync, which fills the info text and picture modes
 * and, for non-ZDR devices, the three geometry names and their default flags. Generate asks the
 * view for a target path and then calls one of three IGoogleEarthService methods, chosen by
 * DeviceType. It closes the dialog when the service reports success. Toggling any geometry flag
 * recomputes HasSelection.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Domain;
using MappingTools.Helper;
using MappingTools.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace MappingTools.ViewModels;

public partial class ExportGoogleEarthViewModel : BaseViewModel
{
    #region Fields

    private readonly IGeometryInfoService _geometryInfoService;
    private readonly IGoogleEarthService _googleEarthService;

    #endregion Fields

    public ExportGoogleEarthViewModel(ISettingsService settingsService,
        IGeometryInfoService geometryInfoService, IGoogleEarthService googleEarthService)
        : base()
    {
        _geometryInfoService = geometryInfoService;
        _googleEarthService = googleEarthService;

        this.SelectedDatabase = null;
        this.SelectedJob = null;
    }

    [ObservableProperty]
    private string _info;

    [ObservableProperty]
    private OpenDatabase _selectedDatabase;

    [ObservableProperty]
    private OpenJob _selectedJob;

    [ObservableProperty]
    private bool _addLogo;

    [ObservableProperty]
    private string _logoFileName;

    [ObservableProperty]
    private bool _addPictures;

    [ObservableProperty]
    private ObservableCollection<PictureMode> _pictureModes;

    [ObservableProperty]
    private PictureMode _selectedPictureMode;

    [ObservableProperty]
    private bool _addGeo1;

    [ObservableProperty]
    private string _geo1Name;

    [ObservableProperty]
    private bool _addGeo2;

    [ObservableProperty]
    private string _geo2Name;

    [ObservableProperty]
    private bool _addGeo3;

    [ObservableProperty]
    private string _geo3Name;

    [ObservableProperty]
    private bool _isGenerating;

    /// <summary>
    /// True when at least one geometry layer is ticked; for ZDR databases InitializeAsync sets it
    /// to true outright.
    /// </summary>
    [ObservableProperty]
    private bool _hasSelection;

    [ObservableProperty]
    private bool _isZdr;

    [ObservableProperty]
    private string _targetFileName;

    [RelayCommand]
    public void InsertLogo()
    {
        // Sending with no argument creates a request message that the view answers with a chosen
        // file; no reply or a blank reply clears the logo, so cancelling the picker also drops a
        // previously chosen logo.
        AddPictureMessage msg = WeakReferenceMessenger.Default.Send<AddPictureMessage>();
        if (msg.HasReceivedResponse && !string.IsNullOrWhiteSpace(msg.Response))
        {
            this.LogoFileName = msg.Response;
        }
        else
        {
            this.LogoFileName = string.Empty;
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
        // A missing or blank reply counts as a cancel, and the else branch resets TargetFileName
        // without touching the service.
        ExportGoogleEarthTargetMessage msg = WeakReferenceMessenger.Default.Send<ExportGoogleEarthTargetMessage>(new ExportGoogleEarthTargetMessage());

        if (msg.HasReceivedResponse && !string.IsNullOrWhiteSpace(msg.Response))
        {
            this.TargetFileName = msg.Response;
            // IsGenerating is set before the awaited call and cleared in finally, so it returns to
            // false after success, a false result or an exception.
            this.IsGenerating = true;
            try
            {
                bool isCreated = false;
                // A ZDR export works from the database's temp folder and passes no job ids or
                // geometry flags.
                if (this.SelectedDatabase.DeviceType == "ZDR")
                {
                    string tempFolderPath = this.SelectedDatabase.TempPath;
                    isCreated = await this._googleEarthService.CreateKmzFileForZdrAsync(this.TargetFileName, tempFolderPath, this.AddLogo, this.LogoFileName,
                        this.AddPictures, this.SelectedPictureMode.Unit);
                }
                else
                {
                    // Derives the pictures folder from the file name, e.g. "Site.ZSDF" becomes
                    // "site.zsdf", then "site", then "SITE_PICS"; lowering first makes the
                    // extension match regardless of case.
                    string jobPicsFolder = this.SelectedDatabase.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    if (this.SelectedDatabase.DeviceType == "ZRM")
                    {
                        isCreated = await this._googleEarthService.CreateKmzFileForZrmAsync(this.TargetFileName, this.SelectedJob.JobId, this.SelectedJob.TempId,
                            jobPicsFolder, this.AddGeo1, this.AddGeo2, this.AddGeo3, this.AddLogo, this.LogoFileName,
                            this.AddPictures, this.SelectedPictureMode.Unit);
                    }
                    else
                    {
                        // Every device type other than ZDR and ZRM takes this branch.
                        isCreated = await this._googleEarthService.CreateKmzFileForZrsAsync(this.TargetFileName, this.SelectedJob.JobId, this.SelectedJob.TempId,
                            jobPicsFolder, this.AddGeo1, this.AddGeo2, this.AddGeo3, this.AddLogo, this.LogoFileName,
                            this.AddPictures, this.SelectedPictureMode.Unit);
                    }
                }

                // A false result leaves the dialog open and shows no alert.
                if (isCreated)
                {
                    WeakReferenceMessenger.Default.Send<CloseExportGoogleEarthMessage>();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the service is shown as an alert with its message, and the
                // dialog stays open.
                WeakReferenceMessenger.Default.Send(new AlertMessage(Text.Err_Title, ex.Message));
            }
            finally
            {
                this.IsGenerating = false;
            }
        }
        else
        {
            this.TargetFileName = string.Empty;
        }
    }

    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);

        await Task.Delay(1);

        // Setup runs when at least one of database or job was set; a null job formats as an empty
        // name.
        if (this.SelectedDatabase is not null || this.SelectedJob is not null)
        {
            this.Info = string.Format(Text.Export_GoogleEarth_Info, this.SelectedJob?.Name, SelectedDatabase.Filename);
            this.IsZdr = this.SelectedDatabase.DeviceType == "ZDR";
            this.PictureModes = new ObservableCollection<PictureMode>(UnitGenerator.GetPictureModes());
            this.SelectedPictureMode = this.PictureModes.FirstOrDefault();

            if (!this.IsZdr)
            {
                // The first three entries are mapped by position to Geo1, Geo2 and Geo3. The first
                // two are ticked and the third is not, which is why HasSelection starts as true.
                List<GeometryInfo> infos = await this._geometryInfoService.GetAllAsync();
                this.Geo1Name = infos[0].Friendlyname;
                this.Geo2Name = infos[1].Friendlyname;
                this.Geo3Name = infos[2].Friendlyname;
                this.AddGeo1 = true;
                this.AddGeo2 = true;
                this.AddGeo3 = false;
                this.HasSelection = true;
            }
            else
            {
                this.HasSelection = true;
            }

            // Per-export state is reset on every initialization.
            this.LogoFileName = string.Empty;
            this.IsGenerating = false;
            this.AddPictures = true;
            this.TargetFileName = string.Empty;
        }
    }

    /// <summary>
    /// Must be called before InitializeAsync, which skips all setup when both values are still
    /// null.
    /// </summary>
    public void SetJobAndDatabase(OpenDatabase openDatabase, OpenJob openJob)
    {
        this.SelectedDatabase = openDatabase;
        this.SelectedJob = openJob;
    }

    partial void OnAddGeo1Changed(bool value)
    {
        // Each of the three change handlers rebuilds the value from all three flags, so the result
        // is the same whichever flag changed.
        this.HasSelection = this.AddGeo1 || this.AddGeo2 || this.AddGeo3;
    }

    partial void OnAddGeo2Changed(bool value)
    {
        this.HasSelection = this.AddGeo1 || this.AddGeo2 || this.AddGeo3;
    }

    partial void OnAddGeo3Changed(bool value)
    {
        this.HasSelection = this.AddGeo1 || this.AddGeo2 || this.AddGeo3;
    }
}
