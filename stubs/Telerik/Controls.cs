// Stand-in for Telerik UI for WPF: list box (scrolled to an item or an index) and slider on
// WPF's own, and the holders of the localization source and the palette variation.
using System.Resources;
using System.Windows.Controls;

namespace Telerik.Windows.Controls;

public class RadListBox : ListBox
{
    /// <summary>
    /// Scrolls to the item at the given index, as Telerik's list box does for a number.
    /// </summary>
    public void ScrollIntoView(int index)
    {
        if (index >= 0 && index < Items.Count)
        {
            base.ScrollIntoView(Items[index]);
        }
    }
}

public class RadSlider : Slider
{
}

/// <summary>
/// Holds where the controls' built-in strings come from.
/// </summary>
public class LocalizationManager
{
    public static LocalizationManager? Manager { get; set; }

    public ResourceManager? ResourceManager { get; set; }
}

/// <summary>
/// Holds the chosen colour variation; the stand-in controls take their colours from WPF.
/// </summary>
public static class Windows11Palette
{
    public enum ColorVariation
    {
        System,
        Light,
        Dark
    }

    public static ColorVariation CurrentVariation { get; private set; } = ColorVariation.System;

    public static void LoadPreset(ColorVariation variation)
    {
        CurrentVariation = variation;
    }
}
