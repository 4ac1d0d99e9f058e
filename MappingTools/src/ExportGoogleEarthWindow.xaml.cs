/*
 * Hosts the KMZ export dialog. It closes on a message and answers path requests with a
 * single-extension save dialog, replying with an empty string on cancel or failure. The view model
 * is attached afterwards through SetViewModelAsync, and OnClosing removes both message handlers.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using MappingTools.Core.Messaging;
using MappingTools.ViewModels;
using Microsoft.Win32;
using System.Windows;
using Telerik.Windows.Controls;

namespace MappingTools;

/// <summary>
/// Interaction logic for ExportGoogleEarthWindow.xaml
/// </summary>
public partial class ExportGoogleEarthWindow : RadWindow
{
    private readonly ILogger<ExportGoogleEarthWindow> _logger;

    private ExportGoogleEarthViewModel? ViewModel => DataContext as ExportGoogleEarthViewModel;

    public ExportGoogleEarthWindow(ILogger<ExportGoogleEarthWindow> logger)
    {
        _logger = logger;
        InitializeComponent();

        if (!WeakReferenceMessenger.Default.IsRegistered<CloseExportGoogleEarthMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<CloseExportGoogleEarthMessage>(this, (_, _) =>
            {
                // Close runs on whatever thread delivers the message, so the sender must be on the
                // UI thread.
                Close();
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ExportGoogleEarthTargetMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ExportGoogleEarthTargetMessage>(this, (_, message) =>
            {
                SaveFileDialog sfd = new()
                {
                    Filter = "KMZ (*.kmz)|*.kmz",
                };

                // Only an explicit true from the dialog yields a path; cancel or close replies
                // with an empty string.
                if (sfd.ShowDialog() == true)
                {
                    try
                    {
                        message.Reply(sfd.FileName);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Error while selecting file for exporting kmz");
                        message.Reply(string.Empty);
                    }
                }
                else
                {
                    message.Reply(string.Empty);
                }
            });
        }
    }

    /// <summary>
    /// Shrinks only the dimension that exceeds the primary screen, to that screen size minus 100,
    /// e.g. height 1200 on a 1080 screen becomes 980.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        // Prevent from loading when too big
        int screenX = (int)SystemParameters.PrimaryScreenWidth;
        int screenY = (int)SystemParameters.PrimaryScreenHeight;

        if (Width > screenX )
        {
            Width = screenX - 100;
        }

        if (Height > screenY )
        {
            Height = screenY - 100;
        }
    }

    /// <summary>
    /// Sets DataContext first so that ViewModel resolves, then awaits the view model's
    /// initialization with this window.
    /// </summary>
    public async Task SetViewModelAsync(ExportGoogleEarthViewModel viewModel)
    {
        DataContext = viewModel;
        if (ViewModel is not null)
        {
            await ViewModel.InitializeAsync(this);
        }
    }

    protected override bool OnClosing()
    {
        WeakReferenceMessenger.Default.Unregister<CloseExportGoogleEarthMessage>(this);
        WeakReferenceMessenger.Default.Unregister<ExportGoogleEarthTargetMessage>(this);
        return base.OnClosing();
    }
}
