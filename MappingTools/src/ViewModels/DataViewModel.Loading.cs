/*
 * Handles messenger notifications and loads the selected job's measurements into the grids, map
 * and chart. Profile, settings and unit handlers wait briefly, reload column settings where
 * needed, then run HandleSelectedJobChangedAsync. That method either clears every measurement
 * collection and tells listeners nothing is selected, or runs LoadDataAsync on a background
 * thread. LoadDataAsync picks a branch by DeviceType ("ZDR", "ZRM", otherwise ZRS), resets all
 * collections and selection lists, converts values for the grid, sends JobSelectedMessage and
 * builds the map list, plus chart data for ZDR. GenerateMapListZrmAsync turns ZRM measurements
 * that have coordinates into map markers coloured by the profile stored for the current geometry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Properties;
using MappingTools.Services;
using Microsoft.Extensions.Logging;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace MappingTools.ViewModels;

public partial class DataViewModel : BaseViewModel
{
    // ReSharper disable once UnusedMember.Local
    private void MeasurementZdrSelectedByMapHandler(object recipient, MapMeasurementZdrSelectedByMapMessage message)
    {
        // Map selections apply only while a ZDR job is shown; jobs of any other device type ignore
        // this message.
        if (SelectedJob != null && SelectedJob.DeviceType == "ZDR")
        {
            // Position is cast to int so it can be compared with the integer the message carries.
            var found = MeasurementsZdr?.FirstOrDefault(c => (int)c.Position!.Value == message.Value);
            if (found != null)
            {
                SelectedMeasurementZdr = found;
                // Only the grid is told to scroll; the map sent this selection, so no message goes
                // back to it.
                WeakReferenceMessenger.Default.Send(new MeasurementScrollIntoViewZdrMessage(found));
            }
        }
    }

    /// <summary>
    /// As an async void handler, the sender does not wait for the reload to finish, and exceptions
    /// are not returned to it.
    /// </summary>
    private async void ProfilePairChangedHandler(object recipient, ProfilePairChangedMessage message)
    {
        await Task.Delay(100);
        await HandleSelectedJobChangedAsync();
    }

    // ReSharper disable once AsyncVoidMethod
    private async void ProfileChangedHandler(object recipient, ProfileChangedMessage message)
    {
        await Task.Delay(100);

        // Regenerate map list when the selected profile changes
        await HandleSelectedJobChangedAsync();
    }

    // ReSharper disable once AsyncVoidMethod
    private async void ChartColorModeChangedHandler(object recipient, ChartColorModeChangedMessage message)
    {
        // Runs only when a ZDR job with at least one measurement is loaded; otherwise
        // LoadDataAsync builds the chart on the next load.
        if (SelectedJob?.DeviceType == "ZDR" && MeasurementsZdr?.Any() == true)
        {
            _logger.LogDebug("Chart color mode changed. Regenerating chart data. UseProfileColors: {UseProfileColors}",
                message.Value);
            await GenerateChartDataZdrAsync();
        }
    }

    private void ChartMeasurementSelectedHandler(object recipient, ChartMeasurementSelectedMessage message)
    {
        if (SelectedJob?.DeviceType == "ZDR")
        {
            // Matches on the integer position, as the map handler does.
            var found = MeasurementsZdr?.FirstOrDefault(m => (int)m.Position! == message.Value);
            if (found != null)
            {
                SelectedMeasurementZdr = found;
                _logger.LogDebug("Chart measurement selected. Position: {Position}", message.Value);
                WeakReferenceMessenger.Default.Send(new MeasurementScrollIntoViewZdrMessage(found));
                // Unlike the map handler, this also notifies the map, so a chart click moves both
                // the grid and the map selection.
                WeakReferenceMessenger.Default.Send(new MapMeasurementZdrSelectedByDataMessage(message.Value));
            }
        }
    }

    // ReSharper disable once UnusedMember.Local
    // ReSharper disable once AsyncVoidMethod
    private async void SettingsChangedHandler(object recipient, SettingsChangedMessage message)
    {
        await Task.Delay(100);

        // Each row height falls back to 41 when no value is stored under its key.
        RowHeightZrm = _settingsService.Get("Data_RowHeight_Zrm", 41d);
        RowHeightZrs = _settingsService.Get("Data_RowHeight_Zrs", 41d);
        RowHeightZdr = _settingsService.Get("Data_RowHeight_Zdr", 41d);
    }

    // ReSharper disable once AsyncVoidMethod
    private async void TemperatureUnitChangedHandler(object r, TemperatureUnitChangedMessage m)
    {
        await Task.Delay(100);

        // Column settings are reloaded before the data, so the headings show the new unit when the
        // reload converts the values.
        LoadColumnSettingsZrm();
        LoadColumnSettingsZrs();
        LoadColumnSettingsZdr();

        await HandleSelectedJobChangedAsync();
    }

    // ReSharper disable once AsyncVoidMethod
    private async void SpeedUnitChangedHandler(object r, SpeedUnitChangedMessage m)
    {
        await Task.Delay(100);

        LoadColumnSettingsZrm();
        LoadColumnSettingsZrs();
        LoadColumnSettingsZdr();

        await HandleSelectedJobChangedAsync();
    }

    // ReSharper disable once AsyncVoidMethod
    private async void DistanceUnitChangedHandler(object r, DistanceUnitChangedMessage m)
    {
        await Task.Delay(100);

        LoadColumnSettingsZrm();
        LoadColumnSettingsZrs();
        LoadColumnSettingsZdr();

        await HandleSelectedJobChangedAsync();

        // Regenerate chart data when distance unit changes for ZDR jobs
        if (SelectedJob?.DeviceType == "ZDR" && MeasurementsZdr?.Any() == true)
        {
            // The reload above has already run LoadDataAsync; this generates the ZDR chart again
            // once it has finished.
            _logger.LogDebug("Distance unit changed. Regenerating chart data. DistanceUnit: {Unit}", m.Value);
            await GenerateChartDataZdrAsync();
        }
    }

    private async Task OnJobCheckedSelectionChanged(JobCheckedSelectionChangedMessage message)
    {
        // _ignoreSelectedJobChanged stays true through every SelectedJob assignment below and the
        // whole reload, and is cleared only after HandleSelectedJobChangedAsync completes.
        IsBusy = true;
        _ignoreSelectedJobChanged = true;

        // The current job is remembered by its JobId and InfoId pair, because SelectedJobs is
        // replaced with new objects from the message.
        var selectedJobIdSave    = SelectedJob?.JobId;
        var selectedInfoIdSave   = SelectedJob?.InfoId;

        // jobList keeps the checked jobs that were not already in SelectedJobs, matched on both
        // ids. Example: previous {A,B}, message {A,B,C} gives jobList {C}.
        var jobList = message.Value
            .Select(selectedJob => new
            {
                selectedJob,
                found = SelectedJobs.FirstOrDefault(x => x.JobId == selectedJob.JobId && x.InfoId == selectedJob.InfoId)
            })
            .Where(c => c.found == null)
            .Select(c => c.selectedJob)
            .ToList();

        SelectedJobs = new ObservableCollection<SelectedJob>(message.Value);
        // Restores the previous selection if the same id pair is still checked; otherwise this
        // yields null.
        SelectedJob = SelectedJobs.FirstOrDefault(x => x.JobId == selectedJobIdSave && x.InfoId == selectedInfoIdSave);
        if (SelectedJob != null && SelectedJobs.FirstOrDefault(c => c.JobId == SelectedJob.JobId && c.InfoId == selectedInfoIdSave) == null)
            SelectedJob = null;

        // A newly checked job takes priority. In the example C becomes selected even though A was
        // selected before.
        if (jobList.Any())
        {
            var jobId = jobList.First().JobId;
            var infoId = jobList.First().InfoId;
            SelectedJob = SelectedJobs.First(x => x.JobId == jobId && x.InfoId == infoId);
        }

        // Falls back to the first checked job when nothing was restored or added. With an empty
        // list SelectedJob stays null, and the reload clears everything.
        if (SelectedJob == null)
            if (SelectedJobs.Any())
                SelectedJob = SelectedJobs.First();

        await HandleSelectedJobChangedAsync();

        _ignoreSelectedJobChanged = false;
        IsBusy = false;
    }

    private async Task HandleSelectedJobChangedAsync()
    {
        // Task.Run executes LoadDataAsync on a thread-pool thread, and it sets the bound
        // properties from there.
        if (SelectedJob != null)
            await Task.Run(LoadDataAsync);
        else
        {
            // Collections become empty rather than null, so the grids show zero rows. The map
            // messages carry empty lists so that listeners drop their markers.
            _selectedMeasurementsZrm = new List<MeasurementZrm>();
            _selectedMeasurementsZrs = new List<MeasurementZrs>();
            _selectedMeasurementsZdr = new List<MeasurementZdr>();

            DataMode = DataMode.None;
            HasNoMeasurements = true;

            MeasurementsZrm = new ObservableCollection<MeasurementZrm>();
            SelectedMeasurementZrm = null;

            MeasurementsZrs = new ObservableCollection<MeasurementZrs>();
            SelectedMeasurementZrs = null;

            MeasurementsZdr = new ObservableCollection<MeasurementZdr>();
            SelectedMeasurementZdr = null;

            WeakReferenceMessenger.Default.Send(new JobSelectedMessage(null, false));

            WeakReferenceMessenger.Default.Send(new MapMeasurementsChangedMessage(new List<MapMeasurement>(), true));
            WeakReferenceMessenger.Default.Send(new MapMeasurementsZdrChangedMessage(new List<MapMeasurementZdr>(),
                true));
        }
    }

    private async Task LoadDataAsync()
    {
        IsBusy = true;

        var databaseFileName = Path.Combine(SelectedJob!.Path, SelectedJob.Filename);
        // Both branches below open the database copy under TempPath.
        var databaseTempFileName = Path.Combine(SelectedJob.TempPath, SelectedJob.Filename);

        if (SelectedJob.DeviceType == "ZDR")
        {
            // Every collection and selection is emptied before DataMode switches, so no grid keeps
            // rows from the previous job while the mode changes.
            MeasurementsZrm = null;
            SelectedMeasurementZrm = null;

            MeasurementsZrs = null;
            SelectedMeasurementZrs = null;

            MeasurementsZdr = null;
            SelectedMeasurementZdr = null;

            _selectedMeasurementsZrm = new List<MeasurementZrm>();
            _selectedMeasurementsZrs = new List<MeasurementZrs>();
            _selectedMeasurementsZdr = new List<MeasurementZdr>();

            await Task.Delay(10);
            DataMode = DataMode.Zdr;
            await Task.Delay(50);

            await _dataBaseProviderZdr.OpenAsync(databaseTempFileName);
            // The stored distance unit setting is cast to DistanceUnit and passed to the service.
            var list = _measurementService.GetMeasurementsZdr((DistanceUnit)Settings.Default.DistanceUnit);
            // The grid's copies show temperature and speed in the units of their headings, and RL
            // in its profile colour; the exports read their own values from the service.
            foreach (var measurement in list)
            {
                measurement.Temperature = _columnHelperService.GetAirTemperature(measurement.Temperature);
                measurement.Speed = _columnHelperService.GetSpeed(measurement.Speed);
                if (measurement.RL != null)
                {
                    measurement.Color = _profileService.GetColorForValueZdr(measurement.RL.Value);
                }
            }
            // HasNoMeasurements is set before the collection is assigned, from the same list.
            HasNoMeasurements = !list.Any();
            MeasurementsZdr = new ObservableCollection<MeasurementZdr>(list);
            // The ZDR database is opened and closed within each load.
            await _dataBaseProviderZdr.CloseAsync();

            // For ZDR the map flag is always false; map points go through GenerateMapListZdrAsync
            // instead.
            WeakReferenceMessenger.Default.Send(new JobSelectedMessage(SelectedJob, false));

            LoadColumnSettingsZdr();
            await GenerateMapListZdrAsync(true);
            await GenerateChartDataZdrAsync();
        }
        else
        {
            // The ZRM/ZRS provider is opened before the collections are cleared, and this method
            // does not close it.
            _databaseProvider.OpenDatabase(databaseTempFileName);

            MeasurementsZrm = null;
            SelectedMeasurementZrm = null;

            MeasurementsZrs = null;
            SelectedMeasurementZrs = null;

            MeasurementsZdr = null;
            SelectedMeasurementZdr = null;

            _selectedMeasurementsZrm = new List<MeasurementZrm>();
            _selectedMeasurementsZrs = new List<MeasurementZrs>();
            _selectedMeasurementsZdr = new List<MeasurementZdr>();

            // The ZRM/ZRS map markers are cleared at once, before the new list is read.
            WeakReferenceMessenger.Default.Send(new MapMeasurementsChangedMessage(new List<MapMeasurement>(), true));

            if (SelectedJob.DeviceType == "ZRM")
            {
                await Task.Delay(10);
                DataMode = DataMode.Zrm;
                await Task.Delay(50);
                var list = await _measurementService.GetMeasurementsZrmAsync(SelectedJob.JobId);
                // The grid's copies show the air temperature in the unit of its heading.
                list.ForEach(c => c.AirTemperature = _columnHelperService.GetAirTemperature(c.AirTemperature));
                HasNoMeasurements = !list.Any();
                MeasurementsZrm = new ObservableCollection<MeasurementZrm>(list);

                // A job has a map only if some measurement has both coordinates non-null and
                // non-zero; a point at exactly 0 latitude or 0 longitude does not count.
                var hasMap = list.Any(x => x.GPSLat != null && x.GPSLong != null && x.GPSLat != 0 && x.GPSLong != 0);
                WeakReferenceMessenger.Default.Send(new JobSelectedMessage(SelectedJob, hasMap));

                LoadColumnSettingsZrm();
                await GenerateMapListZrmAsync(true);
            }
            else
            {
                await Task.Delay(10);
                DataMode = DataMode.Zrs;
                await Task.Delay(50);
                var list = await _measurementService.GetMeasurementsZrsAsync(SelectedJob.JobId);
                // ZRS air temperatures are converted to the heading's unit in the same way as ZRM.
                list.ForEach(c => c.AirTemperature = _columnHelperService.GetAirTemperature(c.AirTemperature));
                HasNoMeasurements = !list.Any();
                MeasurementsZrs = new ObservableCollection<MeasurementZrs>(list);

                var hasMap = list.Any(x => x.GPSLat != null && x.GPSLong != null && x.GPSLat != 0 && x.GPSLong != 0);
                WeakReferenceMessenger.Default.Send(new JobSelectedMessage(SelectedJob, hasMap));

                LoadColumnSettingsZrs();
                await GenerateMapListZrsAsync(true);
            }
        }

        // IsBusy is cleared only after the map list has been built.
        IsBusy = false;
    }

    private async Task GenerateMapListZrmAsync(bool zoomToRect)
    {
        await Task.Delay(200);

        var mapList = new List<MapMeasurement>();
        // Every style other than Light counts as dark mode.
        var isDarkMode = Settings.Default.SelectedStyle != (int)SelectedStyle.Light;

        // The profile id is stored per geometry index; index 1 reads "Profile_Zrm_1". Guid.Empty
        // is used if no id is stored.
        var profileId = _settingsService.Get($"Profile_Zrm_{SelectedMapGeometryZrm}", Guid.Empty);
        var zIndex = 0;
        var order = 0;
        // Only measurements with both coordinates non-null are used, in time order. Zero
        // coordinates pass here, unlike the hasMap check.
        foreach (var measurementZrm in MeasurementsZrm.Where(c => c.GPSLat != null && c.GPSLong != null).OrderBy(c => c.DateTime))
        {
            // The same profile id is fetched for every measurement. If it returns null, that
            // measurement adds no marker and zIndex and order do not advance.
            var profile = await _profileService.GetAsync(profileId);
            if (profile != null)
            {
                var item = new MapMeasurement
                {
                    MeasurementID = measurementZrm.MeasurementID,
                    GPSLat = measurementZrm.GPSLat,
                    GPSLong = measurementZrm.GPSLong,
                    ZIndex = zIndex,
                    Order = order,
                    GeometryValue = SelectedMapGeometryZrm switch
                    {
                        0 => measurementZrm.GeometryValue1,
                        1 => measurementZrm.GeometryValue2,
                        _ => measurementZrm.GeometryValue3
                    },
                    BackgroundColor = SelectedMapGeometryZrm switch
                    {
                        0 => profile.GetBackgroundColor(measurementZrm.GeometryValue1, isDarkMode),
                        1 => profile.GetBackgroundColor(measurementZrm.GeometryValue2, isDarkMode),
                        _ => profile.GetBackgroundColor(measurementZrm.GeometryValue3, isDarkMode)
                    },
                    ForegroundColor = SelectedMapGeometryZrm switch
                    {
                        0 => profile.GetForegroundColor(measurementZrm.GeometryValue1, isDarkMode),
                        1 => profile.GetForegroundColor(measurementZrm.GeometryValue2, isDarkMode),
                        _ => profile.GetForegroundColor(measurementZrm.GeometryValue3, isDarkMode)
                    }
                };
                if (SelectedMeasurementZrm != null &&
                    SelectedMeasurementZrm.MeasurementID == item.MeasurementID)
                {
                    item.IsSelected = true;
                    // The selected marker gets 1000000 so it draws above the others, whose ZIndex
                    // counts up from 0. The counter still advances for it.
                    item.ZIndex = 1000000;
                }

                mapList.Add(item);

                // zIndex and order advance together, so each marker's Order is its time rank among
                // the markers added.
                zIndex++;
                order++;
            }
        }

        // Markers without a value are removed after numbering, so Order can have gaps, e.g. 0,2,3
        // if the second value was null.
        mapList.RemoveAll(c => c.GeometryValue == null);
        // zoomToRect is passed through unchanged. LoadDataAsync calls this with true, so each job
        // load zooms the map.
        WeakReferenceMessenger.Default.Send(new MapMeasurementsChangedMessage(mapList, zoomToRect));
    }
}
