namespace MappingTools;

/// <summary>
/// The stored theme (setting SelectedStyle), with the values of Core's AppTheme.
/// </summary>
public enum SelectedStyle
{
    Light = 1,
    Dark = 2
}
