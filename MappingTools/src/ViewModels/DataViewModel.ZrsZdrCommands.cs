/*
 * Handles the data view's commands for two measurement grids, ZRS and ZDR, and for closing open
 * jobs. The selection handlers cache the selected rows in a field and then broadcast three things
 * through WeakReferenceMessenger: the current item, status-bar sums and a map highlight. The
 * delete and picture commands ask for confirmation through request messages and call the
 * measurement service. They then update the bound collections and announce that the job has
 * changes. The delete commands act on the cached selection from the matching selection handler, so
 * that handler must have run before them. ZRS pictures are kept in a folder under the job's
 * TempPath, named after the job file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Models;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Helper;
using Microsoft.Extensions.Logging;
using Telerik.Windows.Controls;

namespace MappingTools.ViewModels
{
    public partial class DataViewModel : BaseViewModel
    {
        /// <summary>
        /// Only the last selected row drives the detail and map messages. The status bar shows sums
        /// only when more than one row is selected.
        /// </summary>
        [RelayCommand]
        public void MeasurementsZrsSelected(SelectionChangeEventArgs args)
        {
            // Events whose source is not a RadGridView are ignored, and the cached selection is
            // left as it was.
            var grid = args.Source as RadGridView;
            if (grid == null)
            {
                return;
            }

            // The `as` cast turns items that are not MeasurementZrs into null entries instead of
            // dropping them, so they still count in Count.
            var selectedMeasurements = grid.SelectedItems.ToList().Select(item => item as MeasurementZrs).ToList()
                .ToList();
            // DeleteMeasurementZrs reads this cache and deletes every row in it, not only the row
            // passed to the command.
            _selectedMeasurementsZrs = selectedMeasurements;

            // An empty selection clears the detail pane, the status bar and the map highlight, and
            // nothing further is sent.
            if (selectedMeasurements.Count == 0)
            {
                WeakReferenceMessenger.Default.Send(new MeasurementZrsSelectedMessage(null));
                WeakReferenceMessenger.Default.Send(new StatusBarMessage(new StatusBarMean()));
                WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByDataMessage(null));
                return;
            }
            WeakReferenceMessenger.Default.Send(new MeasurementZrsSelectedMessage(selectedMeasurements.Last()));

            // Sums are built for two or more rows. For example, three rows with GeometryValue1 of
            // 1.5, 2.0 and 0.5 give GeoSum1 4.0 and ItemCount 3. The ShowGeo flags are copied from
            // ColumnsZrs, and the column helper supplies the names for indexes 0 to 2.
            if (selectedMeasurements.Count > 1)
            {
                var statusBarMean = new StatusBarMean
                {
                    GeoSum1 = selectedMeasurements.Sum(c => c.GeometryValue1),
                    ShowGeo1 = ColumnsZrs.Zrs_GeometryValue1,
                    GeoName1 = _columnHelperService.GetGeometryColumnNameShort(0),
                    GeoSum2 = selectedMeasurements.Sum(c => c.GeometryValue2),
                    ShowGeo2 = ColumnsZrs.Zrs_GeometryValue2,
                    GeoName2 = _columnHelperService.GetGeometryColumnNameShort(1),
                    GeoSum3 = selectedMeasurements.Sum(c => c.GeometryValue3),
                    ShowGeo3 = ColumnsZrs.Zrs_GeometryValue3,
                    GeoName3 = _columnHelperService.GetGeometryColumnNameShort(2),
                    ItemCount = selectedMeasurements.Count
                };
                WeakReferenceMessenger.Default.Send(new StatusBarMessage(statusBarMean));
            }
            else
            {
                // With a single row, an empty StatusBarMean replaces any sums left over from an
                // earlier multi-selection.
                WeakReferenceMessenger.Default.Send(new StatusBarMessage(new StatusBarMean()));
            }

            // The map highlight needs both GPSLat and GPSLong on the last row. If either is null,
            // control falls through to the null message at the end.
            if (selectedMeasurements.Last().GPSLat != null)
            {
                if (selectedMeasurements.Last().GPSLong != null)
                {
                    WeakReferenceMessenger.Default.Send(
                        new MapMeasurementSelectedByDataMessage(selectedMeasurements.Last().MeasurementID));
                    return;
                }
            }

            WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByDataMessage(null));
        }

        /// <summary>
        /// The argument only gates the command. The rows deleted are a copy of the cached
        /// selection, fixed before the loop starts.
        /// </summary>
        [RelayCommand]
        public async Task DeleteMeasurementZrs(MeasurementZrs measurementZrs)
        {
            if (measurementZrs != null)
            {
                var selectedMeasurements = new List<MeasurementZrs>(_selectedMeasurementsZrs);
                // The receiver is told how many rows are affected. Nothing is deleted unless a
                // receiver replied with true.
                var ask = WeakReferenceMessenger.Default.Send(new DeleteMeasurementMessage(selectedMeasurements.Count));
                if (ask.HasReceivedResponse && ask.Response)
                {
                    // The detail selection is cleared before any rows are removed from the bound
                    // collection.
                    SelectedMeasurementZrs = null;
                    foreach (var measurement in selectedMeasurements)
                    {
                      var tempPath = SelectedJob.TempPath;
                    // The folder name is built by lowercasing, stripping ".zsdf" and uppercasing.
                    // For example, "Track.ZSDF" becomes "track.zsdf", then "track", then
                    // "TRACK_PICS".
                    var filenameFolder = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "")
                        .ToUpperInvariant() + "_PICS";
                    var picturesPath = Path.Combine(tempPath, filenameFolder);
                        // MeasurementSetID must be set, or .Value throws. A row leaves the grid
                        // and its deletion is broadcast only when the service reports success.
                        if (await _measurementService.DeleteMeasurementSetAsync(measurement.MeasurementSetID!.Value, picturesPath))
                        {
                            MeasurementsZrs.Remove(measurement);
                            WeakReferenceMessenger.Default.Send(
                                new MeasurementSetDeletedMessage(measurement.MeasurementSetID!.Value));
                        }
                    }

                    // The job is marked as changed and the map list is rebuilt after the loop,
                    // whether or not each deletion succeeded.
                    WeakReferenceMessenger.Default.Send(
                        new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                    await GenerateMapListZrsAsync(false);
                }
            }
        }

        /// <summary>
        /// The picture is chosen by whoever answers AddPictureMessage with a file path. A missing
        /// or blank answer cancels the command with no changes.
        /// </summary>
        [RelayCommand]
        public async Task AddOrReplacePictureZrs(MeasurementZrs measurementZrs)
        {
            if (measurementZrs != null)
            {
                SelectedMeasurementZrs = measurementZrs;
                var response = WeakReferenceMessenger.Default.Send<AddPictureMessage>();
                if (response.HasReceivedResponse && !String.IsNullOrWhiteSpace(response.Response))
                {
                    var fileName = response.Response;
                    var pictureBytes = await File.ReadAllBytesAsync(fileName);
                    if (pictureBytes != null)
                    {
                        // The copy gets a new GUID name that keeps the source extension, so
                        // "photo.jpg" becomes "<guid>.jpg". This avoids clashes with existing
                        // pictures.
                        var newFileName = Guid.NewGuid() + Path.GetExtension(fileName);
                        var tempPath = SelectedJob.TempPath;
                        var filenameFolder = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "")
                            .ToUpperInvariant() + "_PICS";
                        var picturesPath = Path.Combine(tempPath, filenameFolder);
                        // The pictures folder is created on demand the first time a picture is
                        // added to a job.
                        if (!Directory.Exists(picturesPath))
                        {
                            Directory.CreateDirectory(picturesPath);
                        }

                        // The file is written before the database is pointed at it, so the stored
                        // name never refers to a file that has not been written yet.
                        await File.WriteAllBytesAsync(Path.Combine(picturesPath, newFileName), pictureBytes);

                        // The old name is captured before it is overwritten, so its file can be
                        // found and deleted afterwards.
                        var oldPicture = SelectedMeasurementZrs.Picture;
                        if (await _measurementService.SetPictureMeasurementSetInfoAsync(SelectedMeasurementZrs
                                .MeasurementSetID!.Value, newFileName))
                        {
                            SelectedMeasurementZrs.Picture = newFileName;
                            WeakReferenceMessenger.Default.Send(
                                new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                            WeakReferenceMessenger.Default.Send(new MeasurementSetImageChangedMessage(SelectedMeasurementZrs
                                .MeasurementSetID.Value));
                            // The old file is removed only after the database update succeeds.
                            // Path.GetFileName strips any directory part, so only a file inside
                            // the pictures folder is targeted.
                            if (!String.IsNullOrWhiteSpace(oldPicture))
                            {
                                var filename = Path.GetFileName(oldPicture);
                                var source = Path.Combine(picturesPath, filename);
                                try
                                {
                                    if (File.Exists(source))
                                    {
                                        File.Delete(source);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failed delete is logged and not rethrown, because the new
                                    // picture is already in place.
                                    _logger.LogError(e, "Fehler beim Löschen der alten Bilddatei");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the row has no picture. Otherwise, after confirmation, it stores an
        /// empty picture name and then deletes the old file.
        /// </summary>
        [RelayCommand]
        public async Task RemovePictureZrs(MeasurementZrs measurementZrs)
        {
            if (measurementZrs != null)
            {
                SelectedMeasurementZrs = measurementZrs;
                if (!String.IsNullOrWhiteSpace(SelectedMeasurementZrs.Picture))
                {
                    var ask = WeakReferenceMessenger.Default.Send(new ConfirmMessage(Properties.Text.Common_Question,
                        Properties.Text.Data_RemovePicture_Question));

                    if (ask is { HasReceivedResponse: true, Response: true })
                    {
                        var tempPath = SelectedJob.TempPath;
                        var filenameFolder = SelectedJob.Filename.ToLowerInvariant().Replace(".zsdf", "")
                            .ToUpperInvariant() + "_PICS";
                        var picturesPath = Path.Combine(tempPath, filenameFolder);
                        var oldPicture = SelectedMeasurementZrs.Picture;
                        // The database is cleared first. The row, the change notices and the file
                        // deletion follow only if that call succeeds.
                        if (await _measurementService.SetPictureMeasurementSetInfoAsync(SelectedMeasurementZrs
                                .MeasurementSetID!.Value, String.Empty))
                        {
                            SelectedMeasurementZrs.Picture = String.Empty;
                            WeakReferenceMessenger.Default.Send(
                                new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                            WeakReferenceMessenger.Default.Send(new MeasurementSetImageChangedMessage(SelectedMeasurementZrs
                                .MeasurementSetID.Value));
                            if (!String.IsNullOrWhiteSpace(oldPicture))
                            {
                                var filename = Path.GetFileName(oldPicture);
                                var source = Path.Combine(picturesPath, filename);
                                try
                                {
                                    if (File.Exists(source))
                                    {
                                        File.Delete(source);
                                    }
                                }
                                catch (Exception e)
                                {
                                    _logger.LogError(e, "Fehler beim Löschen der alten Bilddatei");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes a job tab and chooses the next selected job.
        /// </summary>
        [RelayCommand]
        public async Task RemoveJob(SelectedJob job)
        {
            await Task.Delay(1);
            // The index is taken before removal so the neighbouring job can be found. Closing the
            // selected job at index 2 selects index 1. Closing it at index 0, or when the job is
            // not in the list (index -1), sets the selection to null first.
            var index = SelectedJobs.IndexOf(job);
            if (SelectedJob != null && SelectedJob.JobId == job.JobId)
            {
                SelectedJob = index > 0 ? SelectedJobs[index - 1] : null;
            }

            SelectedJobs.Remove(job);
            WeakReferenceMessenger.Default.Send(new JobClosedMessage(job));
            // After a null fallback, the first remaining job is selected, so a closed first tab
            // hands over to its right-hand neighbour.
            if (SelectedJob == null && SelectedJobs.Any())
            {
                SelectedJob = SelectedJobs.First();
            }
        }

        /// <summary>
        /// This mirrors the ZRS handler, but the status bar sums only RL and hides the second and
        /// third slots.
        /// </summary>
        [RelayCommand]
        public void MeasurementsZdrSelected(SelectionChangeEventArgs args)
        {
            var grid = args.Source as RadGridView;
            if (grid == null)
            {
                return;
            }

            // As in the ZRS handler, items that are not MeasurementZdr stay in the list as null
            // entries.
            var selectedMeasurements = grid.SelectedItems.ToList().Select(item => item as MeasurementZdr).ToList()
                .ToList();
            _selectedMeasurementsZdr = selectedMeasurements;

            if (selectedMeasurements.Count == 0)
            {
                WeakReferenceMessenger.Default.Send(new MeasurementZdrSelectedMessage(null));
                WeakReferenceMessenger.Default.Send(new StatusBarMessage(new StatusBarMean()));
                WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByDataMessage(null));
                return;
            }

            WeakReferenceMessenger.Default.Send(new MeasurementZdrSelectedMessage(selectedMeasurements.Last()));

            if (selectedMeasurements.Count > 1)
            {
                var statusBarMean = new StatusBarMean
                {
                    GeoSum1 = selectedMeasurements.Sum(c => c.RL),
                    ShowGeo1 = true,
                    GeoName1 = Properties.Text.Zdr_Rl,
                    GeoSum2 = null,
                    ShowGeo2 = false,
                    GeoName2 = String.Empty,
                    GeoSum3 = null,
                    ShowGeo3 = false,
                    GeoName3 = String.Empty,
                    ItemCount = selectedMeasurements.Count,
                };
                WeakReferenceMessenger.Default.Send(new StatusBarMessage(statusBarMean));
            }
            else
            {
                WeakReferenceMessenger.Default.Send(new StatusBarMessage(new StatusBarMean()));
            }

            // A map highlight needs both StartGps and EndGps. The row is then identified by its
            // Position, which must be non-null at this point.
            if (selectedMeasurements.Last().StartGps != null)
            {
                if (selectedMeasurements.Last().EndGps != null)
                {
                    WeakReferenceMessenger.Default.Send(
                        new MapMeasurementZdrSelectedByDataMessage((int?)selectedMeasurements.Last().Position!.Value));
                    return;
                }
            }

            WeakReferenceMessenger.Default.Send(new MapMeasurementZdrSelectedByDataMessage(null));
        }

        /// <summary>
        /// Deletes every cached ZDR row with the service, keyed by Position, while the job's ZDR
        /// database file is open.
        /// </summary>
        [RelayCommand]
        public async Task DeleteMeasurementZdr(MeasurementZdr measurementZdr)
        {
            if (measurementZdr != null)
            {
                var selectedMeasurements = new List<MeasurementZdr>(_selectedMeasurementsZdr);
                var ask = WeakReferenceMessenger.Default.Send(new DeleteMeasurementMessage(selectedMeasurements.Count));
                if (ask.HasReceivedResponse && ask.Response)
                {
                    SelectedMeasurementZdr = null;
                    // The database file is TempPath combined with the job's Filename, and it stays
                    // open for the whole loop.
                    var filename = Path.Combine(SelectedJob.TempPath, SelectedJob.Filename);
                    await _dataBaseProviderZdr.OpenAsync(filename);
                    foreach (var measurement in selectedMeasurements)
                    {
                        if (await _measurementService.DeleteMeasurementZdrAsync((int)measurement.Position!.Value))
                        {
                            MeasurementsZdr.Remove(measurement);
                            WeakReferenceMessenger.Default.Send(
                                new MeasurementSetDeletedMessage(measurement.Position!.Value.ToGuid()));
                        }
                    }

                    // The database is closed only after every deletion has been attempted. Then
                    // the change notice is sent and the map list and chart data are rebuilt.
                    await _dataBaseProviderZdr.CloseAsync();
                    WeakReferenceMessenger.Default.Send(
                        new OpenJobHasChangesMessage(new Tuple<SelectedJob, bool>(SelectedJob, true)));
                    await GenerateMapListZdrAsync(false);
                    await GenerateChartDataZdrAsync();
                }
            }
        }
    }
}
