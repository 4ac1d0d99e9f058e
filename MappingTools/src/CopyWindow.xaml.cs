/*
 * Hosts the copy dialog. Its view model asks for a folder, for a database file or for the window
 * to close by sending messages on the shared WeakReferenceMessenger. The constructor registers one
 * handler per message type. Each request handler answers with the chosen path, or with an empty
 * string on cancel, and OnClosing removes all three handlers. The view model is not injected: it
 * arrives later through SetViewModel, which also awaits its initialization, so ViewModel stays
 * null until that call.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;
using MappingTools.Core.Messaging;
using MappingTools.ViewModels;

namespace MappingTools;

/// <summary>
/// Interaction logic for CopyWindow.xaml
/// </summary>
public partial class CopyWindow : RadWindow
{
    private readonly ILogger<CopyWindow> _logger;

    /// <summary>
    /// Null until SetViewModel assigns DataContext, and also null if DataContext holds any other
    /// type.
    /// </summary>
    private CopyViewModel? ViewModel => DataContext as CopyViewModel;

    public CopyWindow(ILogger<CopyWindow> logger)
    {
        _logger = logger;
        InitializeComponent();

        // Checking first avoids registering this window twice for the same message type, which the
        // messenger rejects by throwing.
        if (!WeakReferenceMessenger.Default.IsRegistered<SelectFolderMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<SelectFolderMessage>(this, (_, message) =>
            {
                // Single-select folder picker centered on this window; it opens at the folder
                // carried by the request, so repeated requests resume where the user last was.
                var dialog = new RadOpenFolderDialog()
                {
                    Multiselect = false,
                    Owner = this,
                    ResizeMode = ResizeMode.NoResize,
                    Width = 1024,
                    Height = 768,
                    RestoreDirectory = true,
                    InitialSelectedLayout = LayoutType.Details,
                    InitialDirectory = message.LastFolder,
                    DialogStartupLocation = WindowStartupLocation.CenterOwner
                };

                // Show the dialog.
                dialog.ShowDialog();

                // DialogResult is a nullable bool; only an explicit true counts as a choice, while
                // false or null fall through to the empty reply.
                if (dialog.DialogResult == true)
                {
                    try
                    {
                        message.Reply(dialog.FileName);
                    }
                    catch (Exception exception)
                    {
                        _logger.LogError(exception, "Error while opening folder");
                        // After a logged failure the requester still receives an empty string,
                        // which it sees the same as a cancel.
                        message.Reply(string.Empty);
                    }
                }
                else
                {
                    message.Reply(string.Empty);
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<SelectDatabaseMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<SelectDatabaseMessage>(this, (_, message) =>
            {
                // The standard file dialog is limited to the two extensions in the filter and
                // replies with the full path of the chosen file.
                OpenFileDialog ofd = new()
                {
                    Filter = "jallaren Databases|*.zsdf;*.zmdf"
                };

                if (ofd.ShowDialog() == true)
                {
                    message.Reply(ofd.FileName);
                }
                else
                {
                    message.Reply(string.Empty);
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<CloseCopyWindowMessage>(this))
        {
            // Close is called directly on the handler's thread, so this message has to be sent
            // from the UI thread.
            WeakReferenceMessenger.Default.Register<CloseCopyWindowMessage>(this, (_, _) =>
            {
                Close();
            });
        }
    }

    /// <summary>
    /// Caps each dimension at screen size minus 100 only when the XAML size exceeds the primary
    /// screen: on a 1920-wide screen a width of 2000 becomes 1820, while 1900 is left as it is.
    /// </summary>
    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        // Prevent from loading when too big
        int screenX = (int)SystemParameters.PrimaryScreenWidth;
        int screenY = (int)SystemParameters.PrimaryScreenHeight;

        if (Width > screenX)
        {
            Width = screenX - 100;
        }

        if (Height > screenY)
        {
            Height = screenY - 100;
        }
    }

    /// <summary>
    /// DataContext is set before the cast in ViewModel is read; the returned task completes once
    /// the view model has initialized with this window.
    /// </summary>
    public async Task SetViewModel(CopyViewModel viewModel)
    {
        DataContext = viewModel;
        if (ViewModel is not null)
        {
            await ViewModel.InitializeAsync(this);
        }
    }

    /// <summary>
    /// Removes the handlers so later requests no longer reach this closed window.
    /// </summary>
    protected override bool OnClosing()
    {
        WeakReferenceMessenger.Default.Unregister<SelectFolderMessage>(this);
        WeakReferenceMessenger.Default.Unregister<SelectDatabaseMessage>(this);
        WeakReferenceMessenger.Default.Unregister<CloseCopyWindowMessage>(this);
        return base.OnClosing();
    }
}
