/*
 * Represents one job under an OpenDatabase, with a tri-state check, a selection flag and an
 * unsaved-change flag. SetParent attaches the database. Until then TempId is Guid.Empty and check
 * changes stay local. Setting IsChecked makes the parent compute and take its own check state.
 * HasChanges turning true asks the parent to recheck its changes. Only JobId, InfoId and Name go
 * to JSON.
 */
using System;
using System.Text.Json.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

public class OpenJob : ObservableObject
{
    private OpenDatabase _parentItem;
    /// <summary>
    /// True while an IsChecked set is in progress, so nested sets on this object during
    /// UpdateCheckState return without effect.
    /// </summary>
    private bool reentrancyCheck;
    private bool _isSelected;
    private bool _hasChanges;
    private bool? _isChecked;
    
    public OpenJob()
    {
        JobId = Guid.Empty;
        InfoId = string.Empty;
        Name = string.Empty;
        HasChanges = false;
        IsSelected = false;
        IsChecked = false;
    }
    
    [JsonPropertyName("jobId")] public Guid JobId { get; set; }

    [JsonPropertyName("infoId")] public string InfoId { get; set; }

    [JsonIgnore]
    public bool? IsChecked
    {
        get => _isChecked;
        set
        {
            if (_isChecked == value) return;

            if (reentrancyCheck) return;
            reentrancyCheck = true;
            
            _isChecked = value;

            // Runs after the new value is stored, so the parent's DetermineCheckState sees this
            // job's updated state.
            UpdateCheckState();

            OnPropertyChanged(nameof(IsChecked));
            reentrancyCheck = false;
        }
    }

    [JsonPropertyName("name")] public string Name { get; set; }

    [JsonIgnore]
    public bool HasChanges
    {
        get => _hasChanges;
        set
        {
            if (value == _hasChanges) return;
            _hasChanges = value;
            OnPropertyChanged(nameof(HasChanges));
            
            // Only a change to true is passed up. Clearing the flag leaves the parent untouched.
            if (_hasChanges == false)
            {
                return;
            }

            _parentItem?.CheckHasChanges();
        }
    }

    [JsonIgnore]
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

    [JsonIgnore]
    public Guid TempId
    {
        get
        {
            // TempId comes from the parent database; a job without a parent reports Guid.Empty.
            if (_parentItem == null)
            {
                return Guid.Empty;
            }

            return _parentItem.TempId;
        }
    }

    private void UpdateCheckState()
    {
        if (_parentItem == null)
        {
            return;
        }

        // The parent computes its state from its jobs and receives it through its own IsChecked
        // setter.
        var newState = _parentItem.DetermineCheckState();
        _parentItem.IsChecked = newState;
    }

    public void SetParent(OpenDatabase parent)
    {
        _parentItem = parent;
    }
}
