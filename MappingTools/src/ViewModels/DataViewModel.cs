/*
 * View model for the measurement data view that handles the Zrm grid: it tracks the grid
 * selection, aggregates it for the status bar, and deletes measurements or attaches and removes
 * their pictures. It talks to the rest of the application only through WeakReferenceMessenger.
 * Request messages (delete, add picture, confirm) get a user decision from whichever receiver
 * replies, and notification messages announce selection, map target, image and job changes. The
 * selection command stores the current Zrm selection in a field that the delete command later
 * reads, so selection must happen before deletion. The picture commands derive their folder from
 * SelectedJob, so a job must be selected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using MappingTools.Core.Models;
using MappingTools.Core.Messaging;
using MappingTools.Core.Interfaces;
using Microsoft.Extensions.Logging;
using MappingTools.Properties;

namespace MappingTools.ViewModels {
    public partial class DataViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds which data kind the view shows; the constructor starts it at DataMode.None.
        /// </summary>
        [ObservableProperty]
        private DataMode _dataMode;

        /// <summary>
        /// Like the other ObservableProperty fields, the toolkit generates a public property that
        /// raises change notifications for binding.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<SelectedJob> _selectedJobs;

        [ObservableProperty]
        private SelectedJob? _selectedJob;

        private readonly IDatabaseProvider _databaseProvider;
        private readonly IDataBaseProviderZdr _dataBaseProviderZdr;
        private readonly ILogger<DataViewModel> _logger;
        private readonly IMeasurementService _measurementService;
        private readonly ISettingsService _settingsService;
        private readonly IColumnHelperService _columnHelperService;

        private readonly IProfileService _profileService;

        /// <summary>
        /// Set to false in the constructor.
        /// </summary>
        private bool _ignoreSelectedJobChanged;
        #region DataGraid Zrm
        // Overview vom Zrm
        [ObservableProperty]
        private ObservableCollection<MeasurementZrm>? _measurementsZrm;

        /// <summary>
        /// Set by the picture commands to the row they act on before they read or change its
        /// Picture.
        /// </summary>
        [ObservableProperty]
        private MeasurementZrm? _selectedMeasurementZrm;

        /// <summary>
        /// The column flags also control which geometry sums the multi-selection status bar shows.
        /// </summary>
        [ObservableProperty]
        private ColumnsZrm _columnsZrm;

        // Overview vom Zrs
        [ObservableProperty]
        private ObservableCollection<MeasurementZrs>? _measurementsZrs;

        [ObservableProperty]
        private MeasurementZrs? _selectedMeasurementZrs;

        [ObservableProperty]
        private ColumnsZrs _columnsZrs;

        // Zdr
        [ObservableProperty]
        private ObservableCollection<MeasurementZdr>? _measurementsZdr;

        [ObservableProperty]
        private MeasurementZdr? _selectedMeasurementZdr;

        [ObservableProperty]
        private ColumnsZdr _columnsZdr;

        #endregion


        /// <summary>
        /// Starts as true, matching the empty collections the constructor creates.
        /// </summary>
        [ObservableProperty]
        private bool _hasNoMeasurements = true;

        /// <summary>
        /// Latest Zrm grid selection, replaced by MeasurementsZrmSelected on every selection change
        /// and read by DeleteMeasurementZrm; null until the first selection event.
        /// </summary>
        private List<MeasurementZrm>? _selectedMeasurementsZrm = null;
        private List<MeasurementZrs>? _selectedMeasurementsZrs = null;
        private List<MeasurementZdr>? _selectedMeasurementsZdr = null;

        // Options view
        [ObservableProperty]
        private int _selectedMapGeometryZrm;

        [ObservableProperty]
        private int _selectedMapGeometryZrs;        

        // Column Names Zrm
        [ObservableProperty]
        private string _columnAirTemperature;
        [ObservableProperty]
        private string _columnSpeed;
        [ObservableProperty]
        private string _columnDistance;
        [ObservableProperty]
        private string _columnZrm1;
        [ObservableProperty]
        private string _columnZrm2;
        [ObservableProperty]
        private string _columnZrm3;
        [ObservableProperty]
        private string _columnStandardZrm1;
        [ObservableProperty]
        private string _columnStandardZrm2;
        [ObservableProperty]
        private string _columnStandardZrm3;

        [ObservableProperty]
        private double _rowHeightZrm;
        // Column Names Zrs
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
        private double _rowHeightZdr;

        public DataViewModel(IDatabaseProvider databaseProvider, IDataBaseProviderZdr dataBaseProviderZdr, ILogger<DataViewModel> logger,
                            IMeasurementService measurementService, ISettingsService settingsService, IColumnHelperService columnHelperService,
                            IProfileService profileService)
        {
            // Every collection and column set is created empty here, so grid bindings see empty
            // lists rather than null before any data is loaded.
            _databaseProvider = databaseProvider;
            _dataBaseProviderZdr = dataBaseProviderZdr;
            _logger = logger;
            _measurementService = measurementService;
            _settingsService = settingsService;
            _columnHelperService = columnHelperService; // Initialisierung IColumnHelperService
            _profileService = profileService;

            SelectedJobs = new ObservableCollection<SelectedJob>();
            SelectedJob = null;
            _ignoreSelectedJobChanged = false;
            

            // Datagrid Zrm
            ColumnsZrm = new ColumnsZrm();
            ColumnsZrs = new ColumnsZrs();
            ColumnsZdr = new ColumnsZdr();

            // Data
            MeasurementsZrm = new ObservableCollection<MeasurementZrm>();
            MeasurementsZrs = new ObservableCollection<MeasurementZrs>();
            MeasurementsZdr = new ObservableCollection<MeasurementZdr>();

            HasNoMeasurements = true;
            SelectedMeasurementZrm = null;
            DataMode = DataMode.None;
        }

        // Messages
        [RelayCommand]
        public void MeasurementsZrmSelected(SelectionChangeEventArgs args)
        {
            // Liste der ausgewählten Messungen wiederherstellen.
            var source = args.Source as RadGridView;
            // Only selection events raised by a RadGridView are handled; any other source leaves
            // the stored selection unchanged.
            if (source == null)
                return;

            // A fresh list is built on each event, so a list taken earlier from the field is not
            // changed by later selections.
            var newItems = source.SelectedItems.ToList()
                                .Select(item => item as MeasurementZrm).ToList();
            _selectedMeasurementsZrm = newItems;

            // An empty selection clears the detail view, resets the status bar to an empty
            // aggregate and clears the map selection, then stops.
            if (newItems.Count == 0)
            {
                WeakReferenceMessenger.Default.Send(new MeasurementZrmSelectedMessage(null));
                WeakReferenceMessenger.Default.Send<StatusBarMessage>(new StatusBarMessage(new StatusBarMean()));
                WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByDataMessage(null));
                return;
            }

            // Immer den letzten selektierten Datensatz in der Statusbar ausgeben
            WeakReferenceMessenger.Default.Send(new MeasurementZrmSelectedMessage(newItems.Last()));

            // Sums are shown only for two or more rows; for example, rows with GeometryValue1 of
            // 1.5 and 2.0 give GeoSum1 = 3.5 and ItemCount = 2. Each ShowGeo flag copies the
            // matching column flag, and short names are fetched by index 0, 1 and 2.
            if (newItems.Count > 1)
            {
                var mean = new StatusBarMean
                {
                    GeoSum1 = newItems.Sum(c => c.GeometryValue1),
                    ShowGeo1 = ColumnsZrm.Zrm_GeometryValue1,
                    GeoName1 = _columnHelperService.GetGeometryColumnNameShort(0),

                    GeoSum2 = newItems.Sum(c => c.GeometryValue2),
                    ShowGeo2 = ColumnsZrm.Zrm_GeometryValue2,
                    GeoName2 = _columnHelperService.GetGeometryColumnNameShort(1),

                    GeoSum3 = newItems.Sum(c => c.GeometryValue3),
                    ShowGeo3 = ColumnsZrm.Zrm_GeometryValue3,
                    GeoName3 = _columnHelperService.GetGeometryColumnNameShort(2),

                    ItemCount = newItems.Count,
                };
                WeakReferenceMessenger.Default.Send<StatusBarMessage>(new StatusBarMessage(mean));
            }
            else
            {
                // A single selection sends an empty aggregate, so sums left over from an earlier
                // multi-selection are cleared.
                WeakReferenceMessenger.Default.Send<StatusBarMessage>(new StatusBarMessage(new StatusBarMean()));
            }

            // Zum Messpunkt navigieren ...
            if (newItems.Last().GPSLat.HasValue && newItems.Last().GPSLong.HasValue)
                WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByDataMessage(newItems.Last().MeasurementID));
            else
                WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByDataMessage(null));
        }

        /// <summary>
        /// The parameter is only checked for null; the rows deleted come from the stored grid
        /// selection, not from the clicked row.
        /// </summary>
        [RelayCommand]
        public async Task DeleteMeasurementZrm(MeasurementZrm measurementZrm)
        {
            if (measurementZrm == null)
                return;

            // Copying gives the loop a fixed list, while the field itself can be replaced by later
            // selection events.
            List<MeasurementZrm> measurements = new(_selectedMeasurementsZrm!);

            // The message carries the count for the confirmation prompt; deletion goes ahead only
            // if a receiver replied with true, so no reply means nothing is deleted.
            var result = WeakReferenceMessenger.Default.Send(new DeleteMeasurementMessage(measurements.Count));
            if (result.HasReceivedResponse && result.Response)
            {
                SelectedMeasurementZrm = null;

                foreach (var measurement in measurements)
                {
                    // The pictures folder is the job's temp path plus the file name without
                    // ".zsdf" in uppercase with "_PICS" added; for example "Road.Zsdf" becomes
                    // "ROAD_PICS". Lowercasing first makes the removal of ".zsdf" ignore case.
                    var tempPath = SelectedJob.TempPath;
                    var filename = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    var picturesPath = System.IO.Path.Combine(tempPath, filename);

                    // A row leaves the grid and its deletion is announced only when the service
                    // reports success; rows that fail stay in the list.
                    if (await _measurementService.DeleteMeasurementSetAsync(measurement.MeasurementSetID.Value, picturesPath))
                    {
                        MeasurementsZrm.Remove(measurement);
                        WeakReferenceMessenger.Default.Send(new MeasurementSetDeletedMessage(measurement.MeasurementSetID.Value));
                    }
                }

                // The job is marked as changed after the loop whether or not any single deletion
                // succeeded.
                WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new(SelectedJob, true)));

                // Neuladen der Tabelle
                await GenerateMapListZrmAsync(false);
            }
        }

        [RelayCommand]
        public async Task AddOrReplacePictureZrm(MeasurementZrm measurementZrm)
        {
            if (measurementZrm == null)
                return;

            // Making the clicked row the selected one lets the steps below work through
            // SelectedMeasurementZrm.
            SelectedMeasurementZrm = measurementZrm;

            var result = WeakReferenceMessenger.Default.Send(new AddPictureMessage());
            // A missing reply or a blank path cancels the operation before any file is touched.
            if (result.HasReceivedResponse && !string.IsNullOrWhiteSpace(result.Response))
            {
                var fileName = result.Response;

                byte[]? image = null;

                image = await System.IO.File.ReadAllBytesAsync(fileName);
                if (image != null)
                {
                    // The copy gets a new GUID name that keeps the source extension, so
                    // "photo.JPG" becomes "<guid>.JPG" and cannot clash with pictures already in
                    // the folder.
                    var newFileName = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(fileName);

                    // PICS vom Zsdf-Pfad ermitteln
                    var tempPath = SelectedJob.TempPath;
                    var filename = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    var picturesPath = System.IO.Path.Combine(tempPath, filename);
                    // The folder is created on demand because a job may have no pictures yet.
                    if (!System.IO.Directory.Exists(picturesPath))
                        System.IO.Directory.CreateDirectory(picturesPath);

                    // The file is written before the database is updated; if the update fails, the
                    // copy stays in the folder and Picture keeps its old value.
                    await System.IO.File.WriteAllBytesAsync(System.IO.Path.Combine(picturesPath, newFileName), image);

                    // The old name is kept before Picture is overwritten so that its file can be
                    // removed once the new one is recorded.
                    var oldPicture = SelectedMeasurementZrm.Picture;

                    if (await _measurementService.SetPictureMeasurementSetInfoAsync(SelectedMeasurementZrm.MeasurementSetID.Value, newFileName))
                    {
                        SelectedMeasurementZrm.Picture = newFileName;

                        WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new(SelectedJob, true)));
                        WeakReferenceMessenger.Default.Send(new MeasurementSetImageChangedMessage(SelectedMeasurementZrm.MeasurementSetID.Value));

                        // The old file is deleted only after the new picture is stored, so a
                        // failed update never loses the existing picture.
                        if (!string.IsNullOrWhiteSpace(oldPicture))
                        {
                            // GetFileName drops any folder part of the stored value, so deletion
                            // is limited to the job's pictures folder.
                            var oldPictureFileName = System.IO.Path.GetFileName(oldPicture);
                            var pictureFullPath = System.IO.Path.Combine(picturesPath, oldPictureFileName);
                            try
                            {
                                if (System.IO.File.Exists(pictureFullPath))
                                    System.IO.File.Delete(pictureFullPath);
                            }
                            catch (Exception ex)
                            {
                                // A failed delete is only logged; the new picture stays recorded
                                // and the command still completes.
                                _logger.LogError(ex, "Fehler beim Löschen der alten Bilddatei");
                            }
                        }
                    }
                }
            }
        }

        [RelayCommand]
        public async Task RemovePictureZrm(MeasurementZrm measurementZrm)
        {
            if (measurementZrm == null)
                return;

            SelectedMeasurementZrm = measurementZrm;

            // Rows without a picture are skipped without asking the user anything.
            if (!string.IsNullOrWhiteSpace(SelectedMeasurementZrm.Picture))
            {
                // Only a reply of true from a receiver removes the picture; no reply counts as a
                // refusal.
                var result = WeakReferenceMessenger.Default.Send(new ConfirmMessage(Text.Common_Question, Text.Data_RemovePicture_Question));
                if (result.HasReceivedResponse && result.Response)
                {
                    // PICS vom Zsdf-Pfad ermitteln
                    var tempPath = SelectedJob.TempPath;
                    var filename = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "").ToUpperInvariant() + "_PICS";
                    var picturesPath = System.IO.Path.Combine(tempPath, filename);
                    var oldPicture = SelectedMeasurementZrm.Picture;

                    // Storing an empty string in the database clears the picture reference; the
                    // local row and the file are changed only if this succeeds.
                    if (await _measurementService.SetPictureMeasurementSetInfoAsync(SelectedMeasurementZrm.MeasurementSetID.Value, string.Empty))
                    {
                        SelectedMeasurementZrm.Picture = string.Empty;

                        WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(new(SelectedJob, true)));
                        WeakReferenceMessenger.Default.Send(new MeasurementSetImageChangedMessage(SelectedMeasurementZrm.MeasurementSetID.Value));

                        // The file is removed after the reference is cleared, so a failed database
                        // update leaves both the file and the link in place.
                        if (!string.IsNullOrWhiteSpace(oldPicture))
                        {
                            var oldPictureFileName = System.IO.Path.GetFileName(oldPicture);
                            var pictureFullPath = System.IO.Path.Combine(picturesPath, oldPictureFileName);
                            try
                            {
                                if (System.IO.File.Exists(pictureFullPath))
                                    System.IO.File.Delete(pictureFullPath);
                            }
                            catch (Exception ex)
                            {
                                // Deletion errors are logged and not rethrown, because the picture
                                // is already unlinked from the measurement set.
                                _logger.LogError(ex, "Fehler beim Löschen der alten Bilddatei");
                            }
                        }
                    }
                }
            }
        }
    }
}
