using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

/// <summary>
/// Model for Excel export field setting
/// </summary>
public class ExcelExportFieldSetting : ObservableObject
{
    private string _name;
    private int _order;

    /// <summary>
    /// The key identifier for this field (e.g., "ID", "Serial", "Color")
    /// </summary>
    [JsonPropertyName("key")]
    public string Key { get; set; }

    /// <summary>
    /// The translated display name of the field
    /// </summary>
    [JsonIgnore]
    public string Name
    {
        get => _name;
        set
        {
            if (value == _name) return;
            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    /// <summary>
    /// The order in which this field should appear in export
    /// </summary>
    [JsonPropertyName("order")]
    public int Order
    {
        get => _order;
        set
        {
            if (value == _order) return;
            _order = value;
            OnPropertyChanged(nameof(Order));
        }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public ExcelExportFieldSetting()
    {
        Key = string.Empty;
        Name = string.Empty;
        Order = 0;
    }

    /// <summary>
    /// Constructor with parameters
    /// </summary>
    /// <param name="key">The field key</param>
    /// <param name="order">The export order</param>
    public ExcelExportFieldSetting(string key, int order)
    {
        Key = key;
        Order = order;
        Name = string.Empty;
    }

    /// <summary>
    /// Constructor with all parameters
    /// </summary>
    /// <param name="key">The field key</param>
    /// <param name="name">The field name</param>
    /// <param name="order">The export order</param>
    public ExcelExportFieldSetting(string key, string name, int order)
    {
        Key = key;
        Order = order;
        Name = name;
    }
}
