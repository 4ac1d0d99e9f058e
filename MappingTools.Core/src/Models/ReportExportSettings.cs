/*
 * Keeps two lists of report field settings, available and selected, and moves fields between them
 * by Key. Orders are 1-based. Selected fields keep a sequence that MoveUp and MoveDown swap, while
 * available fields are renumbered alphabetically by Name after each move. A moved field is the
 * same object, not a copy, so its Order is overwritten by the list it joins.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

public class ReportExportSettings : ObservableObject
{
    private ObservableCollection<ReportExportFieldSetting> _availableFields;
    private ColumnsZdrReportMeta _columnsMeta;
    private ObservableCollection<ReportExportFieldSetting> _selectedFields;
    
    public ReportExportSettings()
    {
        AvailableFields = [];
        SelectedFields = [];
        ColumnsMeta = new ColumnsZdrReportMeta();
    }

    [JsonPropertyName("availableFields")]
    public ObservableCollection<ReportExportFieldSetting> AvailableFields
    {
        get => _availableFields;
        set
        {
            if (Equals(value, _availableFields)) return;
            _availableFields = value;
            OnPropertyChanged(nameof(AvailableFields));
        }
    }

    [JsonPropertyName("selectedFields")]
    public ObservableCollection<ReportExportFieldSetting> SelectedFields
    {
        get => _selectedFields;
        set
        {
            if (Equals(value, _selectedFields)) return;
            _selectedFields = value;
            OnPropertyChanged(nameof(SelectedFields));
        }
    }

    [JsonPropertyName("meta")]
    public ColumnsZdrReportMeta ColumnsMeta
    {
        get => _columnsMeta;
        set
        {
            if (Equals(value, _columnsMeta)) return;
            _columnsMeta = value;
            OnPropertyChanged(nameof(ColumnsMeta));
        }
    }

    /// <summary>
    /// A Key already present is ignored. Otherwise the field is appended with the next 1-based
    /// order, e.g. order 3 when two exist.
    /// </summary>
    public void AddFieldToAvailable(string key)
    {
        if (AvailableFields.FirstOrDefault(x => x.Key == key) != null) return;
        var order = AvailableFields.Count + 1;
        AvailableFields.Add(new ReportExportFieldSetting(key, order));
    }

    public void AddFieldToSelected(string key)
    {
        if (SelectedFields.FirstOrDefault(x => x.Key == key) != null) return;
        var order = SelectedFields.Count + 1;
        SelectedFields.Add(new ReportExportFieldSetting(key, order));
    }

    public void MoveToSelected(string key)
    {
        var available = AvailableFields.FirstOrDefault(c => c.Key == key);
        if (available == null)
        {
            return;
        }

        // The field joins the selected list at the end, so the selected orders stay contiguous
        // without renumbering.
        var order = SelectedFields.Count + 1;
        available.Order = order;
        SelectedFields.Add(available);
        AvailableFields.Remove(available);
        ReorderAvailableFields();
    }

    public void MoveToAvailable(string key)
    {
        var present = SelectedFields.FirstOrDefault(c => c.Key == key);
        if (present == null)
        {
            return;
        }

        // This order is temporary, since ReorderAvailableFields renumbers by Name right after.
        var order = AvailableFields.Count + 1;
        present.Order = order;
        AvailableFields.Add(present);
        SelectedFields.Remove(present);
        ReorderAvailableFields();
        // Closes the gap left in the selected list: orders 1 and 3 become 1 and 2.
        ReorderSelectedFields();
    }

    public void MoveUp(string key)
    {
        var current = SelectedFields.FirstOrDefault(c => c.Key == key);
        if (current == null) return;
        // The first field cannot move up, and a field with no neighbour one order lower is left
        // unchanged.
        if (current.Order <= 1) return;
        var other = SelectedFields.FirstOrDefault(c => c.Order == current.Order - 1);
        if (other == null)
        {
            return;
        }

        // Swaps Order values only; positions in the collection stay the same. With A=1, B=2, C=3,
        // MoveUp("C") gives C=2 and B=3.
        var order = current.Order - 1;
        current.Order = order;
        other.Order = order + 1;
        ReorderSelectedFields();
    }

    public void MoveDown(string key)
    {
        var current = SelectedFields.FirstOrDefault(c => c.Key == key);
        if (current == null) return;
        // The last field, whose Order equals the count, cannot move down.
        if (current.Order >= SelectedFields.Count) return;
        var other = SelectedFields.FirstOrDefault(c => c.Order == current.Order + 1);
        if (other == null)
        {
            return;
        }

        var order = current.Order + 1;
        current.Order = order;
        other.Order = order - 1;
        ReorderSelectedFields();
    }

    private void ReorderAvailableFields()
    {
        var order = 1;
        // LINQ OrderBy is stable, so fields with equal Names, such as empty ones after loading,
        // keep their collection order.
        foreach (var field in AvailableFields.OrderBy(c => c.Name))
        {
            field.Order = order;
            order += 1;
        }
    }

    private void ReorderSelectedFields()
    {
        var order = 1;
        // Renumbers by current Order to 1..n, keeping the sequence but removing gaps.
        foreach (var field in SelectedFields.OrderBy(c => c.Order))
        {
            field.Order = order;
            order += 1;
        }
    }
}
