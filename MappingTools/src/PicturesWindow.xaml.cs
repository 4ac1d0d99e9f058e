/*
 * Displays a measurement set's pictures and closes itself once a message reports that set deleted
 * or its image changed. The subscriptions are made in the constructor. SetViewModel later supplies
 * the view model and awaits its initialization with this window. The view model's MeasurementSetId
 * is what each message value is compared with.
 */
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Messaging;
using MappingTools.ViewModels;

namespace MappingTools;

public partial class PicturesWindow : RadWindow
{
    private readonly ILogger<PicturesWindow> _logger;

    public PicturesWindow(ILogger<PicturesWindow> logger)
    {
        _logger = logger;
        InitializeComponent();
        
        // Each message type is registered once per window, because a second registration for the
        // same recipient throws. The messenger keeps only a weak reference to the window.
        if (!WeakReferenceMessenger.Default.IsRegistered<MeasurementSetDeletedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<MeasurementSetDeletedMessage>(this, (_, message) =>
            {
                // Messages that arrive before SetViewModel runs are ignored.
                if (ViewModel != null && ViewModel.MeasurementSetId == message.Value)
                {
                    Close();
                }
            });
        }
        
        if (!WeakReferenceMessenger.Default.IsRegistered<MeasurementSetImageChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<MeasurementSetImageChangedMessage>(this, (_, message) =>
            {
                if (ViewModel != null && ViewModel.MeasurementSetId == message.Value)
                {
                    Close();
                }
            });
        }
    }

    private PicturesViewModel? ViewModel => DataContext as PicturesViewModel;

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        var maxWidth = (int)SystemParameters.PrimaryScreenWidth;
        var maxHeight = (int)SystemParameters.PrimaryScreenHeight;
        
        // For example, a width of 2000 on a 1920-wide screen becomes 1820.
        if (Width > maxWidth)
        {
            Width = maxWidth - 100;
        }
        if (Height > maxHeight)
        {
            Height = maxHeight - 100;
        }
    }

    public async Task SetViewModel(PicturesViewModel viewModel)
    {
        DataContext = viewModel;
        if (ViewModel != null)
        {
            await ViewModel.InitializeAsync(this);
        }
    }
}
