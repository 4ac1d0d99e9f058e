/*
 * Shows the About dialog. The view model becomes the DataContext before the XAML loads. Once WPF
 * initializes the window, the view model is initialized asynchronously and is given the window
 * itself.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using MappingTools.ViewModels;
using Telerik.Windows.Controls;

namespace MappingTools;

public partial class AboutWindow : RadWindow
{
	private readonly Microsoft.Extensions.Logging.ILogger<AboutWindow> _logger;
	
	private AboutViewModel? ViewModel => DataContext as AboutViewModel;
	
	public AboutWindow(AboutViewModel viewModel, Microsoft.Extensions.Logging.ILogger<AboutWindow> logger)
	{
		_logger = logger;
		DataContext = viewModel;
		InitializeComponent();
	}
	
	protected override async void OnInitialized(EventArgs e)
	{
		base.OnInitialized(e);
		if (ViewModel != null)
		{
			await ViewModel.InitializeAsync(this);
		}
	}
}
