// Stand-in for Telerik UI for WPF: RadOpenFolderDialog on WPF's Microsoft.Win32.OpenFolderDialog.
using System.Windows;
using Microsoft.Win32;

namespace Telerik.Windows.Controls.FileDialogs;

/// <summary>
/// The system folder dialog sizes, places and lays out itself, so those settings are kept but not
/// applied.
/// </summary>
public class RadOpenFolderDialog
{
    public bool Multiselect { get; set; }
    public Window? Owner { get; set; }
    public ResizeMode ResizeMode { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public bool RestoreDirectory { get; set; }
    public LayoutType InitialSelectedLayout { get; set; }
    public string? InitialDirectory { get; set; }
    public WindowStartupLocation DialogStartupLocation { get; set; }
    public bool? DialogResult { get; private set; }

    /// <summary>
    /// The chosen folder's full path.
    /// </summary>
    public string FileName { get; private set; } = string.Empty;

    public void ShowDialog()
    {
        var dialog = new OpenFolderDialog
        {
            Multiselect = Multiselect,
            InitialDirectory = InitialDirectory ?? string.Empty
        };
        DialogResult = Owner != null ? dialog.ShowDialog(Owner) : dialog.ShowDialog();
        if (DialogResult == true)
        {
            FileName = dialog.FolderName;
        }
    }
}

public enum LayoutType
{
    SmallIcons,
    MediumIcons,
    LargeIcons,
    ExtraLargeIcons,
    List,
    Tiles,
    Details
}
