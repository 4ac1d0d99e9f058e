/*
 * Hosts the main window and brokers dialogs for the view models. The constructor restores the
 * saved place and size and gives each child view its own view model from App.ServiceProvider. It
 * forwards grid and tree events to view model commands, and registers handlers on
 * WeakReferenceMessenger.Default through which view models ask for windows, alerts, confirmations,
 * file and drive choices, and theme, language or layout changes. Dialogs get this window or the
 * active one as owner, and answers go back through the message's Reply. OnInitialized starts the
 * main view model's asynchronous setup, and OnClosing stores the window's bounds for the next
 * start.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Controls.Primitives;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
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

    /// <summary>
    /// Null whenever the DataContext is not a MainViewModel; the layout reset and OnInitialized
    /// both skip their work in that case.
    /// </summary>
    private MainViewModel? ViewModel => DataContext as MainViewModel;

    public MainWindow(MainViewModel viewModel, ILogger<MainWindow> logger)
    {
        _logger = logger;
        // Set before InitializeComponent so OnInitialized finds the view model.
        DataContext = viewModel;
        // The named elements used below (the views, grids and map) exist only after this call, so
        // everything that touches them has to follow it.
        InitializeComponent();

        // The window opens where and as large as it was last closed.
        Left = Properties.Settings.Default.WindowLeft;
        Top = Properties.Settings.Default.WindowTop;
        Width = Properties.Settings.Default.WindowWidth;
        Height = Properties.Settings.Default.WindowHeight;
        // The state is set after the bounds, so a window saved as maximized keeps the stored
        // bounds as the size it returns to when restored.
        WindowState = Properties.Settings.Default.WindowState;

        // GetService returns null for an unregistered type, which leaves that view without a
        // DataContext rather than throwing here.
        databaseView.DataContext = App.ServiceProvider.GetService<DataBaseViewModel>();
        dataView.DataContext = App.ServiceProvider.GetService<DataViewModel>();
        chartView.DataContext = App.ServiceProvider.GetService<ChartViewModel>();
        mapControl.DataContext = App.ServiceProvider.GetService<MapViewModel>();
        detailsControl.DataContext = App.ServiceProvider.GetService<DetailsViewModel>();
        mapControl.SetMapDataChangedHandler();

        // DataViewModel is read at each event rather than once here, and ExecuteCommand drops the
        // event when the command is missing or cannot run; the event args themselves are the
        // command parameter.
        gridZrm.SelectionChanged += (_, args) => ExecuteCommand(DataViewModel?.MeasurementsZrmSelectedCommand, args);
        gridZrs.SelectionChanged += (_, args) => ExecuteCommand(DataViewModel?.MeasurementsZrsSelectedCommand, args);
        gridZdr.SelectionChanged += (_, args) => ExecuteCommand(DataViewModel?.MeasurementsZdrSelectedCommand, args);
        // Only the ZRM and ZRS grids report finished row edits; the ZDR grid forwards its
        // selection alone.
        gridZrm.RowEditEnded += (_, args) => ExecuteCommand(DataViewModel?.EditZrmCommand, args);
        gridZrs.RowEditEnded += (_, args) => ExecuteCommand(DataViewModel?.EditZrsCommand, args);

        // The data view model asks the grid to show a row that the map or chart selected.
        WeakReferenceMessenger.Default.Register<MeasurementScrollIntoViewZrmMessage>(this, (_, message) => ScrollIntoView(gridZrm, message.Value));
        WeakReferenceMessenger.Default.Register<MeasurementScrollIntoViewZrsMessage>(this, (_, message) => ScrollIntoView(gridZrs, message.Value));
        WeakReferenceMessenger.Default.Register<MeasurementScrollIntoViewZdrMessage>(this, (_, message) => ScrollIntoView(gridZdr, message.Value));

        // The menus and view models ask for windows and dialogs. Register throws on a duplicate
        // registration for this recipient and message type, hence the guards.
        if (!WeakReferenceMessenger.Default.IsRegistered<OpenSettingsMessage>(this))
        {
            // Init runs before the dialog is shown, and ShowDialog ignores a null window, so a
            // missing registration shows nothing.
            WeakReferenceMessenger.Default.Register<OpenSettingsMessage>(this, (_, _) =>
            {
                var settingsWindow = App.ServiceProvider.GetService<SettingsWindow>();
                settingsWindow?.Init();
                ShowDialog(settingsWindow);
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<CloseSettingsMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<CloseSettingsMessage>(this, (_, _) =>
            {
                // Dispatcher.Invoke runs the close on the window's thread even when the message is
                // sent from another one.
                Dispatcher.Invoke(() => App.ServiceProvider.GetService<SettingsWindow>()?.Close());
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<OpenProfilesMessage>(this))
        {
            // The handler is async void, so the sender's Send returns at the first await; the
            // dialog opens only once InitAsync has finished loading.
            WeakReferenceMessenger.Default.Register<OpenProfilesMessage>(this, async (_, _) =>
            {
                var profilesWindow = App.ServiceProvider.GetService<ProfilesWindow>();
                if (profilesWindow != null)
                {
                    await profilesWindow.InitAsync();
                    ShowDialog(profilesWindow);
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<OpenAboutMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<OpenAboutMessage>(this, (_, _) => ShowDialog(App.ServiceProvider.GetService<AboutWindow>()));
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<OpenCopyMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<OpenCopyMessage>(this, async (_, _) =>
            {
                // The window and its view model are resolved separately, and the window is shown
                // only when both exist and the view model has been handed to it.
                var viewModel = App.ServiceProvider.GetService<CopyViewModel>();
                var copyWindow = App.ServiceProvider.GetService<CopyWindow>();
                if (viewModel != null && copyWindow != null)
                {
                    await copyWindow.SetViewModel(viewModel);
                    ShowDialog(copyWindow);
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<OpenHelpMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<OpenHelpMessage>(this, (_, _) =>
            {
                // Not modal, so the manual stays open beside the program.
                var helpWindow = App.ServiceProvider.GetService<HelpWindow>();
                if (helpWindow != null)
                {
                    // An owned window stays in front of this one and is closed along with it.
                    helpWindow.Owner = this;
                    helpWindow.Show();
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<OpenLogFolderMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<OpenLogFolderMessage>(this, (_, _) =>
            {
                // The folder NLog writes to (appsettings.json).
                var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MappingTools", "Logs");
                // CreateDirectory does nothing if the folder exists, so the folder opens even
                // before anything has been logged.
                Directory.CreateDirectory(logFolder);
                // UseShellExecute lets the shell open the folder path in the file manager; without
                // it Process.Start would try to run the folder as a program.
                Process.Start(new ProcessStartInfo { FileName = logFolder, UseShellExecute = true });
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ExportGoogleEarthMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ExportGoogleEarthMessage>(this, async (_, message) =>
            {
                var viewModel = App.ServiceProvider.GetService<ExportGoogleEarthViewModel>();
                var exportWindow = App.ServiceProvider.GetService<ExportGoogleEarthWindow>();
                if (viewModel != null && exportWindow != null)
                {
                    // The job and database from the message's pair go to the view model first, so
                    // the window binds to a view model that already knows what to export.
                    viewModel.SetJobAndDatabase(message.Value.Item1, message.Value.Item2);
                    await exportWindow.SetViewModelAsync(viewModel);
                    ShowDialog(exportWindow);
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ExportExcelMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ExportExcelMessage>(this, async (_, message) =>
            {
                var exportWindow = App.ServiceProvider.GetService<ExportExcelWindow>();
                if (exportWindow != null)
                {
                    // Unlike the Google Earth export, this window receives the pair itself and
                    // resolves no view model here.
                    await exportWindow.SetJobAndDatabaseAsync(message.Value.Item1, message.Value.Item2);
                    ShowDialog(exportWindow);
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ExportReportMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ExportReportMessage>(this, async (_, message) =>
            {
                var exportWindow = App.ServiceProvider.GetService<ExportReportWindow>();
                if (exportWindow != null)
                {
                    await exportWindow.SetJobAndDatabaseAsync(message.Value.Item1, message.Value.Item2);
                    ShowDialog(exportWindow);
                }
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ShowPicturesMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ShowPicturesMessage>(this, async (_, message) =>
            {
                // Not modal: the window closes itself when its measurement set is deleted or its
                // picture changes.
                var viewModel = App.ServiceProvider.GetService<PicturesViewModel>();
                var picturesWindow = App.ServiceProvider.GetService<PicturesWindow>();
                if (viewModel != null && picturesWindow != null)
                {
                    // The id and the pictures are set before SetViewModel, so the window binds to
                    // data that is already filled in.
                    viewModel.MeasurementSetId = message.Value.Item1;
                    viewModel.SetPictures(message.Value.Item2);
                    await picturesWindow.SetViewModel(viewModel);
                    picturesWindow.Owner = this;
                    picturesWindow.Show();
                }
            });
        }

        // Alerts and questions may come from a view model's background work, hence the Dispatcher;
        // Invoke returns after the dialog, so the sender reads the reply.
        if (!WeakReferenceMessenger.Default.IsRegistered<AlertMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<AlertMessage>(this, (_, message) =>
            {
                Dispatcher.Invoke(() => RadWindow.Alert(new DialogParameters
                {
                    Header = message.Title,
                    Content = message.Message,
                    Owner = ActiveWindow,
                    OkButtonContent = Properties.Text.Button_Ok
                }));
                // The reply is always true; it only tells a waiting sender that the alert has been
                // shown.
                message.Reply(true);
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ConfirmMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ConfirmMessage>(this, (_, message) =>
            {
                Confirm(message.Title, message.Message, message.Reply);
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<DeleteMeasurementMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<DeleteMeasurementMessage>(this, (_, message) =>
            {
                // The localized question gets the number of measurements to delete through
                // string.Format, such as 3 for three selected rows.
                Confirm(Properties.Text.Common_Question, string.Format(Properties.Text.Data_DeleteMeasurement_Question, message.Count), message.Reply);
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<AddPictureMessage>(this))
        {
            // Replies with the chosen picture, or an empty string when cancelled.
            WeakReferenceMessenger.Default.Register<AddPictureMessage>(this, (_, message) =>
            {
                var dialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Pictures|*.jpg;*.jpeg;*.png;*.bmp"
                };
                // ShowDialog returns a bool?, and only true counts as a choice; the Filter limits
                // the list to jpg, jpeg, png and bmp files.
                message.Reply(dialog.ShowDialog(ActiveWindow) == true ? dialog.FileName : string.Empty);
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<UsbDrivePathListMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<UsbDrivePathListMessage>(this, (_, message) =>
            {
                // IsReady drops removable drives without a medium; the reply holds root paths such
                // as "E:\" and is an empty list when none is attached.
                message.Reply(DriveInfo.GetDrives()
                    .Where(drive => drive.DriveType == DriveType.Removable && drive.IsReady)
                    .Select(drive => drive.RootDirectory.FullName)
                    .ToList());
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ThemeChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ThemeChangedMessage>(this, (_, _) =>
            {
                // The stored theme, applied as App.OnStartup applies it, so it matches the next
                // start.
                var light = Properties.Settings.Default.SelectedStyle == (int)SelectedStyle.Light;
                // The dictionary at index 1 is replaced in place, so the other merged dictionaries
                // keep their order and DynamicResource references pick up the new theme's
                // resources.
                Application.Current.Resources.MergedDictionaries[1].Source = new Uri(
                    light ? "Resources/Styles/LightTheme.xaml" : "Resources/Styles/DarkTheme.xaml", UriKind.RelativeOrAbsolute);
                // Telerik's Windows 11 palette is switched with it, so the controls' colours match
                // the program's own theme.
                Windows11Palette.LoadPreset(light ? Windows11Palette.ColorVariation.Light : Windows11Palette.ColorVariation.Dark);
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<LanguageChangedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<LanguageChangedMessage>(this, (_, message) =>
            {
                // The settings only announce the language: it is stored for App.OnStartup and
                // set on the threads for the texts read from now on.
                Properties.Settings.Default.Culture = message.Value;
                // Saved at once, so the choice survives even if the program ends abnormally before
                // closing.
                Properties.Settings.Default.Save();
                var culture = new CultureInfo(message.Value);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                // The default thread cultures reach threads that have no culture of their own,
                // such as pool threads used by background work.
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
            });
        }

        if (!WeakReferenceMessenger.Default.IsRegistered<ResetLayoutMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<ResetLayoutMessage>(this, (_, _) =>
            {
                // The layout settings are the window's place and size and the shown panels; each
                // goes back to its default.
                WindowState = DefaultSetting<WindowState>("WindowState");
                Left = DefaultSetting<double>("WindowLeft");
                Top = DefaultSetting<double>("WindowTop");
                Width = DefaultSetting<double>("WindowWidth");
                Height = DefaultSetting<double>("WindowHeight");
                if (ViewModel != null)
                {
                    // The pinned panels are reset through the view model, so its change
                    // notifications update the layout.
                    ViewModel.IsPinnedDatabase = DefaultSetting<bool>("IsPinnedDatabase");
                    ViewModel.IsPinnedData = DefaultSetting<bool>("IsPinnedData");
                    ViewModel.IsPinnedMap = DefaultSetting<bool>("IsPinnedMap");
                    ViewModel.IsPinnedDetails = DefaultSetting<bool>("IsPinnedDetails");
                }
            });
        }
    }

    /// <summary>
    /// The window in front, which owns the dialogs asked for by another open window.
    /// </summary>
    private Window ActiveWindow => Application.Current.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive) ?? this;

    /// <summary>
    /// ShowDialog blocks until the window closes, so an awaiting handler resumes only after the
    /// dialog is dismissed.
    /// </summary>
    private void ShowDialog(Window? window)
    {
        if (window != null)
        {
            window.Owner = this;
            window.ShowDialog();
        }
    }

    /// <summary>
    /// Anything but an explicit Yes replies false, so the sender always gets an answer.
    /// </summary>
    private void Confirm(string header, string text, Action<bool> reply)
    {
        // The reply is given from Closed, so the sender hears once the dialog shuts; the wrapped
        // text block, 300 wide, keeps long questions from widening the dialog.
        Dispatcher.Invoke(() => RadWindow.Confirm(new DialogParameters
        {
            Header = header,
            Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Width = 300 },
            Closed = (_, args) => reply(args.DialogResult ?? false),
            OkButtonContent = Properties.Text.Button_Yes,
            CancelButtonContent = Properties.Text.Button_No,
            Owner = ActiveWindow
        }));
    }

    /// <summary>
    /// The key must name an existing setting. Its designer default string is converted with the
    /// invariant culture, so "1024.5" becomes 1024.5 as a double even when the current culture uses
    /// a comma, "True" becomes true and "Normal" becomes WindowState.Normal.
    /// </summary>
    private static T DefaultSetting<T>(string key)
    {
        var defaultValue = (string)Properties.Settings.Default.Properties[key]!.DefaultValue;
        return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(defaultValue)!;
    }

    /// <summary>
    /// Null until the constructor assigns the data view's view model, or when the container
    /// returned none.
    /// </summary>
    private DataViewModel? DataViewModel => dataView.DataContext as DataViewModel;

    /// <summary>
    /// As an async void override, WPF goes on setting up the window while InitializeAsync awaits,
    /// so the window can appear before its data is loaded.
    /// </summary>
    protected override async void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);

        // Initializes the child view models too.
        if (ViewModel != null)
        {
            await ViewModel.InitializeAsync(this);
        }
    }

    /// <summary>
    /// Keeps the window's place and size for the next start: the normal window's bounds, and
    /// maximized or normal (a minimized window opens normal).
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);
        Properties.Settings.Default.WindowLeft = RestoreBounds.Left;
        Properties.Settings.Default.WindowTop = RestoreBounds.Top;
        Properties.Settings.Default.WindowWidth = RestoreBounds.Width;
        Properties.Settings.Default.WindowHeight = RestoreBounds.Height;
        Properties.Settings.Default.WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState;
        // Without Save the values last only for this run and the next start would open at the old
        // place.
        Properties.Settings.Default.Save();
    }

    /// <summary>
    /// A click on a chart bar selects the ZDR row at its position.
    /// </summary>
    private void ChartBar_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Only elements whose DataContext is a ChartDataPoint react; the position is sent to
        // whoever selects the matching ZDR row.
        if ((sender as FrameworkElement)?.DataContext is ChartDataPoint point)
        {
            WeakReferenceMessenger.Default.Send(new ChartMeasurementSelectedMessage(point.MeasurementPosition));
        }
    }

    /// <summary>
    /// A null command or a false CanExecute makes the event do nothing.
    /// </summary>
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
            // The message may come from another thread, so the scroll runs on the grid's thread; a
            // null item scrolls nothing.
            Dispatcher.Invoke(() => grid.ScrollIntoView(item));
        }
    }

    /// <summary>
    /// Hands the tree's selection on in the form of a list's selection change: the item left and
    /// the item chosen.
    /// </summary>
    private void DatabaseTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        // On the first selection OldValue is null, so removed is empty and added holds the new
        // item; on clearing, the reverse.
        var removed = e.OldValue != null ? new List<object> { e.OldValue } : new List<object>();
        var added = e.NewValue != null ? new List<object> { e.NewValue } : new List<object>();
        var args = new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removed, added);
        // The view model gets the same args it would get from a list's SelectionChanged, so one
        // command serves both kinds of control.
        ExecuteCommand((databaseView.DataContext as DataBaseViewModel)?.SelectionChangedCommand, args);
    }
}
