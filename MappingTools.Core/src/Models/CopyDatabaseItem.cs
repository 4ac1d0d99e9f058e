using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

/// <summary>
/// Model for a single database item in folder-based copy selection (full paths, no conversion).
/// </summary>
public class CopyDatabaseItem : ObservableObject
{
    /// <summary>
    /// Only IsSelected notifies; FileName, Path and FullFileName are plain properties, so changing
    /// them after binding does not refresh the DisplayName shown.
    /// </summary>
    private bool _isSelected;

    public string FileName { get; set; }

    public string Path { get; set; }

    /// <summary>
    /// Full path to the source database (source folder + filename).
    /// </summary>
    public string FullFileName { get; set; }

    /// <summary>
    /// Whether this database is selected for transfer.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (value == _isSelected) return;
            _isSelected = value;
            OnPropertyChanged(nameof(IsSelected));
        }
    }

    /// <summary>
    /// Display name for UI: "FileName (Path)".
    /// </summary>
    public string DisplayName => $"{FileName} ({Path})";
}
