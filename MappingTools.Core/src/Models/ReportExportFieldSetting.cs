/*
 * Links a report field Key to a display Name and a 1-based Order, notifying on Name and Order
 * changes. Name is not serialized, so it is empty after loading until set again.
 */
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

public class ReportExportFieldSetting : ObservableObject
{
    
    private string _name;
    private int _order;
    
    public ReportExportFieldSetting()
    {
        Key = string.Empty;
        Name = string.Empty;
        Order = 0;
    }

    public ReportExportFieldSetting(string key, int order)
    {
        Key = key;
        Order = order;
        Name = string.Empty;
    }

    public ReportExportFieldSetting(string key, string name, int order)
    {
        Key = key;
        Order = order;
        Name = name;
    }

    [JsonPropertyName("key")] public string Key { get; set; }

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
}
