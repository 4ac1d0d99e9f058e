/*
 * Hosts the PDF report export dialog and follows the same flow as the Excel export window. The
 * injected view model is bound before the XAML loads and initialized in OnInitialized, after which
 * the size is capped to the screen. A close message shuts the window through its dispatcher, and a
 * target message opens a PDF save dialog whose reply is the path or an empty string.
 * SetJobAndDatabaseAsync forwards the open database and job, and OnClosing removes both handlers.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace MappingTools;

/// <summary>
/// Interaction logic for ExportReportWindow.xaml
/// </summary>
public partial class ExportReportWindow : RadWindow
{
    private readonly ILogger<ExportReportWindow> _logger;

    private ExportReportViewModel? ViewModel => DataContext as ExportReportViewModel;

    public ExportReportWindow(ILogger<ExportReportWindow> logger, ExportReportViewModel viewModel)
    {
        _logger = logger;
        DataContext = viewModel;
        InitializeComponent();

        if (!WeakReferenceMessenger.Default.IsRegistered<CloseExportReportMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<CloseExportReportMessage>(this, (_, _) =>
            {
                // Marshals Close onto the UI thread, which lets the view model request closing
                // from background work.
                Dispatcher.Invoke(() => Close());
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ExportReportTargetMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ExportReportTargetMessage>(this, (_, message) =>
            {
                // The filter allows only .pdf, so the reply is the path of a PDF target or an
                // empty string.
                SaveFileDialog sfd = new()
                {
                    Filter = "PDF-Report (*.pdf)|*.pdf"
                };

                if (sfd.ShowDialog() == true)
                {
                    try
                    {
                        message.Reply(sfd.FileName);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Error while selecting file for exporting pdf");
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
    /// Initialization is awaited first, so the screen-size cap below is applied only after it
    /// completes.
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
    /// Skipped silently when DataContext is not an ExportReportViewModel.
    /// </summary>
    public async Task SetJobAndDatabaseAsync(OpenDatabase openDatabase, OpenJob openJob)
    {
        if (ViewModel is not null)
        {
            await ViewModel.SetJobAndDatabaseAsync(openDatabase, openJob);
        }
    }

    /// <summary>
    /// Brings the selected field into view; nothing happens when the selection is cleared.
    /// </summary>
    private void AvailableFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox listBox && listBox.SelectedItem != null)
        {
            listBox.ScrollIntoView(listBox.SelectedItem);
        }
    }

    private void SelectedFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox listBox && listBox.SelectedItem != null)
        {
            listBox.ScrollIntoView(listBox.SelectedItem);
        }
    }

    protected override bool OnClosing()
    {
        WeakReferenceMessenger.Default.Unregister<CloseExportReportMessage>(this);
        WeakReferenceMessenger.Default.Unregister<ExportReportTargetMessage>(this);
        return base.OnClosing();
    }

    
}
