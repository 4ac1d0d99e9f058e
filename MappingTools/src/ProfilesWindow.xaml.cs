/*
 * Hosts the profile editor and carries out the UI actions its view model requests by message:
 * scrolling the grids, picking a color, alerts, yes/no confirmations, and exporting or importing
 * profile files. The view model is injected and set as DataContext before the XAML loads.
 * OnInitialized first awaits the view model's initialization and only then clamps the size and
 * registers the handlers, so messages sent before that await finishes reach no handler here. The
 * confirmation and import handlers answer their sender through Reply.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.ViewModels;

namespace MappingTools;

public partial class ProfilesWindow : RadWindow
{
    private readonly ILogger<ProfilesWindow> _logger;
    private readonly IServiceProvider _serviceProvider;

    public ProfilesWindow(ProfilesViewModel viewModel, ILogger<ProfilesWindow> logger, 
        IServiceProvider serviceProvider)
    {
        _logger = logger;
        _serviceProvider = serviceProvider;
        DataContext = viewModel;
        InitializeComponent();
    }

    private ProfilesViewModel? ViewModel => DataContext as ProfilesViewModel;

    /// <summary>
    /// The method is async void because the override cannot return a Task. The base call runs
    /// synchronously, and the rest continues after the view model's InitializeAsync completes.
    /// </summary>
    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        
        if (ViewModel != null)
        {
            await ViewModel.InitializeAsync(this);
        }
        
        // This is the same clamp as in the other windows: a dimension larger than the primary
        // screen is reduced to 100 pixels below it.
        var maxWidth = (int)SystemParameters.PrimaryScreenWidth;
        var maxHeight = (int)SystemParameters.PrimaryScreenHeight;
        
        if (Width > maxWidth)
        {
            Width = maxWidth - 100;
        }
        if (Height > maxHeight)
        {
            Height = maxHeight - 100;
        }
        
        // Each registration is guarded because the messenger throws on a second registration of
        // the same message type for one recipient.
        if (!WeakReferenceMessenger.Default.IsRegistered<ProfileScrollToFirstMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ProfileScrollToFirstMessage>(this, (_, _) =>
            {
                profilesGrid.ScrollIndexIntoView(0);
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<ProfileScrollToLastMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ProfileScrollToLastMessage>(this, (_, _) =>
            {
                profilesGrid.ScrollIndexIntoView(profilesGrid.Items.Count - 1);
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<ProfileScrollToLastRuleMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ProfileScrollToLastRuleMessage>(this, (_, _) =>
            {
                selectedProfileList.ScrollIntoView(selectedProfileList.Items.Count - 1);
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<ShowColorPickerMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ShowColorPickerMessage>(this, (_, message) =>
            {
                // A null color value opens nothing.
                if (message.Value != null)
                {
                    // The view model and the window are resolved from the service provider on each
                    // request. If either resolves to null, no picker appears.
                    var viewModel = (ColorPickerViewModel?)_serviceProvider.GetService(typeof(ColorPickerViewModel));
                    var colorPickerWindow = (ColorPickerWindow?)_serviceProvider.GetService(typeof(ColorPickerWindow));
                    if (viewModel != null && colorPickerWindow != null)
                    {
                        colorPickerWindow.SetViewModel(viewModel);
                        // Owning the picker keeps it above this window. The view model gets the
                        // starting color before the modal dialog opens.
                        colorPickerWindow.Owner = this;
                        viewModel.SetColor(message.Value);
                        
                        // ShowDialog blocks until the picker closes. Only an accepted (true)
                        // result broadcasts the chosen color as a SetColorMessage; cancelling or
                        // closing sends nothing.
                        if (colorPickerWindow.ShowDialog() == true)
                        {
                            WeakReferenceMessenger.Default.Send(new SetColorMessage(viewModel.GetColor()));
                        }
                    }
                }
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<ProfileInvalidNameMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ProfileInvalidNameMessage>(this, (_, _) =>
            {
                // The alert is modal over this window and needs no reply.
                RadWindow.Alert(new DialogParameters
                {
                    Content = Properties.Text.Err_Profile_NameInvalid,
                    Owner = this,
                    Header = Properties.Text.Err_Title,
                    OkButtonContent = Properties.Text.Button_Ok
                });
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<DiscardProfileChangesMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<DiscardProfileChangesMessage>(this, (_, message) =>
            {
                // Unlike the alerts, both confirmations are owned by the application's main
                // window.
                RadWindow.Confirm(new DialogParameters
                {
                    Header = Properties.Text.Err_UnsavedChanges,
                    Content = new TextBlock
                    {
                        Text = Properties.Text.Err_UnsavedChanges_Desc,
                        TextWrapping = TextWrapping.Wrap,
                        Width = 300
                    },
                    Closed = (sender, args) =>
                    {
                        // Yes replies true. No, or closing the dialog another way, leaves
                        // DialogResult false or null, which the ?? turns into a false reply, so
                        // the requester gets an answer whenever the dialog closes.
                        message.Reply(args.DialogResult ?? false);
                    },
                    OkButtonContent = Properties.Text.Button_Yes,
                    CancelButtonContent = Properties.Text.Button_No,
                    Owner = Application.Current.MainWindow
                });
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<DeleteProfileMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<DeleteProfileMessage>(this, (_, message) =>
            {
                RadWindow.Confirm(new DialogParameters
                {
                    Header = Properties.Text.Profile_Delete_Question,
                    Content = new TextBlock
                    {
                        Text = Properties.Text.Profile_Delete_Desc,
                        TextWrapping = TextWrapping.Wrap,
                        Width = 300
                    },
                    Closed = (sender, args) =>
                    {
                        // This uses the same Yes-to-true mapping as the discard confirmation. The
                        // handler reads nothing from the message but replies to it.
                        message.Reply(args.DialogResult ?? false);
                    },
                    OkButtonContent = Properties.Text.Button_Yes,
                    CancelButtonContent = Properties.Text.Button_No,
                    Owner = Application.Current.MainWindow
                });
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<DeleteProfileNotPossibleMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<DeleteProfileNotPossibleMessage>(this, (_, _) =>
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = Properties.Text.Err_Profile_DeleteNotPossible,
                    Owner = this,
                    Header = Properties.Text.Err_Title,
                    OkButtonContent = Properties.Text.Button_Ok
                });
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<ExportProfileMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ExportProfileMessage>(this, (_, message) =>
            {
                // The profile's Name is offered as the default file name, and the filter limits
                // the dialog to .mtp files.
                var dialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "Mapping Tools Profile (*.mtp)|*.mtp",
                    FileName = message.Value.Name
                };
                if (dialog.ShowDialog() == true)
                {
                    try
                    {
                        var file = dialog.FileName;
                        // System.Text.Json with default options writes the Profile's public
                        // properties as JSON. Encoding.UTF8 adds a byte order mark, which
                        // ReadAllText in the import handler recognises.
                        var content = System.Text.Json.JsonSerializer.Serialize(message.Value);
                        File.WriteAllText(file, content, System.Text.Encoding.UTF8);
                    }
                    catch (Exception ex)
                    {
                        // Any failure in serializing or writing is shown to the user and then
                        // logged. Export handlers send no reply.
                        MessageBox.Show(Properties.Text.Err_Export_Failed, Properties.Text.Err_Title, MessageBoxButton.OK);
                        _logger.LogError(ex, "Error while exporting profile");
                    }
                }
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<ImportProfileMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ImportProfileMessage>(this, (_, message) =>
            {
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Mapping Tools Profile (*.mtp)|*.mtp"
                };
                
                if (dialog.ShowDialog() == true)
                {
                    try
                    {
                        // Reading and deserializing share one try block, so a missing file,
                        // unreadable text or JSON that does not match Profile all end in the same
                        // error message.
                        var content = File.ReadAllText(dialog.FileName);
                        var profile = System.Text.Json.JsonSerializer.Deserialize<Profile>(content);
                        message.Reply(profile!);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(Properties.Text.Err_File_ImportFailed, Properties.Text.Err_Title, MessageBoxButton.OK);
                        _logger.LogError(ex, "Error while importing profile");
                        // Both failure and cancel reply null, so every path through the handler
                        // replies, with null meaning no profile was imported.
                        message.Reply(null!);
                    }
                }
                else
                {
                    message.Reply(null!);
                }
            });
        }
    }

    public async Task InitAsync()
    {
        // Delegates to the view model's InitAsync, which is a separate step from the
        // InitializeAsync awaited in OnInitialized.
        await ViewModel?.InitAsync()!;
    }
}
