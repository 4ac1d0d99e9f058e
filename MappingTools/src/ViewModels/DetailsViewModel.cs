/*
 * Backs the details pane of the selected job. It listens for job, measurement, column, settings
 * and geometry messages on WeakReferenceMessenger.Default, loads detail rows, info rows, pictures,
 * speech files and the matching profile rule through the injected services, and exposes the
 * results as observable properties and relay commands. Each job takes a branch by
 * SelectedJob.DeviceType: "ZRM", "ZRS", or any other value, which JobSelectedHandler and
 * LoadProfilesAsync handle as ZDR. InitializeAsync must run first, because it reads row heights
 * and column flags and registers the handlers; a job message then loads profiles and geometry
 * choices, and a measurement message loads data in an order where later steps read what earlier
 * ones filled. Edits, deletions and picture changes write through IMeasurementService and then
 * send ReloadSelectedMeasurementMessage and OpenJobHasChangesMessage.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Helper;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Domain;
using MappingTools.Properties;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Text = MappingTools.Properties.Text;

namespace MappingTools.ViewModels
{
    public partial class DetailsViewModel : BaseViewModel
    {
        private readonly IDatabaseProvider _databaseProvider;
        /// <summary>
        /// Opened on the job's data file (TempPath combined with Filename) before each ZDR read or
        /// write made through _measurementService, and closed afterwards; the ZRM and ZRS paths in
        /// this class never open it.
        /// </summary>
        private readonly IDataBaseProviderZdr _dataBaseProviderZdr;
        private readonly ILogger<DetailsViewModel> _logger;
        /// <summary>
        /// Does the reads and writes of measurements, sets, info fields and pictures; the ZDR calls
        /// GetMeasurementZdr, GetMeasurementHeaderZdr and UpdateMeasurementHeaderZdrAsync are only
        /// made here while _dataBaseProviderZdr is open.
        /// </summary>
        private readonly IMeasurementService _measurementService;
        /// <summary>
        /// Keyed settings store; each Get in this class passes a default that is used when the key
        /// has no value, for example 41 for row heights and Guid.Empty for profile ids.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Supplies column headings and converts air temperature and speed values into the units
        /// those headings name.
        /// </summary>
        private readonly IColumnHelperService _columnHelperService;
        /// <summary>
        /// Looks profiles up by Guid; the ids come from settings keys such as Profile_Zrm_0 and
        /// Profile_Zdr.
        /// </summary>
        private readonly IProfileService _profileService;

        /// <summary>
        /// Set only by JobSelectedHandler from the job message; its DeviceType string picks the
        /// ZRM, ZRS or other branch throughout the class, and its TempPath and Filename locate the
        /// data file and the picture folder.
        /// </summary>
        [ObservableProperty]
        private SelectedJob _selectedJob;
        /// <summary>
        /// Each measurement handler clears all three selected-measurement fields before setting
        /// one, and JobSelectedHandler clears all three for a null job, so at most one of them is
        /// non-null at any time.
        /// </summary>
        [ObservableProperty]
        private MeasurementZrm _selectedMeasurementZrm;
        [ObservableProperty]
        private MeasurementZrs _selectedMeasurementZrs;
        [ObservableProperty]
        private MeasurementZdr _selectedMeasurementZdr;
        /// <summary>
        /// Recomputed by the measurement handlers and JobSelectedHandler from the three selected
        /// measurements; the attribute also raises PropertyChanged for MeasurementSelected, which
        /// is its negation.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(MeasurementSelected))]
        private bool _noMeasurementSelected;
        /// <summary>
        /// Switched only by the SetDetailsMode command; starts at DetailsMode.Value.
        /// </summary>
        [ObservableProperty]
        private DetailsMode _detailsMode;
        /// <summary>
        /// Follows the job's device type: None with no job, Zrm or Zrs for those types, Zdr for any
        /// other type.
        /// </summary>
        [ObservableProperty]
        private DataMode _dataMode;
        /// <summary>
        /// Column flag objects; the instances created in the constructor are kept for the life of
        /// the view model and their flags are overwritten in place by the LoadColumn*Settings
        /// methods, so anything bound to them keeps the same object.
        /// </summary>
        [ObservableProperty]
        private ColumnsZrm _columnsZrm;
        [ObservableProperty]
        private ColumnsDetailZrm _columnsDetailZrm;
        [ObservableProperty]
        private ColumnsInfoZrm _columnsInfoZrm;
        [ObservableProperty]
        private ColumnsZrs _columnsZrs;
        [ObservableProperty]
        private ColumnsDetailZrs _columnsDetailZrs;
        [ObservableProperty]
        private ColumnsInfoZrs _columnsInfoZrs;
        /// <summary>
        /// Detail rows of the selected ZRM set; replaced by a new collection on each load, and also
        /// the source of row picture names for LoadPicturesZrmAsync. DeleteMeasurementZrm removes
        /// rows from it directly.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MeasurementDetailZrm> _measurementsDetailZrm;
        /// <summary>
        /// Name, value and key rows built from the enabled ZRM info flags; the Key tells
        /// InfoEditZrm which set field to update.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MeasurementInfo> _measurementsInfoZrm;
        /// <summary>
        /// The row a ZRM row command acts on; each of those commands sets it from its argument
        /// first.
        /// </summary>
        [ObservableProperty]
        private MeasurementDetailZrm _selectedMeasurementDetailZrm;
        [ObservableProperty]
        private ObservableCollection<MeasurementDetailZrs> _measurementsDetailZrs;
        [ObservableProperty]
        private ObservableCollection<MeasurementInfo> _measurementsInfoZrs;
        [ObservableProperty]
        private MeasurementDetailZrs _selectedMeasurementDetailZrs;
        /// <summary>
        /// Filled by LoadMeasurementDetailZdr; its Images and Speeches lists feed the ZDR picture
        /// and speech loaders.
        /// </summary>
        [ObservableProperty]
        private MeasurementDetailZdr _selectedMeasurementDetailZdr;
        /// <summary>
        /// Header of the job's ZDR file, read along with each ZDR measurement and written back by
        /// SaveZdrHeader.
        /// </summary>
        [ObservableProperty]
        private MeasurementHeaderZdr _measurementHeaderZdr;
        /// <summary>
        /// Heading for the air temperature column, refreshed by LoadColumnSettingsZrm.
        /// </summary>
        [ObservableProperty]
        private string _columnAirTemperature;
        /// <summary>
        /// Geometry column headings for indexes 0 to 2; they label the GeometryTypes built on job
        /// selection and form the first part of each ProfileType label.
        /// </summary>
        [ObservableProperty]
        private string _columnZrm1;
        [ObservableProperty]
        private string _columnZrm2;
        [ObservableProperty]
        private string _columnZrm3;
        /// <summary>
        /// Headings for the standard geometry columns, one each for indexes 0 to 2.
        /// </summary>
        [ObservableProperty]
        private string _columnStandardZrm1;
        [ObservableProperty]
        private string _columnStandardZrm2;
        [ObservableProperty]
        private string _columnStandardZrm3;
        /// <summary>
        /// Grid row heights read from settings with a default of 41, both in InitializeAsync and
        /// after every settings change.
        /// </summary>
        [ObservableProperty]
        private double _rowHeightZrm;
        [ObservableProperty]
        private double _rowHeightInfoZrm;
        /// <summary>
        /// ZRS counterparts of the geometry headings, used the same way for ZRS jobs.
        /// </summary>
        [ObservableProperty]
        private string _columnZrs1;
        [ObservableProperty]
        private string _columnZrs2;
        [ObservableProperty]
        private string _columnZrs3;
        [ObservableProperty]
        private string _columnStandardZrs1;
        [ObservableProperty]
        private string _columnStandardZrs2;
        [ObservableProperty]
        private string _columnStandardZrs3;
        [ObservableProperty]
        private double _rowHeightZrs;
        [ObservableProperty]
        private double _rowHeightInfoZrs;
        /// <summary>
        /// Pictures of the selected measurement, numbered from 1 without gaps in load order; the
        /// Next and Previous commands step through them by Number.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<PictureInfo> _pictures;
        [ObservableProperty]
        private PictureInfo _selectedPicture;
        /// <summary>
        /// Count of Pictures after the last load; HasNextPicture is computed against it.
        /// </summary>
        [ObservableProperty]
        private int _picturesTotalCount;
        [ObservableProperty]
        private bool _hasNextPicture;
        [ObservableProperty]
        private bool _hasPreviousPicture;
        /// <summary>
        /// Speech files of the selected ZDR measurement; a ZRM or ZRS selection sets an empty
        /// collection.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SpeechInfo> _speechFiles;
        [ObservableProperty]
        private SpeechInfo _selectedSpeechFile;
        [ObservableProperty]
        private int _speechFilesTotalCount;
        [ObservableProperty]
        private bool _hasNextSpeechFile;
        [ObservableProperty]
        private bool _hasPreviousSpeechFile;
        /// <summary>
        /// One entry per profile geometry the job shows, built by LoadProfilesAsync; each entry's
        /// GeometryNumber picks a profile and the measurement value whose rule is looked up.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ProfileType> _profileTypes;
        [ObservableProperty]
        private ProfileType _selectedProfileType;
        /// <summary>
        /// Profile0 to Profile2 hold the profiles for geometries 0 to 2 of ZRM or ZRS jobs;
        /// ProfileZdr is the single profile of other jobs.
        /// </summary>
        [ObservableProperty]
        private Profile _profile0;
        [ObservableProperty]
        private Profile _profile1;
        [ObservableProperty]
        private Profile _profile2;
        [ObservableProperty]
        private Profile _profileZdr;
        /// <summary>
        /// The profile whose rules are shown; set from the selected profile type's number, or to
        /// ProfileZdr for ZDR jobs.
        /// </summary>
        [ObservableProperty]
        private Profile _selectedProfile;
        /// <summary>
        /// The rule SetSelectedRule gets from SelectedProfile for the selected measurement's value;
        /// each non-null rule is also sent in a scroll message.
        /// </summary>
        [ObservableProperty]
        private ProfileRule _selectedRule;
        /// <summary>
        /// Geometry choices for the map selector, rebuilt on each ZRM or ZRS job selection and left
        /// unchanged for other jobs.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<GeometryType> _geometryTypes;
        [ObservableProperty]
        private GeometryType _selectedGeometryType;

        /// <summary>
        /// Receives the services by injection and sets a blank state; no message is handled until
        /// InitializeAsync registers the handlers.
        /// </summary>
        public DetailsViewModel(
            IDatabaseProvider databaseProvider,
            IDataBaseProviderZdr dataBaseProviderZdr,
            ILogger<DetailsViewModel> logger,
            IMeasurementService measurementService,
            ISettingsService settingsService,
            IColumnHelperService columnHelperService,
            IProfileService profileService
            )
        {
            _databaseProvider = databaseProvider;
            _dataBaseProviderZdr = dataBaseProviderZdr;
            _logger = logger;
            _measurementService = measurementService;
            _settingsService = settingsService;
            _columnHelperService = columnHelperService;
            _profileService = profileService;

            // Start with no job or measurement; SpeechFiles, GeometryTypes and the profiles are
            // first assigned by the job and measurement handlers.
            SelectedJob = null;
            SelectedMeasurementZrm = null;
            SelectedMeasurementZrs = null;
            SelectedMeasurementZdr = null;
            NoMeasurementSelected = true;
            DetailsMode = DetailsMode.Value;
            DataMode = DataMode.None;
            ColumnsZrm = new ColumnsZrm();
            ColumnsDetailZrm = new ColumnsDetailZrm();
            ColumnsInfoZrm = new ColumnsInfoZrm();
            ColumnsZrs = new ColumnsZrs();
            ColumnsDetailZrs = new ColumnsDetailZrs();
            ColumnsInfoZrs = new ColumnsInfoZrs();
            MeasurementsDetailZrm = new ObservableCollection<MeasurementDetailZrm>();
            MeasurementsInfoZrm = new ObservableCollection<MeasurementInfo>();
            SelectedMeasurementDetailZrm = null;
            MeasurementsDetailZrs = new ObservableCollection<MeasurementDetailZrs>();
            MeasurementsInfoZrs = new ObservableCollection<MeasurementInfo>();
            SelectedMeasurementDetailZrs = null;
            MeasurementHeaderZdr = null;
            Pictures = new ObservableCollection<PictureInfo>();
            SelectedPicture = null;
            PicturesTotalCount = 0;
            HasNextPicture = false;
            HasPreviousPicture = false;
            ProfileTypes = new ObservableCollection<ProfileType>();
        }

        /// <summary>
        /// Negation of NoMeasurementSelected, refreshed through the NotifyPropertyChangedFor
        /// attribute on that field.
        /// </summary>
        public bool MeasurementSelected => !NoMeasurementSelected;

        /// <summary>
        /// Called by the generated setter whenever SelectedProfileType changes. A null type is
        /// ignored, so the previous profile and rule stay; otherwise number 0, 1 or 2 picks
        /// Profile0, Profile1 or Profile2, any other number keeps the current profile, and the rule
        /// is then recomputed for the new profile.
        /// </summary>
        partial void OnSelectedProfileTypeChanged(ProfileType value)
        {
            if (value != null)
            {
                // This mapping ignores the device type, so for ZDR jobs LoadProfilesAsync
                // overwrites the result with ProfileZdr afterwards.
                SelectedProfile = value.GeometryNumber switch
                {
                    0 => Profile0,
                    1 => Profile1,
                    2 => Profile2,
                    _ => SelectedProfile
                };
                SetSelectedRule();
            }
        }

        #region Message Handling

        /// <summary>
        /// The generated command passes its bound parameter straight to the DetailsMode property.
        /// </summary>
        [RelayCommand]
        public void SetDetailsMode(DetailsMode mode)
        {
            DetailsMode = mode;
        }

        /// <summary>
        /// Writes the edited ZDR header back into the job's data file. Nothing happens without a
        /// header, a job or a non-blank TempPath; the file is opened, updated and closed in that
        /// order, and the reload and has-changes messages go out only when the update reports
        /// success.
        /// </summary>
        [RelayCommand]
        public async Task SaveZdrHeader()
        {
            if (MeasurementHeaderZdr != null && SelectedJob != null && !string.IsNullOrWhiteSpace(SelectedJob.TempPath))
            {
                // The same file path that LoadMeasurementDetailZdr opens to read the header.
                string filePath = Path.Combine(SelectedJob.TempPath, SelectedJob.Filename);
                if (await _dataBaseProviderZdr.OpenAsync(filePath))
                {
                    if (await _measurementService.UpdateMeasurementHeaderZdrAsync(MeasurementHeaderZdr))
                    {
                        // Asks for the selected measurement to be reloaded, then flags this job as
                        // changed with the value true.
                        WeakReferenceMessenger.Default.Send(new ReloadSelectedMeasurementMessage());
                        WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                    }

                    // Closing sits inside the opened branch, so it runs only when OpenAsync
                    // returned true.
                    await _dataBaseProviderZdr.CloseAsync();
                }
            }
        }

        /// <summary>
        /// Moves to the picture numbered one higher; because the loaders number existing files 1 to
        /// n without gaps, Number + 1 is the next picture. Example with 3 pictures on number 2:
        /// number 3 is selected, HasPreviousPicture becomes true (3 &gt; 1) and HasNextPicture
        /// false (3 &lt; 3 fails).
        /// </summary>
        [RelayCommand]
        public void ShowNextPicture()
        {
            if (SelectedPicture == null || !Pictures.Any()) return;
            // The current picture's IsSelected flag is cleared before the lookup, so only the
            // newly chosen picture is flagged.
            SelectedPicture.IsSelected = false;
            SelectedPicture = Pictures.FirstOrDefault(c => c.Number == SelectedPicture.Number + 1);
            if (SelectedPicture != null)
            {
                SelectedPicture.IsSelected = true;
                HasPreviousPicture = SelectedPicture.Number > 1;
                HasNextPicture = SelectedPicture.Number < PicturesTotalCount;
            }
        }

        /// <summary>
        /// Mirror of ShowNextPicture one number lower. Example with 3 pictures on number 2: number
        /// 1 is selected, HasPreviousPicture becomes false (1 &gt; 1 fails) and HasNextPicture true
        /// (1 &lt; 3).
        /// </summary>
        [RelayCommand]
        public void ShowPreviousPicture()
        {
            if (SelectedPicture == null || !Pictures.Any()) return;
            SelectedPicture.IsSelected = false;
            SelectedPicture = Pictures.FirstOrDefault(c => c.Number == SelectedPicture.Number - 1);
            if (SelectedPicture != null)
            {
                SelectedPicture.IsSelected = true;
                HasPreviousPicture = SelectedPicture.Number > 1;
                HasNextPicture = SelectedPicture.Number < PicturesTotalCount;
            }
        }

        /// <summary>
        /// Asks by message for a pictures window showing the current list. The Guid sent is the
        /// measurement set id for ZRM and ZRS jobs and, for other jobs, the ZDR position converted
        /// with ToGuid; with no job selected nothing is sent.
        /// </summary>
        [RelayCommand]
        public void ShowPicturesWindow()
        {
            if (SelectedPicture == null || !Pictures.Any()) return;
            // ToList makes a separate List, so later changes to the Pictures collection do not
            // alter what the window received.
            List<PictureInfo> pictures = Pictures.ToList();
            if (SelectedJob != null)
            {
                // Device types are compared as exact, case-sensitive strings here and everywhere
                // else in this class.
                if (SelectedJob.DeviceType == "ZRM")
                {
                    //Messenger
                    WeakReferenceMessenger.Default.Send(new ShowPicturesMessage(new Tuple<Guid, List<PictureInfo>>(SelectedMeasurementZrm.MeasurementSetID.Value, pictures)));
                }
                else if (SelectedJob.DeviceType == "ZRS")
                {
                    //Messenger
                    WeakReferenceMessenger.Default.Send(new ShowPicturesMessage(new Tuple<Guid, List<PictureInfo>>(SelectedMeasurementZrs.MeasurementSetID.Value, pictures)));
                }
                else
                {
                    //Messenger
                    WeakReferenceMessenger.Default.Send(new ShowPicturesMessage(new Tuple<Guid, List<PictureInfo>>(SelectedMeasurementZdr.Position.Value.ToGuid(), pictures)));
                }
            }
        }

        /// <summary>
        /// Runs when the map geometry selector changes and broadcasts the new geometry number: ZRM
        /// jobs send the ZRM message, every other job the ZRS message, and for ZDR jobs
        /// SelectedGeometryType is null so nothing is sent. This view model receives the same
        /// messages, and its handlers return when the number already matches, which ends the round
        /// trip.
        /// </summary>
        [RelayCommand]
        public void GeometryTypeChanged(System.Windows.Controls.SelectionChangedEventArgs args)
        {
            if (SelectedJob != null && SelectedGeometryType != null)
            {
                if (SelectedJob.DeviceType == "ZRM")
                {
                    WeakReferenceMessenger.Default.Send(new MapGeometryZrmChangedMessage(SelectedGeometryType.GeometryNumber));
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(new MapGeometryZrsChangedMessage(SelectedGeometryType.GeometryNumber));
                }
            }
        }

        /// <summary>
        /// Saves one edited info row of the selected ZRM set. Cancelled edits return at once;
        /// otherwise the old and new values are compared as strings and only a change is written,
        /// with the row's Key as field name. Example: editing Street from A to B calls
        /// UpdateMeasurementSetInfoAsync(setId, Street, B); success triggers a reload and marks the
        /// job changed.
        /// </summary>
        [RelayCommand]
        public async Task InfoEditZrm(GridViewRowEditEndedEventArgs args)
        {
            if (args.EditAction == GridViewEditAction.Cancel) return;
            // OldValues holds the grid's values from before the edit, keyed by property name, so
            // the Value entry is the edited cell's previous content.
            object? column = args.OldValues["Value"];
            MeasurementInfo? newData = args.NewData as MeasurementInfo;
            // An unchanged value, including null on both sides, skips the database call.
            if (column as string != newData?.Value)
            {
                if (await _measurementService.UpdateMeasurementSetInfoAsync(SelectedMeasurementZrm.MeasurementSetID.Value, newData.Key, newData.Value))
                {
                    WeakReferenceMessenger.Default.Send(new ReloadSelectedMeasurementMessage());
                    WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                }
            }
        }

        /// <summary>
        /// ZRS version of InfoEditZrm, writing to the selected ZRS set; its Key values come from
        /// LoadMeasurementsInfoZrs.
        /// </summary>
        [RelayCommand]
        public async Task InfoEditZrs(GridViewRowEditEndedEventArgs args)
        {
            if (args.EditAction == GridViewEditAction.Cancel) return;
            object? column = args.OldValues["Value"];
            MeasurementInfo? newData = args.NewData as MeasurementInfo;
            if (column as string != newData?.Value)
            {
                if (await _measurementService.UpdateMeasurementSetInfoAsync(SelectedMeasurementZrs.MeasurementSetID.Value, newData.Key, newData.Value))
                {
                    WeakReferenceMessenger.Default.Send(new ReloadSelectedMeasurementMessage());
                    WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                }
            }
        }

        /// <summary>
        /// Deletes one ZRM detail row after confirmation and deletes its set when it was the last
        /// row. The confirm request is answered by whoever handles DeleteMeasurementMessage; with
        /// no answer or a false answer nothing is deleted. Once the row delete succeeds, the job is
        /// marked changed whether or not the set was also deleted.
        /// </summary>
        [RelayCommand]
        public async Task DeleteMeasurementZrm(MeasurementDetailZrm measurementDetailZrm)
        {
            if (measurementDetailZrm != null)
            {
                // The row is selected while the confirmation is open and the selection is cleared
                // once the user agrees.
                SelectedMeasurementDetailZrm = measurementDetailZrm;
                //confirm delete
                DeleteMeasurementMessage confirm = WeakReferenceMessenger.Default.Send(new DeleteMeasurementMessage(1));
                if (confirm.HasReceivedResponse && confirm.Response)
                {
                    SelectedMeasurementDetailZrm = null;
                    //delete measurement
                    string tempPath = SelectedJob.TempPath;
                    // Picture folder name: the job file name lowercased, .zsdf removed,
                    // uppercased, plus _PICS. Lowercasing first makes the removal match any case:
                    // Job1.ZSDF becomes job1.zsdf, then job1, then JOB1_PICS.
                    string picturesFolderName = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    string picturesPath = Path.Combine(tempPath, picturesFolderName);
                    if (await _measurementService.DeleteMeasurementAsync(measurementDetailZrm.MeasurementID, picturesPath))
                    {
                        // The row leaves the collection before pictures are reloaded;
                        // LoadPicturesZrmAsync gathers names from MeasurementsDetailZrm, so the
                        // deleted row's picture is no longer listed.
                        MeasurementsDetailZrm.Remove(measurementDetailZrm);
                        // An empty collection means the set has no measurements left, so the set
                        // itself is deleted and the selection is dropped by message instead of
                        // reloaded.
                        if (MeasurementsDetailZrm.Count == 0)
                        {
                            //delete measurementset
                            if (await _measurementService.DeleteMeasurementSetAsync(measurementDetailZrm.MeasurementSetID.Value, picturesPath))
                            {
                                //unselect measurement(remove selected)
                                WeakReferenceMessenger.Default.Send(new RemoveSelectedMeasurementMessage());
                            }
                        }
                        else
                        {
                            //reload selected measurement
                            WeakReferenceMessenger.Default.Send(new ReloadSelectedMeasurementMessage());
                            //reload images
                            await LoadPicturesZrmAsync();
                        }

                        //has Changes
                        WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                    }
                }
            }
        }

        /// <summary>
        /// Copies a chosen image into the job's picture folder under a new Guid name and points the
        /// row at it, replacing any earlier picture. The file path is the answer to
        /// AddPictureMessage; with no answer or a blank path nothing happens. The old file is
        /// deleted only after the database accepts the new name, so a failed update leaves the
        /// row's current picture in place.
        /// </summary>
        [RelayCommand]
        public async Task AddOrReplacePictureZrm(MeasurementDetailZrm measurementDetailZrm)
        {
            if (measurementDetailZrm != null)
            {
                SelectedMeasurementDetailZrm = measurementDetailZrm;
                //add picture
                AddPictureMessage chooseFile = WeakReferenceMessenger.Default.Send<AddPictureMessage>();
                if (chooseFile.HasReceivedResponse && !string.IsNullOrWhiteSpace(chooseFile.Response))
                {
                    string fileName = chooseFile.Response;
                    // The chosen file is read fully into memory and written under its new name;
                    // the source file is left as it is.
                    byte[]? imageData = await File.ReadAllBytesAsync(fileName);
                    if (imageData != null)
                    {
                        // A new Guid gives each copy its own name while the original extension is
                        // kept, so photo.JPG becomes a Guid followed by .JPG.
                        string newFileName = Guid.NewGuid().ToString() + Path.GetExtension(fileName);
                        string tempPath = SelectedJob.TempPath;
                        string picturesFolderName = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                        string picturesPath = Path.Combine(tempPath, picturesFolderName);
                        // Created when missing so the write below has a target folder.
                        if (!Directory.Exists(picturesPath))
                        {
                            Directory.CreateDirectory(picturesPath);
                        }
                        // Written before the database update, so the file exists by the time the
                        // row refers to it.
                        await File.WriteAllBytesAsync(Path.Combine(picturesPath, newFileName), imageData);
                        //save picture to database
                        string oldPicture = SelectedMeasurementDetailZrm.Picture;
                        // The old name was captured before this call because the row's Picture is
                        // overwritten on success and that name is needed to delete the old file.
                        if (await _measurementService.SetPictureMeasurementAsync(SelectedMeasurementDetailZrm.MeasurementID, newFileName))
                        {
                            SelectedMeasurementDetailZrm.Picture = newFileName;
                            //has Changes
                            WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                            // The reload reads the row's new Picture, so it must follow the
                            // assignment above.
                            await LoadPicturesZrmAsync();
                            //lösche bisheriges Bild aus datenbankpfad
                            if (!string.IsNullOrWhiteSpace(oldPicture))
                            {
                                // Only the file-name part of the stored name is used, matching how
                                // the picture loaders resolve names inside the picture folder.
                                string oldFileName = Path.GetFileName(oldPicture);
                                string oldFile = Path.Combine(picturesPath, oldFileName);
                                // A failed delete is logged and not rethrown; the database already
                                // refers to the new picture by now.
                                try
                                {
                                    if (File.Exists(oldFile))
                                    {
                                        File.Delete(oldFile);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logger.LogError(ex, "Fehler beim Löschen der alten Bilddatei");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears a ZRM row's picture after confirmation: the stored name is set to an empty string
        /// first, pictures are reloaded, and only then is the old file removed from the picture
        /// folder. Rows without a picture skip the question.
        /// </summary>
        [RelayCommand]
        public async Task RemovePictureZrm(MeasurementDetailZrm measurementDetailZrm)
        {
            if (measurementDetailZrm != null)
            {
                SelectedMeasurementDetailZrm = measurementDetailZrm;
                if (!string.IsNullOrWhiteSpace(SelectedMeasurementDetailZrm.Picture))
                {
                    ConfirmMessage confirm = WeakReferenceMessenger.Default.Send(new ConfirmMessage(Text.Common_Question, Text.Data_RemovePicture_Question));
                    if (confirm.HasReceivedResponse && confirm.Response)
                    {
                        string tempPath = SelectedJob.TempPath;
                        string picturesFolderName = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                        string picturesPath = Path.Combine(tempPath, picturesFolderName);
                        string oldPicture = SelectedMeasurementDetailZrm.Picture;
                        // An empty string stands for no picture; the loaders skip blank names, so
                        // the row drops out of the picture list.
                        if (await _measurementService.SetPictureMeasurementAsync(SelectedMeasurementDetailZrm.MeasurementID, string.Empty))
                        {
                            SelectedMeasurementDetailZrm.Picture = string.Empty;
                            //has Changes
                            WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                            await LoadPicturesZrmAsync();
                            //remove old picture from folder
                            if (!string.IsNullOrWhiteSpace(oldPicture))
                            {
                                string oldFileName = Path.GetFileName(oldPicture);
                                string oldFile = Path.Combine(picturesPath, oldFileName);
                                // Delete errors are only logged, since the row no longer refers to
                                // the file.
                                try
                                {
                                    if (File.Exists(oldFile))
                                    {
                                        File.Delete(oldFile);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logger.LogError(ex, "Fehler beim Löschen der alten Bilddatei");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ZRS version of DeleteMeasurementZrm, with the same confirm, remove-row, delete-empty-set
        /// and reload order.
        /// </summary>
        [RelayCommand]
        public async Task DeleteMeasurementZrs(MeasurementDetailZrs measurementDetailZrs)
        {
            if (measurementDetailZrs != null)
            {
                SelectedMeasurementDetailZrs = measurementDetailZrs;
                //confirm delete
                DeleteMeasurementMessage confirm = WeakReferenceMessenger.Default.Send(new DeleteMeasurementMessage(1));
                if (confirm.HasReceivedResponse && confirm.Response)
                {
                    SelectedMeasurementDetailZrs = null;
                    //delete measurement
                    string tempPath = SelectedJob.TempPath;
                    string picturesFolderName = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    string picturesPath = Path.Combine(tempPath, picturesFolderName);
                    if (await _measurementService.DeleteMeasurementAsync(measurementDetailZrs.MeasurementID, picturesPath))
                    {
                        // Removed before LoadPicturesZrsAsync runs so the deleted row's picture is
                        // not gathered again.
                        MeasurementsDetailZrs.Remove(measurementDetailZrs);
                        if (MeasurementsDetailZrs.Count == 0)
                        {
                            //delete measurementset
                            if (await _measurementService.DeleteMeasurementSetAsync(measurementDetailZrs.MeasurementSetID.Value, picturesPath))
                            {
                                //unselect measurement(remove selected)
                                WeakReferenceMessenger.Default.Send(new RemoveSelectedMeasurementMessage());
                            }
                        }
                        else
                        {
                            //reload selected measurement
                            WeakReferenceMessenger.Default.Send(new ReloadSelectedMeasurementMessage());
                            //reload images
                            await LoadPicturesZrsAsync();
                        }

                        //has Changes
                        WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                    }
                }
            }
        }

        /// <summary>
        /// ZRS version of AddOrReplacePictureZrm: the same Guid naming, folder creation, database
        /// update and old-file removal, applied to the selected ZRS row.
        /// </summary>
        [RelayCommand]
        public async Task AddOrReplacePictureZrs(MeasurementDetailZrs measurementDetailZrs)
        {
            if (measurementDetailZrs != null)
            {
                SelectedMeasurementDetailZrs = measurementDetailZrs;
                //add picture
                AddPictureMessage chooseFile = WeakReferenceMessenger.Default.Send<AddPictureMessage>();
                if (chooseFile.HasReceivedResponse && !string.IsNullOrWhiteSpace(chooseFile.Response))
                {
                    string fileName = chooseFile.Response;
                    byte[]? imageData = await File.ReadAllBytesAsync(fileName);
                    if (imageData != null)
                    {
                        string newFileName = Guid.NewGuid().ToString() + Path.GetExtension(fileName);
                        string tempPath = SelectedJob.TempPath;
                        // Same folder rule as the ZRM commands, so both device types use one
                        // picture folder per job file: Site.zsdf gives SITE_PICS inside TempPath.
                        string picturesFolderName = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                        string picturesPath = Path.Combine(tempPath, picturesFolderName);
                        if (!Directory.Exists(picturesPath))
                        {
                            Directory.CreateDirectory(picturesPath);
                        }
                        await File.WriteAllBytesAsync(Path.Combine(picturesPath, newFileName), imageData);
                        //save picture to database
                        string oldPicture = SelectedMeasurementDetailZrs.Picture;
                        // The old name was read before the update so the file can be deleted once
                        // the row switches to the new one.
                        if (await _measurementService.SetPictureMeasurementAsync(SelectedMeasurementDetailZrs.MeasurementID, newFileName))
                        {
                            SelectedMeasurementDetailZrs.Picture = newFileName;
                            //has Changes
                            WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                            await LoadPicturesZrsAsync();
                            //lösche bisheriges Bild aus datenbankpfad
                            if (!string.IsNullOrWhiteSpace(oldPicture))
                            {
                                string oldFileName = Path.GetFileName(oldPicture);
                                string oldFile = Path.Combine(picturesPath, oldFileName);
                                try
                                {
                                    if (File.Exists(oldFile))
                                    {
                                        File.Delete(oldFile);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logger.LogError(ex, "Fehler beim Löschen der alten Bilddatei");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ZRS version of RemovePictureZrm, with the same confirm, clear, reload and delete order.
        /// </summary>
        [RelayCommand]
        public async Task RemovePictureZrs(MeasurementDetailZrs measurementDetailZrs)
        {
            if (measurementDetailZrs != null)
            {
                SelectedMeasurementDetailZrs = measurementDetailZrs;
                if (!string.IsNullOrWhiteSpace(SelectedMeasurementDetailZrs.Picture))
                {
                    ConfirmMessage confirm = WeakReferenceMessenger.Default.Send(new ConfirmMessage(Text.Common_Question, Text.Data_RemovePicture_Question));
                    if (confirm.HasReceivedResponse && confirm.Response)
                    {
                        string tempPath = SelectedJob.TempPath;
                        string picturesFolderName = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                        string picturesPath = Path.Combine(tempPath, picturesFolderName);
                        string oldPicture = SelectedMeasurementDetailZrs.Picture;
                        if (await _measurementService.SetPictureMeasurementAsync(SelectedMeasurementDetailZrs.MeasurementID, string.Empty))
                        {
                            SelectedMeasurementDetailZrs.Picture = string.Empty;
                            //has Changes
                            WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                            await LoadPicturesZrsAsync();
                            //remove old picture from folder
                            if (!string.IsNullOrWhiteSpace(oldPicture))
                            {
                                string oldFileName = Path.GetFileName(oldPicture);
                                string oldFile = Path.Combine(picturesPath, oldFileName);
                                try
                                {
                                    if (File.Exists(oldFile))
                                    {
                                        File.Delete(oldFile);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logger.LogError(ex, "Fehler beim Löschen der alten Bilddatei");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the speech file with the program the shell associates with its type;
        /// UseShellExecute is what lets a non-executable file be started this way. Any argument
        /// that is not a SpeechInfo is ignored, and start failures are logged.
        /// </summary>
        [RelayCommand]
        public async Task SpeechFilePlay(object value)
        {
            if (value is SpeechInfo speechInfo)
            {
                await Task.Delay(1);
                try
                {
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = speechInfo.FullFileName,
                        UseShellExecute = true
                    });
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error playing speech file");
                }
            }
        }

        [RelayCommand]
        public async Task SpeechFileOpen(object value)
        {
            if (value is SpeechInfo speechInfo)
            {
                await Task.Delay(1);
                try
                {
                    // explorer.exe with /select, opens the containing folder with the file
                    // highlighted; the path is quoted so spaces in it are kept.
                    Process.Start("explorer.exe", $"/select,\"{speechInfo.FullFileName}\"");
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error opening speech file");
                }
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Must run before the view model handles messages: it reads row heights and all column
        /// flags, then registers the handlers. Each Register is guarded by IsRegistered because
        /// registering the same recipient twice for one message type throws, so a repeated call
        /// does not fail here. The messenger keeps only weak references to this recipient.
        /// </summary>
        public override async Task InitializeAsync(object sender)
        {
            await base.InitializeAsync(sender);
            await Task.Delay(1);
            //row height
            RowHeightZrm = _settingsService.Get<double>("Detail_RowHeight_Zrm", 41);
            RowHeightZrs = _settingsService.Get<double>("Detail_RowHeight_Zrs", 41);
            RowHeightInfoZrm = _settingsService.Get<double>("Info_RowHeight_Zrm", 41);
            RowHeightInfoZrs = _settingsService.Get<double>("Info_RowHeight_Zrs", 41);
            //columns
            LoadColumnSettingsZrm();
            // Column flags are loaded before any handler is registered, so info rows and profile
            // types built by later messages see the stored settings.
            LoadColumnDetailSettingsZrm();
            LoadColumnInfoSettingsZrm();
            //columns
            LoadColumnSettingsZrs();
            LoadColumnDetailSettingsZrs();
            LoadColumnInfoSettingsZrs();
            //Message Handling
            if (!WeakReferenceMessenger.Default.IsRegistered<JobSelectedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<JobSelectedMessage>(this, JobSelectedHandler);
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<MeasurementZrmSelectedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MeasurementZrmSelectedMessage>(this, MeasurementZrmChanged);
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<MeasurementZrsSelectedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MeasurementZrsSelectedMessage>(this, MeasurementZrsChanged);
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<MeasurementZdrSelectedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MeasurementZdrSelectedMessage>(this, MeasurementZdrChanged);
            }
            // Main and detail column changes only reload their flags.
            if (!WeakReferenceMessenger.Default.IsRegistered<ColumnsZrmChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ColumnsZrmChangedMessage>(this, (r, m) =>
                {
                    LoadColumnSettingsZrm();
                });
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<ColumnsDetailZrmChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ColumnsDetailZrmChangedMessage>(this, (r, m) =>
                {
                    LoadColumnDetailSettingsZrm();
                });
            }
            // Info rows are built from the info flags, so after reloading them the rows of the
            // selected set are rebuilt as well.
            if (!WeakReferenceMessenger.Default.IsRegistered<ColumnsInfoZrmChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ColumnsInfoZrmChangedMessage>(this, (r, m) =>
                {
                    LoadColumnInfoSettingsZrm();
                    LoadMeasurementsInfoZrm();
                });
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<ColumnsZrsChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ColumnsZrsChangedMessage>(this, (r, m) =>
                {
                    LoadColumnSettingsZrs();
                });
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<ColumnsDetailZrsChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ColumnsDetailZrsChangedMessage>(this, (r, m) =>
                {
                    LoadColumnDetailSettingsZrs();
                });
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<ColumnsInfoZrsChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<ColumnsInfoZrsChangedMessage>(this, (r, m) =>
                {
                    LoadColumnInfoSettingsZrs();
                    LoadMeasurementsInfoZrs();
                });
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<SettingsChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<SettingsChangedMessage>(this, SettingsChangedHandler);
            }
            // Geometry messages come from GeometryTypeChanged in this class and from any other
            // sender; these handlers keep the selector in step with them.
            if (!WeakReferenceMessenger.Default.IsRegistered<MapGeometryZrmChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapGeometryZrmChangedMessage>(this, DefaultGeometryZrmChangedHandler);
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<MapGeometryZrsChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MapGeometryZrsChangedMessage>(this, DefaultGeometryZrsChangedHandler);
            }
            if (!WeakReferenceMessenger.Default.IsRegistered<MeasurementSetImageChangedMessage>(this))
            {
                WeakReferenceMessenger.Default.Register<MeasurementSetImageChangedMessage>(this, MeasurementSetImageChangedHandler);
            }
        }

        /// <summary>
        /// Reloads pictures when a set's image changes elsewhere: ZRM jobs use the ZRM loader and
        /// every other job the ZRS loader, and each loader empties Pictures and returns when its
        /// measurement type is not selected.
        /// </summary>
        private async void MeasurementSetImageChangedHandler(object recipient, MeasurementSetImageChangedMessage message)
        {
            if (SelectedJob != null)
            {
                if (SelectedJob.DeviceType == "ZRM")
                {
                    await LoadPicturesZrmAsync();
                }
                else
                {
                    await LoadPicturesZrsAsync();
                }
            }
        }

        /// <summary>
        /// Syncs the map geometry selector with a ZRM geometry number sent by message, for ZRM jobs
        /// only. When the number already matches it returns, which stops the message that
        /// GeometryTypeChanged sends from coming back as another change; otherwise the selection
        /// becomes the entry with that number, or null when none has it.
        /// </summary>
        private void DefaultGeometryZrmChangedHandler(object sender, MapGeometryZrmChangedMessage message)
        {
            if (SelectedJob != null && SelectedJob.DeviceType == "ZRM")
            {
                if (SelectedGeometryType.GeometryNumber == message.Value) return;
                // Clearing first makes the setter raise two changes, so the old item is dropped
                // before the new one is chosen.
                SelectedGeometryType = null;
                SelectedGeometryType = GeometryTypes.FirstOrDefault(g => g.GeometryNumber == message.Value);
            }
        }

        /// <summary>
        /// ZRS counterpart of DefaultGeometryZrmChangedHandler, acting only for ZRS jobs.
        /// </summary>
        private void DefaultGeometryZrsChangedHandler(object sender, MapGeometryZrsChangedMessage message)
        {
            if (SelectedJob != null && SelectedJob.DeviceType == "ZRS")
            {
                if (SelectedGeometryType.GeometryNumber == message.Value) return;
                SelectedGeometryType = null;
                SelectedGeometryType = GeometryTypes.FirstOrDefault(g => g.GeometryNumber == message.Value);
            }
        }

        /// <summary>
        /// Re-reads the four row heights 100 ms after any settings change; column headings and
        /// profiles are picked up on the next job or measurement load.
        /// </summary>
        private async void SettingsChangedHandler(object recipient, SettingsChangedMessage message)
        {
            await Task.Delay(100);
            //row height
            RowHeightZrm = _settingsService.Get<double>("Detail_RowHeight_Zrm", 41);
            RowHeightZrs = _settingsService.Get<double>("Detail_RowHeight_Zrs", 41);
            RowHeightInfoZrm = _settingsService.Get<double>("Info_RowHeight_Zrm", 41);
            RowHeightInfoZrs = _settingsService.Get<double>("Info_RowHeight_Zrs", 41);
        }

        /// <summary>
        /// Applies a job selection after a 50 ms wait. A null job resets data mode, selections,
        /// profiles, pictures and speech files. A job first gets its profiles, which also reloads
        /// its column headings, and then the geometry selector built from those headings. Selected
        /// measurements are not cleared for a new job, so NoMeasurementSelected is recomputed from
        /// whatever is still selected.
        /// </summary>
        private async void JobSelectedHandler(object r, JobSelectedMessage m)
        {
            await Task.Delay(50);
            SelectedJob = m.Value;
            if (SelectedJob == null)
            {
                DataMode = DataMode.None;
                SelectedMeasurementZrm = null;
                SelectedMeasurementZrs = null;
                SelectedMeasurementZdr = null;
                Profile0 = null;
                Profile1 = null;
                Profile2 = null;
                ProfileZdr = null;
                SelectedProfileType = null;
                Pictures = new ObservableCollection<PictureInfo>();
                SpeechFiles = new ObservableCollection<SpeechInfo>();
                SelectedPicture = null;
                SelectedSpeechFile = null;
            }
            else
            {
                // LoadProfilesAsync calls LoadColumnSettingsZrm or LoadColumnSettingsZrs, which
                // fill the ColumnZrm and ColumnZrs headings used as GeometryType labels below, so
                // it has to run first.
                await LoadProfilesAsync();
                if (SelectedJob.DeviceType == "ZRM")
                {
                    DataMode = DataMode.Zrm;
                    // The selection is cleared before the list is replaced so it never points at
                    // an item of the old list.
                    SelectedGeometryType = null;
                    GeometryTypes = new ObservableCollection<GeometryType>()
                    {
                        new GeometryType(0, ColumnZrm1),
                        new GeometryType(1, ColumnZrm2),
                        new GeometryType(2, ColumnZrm3)
                    };
                    // The default geometry comes from settings with 0 as fallback; a stored number
                    // outside 0 to 2 finds no entry and leaves the selection null.
                    int geometry = _settingsService.Get<int>("MapDefaultGeometryZrm", 0);
                    SelectedGeometryType = GeometryTypes.FirstOrDefault(c => c.GeometryNumber == geometry);
                }
                else if (SelectedJob.DeviceType == "ZRS")
                {
                    DataMode = DataMode.Zrs;
                    SelectedGeometryType = null;
                    GeometryTypes = new ObservableCollection<GeometryType>()
                    {
                        new GeometryType(0, ColumnZrs1),
                        new GeometryType(1, ColumnZrs2),
                        new GeometryType(2, ColumnZrs3)
                    };
                    int geometry = _settingsService.Get<int>("MapDefaultGeometryZrs", 0);
                    SelectedGeometryType = GeometryTypes.FirstOrDefault(c => c.GeometryNumber == geometry);
                }
                else
                {
                    // Every device type other than ZRM and ZRS takes this branch and gets no
                    // geometry selection.
                    DataMode = DataMode.Zdr;
                    SelectedGeometryType = null;
                }
            }

            NoMeasurementSelected = SelectedMeasurementZrm == null && SelectedMeasurementZrs == null && SelectedMeasurementZdr == null;
        }

        /// <summary>
        /// Loads the profiles for the job's device type and rebuilds ProfileTypes. For ZRM and ZRS,
        /// three profile ids come from settings and one ProfileType is added per enabled geometry
        /// column; with only GeometryValue2 and GeometryValue3 enabled the list holds numbers 1 and
        /// 2, the first entry is selected, and SelectedProfile becomes Profile1. Other jobs get one
        /// entry numbered 0 for ProfileZdr. Requires SelectedJob to be non-null.
        /// </summary>
        private async Task LoadProfilesAsync()
        {
            // Clearing first means the assignment of the first entry below always counts as a
            // change and raises OnSelectedProfileTypeChanged; the null itself is ignored by that
            // handler.
            SelectedProfileType = null;
            SelectedProfile = null;

            if (SelectedJob.DeviceType == "ZRM")
            {
                //settings
                LoadColumnSettingsZrm();
                // Column flags and headings were just reloaded, so the entries built below reflect
                // the current settings; a missing id falls back to Guid.Empty.
                Guid profile0Id = _settingsService.Get<Guid>("Profile_Zrm_0", Guid.Empty);
                Guid profile1Id = _settingsService.Get<Guid>("Profile_Zrm_1", Guid.Empty);
                Guid profile2Id = _settingsService.Get<Guid>("Profile_Zrm_2", Guid.Empty);
                //profiles
                Profile0 = await _profileService.GetAsync(profile0Id);
                Profile1 = await _profileService.GetAsync(profile1Id);
                Profile2 = await _profileService.GetAsync(profile2Id);
                //types
                List<ProfileType> profileTypes = new List<ProfileType>();
                // Only enabled geometries get an entry, so a ProfileType's GeometryNumber, not its
                // position in the list, identifies the geometry.
                if (ColumnsZrm.Zrm_GeometryValue1)
                {
                    // When a profile is null, Profile0?.Name is null and the label is just the
                    // heading followed by the separator.
                    profileTypes.Add(new ProfileType(0, ColumnZrm1 + " - " + Profile0?.Name));
                }
                if (ColumnsZrm.Zrm_GeometryValue2)
                {
                    profileTypes.Add(new ProfileType(1, ColumnZrm2 + " - " + Profile1?.Name));
                }
                if (ColumnsZrm.Zrm_GeometryValue3)
                {
                    profileTypes.Add(new ProfileType(2, ColumnZrm3 + " - " + Profile2?.Name));
                }
                // Replaced as a whole, so the first entry taken below comes from the new list.
                ProfileTypes = new ObservableCollection<ProfileType>(profileTypes);
            }
            else if (SelectedJob.DeviceType == "ZRS")
            {
                //settings
                LoadColumnSettingsZrs();
                Guid profile0Id = _settingsService.Get<Guid>("Profile_Zrs_0", Guid.Empty);
                Guid profile1Id = _settingsService.Get<Guid>("Profile_Zrs_1", Guid.Empty);
                Guid profile2Id = _settingsService.Get<Guid>("Profile_Zrs_2", Guid.Empty);
                //profiles
                Profile0 = await _profileService.GetAsync(profile0Id);
                Profile1 = await _profileService.GetAsync(profile1Id);
                Profile2 = await _profileService.GetAsync(profile2Id);
                //types
                List<ProfileType> profileTypes = new List<ProfileType>();
                if (ColumnsZrs.Zrs_GeometryValue1)
                {
                    profileTypes.Add(new ProfileType(0, ColumnZrs1 + " - " + Profile0?.Name));
                }
                if (ColumnsZrs.Zrs_GeometryValue2)
                {
                    profileTypes.Add(new ProfileType(1, ColumnZrs2 + " - " + Profile1?.Name));
                }
                if (ColumnsZrs.Zrs_GeometryValue3)
                {
                    profileTypes.Add(new ProfileType(2, ColumnZrs3 + " - " + Profile2?.Name));
                }
                ProfileTypes = new ObservableCollection<ProfileType>(profileTypes);
            }
            else
            {
                //settings
                Guid profileZdrId = _settingsService.Get<Guid>("Profile_Zdr", Guid.Empty);
                //profiles
                ProfileZdr = await _profileService.GetAsync(profileZdrId);
                //types
                List<ProfileType> profileTypes = new List<ProfileType>();
                // The single ZDR entry uses number 0, which SetSelectedRule pairs with the
                // measurement's RL value.
                profileTypes.Add(new ProfileType(0, Text.Zdr_Rl + " - " + ProfileZdr?.Name));

                ProfileTypes = new ObservableCollection<ProfileType>(profileTypes);
            }
            // Picking the first entry raises OnSelectedProfileTypeChanged; an empty list leaves
            // the type and profile null.
            SelectedProfileType = ProfileTypes.FirstOrDefault();
            // The change handler maps number 0 to Profile0 whatever the device type, so ZDR jobs
            // get ProfileZdr assigned here instead.
            if (SelectedJob.DeviceType != "ZDR")
            {
                if (SelectedProfileType != null)
                {
                    SelectedProfile = SelectedProfileType.GeometryNumber switch
                    {
                        0 => Profile0,
                        1 => Profile1,
                        2 => Profile2,
                        _ => SelectedProfile
                    };
                }
            }
            else
            {
                SelectedProfile = ProfileZdr;
            }
        }

        /// <summary>
        /// Handles a ZRS measurement selection after a 250 ms wait; the job handler waits 50 ms.
        /// Choosing the set already shown returns early. Otherwise all selections are cleared, the
        /// new one is set, and detail rows, info rows, pictures and rule are loaded in an order
        /// where the pictures read the freshly loaded detail rows.
        /// </summary>
        private async void MeasurementZrsChanged(object r, MeasurementZrsSelectedMessage m)
        {
            await Task.Delay(250);
            if (SelectedMeasurementZrs != null && m != null && m.Value != null)
            {
                // Sets are compared by MeasurementSetID, so re-sending the same set reloads
                // nothing.
                if (SelectedMeasurementZrs.MeasurementSetID == m.Value.MeasurementSetID)
                {
                    return;
                }
            }
            //settings
            LoadColumnSettingsZrs();
            //clear
            SelectedMeasurementZrm = null;
            // All three selections and the ZDR header are cleared so that only the new measurement
            // remains selected.
            SelectedMeasurementZrs = null;
            SelectedMeasurementZdr = null;
            MeasurementHeaderZdr = null;
            //select
            SelectedMeasurementZrs = m.Value;
            NoMeasurementSelected = SelectedMeasurementZrm == null && SelectedMeasurementZrs == null && SelectedMeasurementZdr == null;
            if (SelectedMeasurementZrs != null && SelectedJob != null)
            {
                // Detail rows must load before LoadPicturesZrsAsync, which collects row picture
                // names from MeasurementsDetailZrs; the rule is computed last, once the
                // measurement is in place.
                await LoadMeasurementsDetailZrsAsync();
                LoadMeasurementsInfoZrs();
                await LoadPicturesZrsAsync();
                // Speech files belong only to ZDR measurements, so a ZRS selection empties the
                // list.
                SpeechFiles = new ObservableCollection<SpeechInfo>();
                SetSelectedRule();
            }
        }

        /// <summary>
        /// ZRM counterpart of MeasurementZrsChanged, with the same early return for the set already
        /// shown and the same load order.
        /// </summary>
        private async void MeasurementZrmChanged(object r, MeasurementZrmSelectedMessage m)
        {
            await Task.Delay(250);
            if (SelectedMeasurementZrm != null && m != null && m.Value != null)
            {
                if (SelectedMeasurementZrm.MeasurementSetID == m.Value.MeasurementSetID)
                {
                    return;
                }
            }
            //settings
            LoadColumnSettingsZrm();
            //clear
            SelectedMeasurementZrm = null;
            SelectedMeasurementZrs = null;
            SelectedMeasurementZdr = null;
            MeasurementHeaderZdr = null;
            //select
            SelectedMeasurementZrm = m.Value;
            NoMeasurementSelected = SelectedMeasurementZrm == null && SelectedMeasurementZrs == null && SelectedMeasurementZdr == null;
            if (SelectedMeasurementZrm != null && SelectedJob != null)
            {
                // Pictures come after the details because LoadPicturesZrmAsync walks
                // MeasurementsDetailZrm for row pictures.
                await LoadMeasurementsDetailZrmAsync();
                LoadMeasurementsInfoZrm();
                await LoadPicturesZrmAsync();
                SpeechFiles = new ObservableCollection<SpeechInfo>();
                SetSelectedRule();
            }
        }

        /// <summary>
        /// ZDR counterpart: measurements are compared by Position rather than a set id, no column
        /// settings are loaded, and speech files are loaded as well as pictures.
        /// </summary>
        private async void MeasurementZdrChanged(object r, MeasurementZdrSelectedMessage m)
        {
            await Task.Delay(250);
            if (SelectedMeasurementZdr != null && m != null && m.Value != null)
            {
                if (SelectedMeasurementZdr.Position == m.Value.Position)
                {
                    return;
                }
            }
            //clear
            SelectedMeasurementZrm = null;
            SelectedMeasurementZrs = null;
            SelectedMeasurementZdr = null;
            MeasurementHeaderZdr = null;
            //select
            SelectedMeasurementZdr = m.Value;
            NoMeasurementSelected = SelectedMeasurementZrm == null && SelectedMeasurementZrs == null && SelectedMeasurementZdr == null;
            if (SelectedMeasurementZdr != null && SelectedJob != null)
            {
                // LoadMeasurementDetailZdr fills SelectedMeasurementDetailZdr, whose Images and
                // Speeches the next two loaders read, so it must run first.
                await LoadMeasurementDetailZdr();
                await LoadPicturesZdrAsync();
                await LoadSpeechfilesZdrAsync();
                SetSelectedRule();
            }
        }

        /// <summary>
        /// Fetches the detail rows of the selected ZRM set; with no selection the rows and row
        /// selection are emptied instead.
        /// </summary>
        private async Task LoadMeasurementsDetailZrmAsync()
        {
            if (SelectedMeasurementZrm == null)
            {
                MeasurementsDetailZrm = new ObservableCollection<MeasurementDetailZrm>();
                SelectedMeasurementDetailZrm = null;
                return;
            }
            var measurements = await _measurementService.GetMeasurementsBySetZrmAsync(SelectedMeasurementZrm.MeasurementSetID.Value);
            // The details show the air temperature in the unit of its heading.
            measurements.ForEach(c => c.AirTemperature = _columnHelperService.GetAirTemperature(c.AirTemperature));
            // A new collection replaces the old one, so bindings see one property change instead
            // of one per added row.
            MeasurementsDetailZrm = new ObservableCollection<MeasurementDetailZrm>(measurements);
        }

        /// <summary>
        /// Reads the detail and header of the selected ZDR position from the job's data file, which
        /// is opened for the duration and closed at the end. The position is cast to int and
        /// distances use the unit from the application settings.
        /// </summary>
        private async Task LoadMeasurementDetailZdr()
        {
            if (SelectedMeasurementZdr == null)
            {
                SelectedMeasurementDetailZdr = null;
                MeasurementHeaderZdr = null;
                return;
            }
            // The same file path that SaveZdrHeader writes to.
            string filePath = Path.Combine(SelectedJob.TempPath, SelectedJob.Filename);
            await _dataBaseProviderZdr.OpenAsync(filePath);
            // GetMeasurementZdr reads from the file opened just above.
            var detail = _measurementService.GetMeasurementZdr((int)SelectedMeasurementZdr.Position.Value, (DistanceUnit)Settings.Default.DistanceUnit);
            // Temperature and speed are shown in the units of the grid's headings; no measurement
            // at the position gives null.
            if (detail != null)
            {
                detail.Temperature = _columnHelperService.GetAirTemperature(detail.Temperature);
                detail.Speed = _columnHelperService.GetSpeed(detail.Speed);
            }
            SelectedMeasurementDetailZdr = detail;
            // The header is read while the file is still open, before CloseAsync below.
            MeasurementHeaderZdr = _measurementService.GetMeasurementHeaderZdr();
            await _dataBaseProviderZdr.CloseAsync();
        }

        /// <summary>
        /// Rebuilds the info rows of the selected ZRM set from the enabled info flags in a fixed
        /// order. Each row carries a Name from the Text resources, the set's current value, and a
        /// Key naming the field that InfoEditZrm writes back. Example: with only Street and Remarks
        /// enabled the list holds two rows, Street then Remarks.
        /// </summary>
        private void LoadMeasurementsInfoZrm()
        {
            // Replaced before the null check, so with no selection the list is empty rather than
            // showing the previous set's rows.
            MeasurementsInfoZrm = new ObservableCollection<MeasurementInfo>();
            if (SelectedMeasurementZrm == null) return;
            if (_columnsInfoZrm.Zrm_Location)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_Location, Value = SelectedMeasurementZrm.Location, Key = "Location" });
            }
            if (_columnsInfoZrm.Zrm_Street)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_Street, Value = SelectedMeasurementZrm.Street, Key = "Street" });
            }
            if (_columnsInfoZrm.Zrm_Position)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_Position, Value = SelectedMeasurementZrm.Position, Key = "Position" });
            }
            if (_columnsInfoZrm.Zrm_Section)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_Section, Value = SelectedMeasurementZrm.Section, Key = "Section" });
            }
            if (_columnsInfoZrm.Zrm_Direction)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_Direction, Value = SelectedMeasurementZrm.Direction, Key = "Direction" });
            }
            if (_columnsInfoZrm.Zrm_Line)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_Line, Value = SelectedMeasurementZrm.Line, Key = "Line" });
            }
            if (_columnsInfoZrm.Zrm_Type)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_Type, Value = SelectedMeasurementZrm.Type, Key = "Type" });
            }
            if (_columnsInfoZrm.Zrm_MarkingMaterialManufacturer)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_MarkingMaterialManufacturer, Value = SelectedMeasurementZrm.MarkingMaterialManufacturer, Key = "MarkingMaterialManufacturer" });
            }
            if (_columnsInfoZrm.Zrm_MarkingMaterialProduct)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_MarkingMaterialProduct, Value = SelectedMeasurementZrm.MarkingMaterialProduct, Key = "MarkingMaterialProduct" });
            }
            if (_columnsInfoZrm.Zrm_MarkingMaterialCertificate)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_MarkingMaterialCertificate, Value = SelectedMeasurementZrm.MarkingMaterialCertificate, Key = "MarkingMaterialCertificate" });
            }
            if (_columnsInfoZrm.Zrm_MarkingMaterialNumber)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_MarkingMaterialNumber, Value = SelectedMeasurementZrm.MarkingMaterialNumber, Key = "MarkingMaterialNumber" });
            }
            if (_columnsInfoZrm.Zrm_GritMaterialBeads)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_GritMaterialBeads, Value = SelectedMeasurementZrm.GritMaterialBeads, Key = "GritMaterialBeads" });
            }
            if (_columnsInfoZrm.Zrm_GritMaterialType)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_GritMaterialType, Value = SelectedMeasurementZrm.GritMaterialType, Key = "GritMaterialType" });
            }
            if (_columnsInfoZrm.Zrm_GritMaterialMixture)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_GritMaterialMixture, Value = SelectedMeasurementZrm.GritMaterialMixture, Key = "GritMaterialMixture" });
            }
            if (_columnsInfoZrm.Zrm_GritMaterialNumber)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_GritMaterialNumber, Value = SelectedMeasurementZrm.GritMaterialNumber, Key = "GritMaterialNumber" });
            }
            if (_columnsInfoZrm.Zrm_GripMaterialManufacturer)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_GripMaterialManufacturer, Value = SelectedMeasurementZrm.GripMaterialManufacturer, Key = "GripMaterialManufacturer" });
            }
            if (_columnsInfoZrm.Zrm_GripMaterialProduct)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_GripMaterialProduct, Value = SelectedMeasurementZrm.GripMaterialProduct, Key = "GripMaterialProduct" });
            }
            if (_columnsInfoZrm.Zrm_GripMaterialType)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_GripMaterialType, Value = SelectedMeasurementZrm.GripMaterialType, Key = "GripMaterialType" });
            }
            if (_columnsInfoZrm.Zrm_GripMaterialNumber)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_GripMaterialNumber, Value = SelectedMeasurementZrm.GripMaterialNumber, Key = "GripMaterialNumber" });
            }
            if (_columnsInfoZrm.Zrm_Remarks)
            {
                MeasurementsInfoZrm.Add(new MeasurementInfo() { Name = Text.Zrm_Remarks, Value = SelectedMeasurementZrm.Remarks, Key = "Remarks" });
            }
        }

        /// <summary>
        /// Builds the ZRM picture list: the set picture name first, then each detail row's picture
        /// in row order. Each name is reduced to its file name and looked up in the picture folder;
        /// missing files are skipped and only found files are numbered, so numbers run from 1
        /// without gaps. Example: names a, b, c with b missing give a as 1 and c as 2, total 2. A
        /// name listed twice appears twice.
        /// </summary>
        private async Task LoadPicturesZrmAsync()
        {
            // Emptied first, so with no selected measurement no pictures are shown.
            Pictures = new ObservableCollection<PictureInfo>();
            if (SelectedMeasurementZrm == null) return;
            await Task.Delay(100);
            //filename möglichkeiten
            List<string> pictureFileNames = new List<string>();
            MeasurementSetInfo? setInfo = await _measurementService.GetSetInfoAsync(SelectedMeasurementZrm.MeasurementSetID.Value);
            // Blank set picture names are left out, so a set without a picture adds nothing here.
            if (setInfo != null && !string.IsNullOrWhiteSpace(setInfo.Pictures))
            {
                pictureFileNames.Add(setInfo.Pictures);
            }
            foreach (var item in MeasurementsDetailZrm)
            {
                if (!string.IsNullOrWhiteSpace(item.Picture))
                {
                    pictureFileNames.Add(item.Picture);
                }
            }
            string tempPath = SelectedJob.TempPath;
            string picturesBasePath = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
            string picturesPath = Path.Combine(tempPath, picturesBasePath);
            int i = 1;
            foreach (var fileName in pictureFileNames)
            {
                // Path.GetFileName drops any folder part of the stored name, so every picture
                // resolves inside the picture folder.
                string fName = Path.GetFileName(fileName);
                string picture = Path.Combine(picturesPath, fName);
                if (File.Exists(picture))
                {
                    Pictures.Add(new PictureInfo()
                    {
                        Name = Path.GetFileNameWithoutExtension(picture),
                        FileName = fName,
                        Path = picturesPath,
                        FullFileName = Path.Combine(picturesPath, fName),
                        Number = i
                    });
                    i++;
                }
            }
            // The first picture becomes current and flagged; with none, SelectedPicture is null
            // and both navigation flags are false.
            SelectedPicture = Pictures.FirstOrDefault();
            if (SelectedPicture != null)
            {
                SelectedPicture.IsSelected = true;
            }
            PicturesTotalCount = Pictures.Count;
            HasPreviousPicture = false;
            // With a single picture both flags are false; navigation needs at least two.
            HasNextPicture = Pictures.Count > 1;
        }

        /// <summary>
        /// ZRS version of LoadMeasurementsDetailZrmAsync; air temperatures are converted the same
        /// way for the detail grid.
        /// </summary>
        private async Task LoadMeasurementsDetailZrsAsync()
        {
            if (SelectedMeasurementZrs == null)
            {
                MeasurementsDetailZrs = new ObservableCollection<MeasurementDetailZrs>();
                SelectedMeasurementDetailZrs = null;
                return;
            }
            var measurements = await _measurementService.GetMeasurementsBySetZrsAsync(SelectedMeasurementZrs.MeasurementSetID.Value);
            measurements.ForEach(c => c.AirTemperature = _columnHelperService.GetAirTemperature(c.AirTemperature));
            MeasurementsDetailZrs = new ObservableCollection<MeasurementDetailZrs>(measurements);
        }

        /// <summary>
        /// ZRS version of LoadMeasurementsInfoZrm, using the ZRS info flags and field keys in a
        /// fixed order.
        /// </summary>
        private void LoadMeasurementsInfoZrs()
        {
            MeasurementsInfoZrs = new ObservableCollection<MeasurementInfo>();
            if (SelectedMeasurementZrs == null) return;
            if (_columnsInfoZrs.Zrs_Location)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_Location, Value = SelectedMeasurementZrs.Location, Key = "Location" });
            }
            if (_columnsInfoZrs.Zrs_Street)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_Street, Value = SelectedMeasurementZrs.Street, Key = "Street" });
            }
            if (_columnsInfoZrs.Zrs_Position)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_Position, Value = SelectedMeasurementZrs.Position, Key = "Position" });
            }
            if (_columnsInfoZrs.Zrs_Section)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_Section, Value = SelectedMeasurementZrs.Section, Key = "Section" });
            }
            if (_columnsInfoZrs.Zrs_Direction)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_Direction, Value = SelectedMeasurementZrs.Direction, Key = "Direction" });
            }
            if (_columnsInfoZrs.Zrs_Type)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_Type, Value = SelectedMeasurementZrs.Type, Key = "Type" });
            }
            if (_columnsInfoZrs.Zrs_MarkingMaterialManufacturer)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_MarkingMaterialManufacturer, Value = SelectedMeasurementZrs.MarkingMaterialManufacturer, Key = "MarkingMaterialManufacturer" });
            }
            if (_columnsInfoZrs.Zrs_MarkingMaterialProduct)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_MarkingMaterialProduct, Value = SelectedMeasurementZrs.MarkingMaterialProduct, Key = "MarkingMaterialProduct" });
            }
            if (_columnsInfoZrs.Zrs_MarkingMaterialCertificate)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_MarkingMaterialCertificate, Value = SelectedMeasurementZrs.MarkingMaterialCertificate, Key = "MarkingMaterialCertificate" });
            }
            if (_columnsInfoZrs.Zrs_MarkingMaterialNumber)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_MarkingMaterialNumber, Value = SelectedMeasurementZrs.MarkingMaterialNumber, Key = "MarkingMaterialNumber" });
            }
            if (_columnsInfoZrs.Zrs_Remarks)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_Remarks, Value = SelectedMeasurementZrs.Remarks, Key = "Remarks" });
            }
            if (_columnsInfoZrs.Zrs_SignName)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_SignName, Value = SelectedMeasurementZrs.SignName, Key = "SignName" });
            }
            if (_columnsInfoZrs.Zrs_OrderNumber)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_OrderNumber, Value = SelectedMeasurementZrs.OrderNumber, Key = "OrderNumber" });
            }
            if (_columnsInfoZrs.Zrs_Format)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_Format, Value = SelectedMeasurementZrs.Format, Key = "Format" });
            }
            if (_columnsInfoZrs.Zrs_Condition)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_Condition, Value = SelectedMeasurementZrs.Condition, Key = "Condition" });
            }
            if (_columnsInfoZrs.Zrs_SignCode)
            {
                MeasurementsInfoZrs.Add(new MeasurementInfo() { Name = Text.Zrs_SignCode, Value = SelectedMeasurementZrs.SignCode, Key = "SignCode" });
            }
        }

        /// <summary>
        /// ZRS version of LoadPicturesZrmAsync: set picture first, then row pictures, with gap-free
        /// numbering over files that exist in the picture folder.
        /// </summary>
        private async Task LoadPicturesZrsAsync()
        {
            Pictures = new ObservableCollection<PictureInfo>();
            if (SelectedMeasurementZrs == null) return;
            await Task.Delay(100);
            //filename möglichkeiten
            List<string> pictureFileNames = new List<string>();
            MeasurementSetInfo? setInfo = await _measurementService.GetSetInfoAsync(SelectedMeasurementZrs.MeasurementSetID.Value);
            if (setInfo != null && !string.IsNullOrWhiteSpace(setInfo.Pictures))
            {
                pictureFileNames.Add(setInfo.Pictures);
            }
            foreach (var item in MeasurementsDetailZrs)
            {
                if (!string.IsNullOrWhiteSpace(item.Picture))
                {
                    pictureFileNames.Add(item.Picture);
                }
            }
            string tempPath = SelectedJob.TempPath;
            string picturesFolderName = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
            string picturesPath = Path.Combine(tempPath, picturesFolderName);
            int i = 1;
            foreach (var fileName in pictureFileNames)
            {
                string fName = Path.GetFileName(fileName);
                string picture = Path.Combine(picturesPath, fName);
                if (File.Exists(picture))
                {
                    Pictures.Add(new PictureInfo()
                    {
                        Name = Path.GetFileNameWithoutExtension(picture),
                        FileName = fName,
                        Path = picturesPath,
                        FullFileName = Path.Combine(picturesPath, fName),
                        Number = i
                    });
                    i++;
                }
            }
            SelectedPicture = Pictures.FirstOrDefault();
            if (SelectedPicture != null)
            {
                SelectedPicture.IsSelected = true;
            }
            PicturesTotalCount = Pictures.Count;
            HasPreviousPicture = false;
            HasNextPicture = Pictures.Count > 1;
        }

        /// <summary>
        /// Builds the ZDR picture list from the Images of the loaded ZDR detail. Names are joined
        /// to TempPath as given, subfolders included, and a file is listed only if the resolved
        /// path stays inside TempPath and the file exists; a name that climbs out with .. is
        /// skipped. Numbering counts listed files from 1.
        /// </summary>
        private async Task LoadPicturesZdrAsync()
        {
            Pictures = new ObservableCollection<PictureInfo>();
            if (SelectedMeasurementZdr == null) return;
            await Task.Delay(100);
            //filename möglichkeiten
            List<string> pictureFileNames = new List<string>();
            if (SelectedMeasurementDetailZdr != null)
            {
                foreach (var image in SelectedMeasurementDetailZdr.Images)
                {
                    pictureFileNames.Add(image);
                }
            }
            string tempPath = SelectedJob.TempPath;
            int i = 1;
            foreach (var fileName in pictureFileNames)
            {
                string picture = Path.Combine(tempPath, fileName);
                if (IsInsideFolder(tempPath, picture) && File.Exists(picture))
                {
                    Pictures.Add(new PictureInfo()
                    {
                        Name = Path.GetFileNameWithoutExtension(picture),
                        FileName = Path.GetFileNameWithoutExtension(picture),
                        Path = tempPath,
                        FullFileName = Path.Combine(tempPath, fileName),
                        Number = i
                    });
                    i++;
                }
            }
            SelectedPicture = Pictures.FirstOrDefault();
            if (SelectedPicture != null)
            {
                SelectedPicture.IsSelected = true;
            }
            PicturesTotalCount = Pictures.Count;
            HasPreviousPicture = false;
            HasNextPicture = Pictures.Count > 1;
        }

        /// <summary>
        /// Builds the speech file list from the Speeches of the loaded ZDR detail, with the same
        /// TempPath containment and existence checks as the ZDR pictures; the first file becomes
        /// current.
        /// </summary>
        private async Task LoadSpeechfilesZdrAsync()
        {
            SpeechFiles = new ObservableCollection<SpeechInfo>();
            if (SelectedMeasurementZdr == null) return;
            await Task.Delay(100);
            //filename möglichkeiten
            List<string> speechFileNames = new List<string>();
            if (SelectedMeasurementDetailZdr != null)
            {
                foreach (var speechFileName in SelectedMeasurementDetailZdr.Speeches)
                {
                    speechFileNames.Add(speechFileName);
                }
            }
            string tempPath = SelectedJob.TempPath;
            int i = 1;
            foreach (var fileName in speechFileNames)
            {
                string speechFile = Path.Combine(tempPath, fileName);
                if (IsInsideFolder(tempPath, speechFile) && File.Exists(speechFile))
                {
                    SpeechFiles.Add(new SpeechInfo()
                    {
                        Name = Path.GetFileNameWithoutExtension(speechFile),
                        FileName = Path.GetFileName(speechFile),
                        Path = tempPath,
                        FullFileName = Path.Combine(tempPath, fileName),
                        Number = i
                    });
                    i++;
                }
            }
            SelectedSpeechFile = SpeechFiles.FirstOrDefault();
            if (SelectedSpeechFile != null)
            {
                SelectedSpeechFile.IsSelected = true;
            }
            SpeechFilesTotalCount = SpeechFiles.Count;
            HasPreviousSpeechFile = false;
            if (SpeechFiles.Count > 1)
            {
                HasNextSpeechFile = true;
            }
        }

        /// <summary>
        /// Tells whether path resolves to a location under basePath: both are made absolute, the
        /// base gets a trailing separator, and the test is a case-insensitive prefix match. With
        /// base C:\temp, C:\temp2\a.wav would match without the separator; against C:\temp\ it does
        /// not.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string path)
        {
            try
            {
                // An empty base means the current directory; any exception from path resolution is
                // caught below and counts as outside.
                string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
                if (!baseFull.EndsWith(Path.DirectorySeparatorChar))
                {
                    baseFull += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(path);
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads which ZRM geometry columns are enabled (first two on, third off by default) and
        /// refreshes the geometry, standard and air temperature headings. LoadProfilesAsync depends
        /// on both flags and headings, JobSelectedHandler on the headings.
        /// </summary>
        private void LoadColumnSettingsZrm()
        {
            ColumnsZrm.Zrm_GeometryValue1 = _settingsService.Get<bool>("Zrm_GeometryValue1", true);
            ColumnZrm1 = _columnHelperService.GetGeometryColumnNameZrm(0);
            ColumnsZrm.Zrm_GeometryValue2 = _settingsService.Get<bool>("Zrm_GeometryValue2", true);
            ColumnZrm2 = _columnHelperService.GetGeometryColumnNameZrm(1);
            ColumnsZrm.Zrm_GeometryValue3 = _settingsService.Get<bool>("Zrm_GeometryValue3", false);
            ColumnZrm3 = _columnHelperService.GetGeometryColumnNameZrm(2);
            ColumnAirTemperature = _columnHelperService.GetAirTemperatureColumnName();
            ColumnStandardZrm1 = _columnHelperService.GetGeometryColumnNameStandardZrm(0);
            ColumnStandardZrm2 = _columnHelperService.GetGeometryColumnNameStandardZrm(1);
            ColumnStandardZrm3 = _columnHelperService.GetGeometryColumnNameStandardZrm(2);
        }

        /// <summary>
        /// Reads the ZRM detail grid column flags; each key is the column name with _Detail
        /// appended, and the second argument applies when the key is missing.
        /// </summary>
        private void LoadColumnDetailSettingsZrm()
        {
            ColumnsDetailZrm.Zrm_GeometryValue1 = _settingsService.Get<bool>("Zrm_GeometryValue1_Detail", true);
            ColumnsDetailZrm.Zrm_GeometryValue2 = _settingsService.Get<bool>("Zrm_GeometryValue2_Detail", true);
            ColumnsDetailZrm.Zrm_GeometryValue3 = _settingsService.Get<bool>("Zrm_GeometryValue3_Detail", false);
            ColumnsDetailZrm.Zrm_MeasurementNumber = _settingsService.Get<bool>("Zrm_MeasurementNumber_Detail", true);
            ColumnsDetailZrm.Zrm_DateTime = _settingsService.Get<bool>("Zrm_DateTime_Detail", true);
            ColumnsDetailZrm.Zrm_IsOnStandard = _settingsService.Get<bool>("Zrm_IsOnStandard_Detail", false);
            ColumnsDetailZrm.Zrm_UserName = _settingsService.Get<bool>("Zrm_UserName_Detail", true);
            ColumnsDetailZrm.Zrm_AirHumidity = _settingsService.Get<bool>("Zrm_AirHumidity_Detail", true);
            ColumnsDetailZrm.Zrm_GPSLong = _settingsService.Get<bool>("Zrm_GPSLong_Detail", true);
            ColumnsDetailZrm.Zrm_GPSLat = _settingsService.Get<bool>("Zrm_GPSLat_Detail", true);
            ColumnsDetailZrm.Zrm_GPSAltitude = _settingsService.Get<bool>("Zrm_GPSAltitude_Detail", true);
            ColumnsDetailZrm.Zrm_GPSHdop = _settingsService.Get<bool>("Zrm_GPSHdop_Detail", false);
            ColumnsDetailZrm.Zrm_GPSSatCount = _settingsService.Get<bool>("Zrm_GPSSatCount_Detail", false);
            ColumnsDetailZrm.Zrm_GPSIsValid = _settingsService.Get<bool>("Zrm_GPSIsValid_Detail", false);
            ColumnsDetailZrm.Zrm_InclinoX = _settingsService.Get<bool>("Zrm_InclinoX_Detail", true);
            ColumnsDetailZrm.Zrm_InclinoY = _settingsService.Get<bool>("Zrm_InclinoY_Detail", true);
            ColumnsDetailZrm.Zrm_CompassAzimut = _settingsService.Get<bool>("Zrm_CompassAzimut_Detail", true);
            ColumnsDetailZrm.Zrm_AirTemperature = _settingsService.Get<bool>("Zrm_AirTemperature_Detail", true);
            ColumnsDetailZrm.Zrm_GeometryValue1Standard = _settingsService.Get<bool>("Zrm_GeometryValue1Standard_Detail", true);
            ColumnsDetailZrm.Zrm_GeometryValue2Standard = _settingsService.Get<bool>("Zrm_GeometryValue2Standard_Detail", true);
            ColumnsDetailZrm.Zrm_GeometryValue3Standard = _settingsService.Get<bool>("Zrm_GeometryValue3Standard_Detail", false);
            ColumnsDetailZrm.Zrm_Picture = _settingsService.Get<bool>("Zrm_Picture_Detail", false);
        }

        /// <summary>
        /// ZRS geometry flags, all three on by default, and the matching headings; used the same
        /// way as LoadColumnSettingsZrm.
        /// </summary>
        private void LoadColumnSettingsZrs()
        {
            ColumnsZrs.Zrs_GeometryValue1 = _settingsService.Get<bool>("Zrs_GeometryValue1", true);
            ColumnZrs1 = _columnHelperService.GetGeometryColumnNameZrs(0);
            ColumnsZrs.Zrs_GeometryValue2 = _settingsService.Get<bool>("Zrs_GeometryValue2", true);
            ColumnZrs2 = _columnHelperService.GetGeometryColumnNameZrs(1);
            ColumnsZrs.Zrs_GeometryValue3 = _settingsService.Get<bool>("Zrs_GeometryValue3", true);
            ColumnZrs3 = _columnHelperService.GetGeometryColumnNameZrs(2);
            ColumnStandardZrs1 = _columnHelperService.GetGeometryColumnNameStandardZrs(0);
            ColumnStandardZrs2 = _columnHelperService.GetGeometryColumnNameStandardZrs(1);
            ColumnStandardZrs3 = _columnHelperService.GetGeometryColumnNameStandardZrs(2);
        }

        /// <summary>
        /// ZRS detail grid column flags with _Detail keys; besides the ZRM-like columns these
        /// include color and two entrance angle columns.
        /// </summary>
        private void LoadColumnDetailSettingsZrs()
        {
            ColumnsDetailZrs.Zrs_GeometryValue1 = _settingsService.Get<bool>("Zrs_GeometryValue1_Detail", true);
            ColumnsDetailZrs.Zrs_GeometryValue2 = _settingsService.Get<bool>("Zrs_GeometryValue2_Detail", true);
            ColumnsDetailZrs.Zrs_GeometryValue3 = _settingsService.Get<bool>("Zrs_GeometryValue3_Detail", true);
            ColumnsDetailZrs.Zrs_Color = _settingsService.Get<bool>("Zrs_Color_Detail", true);
            ColumnsDetailZrs.Zrs_MeasurementNumber = _settingsService.Get<bool>("Zrs_MeasurementNumber_Detail", true);
            ColumnsDetailZrs.Zrs_DateTime = _settingsService.Get<bool>("Zrs_DateTime_Detail", true);
            ColumnsDetailZrs.Zrs_IsOnStandard = _settingsService.Get<bool>("Zrs_IsOnStandard_Detail", false);
            ColumnsDetailZrs.Zrs_UserName = _settingsService.Get<bool>("Zrs_UserName_Detail", true);
            ColumnsDetailZrs.Zrs_AirHumidity = _settingsService.Get<bool>("Zrs_AirHumidity_Detail", true);
            ColumnsDetailZrs.Zrs_GPSLong = _settingsService.Get<bool>("Zrs_GPSLong_Detail", true);
            ColumnsDetailZrs.Zrs_GPSLat = _settingsService.Get<bool>("Zrs_GPSLat_Detail", true);
            ColumnsDetailZrs.Zrs_GPSAltitude = _settingsService.Get<bool>("Zrs_GPSAltitude_Detail", true);
            ColumnsDetailZrs.Zrs_GPSHdop = _settingsService.Get<bool>("Zrs_GPSHdop_Detail", false);
            ColumnsDetailZrs.Zrs_GPSSatCount = _settingsService.Get<bool>("Zrs_GPSSatCount_Detail", false);
            ColumnsDetailZrs.Zrs_GPSIsValid = _settingsService.Get<bool>("Zrs_GPSIsValid_Detail", false);
            ColumnsDetailZrs.Zrs_AirTemperature = _settingsService.Get<bool>("Zrs_AirTemperature_Detail", true);
            ColumnsDetailZrs.Zrs_GeometryValue1Standard = _settingsService.Get<bool>("Zrs_GeometryValue1Standard_Detail", true);
            ColumnsDetailZrs.Zrs_GeometryValue2Standard = _settingsService.Get<bool>("Zrs_GeometryValue2Standard_Detail", true);
            ColumnsDetailZrs.Zrs_GeometryValue3Standard = _settingsService.Get<bool>("Zrs_GeometryValue3Standard_Detail", true);
            ColumnsDetailZrs.Zrs_Picture = _settingsService.Get<bool>("Zrs_Picture_Detail", true);
            ColumnsDetailZrs.Zrs_EntranceAngle = _settingsService.Get<bool>("Zrs_EntranceAngle_Detail", true);
            ColumnsDetailZrs.Zrs_EntranceAngle2 = _settingsService.Get<bool>("Zrs_EntranceAngle2_Detail", true);
        }

        /// <summary>
        /// Load Info Columns from Settings
        /// </summary>
        private void LoadColumnInfoSettingsZrm()
        {
            // Every info flag defaults to true, so when no setting is stored all info rows are
            // shown.
            ColumnsInfoZrm.Zrm_Location = _settingsService.Get<bool>("Zrm_Location_Info", true);
            ColumnsInfoZrm.Zrm_Street = _settingsService.Get<bool>("Zrm_Street_Info", true);
            ColumnsInfoZrm.Zrm_Position = _settingsService.Get<bool>("Zrm_Position_Info", true);
            ColumnsInfoZrm.Zrm_Section = _settingsService.Get<bool>("Zrm_Section_Info", true);
            ColumnsInfoZrm.Zrm_Direction = _settingsService.Get<bool>("Zrm_Direction_Info", true);
            ColumnsInfoZrm.Zrm_Line = _settingsService.Get<bool>("Zrm_Line_Info", true);
            ColumnsInfoZrm.Zrm_Type = _settingsService.Get<bool>("Zrm_Type_Info", true);
            ColumnsInfoZrm.Zrm_MarkingMaterialManufacturer = _settingsService.Get<bool>("Zrm_MarkingMaterialManufacturer_Info", true);
            ColumnsInfoZrm.Zrm_MarkingMaterialProduct = _settingsService.Get<bool>("Zrm_MarkingMaterialProduct_Info", true);
            ColumnsInfoZrm.Zrm_MarkingMaterialCertificate = _settingsService.Get<bool>("Zrm_MarkingMaterialCertificate_Info", true);
            ColumnsInfoZrm.Zrm_MarkingMaterialNumber = _settingsService.Get<bool>("Zrm_MarkingMaterialNumber_Info", true);
            ColumnsInfoZrm.Zrm_GritMaterialBeads = _settingsService.Get<bool>("Zrm_GritMaterialBeads_Info", true);
            ColumnsInfoZrm.Zrm_GritMaterialType = _settingsService.Get<bool>("Zrm_GritMaterialType_Info", true);
            ColumnsInfoZrm.Zrm_GritMaterialMixture = _settingsService.Get<bool>("Zrm_GritMaterialMixture_Info", true);
            ColumnsInfoZrm.Zrm_GritMaterialNumber = _settingsService.Get<bool>("Zrm_GritMaterialNumber_Info", true);
            ColumnsInfoZrm.Zrm_GripMaterialManufacturer = _settingsService.Get<bool>("Zrm_GripMaterialManufacturer_Info", true);
            ColumnsInfoZrm.Zrm_GripMaterialProduct = _settingsService.Get<bool>("Zrm_GripMaterialProduct_Info", true);
            ColumnsInfoZrm.Zrm_GripMaterialType = _settingsService.Get<bool>("Zrm_GripMaterialType_Info", true);
            ColumnsInfoZrm.Zrm_GripMaterialNumber = _settingsService.Get<bool>("Zrm_GripMaterialNumber_Info", true);
            ColumnsInfoZrm.Zrm_Remarks = _settingsService.Get<bool>("Zrm_Remarks_Info", true);
        }

        /// <summary>
        /// ZRS info flags with _Info keys, all defaulting to true, read by LoadMeasurementsInfoZrs.
        /// </summary>
        private void LoadColumnInfoSettingsZrs()
        {
            ColumnsInfoZrs.Zrs_Location = _settingsService.Get<bool>("Zrs_Location_Info", true);
            ColumnsInfoZrs.Zrs_Street = _settingsService.Get<bool>("Zrs_Street_Info", true);
            ColumnsInfoZrs.Zrs_Position = _settingsService.Get<bool>("Zrs_Position_Info", true);
            ColumnsInfoZrs.Zrs_Section = _settingsService.Get<bool>("Zrs_Section_Info", true);
            ColumnsInfoZrs.Zrs_Direction = _settingsService.Get<bool>("Zrs_Direction_Info", true);
            ColumnsInfoZrs.Zrs_Type = _settingsService.Get<bool>("Zrs_Type_Info", true);
            ColumnsInfoZrs.Zrs_MarkingMaterialManufacturer = _settingsService.Get<bool>("Zrs_MarkingMaterialManufacturer_Info", true);
            ColumnsInfoZrs.Zrs_MarkingMaterialProduct = _settingsService.Get<bool>("Zrs_MarkingMaterialProduct_Info", true);
            ColumnsInfoZrs.Zrs_MarkingMaterialCertificate = _settingsService.Get<bool>("Zrs_MarkingMaterialCertificate_Info", true);
            ColumnsInfoZrs.Zrs_MarkingMaterialNumber = _settingsService.Get<bool>("Zrs_MarkingMaterialNumber_Info", true);
            ColumnsInfoZrs.Zrs_Remarks = _settingsService.Get<bool>("Zrs_Remarks_Info", true);
            ColumnsInfoZrs.Zrs_SignName = _settingsService.Get<bool>("Zrs_SignName_Info", true);
            ColumnsInfoZrs.Zrs_OrderNumber = _settingsService.Get<bool>("Zrs_OrderNumber_Info", true);
            ColumnsInfoZrs.Zrs_Format = _settingsService.Get<bool>("Zrs_Format_Info", true);
            ColumnsInfoZrs.Zrs_Condition = _settingsService.Get<bool>("Zrs_Condition_Info", true);
            ColumnsInfoZrs.Zrs_SignCode = _settingsService.Get<bool>("Zrs_SignCode_Info", true);
        }

        /// <summary>
        /// Finds the profile rule for the selected measurement. Nothing happens unless a job,
        /// profile type and profile are set. The type's number picks which geometry value of a ZRM
        /// or ZRS measurement goes to GetRule, for example number 2 uses GeometryValue3; ZDR jobs
        /// use the measurement's RL when the number is 0. With no measurement of the job's type,
        /// SelectedRule stays as it was.
        /// </summary>
        private void SetSelectedRule()
        {
            if (SelectedJob != null && SelectedProfileType != null && SelectedProfile != null)
            {
                if (SelectedJob.DeviceType == "ZRM" && SelectedMeasurementZrm != null)
                {
                    SelectedRule = SelectedProfileType.GeometryNumber switch
                    {
                        0 => SelectedProfile.GetRule(SelectedMeasurementZrm.GeometryValue1),
                        1 => SelectedProfile.GetRule(SelectedMeasurementZrm.GeometryValue2),
                        2 => SelectedProfile.GetRule(SelectedMeasurementZrm.GeometryValue3),
                        _ => SelectedRule
                    };
                }
                else if (SelectedJob.DeviceType == "ZRS" && SelectedMeasurementZrs != null)
                {
                    SelectedRule = SelectedProfileType.GeometryNumber switch
                    {
                        0 => SelectedProfile.GetRule(SelectedMeasurementZrs.GeometryValue1),
                        1 => SelectedProfile.GetRule(SelectedMeasurementZrs.GeometryValue2),
                        2 => SelectedProfile.GetRule(SelectedMeasurementZrs.GeometryValue3),
                        _ => SelectedRule
                    };
                }
                else if (SelectedJob.DeviceType == "ZDR" && SelectedMeasurementZdr != null)
                {
                    if (SelectedProfileType.GeometryNumber == 0)
                    {
                        SelectedRule = SelectedProfile.GetRule(SelectedMeasurementZdr.RL);
                    }
                    else
                    {
                        SelectedRule = SelectedRule;
                    }
                }
                //scroll to selected, wenn Datarow selected
                if (SelectedRule != null)
                {
                    // Sent whenever a rule is set, including one kept from an earlier call.
                    WeakReferenceMessenger.Default.Send(new ProfileScrollToSelectedRuleMessage(SelectedRule));
                }
            }
        }

        #endregion
    }
}
