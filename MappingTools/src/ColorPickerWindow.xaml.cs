/*
 * Hosts a color-picker dialog whose view model is supplied after construction. SetViewModel sets
 * the DataContext and awaits the view model's initialization with this window. Cancel and Apply
 * set DialogResult to false or true and then close the window.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using MappingTools.ViewModels;
using Telerik.Windows.Controls;

namespace MappingTools;

public partial class ColorPickerWindow : RadWindow
{
    private readonly ILogger<ColorPickerWindow> _logger;
    private ColorPickerViewModel? ViewModel => DataContext as ColorPickerViewModel;

    public ColorPickerWindow(ILogger<ColorPickerWindow> logger)
    {
	    _logger = logger;
        InitializeComponent();
    }

    public async Task SetViewModel(ColorPickerViewModel viewModel)
    {
	    DataContext = viewModel;
	    
		// Null only when a null view model was passed, in which case initialization is skipped.
		if (ViewModel != null)
		{
			await ViewModel.InitializeAsync(this);
		}
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void btnApply_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
