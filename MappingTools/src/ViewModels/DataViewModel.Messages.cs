/*
 * Connects the data view model to the app-wide messenger and answers the messages it receives.
 * InitializeAsync restores column layouts, row heights and default map geometries from settings,
 * then registers one handler per message type. The handlers reply to export requests with the
 * current selection, move the selection when a job or measurement is picked elsewhere, reload or
 * remove the selected measurement, and rebuild map lists when the geometry changes. Wherever a
 * handler switches on the selected job's DeviceType, "ZRM" uses the Zrm collections and every
 * other value, null included, falls through to the Zrs ones.
 */
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;

namespace MappingTools.ViewModels;

public partial class DataViewModel : BaseViewModel
{
    #region Inizialize

    #region InitializeAsync

    /// <summary>
    /// Runs the base initialization first, then settings, then subscriptions. Every registration is
    /// guarded by IsRegistered, because WeakReferenceMessenger throws when the same recipient
    /// registers twice for one message type, so calling this method again does not fail or stack
    /// duplicate handlers.
    /// </summary>
    public override async Task InitializeAsync(object sender)
    {
        await base.InitializeAsync(sender);
        // Forces a real asynchronous break, so the rest runs as a later continuation even when the
        // base call finished synchronously.
        await Task.Delay(1);

        // load column settings
        LoadColumnSettingsZrm();
        // Column settings for all three data grids load before any handler exists, so a
        // ColumnsZr*ChangedMessage can only re-apply them, not race the first load.
        LoadColumnSettingsZrs();
        LoadColumnSettingsZdr();

        // load row heights
        RowHeightZrm = _settingsService.Get("Data_RowHeight_Zrm", 41.0);
        // Like the ZRM height above, each key falls back to 41.0 when the settings store holds no
        // value.
        RowHeightZrs = _settingsService.Get("Data_RowHeight_Zrs", 41.0);
        RowHeightZdr = _settingsService.Get("Data_RowHeight_Zdr", 41.0);

        // Load map geometry
        SelectedMapGeometryZrm = _settingsService.Get("MapDefaultGeometryZrm", 0);
        // Both geometries fall back to 0 when nothing is stored; the geometry handlers below
        // compare against these values to skip redundant map rebuilds.
        SelectedMapGeometryZrs = _settingsService.Get("MapDefaultGeometryZrs", 0);

        // register method for checkbox
        if (!WeakReferenceMessenger.Default.IsRegistered<JobCheckedSelectionChangedMessage>(this))
        {
            // will be called when visial state changed in jobsview
            WeakReferenceMessenger.Default.Register<JobCheckedSelectionChangedMessage>(this, async (r, m) =>
            {
                // The messenger's handler delegate returns void, so this async lambda is
                // fire-and-forget: Send returns to the sender before OnJobCheckedSelectionChanged
                // has finished.
                await OnJobCheckedSelectionChanged(m);
            });
        }

        // will be called when simply column selection and sortation is changed in ZRM data
        if (!WeakReferenceMessenger.Default.IsRegistered<ColumnsZrmChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<ColumnsZrmChangedMessage>(this, (r, m) =>
            {
                // The message content is ignored; the whole ZRM column layout is reloaded from
                // settings each time.
                LoadColumnSettingsZrm();
            });

        // will be called when simply column selection and sortation is changed in ZRS data
        if (!WeakReferenceMessenger.Default.IsRegistered<ColumnsZrsChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<ColumnsZrsChangedMessage>(this, (r, m) =>
            {
                LoadColumnSettingsZrs();
            });
        
        // will be called when simply column selection and sortation is changed in ZDR data
        if (!WeakReferenceMessenger.Default.IsRegistered<ColumnsZdrChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<ColumnsZdrChangedMessage>(this, (r, m) =>
            {
                LoadColumnSettingsZdr();
            });

        // will be called when temperature unit was changed in settings
        if (!WeakReferenceMessenger.Default.IsRegistered<TemperatureUnitChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<TemperatureUnitChangedMessage>(this, TemperatureUnitChangedHandler);

        // will be called when speed unit was changed in settings
        if (!WeakReferenceMessenger.Default.IsRegistered<SpeedUnitChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<SpeedUnitChangedMessage>(this, SpeedUnitChangedHandler);

        // will be called when distance unit was changed in settings
        if (!WeakReferenceMessenger.Default.IsRegistered<DistanceUnitChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<DistanceUnitChangedMessage>(this, DistanceUnitChangedHandler);

        // will be called when settings changed once
        if (!WeakReferenceMessenger.Default.IsRegistered<SettingsChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<SettingsChangedMessage>(this, SettingsChangedHandler);
        
        // register for profile data changed
        if (!WeakReferenceMessenger.Default.IsRegistered<ProfilePairChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<ProfilePairChangedMessage>(this, ProfilePairChangedHandler);

        // profile data changed
        if (!WeakReferenceMessenger.Default.IsRegistered<ProfileChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<ProfileChangedMessage>(this, ProfileChangedHandler);

        // chart color mode changed
        if (!WeakReferenceMessenger.Default.IsRegistered<ChartColorModeChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<ChartColorModeChangedMessage>(this, ChartColorModeChangedHandler);

        // would be called, when user selects an measurement in a highmap or chart
        if (!WeakReferenceMessenger.Default.IsRegistered<ChartMeasurementSelectedMessage>(this))
            WeakReferenceMessenger.Default.Register<ChartMeasurementSelectedMessage>(this, ChartMeasurementSelectedHandler);

        // would be called, when user selects an measurement in a highmap
        if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementSelectedByMapMessage>(this))
            WeakReferenceMessenger.Default.Register<MapMeasurementSelectedByMapMessage>(this, MeasurementSelectedByMapHandler);

        // would be called, when user selects an measurement with zdr in a map
        if (!WeakReferenceMessenger.Default.IsRegistered<MapMeasurementZdrSelectedByMapMessage>(this))
            WeakReferenceMessenger.Default.Register<MapMeasurementZdrSelectedByMapMessage>(this, MeasurementZdrSelectedByMapHandler);

        // Handle map geometry changes
        if (!WeakReferenceMessenger.Default.IsRegistered<MapGeometryZrmChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<MapGeometryZrmChangedMessage>(this, MapGeometryZrmChangedHandler);
        // ZRS twin of the ZRM geometry registration above; each device type has its own message
        // and handler.
        if (!WeakReferenceMessenger.Default.IsRegistered<MapGeometryZrsChangedMessage>(this))
            WeakReferenceMessenger.Default.Register<MapGeometryZrsChangedMessage>(this, MapGeometryZrsChangedHandler);

        // would be called, when user want to reload data of selected meas. because of own changes
        if (!WeakReferenceMessenger.Default.IsRegistered<ReloadSelectedMeasurementMessage>(this))
            WeakReferenceMessenger.Default.Register<ReloadSelectedMeasurementMessage>(this, ReloadSelectedMeasurementHandler);

        // would be called, when user want to remove data of selected meas. because of own changes
        if (!WeakReferenceMessenger.Default.IsRegistered<RemoveSelectedMeasurementMessage>(this))
            WeakReferenceMessenger.Default.Register<RemoveSelectedMeasurementMessage>(this, RemoveSelectedMeasurementHandler);

        // would be called, when user selects another job in database view
        if (!WeakReferenceMessenger.Default.IsRegistered<JobSelectedInDatabaseViewMessage>(this))
            WeakReferenceMessenger.Default.Register<JobSelectedInDatabaseViewMessage>(this, JobSelectedInDatabaseViewHandler);
        
        // will send the current job with data
        if (!WeakReferenceMessenger.Default.IsRegistered<ExportExcelGetSelectedJobMessage>(this))
            WeakReferenceMessenger.Default.Register<ExportExcelGetSelectedJobMessage>(this, ExportExcelGetSelectedJobHandler);

        // will send the loaded measurements of the current job
        if (!WeakReferenceMessenger.Default.IsRegistered<ExportExcelGetSelectedMeasurementsMessage>(this))
            WeakReferenceMessenger.Default.Register<ExportExcelGetSelectedMeasurementsMessage>(this, ExportExcelGetSelectedMeasurementsHandler);

        // return all selected jobs in this view
        if (!WeakReferenceMessenger.Default.IsRegistered<ExportExcelGetSelectedJobsMessage>(this))
            WeakReferenceMessenger.Default.Register<ExportExcelGetSelectedJobsMessage>(this, ExportExcelGetSelectedJobsHandler);

        // return the current selected job
        if (!WeakReferenceMessenger.Default.IsRegistered<ExportReportGetSelectedJobMessage>(this))
            WeakReferenceMessenger.Default.Register<ExportReportGetSelectedJobMessage>(this, ExportReportGetSelectedJobHandler);
    }


    private void ExportExcelGetSelectedJobsHandler(object recipient, ExportExcelGetSelectedJobsMessage message)
    {
        // Replies with a newly built list, so later adds or removes on SelectedJobs do not change
        // what the requester received; the SelectedJob items inside are still the same objects.
        message.Reply(new List<SelectedJob>(SelectedJobs.ToList()));
    }

    private void ExportExcelGetSelectedMeasurementsHandler(object recipient, ExportExcelGetSelectedMeasurementsMessage message)
    {
        // With no job selected, no reply is sent at all, so the requester gets no response rather
        // than an empty list.
        if (SelectedJob != null)
        {
            switch (SelectedJob.DeviceType)
            {
                case "ZRM":
                    // Pairs the job with a fresh List<object> copy of the selected ZRM
                    // measurements, so the export sees a fixed set.
                    message.Reply(new Tuple<SelectedJob, List<object>>(SelectedJob, new List<object>(_selectedMeasurementsZrm)));
                    break;
                default:
                    // Any device type other than "ZRM", null included, is answered with the ZRS
                    // selection.
                    message.Reply(new Tuple<SelectedJob, List<object>>(SelectedJob, new List<object>(_selectedMeasurementsZrs)));
                    break;
            }
        }
    }

    private void ExportExcelGetSelectedJobHandler(object recipient, ExportExcelGetSelectedJobMessage message)
    {
        // The reply may be null when no job is selected; the requester has to handle that.
        message.Reply(SelectedJob);
    }



    private void ExportReportGetSelectedJobHandler(object recipient, ExportReportGetSelectedJobMessage message)
    {
        // Same reply as the Excel request, but on the report export message type.
        message.Reply(SelectedJob);
    }


    private void JobSelectedInDatabaseViewHandler(object recipient, JobSelectedInDatabaseViewMessage message)
    {
        if (message != null && message.Value != null)
        {
            // Only jobs already in SelectedJobs can become current; the match is by JobId, so a
            // different instance of the same job also matches. When none matches, the current
            // selection stays as it is.
            var job = SelectedJobs.FirstOrDefault(x => x.JobId == message.Value.JobId);
            if (job != null)
                SelectedJob = job;
        }
    }

    private void RemoveSelectedMeasurementHandler(object recipient, RemoveSelectedMeasurementMessage message)
    {
        if (SelectedJob != null)
        {
            switch (SelectedJob.DeviceType)
            {
                case "ZRM":
                    if (SelectedMeasurementZrm != null)
                    {
                        // Only drops the item from the collection shown in this view; nothing here
                        // touches the measurement service.
                        MeasurementsZrm.Remove(SelectedMeasurementZrm);
                    }
                    break;
                default:
                    if (SelectedMeasurementZrs != null)
                    {
                        MeasurementsZrs.Remove(SelectedMeasurementZrs);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// An async void handler, so the sender's Send call returns as soon as the first await is
    /// reached, and the reload finishes later.
    /// </summary>
    private async void ReloadSelectedMeasurementHandler(object recipient, ReloadSelectedMeasurementMessage message)
    {
        if (SelectedJob != null)
        {
            // load measurements
            switch (SelectedJob.DeviceType)
            {
                case "ZRM":
                    if (SelectedMeasurementZrm != null)
                    {
                        // The selected measurement must carry a MeasurementSetID; calling .Value
                        // on a null nullable throws. The record is fetched again by that set id.
                        var m = await _measurementService.GetMeasurementZrmAsync(SelectedMeasurementZrm.MeasurementSetID!.Value);
                        if (m != null)
                        {
                            // The fetched air temperature goes through GetAirTemperature before
                            // the new item replaces the old one.
                            m.AirTemperature = _columnHelperService.GetAirTemperature(m.AirTemperature);
                            var index = MeasurementsZrm.IndexOf(SelectedMeasurementZrm);
                            // IndexOf returns -1 when the old item is no longer in the list, for
                            // example after it was removed while the fetch was awaited; then
                            // nothing is replaced and no map message is sent.
                            if (index != -1)
                            {
                                MeasurementsZrm[index] = m;
                                // The selection is pointed at the new object, because the old
                                // reference is no longer in the collection after the replace.
                                SelectedMeasurementZrm = MeasurementsZrm[index];

                                await GenerateMapListZrmAsync(false);
                                // The map list is rebuilt first, and the selection message goes
                                // out 100 ms later, so it refers to the regenerated list.
                                await Task.Delay(100);
                                WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByDataMessage(SelectedMeasurementZrm.MeasurementID));
                            } 
                        }
                    }
                    break;
                default:
                    if (SelectedMeasurementZrs != null)
                    {
                        // Same sequence as the ZRM branch: fetch by set id, convert the
                        // temperature, replace the item in place, rebuild the map, then reselect
                        // it on the map.
                        var m = await _measurementService.GetMeasurementZrsAsync(SelectedMeasurementZrs.MeasurementSetID!.Value);
                        if (m != null)
                        {
                            m.AirTemperature = _columnHelperService.GetAirTemperature(m.AirTemperature);
                            var index = MeasurementsZrs.IndexOf(SelectedMeasurementZrs);
                            if (index != -1)
                            {
                                MeasurementsZrs[index] = m;
                                SelectedMeasurementZrs = MeasurementsZrs[index];

                                await GenerateMapListZrsAsync(false);
                                await Task.Delay(100);
                                WeakReferenceMessenger.Default.Send(new MapMeasurementSelectedByDataMessage(SelectedMeasurementZrs.MeasurementID));
                            }
                        }
                    }
                    break;
            }
        }
    }


    #endregion

    #region MapGeometry

    private async void MapGeometryZrmChangedHandler(object recipient, MapGeometryZrmChangedMessage message)
    {
        // Acts only when the current job is ZRM and the geometry actually differs. For example, a
        // stored 0 and a message value of 0 cause no rebuild.
        if (SelectedJob != null && SelectedJob.DeviceType == "ZRM" && SelectedMapGeometryZrm != message.Value)
        {
            SelectedMapGeometryZrm = message.Value;
            await GenerateMapListZrmAsync(false);
        }
    }

    private async void MapGeometryZrsChangedHandler(object recipient, MapGeometryZrsChangedMessage message)
    {
        // Unlike the switches in this file, this compares with "ZRS" explicitly, so a job of any
        // other device type ignores the geometry change.
        if (SelectedJob != null && SelectedJob.DeviceType == "ZRS" && SelectedMapGeometryZrs != message.Value)
        {
            SelectedMapGeometryZrs = message.Value;
            await GenerateMapListZrsAsync(false);
        }
    }
    #endregion

    #region Chart and map selection handling

    private void MeasurementSelectedByMapHandler(object recipient, MapMeasurementSelectedByMapMessage message)
    {
        if (SelectedJob != null)
        {
            switch (SelectedJob.DeviceType)
            {
                case "ZRM":
                    // The map sends a MeasurementID, and it is looked up only among the
                    // measurements loaded for the current job; an id that is not found leaves the
                    // selection unchanged.
                    var measurementZrm = MeasurementsZrm.FirstOrDefault(c => c.MeasurementID == message.Value);
                    if (measurementZrm != null)
                    {
                        SelectedMeasurementZrm = measurementZrm;

                        // call event
                        WeakReferenceMessenger.Default.Send(new MeasurementScrollIntoViewZrmMessage(measurementZrm));
                    }
                    break;
                default:
                    // Non-ZRM jobs are looked up in the ZRS list the same way, and the match is
                    // then scrolled into view with the ZRS message.
                    var measurementZrs = MeasurementsZrs.FirstOrDefault(c => c.MeasurementID == message.Value);
                    if (measurementZrs != null)
                    {
                        SelectedMeasurementZrs = measurementZrs;

                        // call event
                        WeakReferenceMessenger.Default.Send(new MeasurementScrollIntoViewZrsMessage(measurementZrs));
                    }
                    break;
            }
        }
    }
    #endregion
    #endregion
}
