using CommunityToolkit.Mvvm.ComponentModel;

namespace MappingTools.ViewModels;

/// <summary>
/// The colour being picked, as the profile rules store it: a string such as "#FFFF0000".
/// </summary>
public partial class ColorPickerViewModel : BaseViewModel
{
    [ObservableProperty]
    private string _color = string.Empty;

    public void SetColor(string color)
    {
        Color = color;
    }

    public string GetColor()
    {
        return Color;
    }
}
