/*
 * Persists committed grid row edits for two measurement types and builds chart points for a third.
 * Each edit handler compares the edited row's values with the grid's old values and sends each
 * differing field to the measurement service as a string, keyed to the selected measurement set.
 * It then broadcasts a reload message and, when a job is selected, a has-changes message. Chart
 * generation filters and orders the Zdr collection and publishes the points with the RLPass
 * average through the weak-reference messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Hosting;
using Microsoft.Win32;
using Microsoft.Extensions.Logging;
using MappingTools.Core.Models;
using MappingTools.Core.Messaging;
// Explicit usings for Telerik types
using GridViewRowEditEndedEventArgs = Telerik.Windows.Controls.GridViewRowEditEndedEventArgs;
using SelectionChangeEventArgs = Telerik.Windows.Controls.SelectionChangeEventArgs;


namespace MappingTools.ViewModels;

public partial class DataViewModel : BaseViewModel
{
    /// <summary>
    /// Async command for editing Zrs measurement rows.
    /// </summary>
    [RelayCommand]
    private async Task EditZrs(GridViewRowEditEndedEventArgs args)
    {
        if (args.EditAction == Telerik.Windows.Controls.GridView.GridViewEditAction.Cancel)
            return;
        // Only update if the edit was committed and is for ZRS
        if (args.NewData is MappingTools.Core.Models.MeasurementZrs updatedRow)
        {
            // Get the new values from the object
            var newValues = updatedRow.ToEditDictionary();
            var oldValues = args.OldValues;

            // Without a selected set ID the edit is dropped, so the grid keeps the new values but
            // nothing is stored.
            if (SelectedMeasurementZrs?.MeasurementSetID != null)
            {
                bool changed = false;
                foreach (var newProp in newValues)
                {
                    // The static Equals treats two nulls as equal and compares boxed values by
                    // value, so retyping the same number sends no update.
                    if (!Equals(newProp.Value, oldValues[newProp.Key]))
                    {
                        // Updates are awaited one field at a time. If one throws, the later fields
                        // and both messages are skipped.
                        await _measurementService.UpdateMeasurementSetInfoAsync(
                            SelectedMeasurementZrs.MeasurementSetID.Value,
                            newProp.Key, newProp.Value?.ToString() ?? string.Empty);
                        changed = true;
                    }
                }
                // Messages go out only when at least one field differed, so a commit with no real
                // change triggers no reload.
                if (changed)
                {
                    WeakReferenceMessenger.Default.Send(new ReloadSelectedMeasurementMessage());
                    if (SelectedJob != null)
                        WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(
                            new Tuple<SelectedJob, bool>(SelectedJob, true)));
                }
            }
        }
    }

    /// <summary>
    /// Async command for editing Zrm measurement rows.
    /// </summary>
    [RelayCommand]
    private async Task EditZrm(GridViewRowEditEndedEventArgs args)
    {
        if (args.EditAction == Telerik.Windows.Controls.GridView.GridViewEditAction.Cancel)
            return;
        // Only update if the edit was committed and is for ZRM
        if (args.NewData is MappingTools.Core.Models.MeasurementZrm updatedRow)
        {
            // Get the new values from the object
            var newValues = updatedRow.ToEditDictionary();
            var oldValues = args.OldValues;

            // Mirrors EditZrs but keys off SelectedMeasurementZrm, so the two selections must be
            // kept separately.
            if (SelectedMeasurementZrm?.MeasurementSetID != null)
            {
                bool changed = false;
                foreach (var newProp in newValues)
                {
                    if (!Equals(newProp.Value, oldValues[newProp.Key]))
                    {
                        await _measurementService.UpdateMeasurementSetInfoAsync(
                            SelectedMeasurementZrm.MeasurementSetID.Value,
                            newProp.Key, newProp.Value?.ToString() ?? string.Empty);
                        changed = true;
                    }
                }
                if (changed)
                {
                    WeakReferenceMessenger.Default.Send(new ReloadSelectedMeasurementMessage());
                    if (SelectedJob != null)
                        WeakReferenceMessenger.Default.Send(new OpenJobHasChangesMessage(
                            new Tuple<SelectedJob, bool>(SelectedJob, true)));
                }
            }
        }
    }

    private async Task GenerateChartDataZdrAsync()
    {
        // Create a snapshot of data to avoid lazy loading conflicts
        await Task.Delay(1); // Ensure async context
        var chartData = new List<ChartDataPoint>();
        var distanceUnit = (MappingTools.Core.Models.DistanceUnit)MappingTools.Properties.Settings.Default.DistanceUnit;
        var useProfileColors = MappingTools.Properties.Settings.Default.Chart_UseProfileColors;

        // Get RLPass values for average calculation
        var rlPassValues = MeasurementsZdr
            .Where(m => m.RLPass.HasValue)
            .Select(m => m.RLPass!.Value)
            .ToList();
        // The average is null when no row has RLPass, rather than throwing on an empty list. For
        // example, values 2.0 and 4.0 give 3.0.
        var avgRLPass = rlPassValues.Any() ? rlPassValues.Average() : (double?)null;

        // Create data points from snapshot
        foreach (var measurement in MeasurementsZdr
            .Where(m => m.RL.HasValue && m.Position.HasValue)
            .OrderBy(m => m.Position)
            .ToList())
        {
            // Only rows with both RL and Position reach here, ordered by position, so the chart
            // has no gaps or nulls on the axis.
            chartData.Add(new ChartDataPoint
            {
                Position = measurement.Position!.Value,
                PositionLabel = FormatPositionLabel(measurement.Position.Value, distanceUnit),
                RLValue = measurement.RL,
                MeasurementPosition = (int)measurement.Position.Value,
                IsSelected = measurement.Position == SelectedMeasurementZdr?.Position,
                Color = useProfileColors ? measurement.Color : null
            });
        }

        _logger.LogDebug("Chart data generated. DataPoints: {Count}, AvgRLPass: {AvgRLPass:F2}, DistanceUnit: {Unit}", chartData.Count, avgRLPass, distanceUnit);
        WeakReferenceMessenger.Default.Send(new ChartDataChangedMessage(chartData, true, avgRLPass));
    }
}
