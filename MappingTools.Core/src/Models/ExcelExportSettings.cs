using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

/// <summary>
/// Model for Excel export field settings
/// </summary>
public class ExcelExportSettings : ObservableObject
{
    private ObservableCollection<ExcelExportFieldSetting> _availableFields;
    private ObservableCollection<ExcelExportFieldSetting> _selectedFields;

    /// <summary>
    /// Available fields that can be included in the export
    /// </summary>
    [JsonPropertyName("availableFields")]
    public ObservableCollection<ExcelExportFieldSetting> AvailableFields
    {
        get => _availableFields;
        set
        {
            if (Equals(value, _availableFields)) return;
            _availableFields = value;
            OnPropertyChanged(nameof(AvailableFields));
        }
    }

    /// <summary>
    /// Fields that are selected for export
    /// </summary>
    [JsonPropertyName("selectedFields")]
    public ObservableCollection<ExcelExportFieldSetting> SelectedFields
    {
        get => _selectedFields;
        set
        {
            if (Equals(value, _selectedFields)) return;
            _selectedFields = value;
            OnPropertyChanged(nameof(SelectedFields));
        }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public ExcelExportSettings()
    {
        AvailableFields = new ObservableCollection<ExcelExportFieldSetting>();
        SelectedFields = new ObservableCollection<ExcelExportFieldSetting>();
    }

    /// <summary>
    /// Add a field to the available fields list
    /// </summary>
    public void AddFieldToAvailable(string key)
    {
        // Duplicate keys are ignored; a new key goes to the end with Order Count + 1, e.g. a
        // fourth field gets 4.
        if (AvailableFields.FirstOrDefault(x => x.Key == key) == null)
        {
            var order = AvailableFields.Count + 1;
            AvailableFields.Add(new ExcelExportFieldSetting(key, order));
        }
    }

    /// <summary>
    /// Add a field to the selected fields list
    /// </summary>
    public void AddFieldToSelected(string key)
    {
        if (SelectedFields.FirstOrDefault(x => x.Key == key) == null)
        {
            var order = SelectedFields.Count + 1;
            SelectedFields.Add(new ExcelExportFieldSetting(key, order));
        }
    }

    /// <summary>
    /// Move a field from available to selected
    /// </summary>
    public void MoveToSelected(string key)
    {
        // After a move the field leaves available, joins selected at the end, and available is
        // renumbered alphabetically by Name.
        var field = AvailableFields.FirstOrDefault(c => c.Key == key);
        if (field != null)
        {
            var order = SelectedFields.Count + 1;
            field.Order = order;
            SelectedFields.Add(field);
            AvailableFields.Remove(field);
            ReorderAvailableFields();
        }
    }

    /// <summary>
    /// Move a field from selected to available
    /// </summary>
    public void MoveToAvailable(string key)
    {
        var field = SelectedFields.FirstOrDefault(c => c.Key == key);
        if (field != null)
        {
            // The removed gap in selected is closed by renumbering, e.g. orders 1,3 become 1,2.
            var order = AvailableFields.Count + 1;
            field.Order = order;
            AvailableFields.Add(field);
            SelectedFields.Remove(field);
            ReorderAvailableFields();
            ReorderSelectedFields();
        }
    }

    /// <summary>
    /// Move a field up in the selected list
    /// </summary>
    public void MoveUp(string key)
    {
        var field = SelectedFields.FirstOrDefault(c => c.Key == key);
        // Swaps Order with the neighbour one above; the first field stays put, and nothing happens
        // if no field holds Order - 1.
        if (field != null && field.Order > 1)
        {
            var fieldAbove = SelectedFields.FirstOrDefault(c => c.Order == field.Order - 1);
            if (fieldAbove != null)
            {
                var newOrder = field.Order - 1;
                field.Order = newOrder;
                fieldAbove.Order = newOrder + 1;
                ReorderSelectedFields();
            }
        }
    }

    /// <summary>
    /// Move a field down in the selected list
    /// </summary>
    public void MoveDown(string key)
    {
        var field = SelectedFields.FirstOrDefault(c => c.Key == key);
        // Swaps with the neighbour one below; the last field, whose Order equals Count, stays put.
        if (field != null && field.Order < SelectedFields.Count)
        {
            var fieldBelow = SelectedFields.FirstOrDefault(c => c.Order == field.Order + 1);
            if (fieldBelow != null)
            {
                var newOrder = field.Order + 1;
                field.Order = newOrder;
                fieldBelow.Order = newOrder - 1;
                ReorderSelectedFields();
            }
        }
    }

    /// <summary>
    /// Reorder available fields
    /// </summary>
    private void ReorderAvailableFields()
    {
        var order = 1;
        // Available fields are ordered by display Name, not by previous Order, so names must be
        // filled in for a stable order.
        foreach (var field in AvailableFields.OrderBy(c => c.Name))
        {
            field.Order = order;
            order++;
        }
    }

    /// <summary>
    /// Reorder selected fields
    /// </summary>
    private void ReorderSelectedFields()
    {
        var order = 1;
        // Keeps the relative order of selected fields while removing gaps and restarting at 1.
        foreach (var field in SelectedFields.OrderBy(c => c.Order))
        {
            field.Order = order;
            order++;
        }
    }
}
