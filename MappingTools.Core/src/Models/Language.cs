/*
 * Holds a language's two-letter code, native name, English name and default flag as
 * change-notifying properties, and derives a display string from the two names.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.Core.Models;

public class Language : ObservableObject
{
    private string _iso2;
    private string _name;
    private string _nameEnglish;
    private bool _isDefault;

    public string Iso2
    {
        get => _iso2;
        set
        {
            if (value == _iso2) return;
            _iso2 = value;
            OnPropertyChanged(nameof(Iso2));
        }
    }

    /// <summary>
    /// Changes to Name or NameEnglish raise only their own notification, not one for
    /// NameWithFallback, so a binding to that derived text does not refresh when either name
    /// changes later.
    /// </summary>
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

    public string NameEnglish
    {
        get => _nameEnglish;
        set
        {
            if (value == _nameEnglish) return;
            _nameEnglish = value;
            OnPropertyChanged(nameof(NameEnglish));
        }
    }

    public bool IsDefault
    {
        get => _isDefault;
        set
        {
            if (value == _isDefault) return;
            _isDefault = value;
            OnPropertyChanged(nameof(IsDefault));
        }
    }

    /// <summary>
    /// Display text: "Name (English)" or just "Name" if no translation available
    /// </summary>
    public string NameWithFallback => Name != NameEnglish ? $"{Name} ({NameEnglish})" : Name;
}
