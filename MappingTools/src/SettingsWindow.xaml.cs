/*
 * Code-behind for the settings window, which receives its view model by injection. When
 * initialized, it awaits the view model's initialization with this window and then fits the window
 * within the primary screen. Init lets a caller reset the menu and reload the columns through the
 * view model.
 */
using MappingTools.ViewModels;

namespace MappingTools;

public partial class SettingsWindow : RadWindow
{
    private readonly ILogger<SettingsWindow> _logger;

    public SettingsWindow(SettingsViewModel viewModel, ILogger<SettingsWindow> logger)
    {
        _logger = logger;
        DataContext = viewModel;
        InitializeComponent();
    }

    private SettingsViewModel? ViewModel => DataContext as SettingsViewModel;

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        
        // If the DataContext is not a SettingsViewModel, initialization is skipped but the size
        // clamp still runs.
        if (ViewModel != null)
        {
            await ViewModel.InitializeAsync(this);
        }
        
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
    }

    public void Init()
    {
        ViewModel?.ResetMenu();
        ViewModel?.LoadColumns();
    }

    protected override void OnActivated(EventArgs e)
    {
        base.OnActivated(e);
    }
}
