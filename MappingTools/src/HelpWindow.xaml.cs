/*
 * Hosts the help window with an injected view model, bound before the XAML loads. After the view
 * model's initialization the window is shrunk to fit the primary screen and recentered if needed.
 */
using Microsoft.Extensions.Logging;
using MappingTools.ViewModels;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.PdfViewer;

namespace MappingTools;

/// <summary>
/// Interaction logic for HelpWindow.xaml
/// </summary>
public partial class HelpWindow : RadWindow
{
    private readonly ILogger<HelpWindow> _logger;

    private HelpViewModel? ViewModel => DataContext as HelpViewModel;

    public HelpWindow(ILogger<HelpWindow> logger, HelpViewModel viewModel)
    {
        _logger = logger;
        DataContext = viewModel;
        InitializeComponent();
    }

    /// <summary>
    /// The await means that the size check runs only after the view model has initialized.
    /// </summary>
    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        // initialize viewmodel
        if (ViewModel is not null)
        {
            await ViewModel.InitializeAsync(this);
        }

        // Prevent from loading when too big
        int screenX = (int)SystemParameters.PrimaryScreenWidth;
        int screenY = (int)SystemParameters.PrimaryScreenHeight;

        // Recentering happens only when at least one dimension was too large, e.g. on a 1366×768
        // screen a height of 900 becomes 668 and the window is centered.
        if (Width > screenX || Height > screenY )
        {
            if (Width > screenX )
            {
                Width = screenX - 100;
            }

            if (Height > screenY )
            {
                Height = screenY - 100;
            }

            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
