using System.Windows.Controls.Primitives;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Messaging;
using MappingTools.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace MappingTools;

/// <summary>
/// The main window: menu, databases, measurements, chart, map and details. Each view takes its
/// view model from the container.
/// </summary>
public partial class MainWindow : Window
{
    private readonly ILogger<MainWindow> _logger;

    private MainViewModel? ViewModel => DataContext as MainViewModel;

    public MainWindow(MainViewModel viewModel, ILogger<MainWindow> logger)
    {
        _logger = logger;
        // Set before InitializeComponent so OnInitialized finds the view model.
        DataContext = viewModel;
        InitializeComponent();

        databaseView.DataContext = App.ServiceProvider.GetService<DataBaseViewModel>();
        dataView.DataContext = App.ServiceProvider.GetService<DataViewModel>();
        chartView.DataContext = App.ServiceProvider.GetService<ChartViewModel>();
        mapControl.DataContext = App.ServiceProvider.GetService<MapViewModel>();
        detailsControl.DataContext = App.ServiceProvider.GetService<DetailsViewModel>();
        mapControl.SetMapDataChangedHandler();

        gridZrm.SelectionChanged += (_, args) => ExecuteCommand(DataViewModel?.MeasurementsZrmSelectedCommand, args);
        gridZrs.SelectionChanged += (_, args) => ExecuteCommand(DataViewModel?.MeasurementsZrsSelectedCommand, args);
        gridZdr.SelectionChanged += (_, args) => ExecuteCommand(DataViewModel?.MeasurementsZdrSelectedCommand, args);
        gridZrm.RowEditEnded += (_, args) => ExecuteCommand(DataViewModel?.EditZrmCommand, args);
        gridZrs.RowEditEnded += (_, args) => ExecuteCommand(DataViewModel?.EditZrsCommand, args);

        // The data view model asks the grid to show a row that the map or chart selected.
        WeakReferenceMessenger.Default.Register<MeasurementScrollIntoViewZrmMessage>(this, (_, message) => ScrollIntoView(gridZrm, message.Value));
        WeakReferenceMessenger.Default.Register<MeasurementScrollIntoViewZrsMessage>(this, (_, message) => ScrollIntoView(gridZrs, message.Value));
        WeakReferenceMessenger.Default.Register<MeasurementScrollIntoViewZdrMessage>(this, (_, message) => ScrollIntoView(gridZdr, message.Value));
    }

    private DataViewModel? DataViewModel => dataView.DataContext as DataViewModel;

    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        // Initializes the child view models too.
        if (ViewModel != null)
        {
            await ViewModel.InitializeAsync(this);
        }
    }

    private static void ExecuteCommand(System.Windows.Input.ICommand? command, object parameter)
    {
        if (command != null && command.CanExecute(parameter))
        {
            command.Execute(parameter);
        }
    }

    private void ScrollIntoView(DataGrid grid, object? item)
    {
        if (item != null)
        {
            Dispatcher.Invoke(() => grid.ScrollIntoView(item));
        }
    }

    /// <summary>
    /// Hands the tree's selection on in the form of a list's selection change: the item left and
    /// the item chosen.
    /// </summary>
    private void DatabaseTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        var removed = e.OldValue != null ? new List<object> { e.OldValue } : new List<object>();
        var added = e.NewValue != null ? new List<object> { e.NewValue } : new List<object>();
        var args = new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removed, added);
        ExecuteCommand((databaseView.DataContext as DataBaseViewModel)?.SelectionChangedCommand, args);
    }
}
