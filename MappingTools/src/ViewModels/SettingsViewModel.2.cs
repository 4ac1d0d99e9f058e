/*
 * Loads stored preferences into bindable properties for a settings screen, and writes each hooked
 * property back and announces it through the weak-reference messenger when it changes.
 * InitializeAsync fills the unit lists, theme flags, map values, row heights, USB flags, profile
 * selections and column-visibility sets, then registers for profile-change messages. The
 * _loadingData flag is the state that ties this together: every generated change hook returns
 * early while it is set, so values assigned during loading are neither saved nor broadcast.
 * Column-visibility flags have no per-property hook; a relay command for each column set writes
 * the whole set, saves once, then sends that set's changed message. Theme switching replaces a
 * merged resource dictionary and the Telerik palette at runtime.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MappingTools.ViewModels
{
  public partial class SettingsViewModel : BaseViewModel
  {
    /// <summary>
    /// Reads and writes persisted values by string key. The key strings used throughout are the
    /// storage contract: if a key is renamed in one place but not in its pair, the saved value is
    /// no longer read back.
    /// </summary>
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// Supplies the languages offered in the picker; it is queried once per InitializeAsync call.
    /// </summary>
    private readonly ILanguageService _languageService;
    /// <summary>
    /// Supplies display names for the three geometry columns and their standard counterparts. The
    /// names also label the default-geometry entries that LoadColumns builds.
    /// </summary>
    private readonly IColumnHelperService _columnHelperService;
    /// <summary>
    /// Source of the profile list, fetched in InitializeAsync and again for every
    /// ProfileChangedMessage.
    /// </summary>
    private readonly IProfileService _profileService;
    /// <summary>
    /// Guard shared by all change hooks: while it is true, assigning a property still updates the
    /// binding, but nothing is stored or messaged. The constructor sets it, and InitializeAsync,
    /// ProfileChangedHandler and LoadColumns each clear it on their last step.
    /// </summary>
    private bool _loadingData;

    /// <summary>
    /// Only creates empty objects so that bindings see non-null collections and column sets before
    /// InitializeAsync runs. No stored value is read here.
    /// </summary>
    public SettingsViewModel(ISettingsService settingsService, ILanguageService languageService,
      IColumnHelperService columnHelperService, IProfileService profileService)
    {
      _settingsService = settingsService;
      _languageService = languageService;
      _columnHelperService = columnHelperService;
      _profileService = profileService;
      // Kept on until InitializeAsync finishes, so nothing assigned before then can overwrite a
      // stored setting.
      _loadingData = true;
      Languages = [];
      // The column-set objects are created once and then filled in place by the Load methods. This
      // class never replaces them, so bindings to them stay attached.
      ColumnsZrm = new();
      ColumnsDetailZrm = new();
      ColumnsInfoZrm = new();
      ColumnsZrs = new();
      ColumnsDetailZrs = new();
      ColumnsInfoZrs = new();
      ColumnsZdr = new();
      Profiles = [];
      GeometryTypesZrm = [];
      GeometryTypesZrs = [];
    }

    /// <summary>
    /// Section navigation flags. They are plain bindable bools with no hook, so changing them
    /// stores nothing.
    /// </summary>
    [ObservableProperty]
    private bool _selectedCommon;

    [ObservableProperty]
    private bool _selectedLayout;

    [ObservableProperty]
    private bool _selectedMap;

    [ObservableProperty]
    private bool _selectedUsb;

    [ObservableProperty]
    private bool _selectedZrm;

    [ObservableProperty]
    private bool _selectedZrs;

    [ObservableProperty]
    private bool _selectedZdr;

    [ObservableProperty]
    private bool _selectedProfiles;

    /// <summary>
    /// InitializeAsync assigns a new collection here instead of refilling this one, which raises
    /// the property change so the view rebinds.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private ObservableCollection<Language> _languages;

    [ObservableProperty]
    private Language _languageSelected;
    /// <summary>
    /// Sends the chosen language's Iso2 code to the rest of the app; unlike the unit hooks it
    /// stores nothing itself. Because the guard is on during loading, selecting the match for the
    /// current culture in InitializeAsync sends nothing.
    /// </summary>
    partial void OnLanguageSelectedChanged(Language value)
    {
      if (_loadingData)
        return;

      WeakReferenceMessenger.Default.Send(new LanguageChangedMessage(value.Iso2));
    }

    [ObservableProperty]
    [NotNull]
    private ObservableCollection<Temperature> _temperatures;

    [ObservableProperty]
    private Temperature _selectedTemperature;
    /// <summary>
    /// Stores the unit's enum value as an int under TemperatureUnit and broadcasts the unit. A null
    /// selection is neither stored nor sent.
    /// </summary>
    partial void OnSelectedTemperatureChanged(Temperature value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        // Stored before the message goes out, so a receiver that reads the setting already gets
        // the new unit.
        _settingsService.SetAndSave("TemperatureUnit", (int)value.Unit);
        WeakReferenceMessenger.Default.Send(new TemperatureUnitChangedMessage(value.Unit));
      }
    }

    [ObservableProperty]
    [NotNull]
    private ObservableCollection<Distance> _distances;

    [ObservableProperty]
    private Distance _selectedDistance;
    /// <summary>
    /// Same pattern as the temperature hook: the int value of the unit goes under DistanceUnit, and
    /// a null selection is ignored.
    /// </summary>
    partial void OnSelectedDistanceChanged(Distance value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        _settingsService.SetAndSave("DistanceUnit", (int)value.Unit);
        WeakReferenceMessenger.Default.Send(new DistanceUnitChangedMessage(value.Unit));
      }
    }

    [ObservableProperty]
    [NotNull]
    private ObservableCollection<Speed> _speeds;

    [ObservableProperty]
    private Speed _selectedSpeed;
    /// <summary>
    /// Same pattern under SpeedUnit, with its own typed message carrying the unit.
    /// </summary>
    partial void OnSelectedSpeedChanged(Speed value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        _settingsService.SetAndSave("SpeedUnit", (int)value.Unit);
        WeakReferenceMessenger.Default.Send(new SpeedUnitChangedMessage(value.Unit));
      }
    }

    [ObservableProperty]
    [NotNull]
    private ObservableCollection<DecimalSeparator> _decimalSeparators;

    /// <summary>
    /// Chosen from the stored DecimalSeparatorUnit during InitializeAsync.
    /// </summary>
    [ObservableProperty]
    private DecimalSeparator _selectedDecimalSeparator;

    /// <summary>
    /// Mirror flags for the theme toggle. SwitchTheme always sets them opposite to each other.
    /// InitializeAsync derives both from SelectedStyle, so a stored value that is neither Dark nor
    /// Light leaves both false.
    /// </summary>
    [ObservableProperty]
    private bool _isDarkMode;

    [ObservableProperty]
    private bool _isLightMode;

    /// <summary>
    /// Rebuilt by LoadColumns as three entries numbered 0 to 2, labelled with the current geometry
    /// column names.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private ObservableCollection<GeometryType> _geometryTypesZrm;

    [ObservableProperty]
    private GeometryType _selectedGeometryTypeZrm;
    /// <summary>
    /// Stores the chosen geometry number under MapDefaultGeometryZrm and broadcasts it. It reads
    /// value.GeometryNumber directly, so it expects a non-null selection whenever the guard is off.
    /// </summary>
    partial void OnSelectedGeometryTypeZrmChanged(GeometryType value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("MapDefaultGeometryZrm", value.GeometryNumber);
      WeakReferenceMessenger.Default.Send(new MapGeometryZrmChangedMessage(value.GeometryNumber));
    }

    [ObservableProperty]
    [NotNull]
    private ObservableCollection<GeometryType> _geometryTypesZrs;

    [ObservableProperty]
    private GeometryType _selectedGeometryTypeZrs;
    /// <summary>
    /// Same as the Zrm hook, but it stores under MapDefaultGeometryZrs and sends the Zrs message
    /// type.
    /// </summary>
    partial void OnSelectedGeometryTypeZrsChanged(GeometryType value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("MapDefaultGeometryZrs", value.GeometryNumber);
      WeakReferenceMessenger.Default.Send(new MapGeometryZrsChangedMessage(value.GeometryNumber));
    }

    [ObservableProperty]
    private double _openStreetMapOpacity1;
    /// <summary>
    /// Each of the three opacity hooks stores under its own key and sends the generic
    /// SettingsChangedMessage. That message carries no value, so receivers must read the setting
    /// again to learn the new opacity.
    /// </summary>
    partial void OnOpenStreetMapOpacity1Changed(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("OpenStreetMapOpacity1", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    [ObservableProperty]
    private double _openStreetMapOpacity2;
    /// <summary>
    /// Same pattern as OpenStreetMapOpacity1, under the key OpenStreetMapOpacity2.
    /// </summary>
    partial void OnOpenStreetMapOpacity2Changed(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("OpenStreetMapOpacity2", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    [ObservableProperty]
    private double _openStreetMapOpacity3;
    /// <summary>
    /// Same pattern under OpenStreetMapOpacity3. InitializeAsync passes 0.0 as the default for this
    /// key.
    /// </summary>
    partial void OnOpenStreetMapOpacity3Changed(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("OpenStreetMapOpacity3", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    [ObservableProperty]
    private double _defaultZoomLevel;
    /// <summary>
    /// Stores under MapDefaultZoom, the key InitializeAsync reads with 4.0 passed as default.
    /// Unlike the opacity hooks, the message carries the new value.
    /// </summary>
    partial void OnDefaultZoomLevelChanged(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("MapDefaultZoom", value);
      WeakReferenceMessenger.Default.Send(new DefaultZoomLevelChangedMessage(value));
    }

    [ObservableProperty]
    private bool _mapShowZoomBar;
    /// <summary>
    /// Stores the zoom-bar flag under MapShowZoomBar. The typed message carries the flag, so
    /// receivers need not read the setting.
    /// </summary>
    partial void OnMapShowZoomBarChanged(bool value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("MapShowZoomBar", value);
      WeakReferenceMessenger.Default.Send(new MapShowZoombarChangedMessage(value));
    }

    [ObservableProperty]
    private bool _mapShowMinimap;
    /// <summary>
    /// Same pattern for the minimap flag under MapShowMinimap.
    /// </summary>
    partial void OnMapShowMinimapChanged(bool value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("MapShowMinimap", value);
      WeakReferenceMessenger.Default.Send(new MapShowMinimapChangedMessage(value));
    }

    /// <summary>
    /// Visibility sets for the Zrm grid, detail view and info view. The Load methods fill their
    /// flags, and the matching Save methods write them back; a relay command calls each Save
    /// method.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private ColumnsZrm _columnsZrm;

    [ObservableProperty]
    [NotNull]
    private ColumnsDetailZrm _columnsDetailZrm;

    [ObservableProperty]
    [NotNull]
    private ColumnsInfoZrm _columnsInfoZrm;

    /// <summary>
    /// Every hooked value is stored as it changes, and each column command saves its set, so
    /// closing the dialog is all that is left to do.
    /// </summary>
    [RelayCommand]
    public void Save()
    {
      WeakReferenceMessenger.Default.Send(new CloseSettingsMessage());
    }

    /// <summary>
    /// Sends the same close message as Save. Nothing is rolled back, because changed values were
    /// already written when they changed.
    /// </summary>
    [RelayCommand]
    public void Cancel()
    {
      WeakReferenceMessenger.Default.Send(new CloseSettingsMessage());
    }

    /// <summary>
    /// Display names of the Zrm geometry columns, fetched in LoadColumnSettingsZrm. LoadColumns
    /// reuses them as the labels of GeometryTypesZrm.
    /// </summary>
    [ObservableProperty]
    private string _columnZrm1;

    [ObservableProperty]
    private string _columnZrm2;

    [ObservableProperty]
    private string _columnZrm3;

    /// <summary>
    /// Display names of the Zrm standard geometry columns for indices 0 to 2.
    /// </summary>
    [ObservableProperty]
    private string _columnStandardZrm1;

    [ObservableProperty]
    private string _columnStandardZrm2;

    [ObservableProperty]
    private string _columnStandardZrm3;

    /// <summary>
    /// Acts only on the exact strings Dark and Light. Any other argument, or asking for the theme
    /// already active, changes nothing. Each branch sets the flags, stores the theme, replaces the
    /// resources, and only then sends ThemeChangedMessage, so listeners react after the new
    /// resources are in place.
    /// </summary>
    [RelayCommand]
    public void SwitchTheme(string theme)
    {
      if (theme == "Dark" && !IsDarkMode)
      {
        IsDarkMode = true;
        IsLightMode = false;
        // Stored as the enum's int value under SelectedStyle, the key InitializeAsync reads back
        // into the two flags.
        _settingsService.SetAndSave("SelectedStyle", (int)AppTheme.Dark);
        // Replaces the source of the second merged dictionary. The application's
        // MergedDictionaries must hold the theme dictionary at index 1; otherwise another
        // dictionary is overwritten, or an out-of-range exception occurs when fewer than two
        // exist.
        Application.Current.Resources.MergedDictionaries[1].Source = new System.Uri("Resources/Styles/DarkTheme.xaml", System.UriKind.RelativeOrAbsolute);
        // Switches the Telerik Windows11 palette to the matching variation so those controls
        // follow the same theme.
        Telerik.Windows.Controls.Windows11Palette.LoadPreset(Telerik.Windows.Controls.Windows11Palette.ColorVariation.Dark);
        WeakReferenceMessenger.Default.Send(new ThemeChangedMessage());
      }

      // Checked separately from the Dark branch, but theme can equal only one of the two strings,
      // so at most one branch runs per call.
      if (theme == "Light" && !IsLightMode)
      {
        IsDarkMode = false;
        IsLightMode = true;
        _settingsService.SetAndSave("SelectedStyle", (int)AppTheme.Light);
        Application.Current.Resources.MergedDictionaries[1].Source = new System.Uri("Resources/Styles/LightTheme.xaml", System.UriKind.RelativeOrAbsolute);
        Telerik.Windows.Controls.Windows11Palette.LoadPreset(Telerik.Windows.Controls.Windows11Palette.ColorVariation.Light);
        WeakReferenceMessenger.Default.Send(new ThemeChangedMessage());
      }
    }

    /// <summary>
    /// Only signals receivers to reset their layout; this view model keeps no layout state of its
    /// own.
    /// </summary>
    [RelayCommand]
    private void ResetLayout()
    {
      WeakReferenceMessenger.Default.Send(new ResetLayoutMessage());
    }

    /// <summary>
    /// Loads every stored value into the properties with the guard on, then clears it, so hooks
    /// react only to later user changes. The order matters: Profiles is fetched before the slot
    /// selections that search it, and the guard is cleared as the final step.
    /// </summary>
    public override async Task InitializeAsync(object sender)
    {
      await base.InitializeAsync(sender);

      // Awaiting a short delay returns control to the caller before any setting is read. The rest
      // runs as a continuation, on the captured context when one exists.
      await Task.Delay(1);
      // Set again so that a repeated call, made after an earlier run cleared the guard, still
      // loads without saving.
      _loadingData = true;
      Languages = new ObservableCollection<Language>(_languageService.GetAll());
      // Matches the language whose Iso2 equals the current culture's two-letter name, ignoring
      // case. For example, a culture whose two-letter name is de matches an entry with Iso2 DE. If
      // no entry matches, LanguageSelected is null.
      LanguageSelected = Languages.FirstOrDefault(c => c.Iso2.ToLowerInvariant() == CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLowerInvariant());

      Temperatures = new ObservableCollection<Temperature>(UnitGenerator.GetTemperatures());
      // The stored unit is fetched through Get for each candidate, with CelsiusCentigrade passed
      // as the default. If no candidate matches, the selection is null.
      SelectedTemperature = Temperatures.FirstOrDefault(c => c.Unit == _settingsService.Get<TemperatureUnit>("TemperatureUnit", TemperatureUnit.CelsiusCentigrade));

      Distances = new ObservableCollection<Distance>(UnitGenerator.GetDistances());
      SelectedDistance = Distances.FirstOrDefault(c => c.Unit == _settingsService.Get<DistanceUnit>("DistanceUnit", DistanceUnit.Meters));

      Speeds = new ObservableCollection<Speed>(UnitGenerator.GetSpeeds());
      SelectedSpeed = Speeds.FirstOrDefault(c => c.Unit == _settingsService.Get<SpeedUnit>("SpeedUnit", SpeedUnit.MetersPerSecond));

      DecimalSeparators = new ObservableCollection<DecimalSeparator>(UnitGenerator.GetDecimalSeparators());
      // Same lookup pattern, keyed by DecimalSeparatorUnit with Default passed as the fallback
      // value.
      SelectedDecimalSeparator = DecimalSeparators.FirstOrDefault(c => c.Unit == _settingsService.Get<DecimalSeparatorUnit>("DecimalSeparatorUnit", DecimalSeparatorUnit.Default));

      // Only the flags are set here. The resource dictionary and the Telerik palette change only
      // in SwitchTheme.
      IsDarkMode = _settingsService.Get<AppTheme>("SelectedStyle", AppTheme.Light) == AppTheme.Dark;
      IsLightMode = _settingsService.Get<AppTheme>("SelectedStyle", AppTheme.Light) == AppTheme.Light;

      // Map section
      OpenStreetMapOpacity1 = _settingsService.Get("OpenStreetMapOpacity1", 1.0);
      OpenStreetMapOpacity2 = _settingsService.Get("OpenStreetMapOpacity2", 0.5);
      OpenStreetMapOpacity3 = _settingsService.Get("OpenStreetMapOpacity3", 0.0);
      // 4.0 is the default passed for MapDefaultZoom. Because the guard is on, these assignments
      // do not send the zoom, zoom-bar or minimap messages.
      DefaultZoomLevel = _settingsService.Get("MapDefaultZoom", 4.0);
      MapShowZoomBar = _settingsService.Get("MapShowZoomBar", true);
      MapShowMinimap = _settingsService.Get("MapShowMinimap", true);

      // Row heights
      RowHeightZrm = _settingsService.Get("Data_RowHeight_Zrm", 41.0);
      RowHeightDetailZrm = _settingsService.Get("Detail_RowHeight_Zrm", 41.0);
      RowHeightInfoZrm = _settingsService.Get("Info_RowHeight_Zrm", 41.0);
      RowHeightZrs = _settingsService.Get("Data_RowHeight_Zrs", 41.0);
      RowHeightDetailZrs = _settingsService.Get("Detail_RowHeight_Zrs", 41.0);
      RowHeightInfoZrs = _settingsService.Get("Info_RowHeight_Zrs", 41.0);
      // Each key here must match the one its RowHeight hook writes. All seven pass 41.0 as the
      // default.
      RowHeightZdr = _settingsService.Get("Data_RowHeight_Zdr", 41.0);

      // USB
      UsbAutoOpen = _settingsService.Get("USB_AutoOpen", false);
      // The USB flags are read with false passed as the default, so both options start off when
      // nothing is passed back for them.
      UsbAllowDirectAccess = _settingsService.Get("USB_AllowDirectAccess", false);

      // Fetched before the slot selections below, which search this list.
      Profiles = await _profileService.GetAsync();

      var profileZrm0 = _settingsService.Get("Profile_Zrm_0", Guid.Empty);
      // Looks for the profile whose Id is stored for this slot. If none matches, the first profile
      // is shown instead, or null if the list is empty. The fallback is not written back, because
      // the guard is still on. The six assignments below follow the same rule.
      SelectedProfileZrm0 = Profiles.FirstOrDefault(c => c.Id == profileZrm0) ?? Profiles.FirstOrDefault();

      var profileZrm1 = _settingsService.Get("Profile_Zrm_1", Guid.Empty);
      SelectedProfileZrm1 = Profiles.FirstOrDefault(c => c.Id == profileZrm1) ?? Profiles.FirstOrDefault();

      var profileZrm2 = _settingsService.Get("Profile_Zrm_2", Guid.Empty);
      SelectedProfileZrm2 = Profiles.FirstOrDefault(c => c.Id == profileZrm2) ?? Profiles.FirstOrDefault();

      var profileZrs0 = _settingsService.Get("Profile_Zrs_0", Guid.Empty);
      SelectedProfileZrs0 = Profiles.FirstOrDefault(c => c.Id == profileZrs0) ?? Profiles.FirstOrDefault();

      var profileZrs1 = _settingsService.Get("Profile_Zrs_1", Guid.Empty);
      SelectedProfileZrs1 = Profiles.FirstOrDefault(c => c.Id == profileZrs1) ?? Profiles.FirstOrDefault();

      var profileZrs2 = _settingsService.Get("Profile_Zrs_2", Guid.Empty);
      SelectedProfileZrs2 = Profiles.FirstOrDefault(c => c.Id == profileZrs2) ?? Profiles.FirstOrDefault();

      var profileZdr = _settingsService.Get("Profile_Zdr", Guid.Empty);
      SelectedProfileZdr = Profiles.FirstOrDefault(c => c.Id == profileZdr) ?? Profiles.FirstOrDefault();

      // Makes every initialisation open the dialog on the common section.
      ResetMenu();
      // LoadColumns turns the guard on around its own work and clears it on return. From here on,
      // nothing else in this method assigns a hooked property.
      LoadColumns();

      // Registering the same recipient twice for one message type makes WeakReferenceMessenger
      // throw, so a repeated initialisation checks first. The messenger keeps only a weak
      // reference to this recipient.
      if (!WeakReferenceMessenger.Default.IsRegistered<ProfileChangedMessage>(this))
      {
        WeakReferenceMessenger.Default.Register<ProfileChangedMessage>(this, ProfileChangedHandler);
      }

      // Cleared last; from now on, each change to a hooked property is saved and broadcast.
      _loadingData = false;
    }

    /// <summary>
    /// Handles ProfileChangedMessage by reloading the profile list and resolving all seven slot
    /// selections again from the stored Ids. A slot whose profile is no longer in the list falls
    /// back to the first profile, or to null if the list is empty.
    /// </summary>
    private async void ProfileChangedHandler(object recipient, ProfileChangedMessage message)
    {
      // The guard stays on across both awaits, so a user change to any hooked property during the
      // 100 ms delay or the fetch is not saved. The handler then clears the guard whatever its
      // state was before.
      _loadingData = true;
      await Task.Delay(100);
      // A new list replaces Profiles, so the bound pickers see a new source. The selections are
      // therefore assigned again below from the stored Ids rather than kept.
      Profiles = await _profileService.GetAsync();

      var profileZrm0 = _settingsService.Get("Profile_Zrm_0", Guid.Empty);
      SelectedProfileZrm0 = Profiles.FirstOrDefault(c => c.Id == profileZrm0) ?? Profiles.FirstOrDefault();

      var profileZrm1 = _settingsService.Get("Profile_Zrm_1", Guid.Empty);
      SelectedProfileZrm1 = Profiles.FirstOrDefault(c => c.Id == profileZrm1) ?? Profiles.FirstOrDefault();

      var profileZrm2 = _settingsService.Get("Profile_Zrm_2", Guid.Empty);
      SelectedProfileZrm2 = Profiles.FirstOrDefault(c => c.Id == profileZrm2) ?? Profiles.FirstOrDefault();

      var profileZrs0 = _settingsService.Get("Profile_Zrs_0", Guid.Empty);
      SelectedProfileZrs0 = Profiles.FirstOrDefault(c => c.Id == profileZrs0) ?? Profiles.FirstOrDefault();

      var profileZrs1 = _settingsService.Get("Profile_Zrs_1", Guid.Empty);
      SelectedProfileZrs1 = Profiles.FirstOrDefault(c => c.Id == profileZrs1) ?? Profiles.FirstOrDefault();

      var profileZrs2 = _settingsService.Get("Profile_Zrs_2", Guid.Empty);
      SelectedProfileZrs2 = Profiles.FirstOrDefault(c => c.Id == profileZrs2) ?? Profiles.FirstOrDefault();

      var profileZdr = _settingsService.Get("Profile_Zdr", Guid.Empty);
      SelectedProfileZdr = Profiles.FirstOrDefault(c => c.Id == profileZdr) ?? Profiles.FirstOrDefault();

      _loadingData = false;
    }

    /// <summary>
    /// Called from InitializeAsync. Afterwards exactly one section flag, SelectedCommon, is true.
    /// </summary>
    public void ResetMenu()
    {
      SelectedCommon = true;
      SelectedLayout = false;
      SelectedMap = false;
      SelectedUsb = false;
      SelectedZrm = false;
      SelectedZrs = false;
      SelectedZdr = false;
      SelectedProfiles = false;
    }

    /// <summary>
    /// Fills all seven column-visibility sets from settings, then rebuilds the two default-geometry
    /// lists. The Zrm and Zrs Load calls must run first, because they fetch the column names that
    /// label the list entries.
    /// </summary>
    public void LoadColumns()
    {
      LoadColumnSettingsZrm();
      LoadColumnDetailSettingsZrm();
      LoadColumnInfoSettingsZrm();

      LoadColumnSettingsZrs();
      LoadColumnDetailSettingsZrs();
      LoadColumnInfoSettingsZrs();

      LoadColumnSettingsZdr();

      // The guard is turned on only around the list rebuild, because replacing the lists and
      // selecting in them would otherwise fire the geometry hooks. On return it is false, whatever
      // it was on entry.
      _loadingData = true;
      // Entries 0, 1 and 2 are the numbers stored under MapDefaultGeometryZrm. Each entry is
      // labelled with the name fetched for the same index from GetGeometryColumnNameZrm.
      GeometryTypesZrm =
      [
        new (0, ColumnZrm1), new (1, ColumnZrm2), new (2, ColumnZrm3),
      ];

      var geoType = _settingsService.Get("MapDefaultGeometryZrm", 0);
      // Picks the entry whose number is stored, with 0 passed as the default. A stored 5, for
      // example, matches none of 0 to 2 and leaves the selection null.
      SelectedGeometryTypeZrm = GeometryTypesZrm.FirstOrDefault(c => c.GeometryNumber == geoType);

      // Built the same way from the Zrs geometry labels, so the Zrm and Zrs defaults are stored
      // and chosen independently.
      GeometryTypesZrs =
      [
        new (0, ColumnZrs1), new (1, ColumnZrs2), new (2, ColumnZrs3),
      ];

      var geoTypeZrs = _settingsService.Get("MapDefaultGeometryZrs", 0);
      // Same lookup for Zrs; a stored number outside 0 to 2 leaves the selection null.
      SelectedGeometryTypeZrs = GeometryTypesZrs.FirstOrDefault(c => c.GeometryNumber == geoTypeZrs);
      _loadingData = false;
    }

    /// <summary>
    /// Reads every Zrm grid column flag with its own default, and fetches the geometry column
    /// labels as it goes. None of these assignments has a hook, so nothing is saved here.
    /// </summary>
    private void LoadColumnSettingsZrm()
    {
      // Column telerik
      ColumnsZrm.Zrm_GeometryValue1 = _settingsService.Get("Zrm_GeometryValue1", true);
      // Labels come from the helper by geometry index 0 to 2. They are read here so that
      // LoadColumns can reuse them for GeometryTypesZrm.
      ColumnZrm1 = _columnHelperService.GetGeometryColumnNameZrm(0);
      ColumnsZrm.Zrm_GeometryValue2 = _settingsService.Get("Zrm_GeometryValue2", true);
      ColumnZrm2 = _columnHelperService.GetGeometryColumnNameZrm(1);
      // The third geometry value defaults to hidden, unlike the first two.
      ColumnsZrm.Zrm_GeometryValue3 = _settingsService.Get("Zrm_GeometryValue3", false);
      ColumnZrm3 = _columnHelperService.GetGeometryColumnNameZrm(2);
      ColumnsZrm.Zrm_MeasurementCount = _settingsService.Get("Zrm_MeasurementCount", true);
      ColumnsZrm.Zrm_Serial = _settingsService.Get("Zrm_Serial", true);
      ColumnsZrm.Zrm_DateTime = _settingsService.Get("Zrm_DateTime", true);
      ColumnsZrm.Zrm_IsOnStandard = _settingsService.Get("Zrm_IsOnStandard", false);
      ColumnsZrm.Zrm_UserName = _settingsService.Get("Zrm_UserName", true);
      ColumnsZrm.Zrm_AirHumidity = _settingsService.Get("Zrm_AirHumidity", true);
      ColumnsZrm.Zrm_GPSLong = _settingsService.Get("Zrm_GPSLong", true);
      ColumnsZrm.Zrm_GPSLat = _settingsService.Get("Zrm_GPSLat", true);
      ColumnsZrm.Zrm_GPSAltitude = _settingsService.Get("Zrm_GPSAltitude", true);
      ColumnsZrm.Zrm_GPSHdop = _settingsService.Get("Zrm_GPSHdop", false);
      ColumnsZrm.Zrm_GPSSatCount = _settingsService.Get("Zrm_GPSSatCount", false);
      ColumnsZrm.Zrm_GPSIsValid = _settingsService.Get("Zrm_GPSIsValid", false);
      ColumnsZrm.Zrm_InclinoX = _settingsService.Get("Zrm_InclinoX", true);
      ColumnsZrm.Zrm_InclinoY = _settingsService.Get("Zrm_InclinoY", true);
      ColumnsZrm.Zrm_CompassAzimut = _settingsService.Get("Zrm_CompassAzimut", true);
      ColumnsZrm.Zrm_AirTemperature = _settingsService.Get("Zrm_AirTemperature", true);
      ColumnsZrm.Zrm_GeometryValue1Standard = _settingsService.Get("Zrm_GeometryValue1Standard", true);
      // Standard labels come from the helper's separate method, by the same indices 0 to 2.
      ColumnStandardZrm1 = _columnHelperService.GetGeometryColumnNameStandardZrm(0);
      ColumnsZrm.Zrm_GeometryValue2Standard = _settingsService.Get("Zrm_GeometryValue2Standard", true);
      ColumnStandardZrm2 = _columnHelperService.GetGeometryColumnNameStandardZrm(1);
      ColumnsZrm.Zrm_GeometryValue3Standard = _settingsService.Get("Zrm_GeometryValue3Standard", true);
      ColumnStandardZrm3 = _columnHelperService.GetGeometryColumnNameStandardZrm(2);
      ColumnsZrm.Zrm_Location = _settingsService.Get("Zrm_Location", true);
      ColumnsZrm.Zrm_Street = _settingsService.Get("Zrm_Street", true);
      ColumnsZrm.Zrm_Position = _settingsService.Get("Zrm_Position", true);
      ColumnsZrm.Zrm_Section = _settingsService.Get("Zrm_Section", true);
      ColumnsZrm.Zrm_Direction = _settingsService.Get("Zrm_Direction", true);
      ColumnsZrm.Zrm_Line = _settingsService.Get("Zrm_Line", true);
      ColumnsZrm.Zrm_Type = _settingsService.Get("Zrm_Type", true);
      ColumnsZrm.Zrm_MarkingMaterialManufacturer = _settingsService.Get("Zrm_MarkingMaterialManufacturer", true);
      ColumnsZrm.Zrm_MarkingMaterialProduct = _settingsService.Get("Zrm_MarkingMaterialProduct", true);
      ColumnsZrm.Zrm_MarkingMaterialCertificate = _settingsService.Get("Zrm_MarkingMaterialCertificate", true);
      ColumnsZrm.Zrm_MarkingMaterialNumber = _settingsService.Get("Zrm_MarkingMaterialNumber", true);
      ColumnsZrm.Zrm_GritMaterialBeads = _settingsService.Get("Zrm_GritMaterialBeads", true);
      ColumnsZrm.Zrm_GritMaterialType = _settingsService.Get("Zrm_GritMaterialType", true);
      ColumnsZrm.Zrm_GritMaterialMixture = _settingsService.Get("Zrm_GritMaterialMixture", true);
      ColumnsZrm.Zrm_GritMaterialNumber = _settingsService.Get("Zrm_GritMaterialNumber", true);
      ColumnsZrm.Zrm_GripMaterialManufacturer = _settingsService.Get("Zrm_GripMaterialManufacturer", true);
      ColumnsZrm.Zrm_GripMaterialProduct = _settingsService.Get("Zrm_GripMaterialProduct", true);
      ColumnsZrm.Zrm_GripMaterialType = _settingsService.Get("Zrm_GripMaterialType", true);
      ColumnsZrm.Zrm_GripMaterialNumber = _settingsService.Get("Zrm_GripMaterialNumber", true);
      ColumnsZrm.Zrm_Remarks = _settingsService.Get("Zrm_Remarks", true);
      ColumnsZrm.Zrm_Picture = _settingsService.Get("Zrm_Picture", false);
    }

    [RelayCommand]
    private void ZrmColumnChanged()
    {
      SaveColumnSettingsZrm();
      WeakReferenceMessenger.Default.Send(new ColumnsZrmChangedMessage());
    }

    /// <summary>
    /// Copies every ColumnsZrm flag to its key with Set and calls Save once at the end, instead of
    /// one SetAndSave per flag. Each key must equal the one LoadColumnSettingsZrm reads.
    /// </summary>
    private void SaveColumnSettingsZrm()
    {
      _settingsService.Set("Zrm_GeometryValue1", ColumnsZrm.Zrm_GeometryValue1);
      _settingsService.Set("Zrm_GeometryValue2", ColumnsZrm.Zrm_GeometryValue2);
      _settingsService.Set("Zrm_GeometryValue3", ColumnsZrm.Zrm_GeometryValue3);
      _settingsService.Set("Zrm_MeasurementCount", ColumnsZrm.Zrm_MeasurementCount);
      _settingsService.Set("Zrm_Serial", ColumnsZrm.Zrm_Serial);
      _settingsService.Set("Zrm_DateTime", ColumnsZrm.Zrm_DateTime);
      _settingsService.Set("Zrm_IsOnStandard", ColumnsZrm.Zrm_IsOnStandard);
      _settingsService.Set("Zrm_UserName", ColumnsZrm.Zrm_UserName);
      _settingsService.Set("Zrm_AirHumidity", ColumnsZrm.Zrm_AirHumidity);
      _settingsService.Set("Zrm_GPSLong", ColumnsZrm.Zrm_GPSLong);
      _settingsService.Set("Zrm_GPSLat", ColumnsZrm.Zrm_GPSLat);
      _settingsService.Set("Zrm_GPSAltitude", ColumnsZrm.Zrm_GPSAltitude);
      _settingsService.Set("Zrm_GPSHdop", ColumnsZrm.Zrm_GPSHdop);
      _settingsService.Set("Zrm_GPSSatCount", ColumnsZrm.Zrm_GPSSatCount);
      _settingsService.Set("Zrm_GPSIsValid", ColumnsZrm.Zrm_GPSIsValid);
      _settingsService.Set("Zrm_InclinoX", ColumnsZrm.Zrm_InclinoX);
      _settingsService.Set("Zrm_InclinoY", ColumnsZrm.Zrm_InclinoY);
      _settingsService.Set("Zrm_CompassAzimut", ColumnsZrm.Zrm_CompassAzimut);
      _settingsService.Set("Zrm_AirTemperature", ColumnsZrm.Zrm_AirTemperature);
      _settingsService.Set("Zrm_GeometryValue1Standard", ColumnsZrm.Zrm_GeometryValue1Standard);
      _settingsService.Set("Zrm_GeometryValue2Standard", ColumnsZrm.Zrm_GeometryValue2Standard);
      _settingsService.Set("Zrm_GeometryValue3Standard", ColumnsZrm.Zrm_GeometryValue3Standard);
      _settingsService.Set("Zrm_Location", ColumnsZrm.Zrm_Location);
      _settingsService.Set("Zrm_Street", ColumnsZrm.Zrm_Street);
      _settingsService.Set("Zrm_Position", ColumnsZrm.Zrm_Position);
      _settingsService.Set("Zrm_Section", ColumnsZrm.Zrm_Section);
      _settingsService.Set("Zrm_Direction", ColumnsZrm.Zrm_Direction);
      _settingsService.Set("Zrm_Line", ColumnsZrm.Zrm_Line);
      _settingsService.Set("Zrm_Type", ColumnsZrm.Zrm_Type);
      _settingsService.Set("Zrm_MarkingMaterialManufacturer", ColumnsZrm.Zrm_MarkingMaterialManufacturer);
      _settingsService.Set("Zrm_MarkingMaterialProduct", ColumnsZrm.Zrm_MarkingMaterialProduct);
      _settingsService.Set("Zrm_MarkingMaterialCertificate", ColumnsZrm.Zrm_MarkingMaterialCertificate);
      _settingsService.Set("Zrm_MarkingMaterialNumber", ColumnsZrm.Zrm_MarkingMaterialNumber);
      _settingsService.Set("Zrm_GritMaterialBeads", ColumnsZrm.Zrm_GritMaterialBeads);
      _settingsService.Set("Zrm_GritMaterialType", ColumnsZrm.Zrm_GritMaterialType);
      _settingsService.Set("Zrm_GritMaterialMixture", ColumnsZrm.Zrm_GritMaterialMixture);
      _settingsService.Set("Zrm_GritMaterialNumber", ColumnsZrm.Zrm_GritMaterialNumber);
      _settingsService.Set("Zrm_GripMaterialManufacturer", ColumnsZrm.Zrm_GripMaterialManufacturer);
      _settingsService.Set("Zrm_GripMaterialProduct", ColumnsZrm.Zrm_GripMaterialProduct);
      _settingsService.Set("Zrm_GripMaterialType", ColumnsZrm.Zrm_GripMaterialType);
      _settingsService.Set("Zrm_GripMaterialNumber", ColumnsZrm.Zrm_GripMaterialNumber);
      _settingsService.Set("Zrm_Remarks", ColumnsZrm.Zrm_Remarks);
      _settingsService.Set("Zrm_Picture", ColumnsZrm.Zrm_Picture);
      // One Save persists all of the Set calls above together.
      _settingsService.Save();
    }

    /// <summary>
    /// Zrs visibility sets, created in the constructor and filled in place by their Load methods.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private ColumnsZrs _columnsZrs;

    [ObservableProperty]
    [NotNull]
    private ColumnsDetailZrs _columnsDetailZrs;

    [ObservableProperty]
    [NotNull]
    private ColumnsInfoZrs _columnsInfoZrs;

    /// <summary>
    /// Display names of the Zrs geometry columns; LoadColumns reuses them as the labels of
    /// GeometryTypesZrs.
    /// </summary>
    [ObservableProperty]
    private string _columnZrs1;

    [ObservableProperty]
    private string _columnZrs2;

    [ObservableProperty]
    private string _columnZrs3;

    /// <summary>
    /// Display names of the Zrs standard geometry columns for indices 0 to 2.
    /// </summary>
    [ObservableProperty]
    private string _columnStandardZrs1;

    [ObservableProperty]
    private string _columnStandardZrs2;

    [ObservableProperty]
    private string _columnStandardZrs3;

    [RelayCommand]
    private void ZrsColumnChanged()
    {
      SaveColumnSettingsZrs();
      WeakReferenceMessenger.Default.Send(new ColumnsZrsChangedMessage());
    }

    /// <summary>
    /// Detail-view flags use the grid key with a _Detail suffix, so they are stored apart from the
    /// grid flags of the same name. Hiding a column in the grid leaves the detail view unchanged.
    /// </summary>
    private void LoadColumnDetailSettingsZrm()
    {
      ColumnsDetailZrm.Zrm_GeometryValue1 = _settingsService.Get("Zrm_GeometryValue1_Detail", true);
      ColumnsDetailZrm.Zrm_GeometryValue2 = _settingsService.Get("Zrm_GeometryValue2_Detail", true);
      ColumnsDetailZrm.Zrm_GeometryValue3 = _settingsService.Get("Zrm_GeometryValue3_Detail", false);
      ColumnsDetailZrm.Zrm_MeasurementNumber = _settingsService.Get("Zrm_MeasurementNumber_Detail", true);
      ColumnsDetailZrm.Zrm_DateTime = _settingsService.Get("Zrm_DateTime_Detail", true);
      ColumnsDetailZrm.Zrm_IsOnStandard = _settingsService.Get("Zrm_IsOnStandard_Detail", false);
      ColumnsDetailZrm.Zrm_UserName = _settingsService.Get("Zrm_UserName_Detail", true);
      ColumnsDetailZrm.Zrm_AirHumidity = _settingsService.Get("Zrm_AirHumidity_Detail", true);
      ColumnsDetailZrm.Zrm_GPSLong = _settingsService.Get("Zrm_GPSLong_Detail", true);
      ColumnsDetailZrm.Zrm_GPSLat = _settingsService.Get("Zrm_GPSLat_Detail", true);
      ColumnsDetailZrm.Zrm_GPSAltitude = _settingsService.Get("Zrm_GPSAltitude_Detail", true);
      ColumnsDetailZrm.Zrm_GPSHdop = _settingsService.Get("Zrm_GPSHdop_Detail", false);
      ColumnsDetailZrm.Zrm_GPSSatCount = _settingsService.Get("Zrm_GPSSatCount_Detail", false);
      ColumnsDetailZrm.Zrm_GPSIsValid = _settingsService.Get("Zrm_GPSIsValid_Detail", false);
      ColumnsDetailZrm.Zrm_InclinoX = _settingsService.Get("Zrm_InclinoX_Detail", true);
      ColumnsDetailZrm.Zrm_InclinoY = _settingsService.Get("Zrm_InclinoY_Detail", true);
      ColumnsDetailZrm.Zrm_CompassAzimut = _settingsService.Get("Zrm_CompassAzimut_Detail", true);
      ColumnsDetailZrm.Zrm_AirTemperature = _settingsService.Get("Zrm_AirTemperature_Detail", true);
      ColumnsDetailZrm.Zrm_GeometryValue1Standard = _settingsService.Get("Zrm_GeometryValue1Standard_Detail", true);
      ColumnsDetailZrm.Zrm_GeometryValue2Standard = _settingsService.Get("Zrm_GeometryValue2Standard_Detail", true);
      ColumnsDetailZrm.Zrm_GeometryValue3Standard = _settingsService.Get("Zrm_GeometryValue3Standard_Detail", false);
      ColumnsDetailZrm.Zrm_Picture = _settingsService.Get("Zrm_Picture_Detail", false);
    }

    /// <summary>
    /// Mirror of LoadColumnDetailSettingsZrm: one Set per flag and one Save. ZrmColumnDetailChanged
    /// is its only caller in this class.
    /// </summary>
    private void SaveColumnDetailSettingsZrm()
    {
      _settingsService.Set("Zrm_GeometryValue1_Detail", ColumnsDetailZrm.Zrm_GeometryValue1);
      _settingsService.Set("Zrm_GeometryValue2_Detail", ColumnsDetailZrm.Zrm_GeometryValue2);
      _settingsService.Set("Zrm_GeometryValue3_Detail", ColumnsDetailZrm.Zrm_GeometryValue3);
      _settingsService.Set("Zrm_MeasurementNumber_Detail", ColumnsDetailZrm.Zrm_MeasurementNumber);
      _settingsService.Set("Zrm_DateTime_Detail", ColumnsDetailZrm.Zrm_DateTime);
      _settingsService.Set("Zrm_IsOnStandard_Detail", ColumnsDetailZrm.Zrm_IsOnStandard);
      _settingsService.Set("Zrm_UserName_Detail", ColumnsDetailZrm.Zrm_UserName);
      _settingsService.Set("Zrm_AirHumidity_Detail", ColumnsDetailZrm.Zrm_AirHumidity);
      _settingsService.Set("Zrm_GPSLong_Detail", ColumnsDetailZrm.Zrm_GPSLong);
      _settingsService.Set("Zrm_GPSLat_Detail", ColumnsDetailZrm.Zrm_GPSLat);
      _settingsService.Set("Zrm_GPSAltitude_Detail", ColumnsDetailZrm.Zrm_GPSAltitude);
      _settingsService.Set("Zrm_GPSHdop_Detail", ColumnsDetailZrm.Zrm_GPSHdop);
      _settingsService.Set("Zrm_GPSSatCount_Detail", ColumnsDetailZrm.Zrm_GPSSatCount);
      _settingsService.Set("Zrm_GPSIsValid_Detail", ColumnsDetailZrm.Zrm_GPSIsValid);
      _settingsService.Set("Zrm_InclinoX_Detail", ColumnsDetailZrm.Zrm_InclinoX);
      _settingsService.Set("Zrm_InclinoY_Detail", ColumnsDetailZrm.Zrm_InclinoY);
      _settingsService.Set("Zrm_CompassAzimut_Detail", ColumnsDetailZrm.Zrm_CompassAzimut);
      _settingsService.Set("Zrm_AirTemperature_Detail", ColumnsDetailZrm.Zrm_AirTemperature);
      _settingsService.Set("Zrm_GeometryValue1Standard_Detail", ColumnsDetailZrm.Zrm_GeometryValue1Standard);
      _settingsService.Set("Zrm_GeometryValue2Standard_Detail", ColumnsDetailZrm.Zrm_GeometryValue2Standard);
      _settingsService.Set("Zrm_GeometryValue3Standard_Detail", ColumnsDetailZrm.Zrm_GeometryValue3Standard);
      _settingsService.Set("Zrm_Picture_Detail", ColumnsDetailZrm.Zrm_Picture);
      _settingsService.Save();
    }

    /// <summary>
    /// Info flags use an _Info suffix and cover only the location, marking, grit, grip and remark
    /// fields. No measurement or GPS field is included; all default to true.
    /// </summary>
    private void LoadColumnInfoSettingsZrm()
    {
      ColumnsInfoZrm.Zrm_Location = _settingsService.Get("Zrm_Location_Info", true);
      ColumnsInfoZrm.Zrm_Street = _settingsService.Get("Zrm_Street_Info", true);
      ColumnsInfoZrm.Zrm_Position = _settingsService.Get("Zrm_Position_Info", true);
      ColumnsInfoZrm.Zrm_Section = _settingsService.Get("Zrm_Section_Info", true);
      ColumnsInfoZrm.Zrm_Direction = _settingsService.Get("Zrm_Direction_Info", true);
      ColumnsInfoZrm.Zrm_Line = _settingsService.Get("Zrm_Line_Info", true);
      ColumnsInfoZrm.Zrm_Type = _settingsService.Get("Zrm_Type_Info", true);
      ColumnsInfoZrm.Zrm_MarkingMaterialManufacturer = _settingsService.Get("Zrm_MarkingMaterialManufacturer_Info", true);
      ColumnsInfoZrm.Zrm_MarkingMaterialProduct = _settingsService.Get("Zrm_MarkingMaterialProduct_Info", true);
      ColumnsInfoZrm.Zrm_MarkingMaterialCertificate = _settingsService.Get("Zrm_MarkingMaterialCertificate_Info", true);
      ColumnsInfoZrm.Zrm_MarkingMaterialNumber = _settingsService.Get("Zrm_MarkingMaterialNumber_Info", true);
      ColumnsInfoZrm.Zrm_GritMaterialBeads = _settingsService.Get("Zrm_GritMaterialBeads_Info", true);
      ColumnsInfoZrm.Zrm_GritMaterialType = _settingsService.Get("Zrm_GritMaterialType_Info", true);
      ColumnsInfoZrm.Zrm_GritMaterialMixture = _settingsService.Get("Zrm_GritMaterialMixture_Info", true);
      ColumnsInfoZrm.Zrm_GritMaterialNumber = _settingsService.Get("Zrm_GritMaterialNumber_Info", true);
      ColumnsInfoZrm.Zrm_GripMaterialManufacturer = _settingsService.Get("Zrm_GripMaterialManufacturer_Info", true);
      ColumnsInfoZrm.Zrm_GripMaterialProduct = _settingsService.Get("Zrm_GripMaterialProduct_Info", true);
      ColumnsInfoZrm.Zrm_GripMaterialType = _settingsService.Get("Zrm_GripMaterialType_Info", true);
      ColumnsInfoZrm.Zrm_GripMaterialNumber = _settingsService.Get("Zrm_GripMaterialNumber_Info", true);
      ColumnsInfoZrm.Zrm_Remarks = _settingsService.Get("Zrm_Remarks_Info", true);
    }

    /// <summary>
    /// Mirror of LoadColumnInfoSettingsZrm, saved in a single batch.
    /// </summary>
    private void SaveColumnInfoSettingsZrm()
    {
      _settingsService.Set("Zrm_Location_Info", ColumnsInfoZrm.Zrm_Location);
      _settingsService.Set("Zrm_Street_Info", ColumnsInfoZrm.Zrm_Street);
      _settingsService.Set("Zrm_Position_Info", ColumnsInfoZrm.Zrm_Position);
      _settingsService.Set("Zrm_Section_Info", ColumnsInfoZrm.Zrm_Section);
      _settingsService.Set("Zrm_Direction_Info", ColumnsInfoZrm.Zrm_Direction);
      _settingsService.Set("Zrm_Line_Info", ColumnsInfoZrm.Zrm_Line);
      _settingsService.Set("Zrm_Type_Info", ColumnsInfoZrm.Zrm_Type);
      _settingsService.Set("Zrm_MarkingMaterialManufacturer_Info", ColumnsInfoZrm.Zrm_MarkingMaterialManufacturer);
      _settingsService.Set("Zrm_MarkingMaterialProduct_Info", ColumnsInfoZrm.Zrm_MarkingMaterialProduct);
      _settingsService.Set("Zrm_MarkingMaterialCertificate_Info", ColumnsInfoZrm.Zrm_MarkingMaterialCertificate);
      _settingsService.Set("Zrm_MarkingMaterialNumber_Info", ColumnsInfoZrm.Zrm_MarkingMaterialNumber);
      _settingsService.Set("Zrm_GritMaterialBeads_Info", ColumnsInfoZrm.Zrm_GritMaterialBeads);
      _settingsService.Set("Zrm_GritMaterialType_Info", ColumnsInfoZrm.Zrm_GritMaterialType);
      _settingsService.Set("Zrm_GritMaterialMixture_Info", ColumnsInfoZrm.Zrm_GritMaterialMixture);
      _settingsService.Set("Zrm_GritMaterialNumber_Info", ColumnsInfoZrm.Zrm_GritMaterialNumber);
      _settingsService.Set("Zrm_GripMaterialManufacturer_Info", ColumnsInfoZrm.Zrm_GripMaterialManufacturer);
      _settingsService.Set("Zrm_GripMaterialProduct_Info", ColumnsInfoZrm.Zrm_GripMaterialProduct);
      _settingsService.Set("Zrm_GripMaterialType_Info", ColumnsInfoZrm.Zrm_GripMaterialType);
      _settingsService.Set("Zrm_GripMaterialNumber_Info", ColumnsInfoZrm.Zrm_GripMaterialNumber);
      _settingsService.Set("Zrm_Remarks_Info", ColumnsInfoZrm.Zrm_Remarks);
      _settingsService.Save();
    }

    /// <summary>
    /// Same shape as LoadColumnSettingsZrm but for Zrs, with colour, sign and order fields added.
    /// Here every flag defaults to true, including the third geometry value, the GPS quality fields
    /// and Picture.
    /// </summary>
    private void LoadColumnSettingsZrs()
    {
      // Column telerik
      ColumnsZrs.Zrs_GeometryValue1 = _settingsService.Get("Zrs_GeometryValue1", true);
      ColumnZrs1 = _columnHelperService.GetGeometryColumnNameZrs(0);
      ColumnsZrs.Zrs_GeometryValue2 = _settingsService.Get("Zrs_GeometryValue2", true);
      ColumnZrs2 = _columnHelperService.GetGeometryColumnNameZrs(1);
      ColumnsZrs.Zrs_GeometryValue3 = _settingsService.Get("Zrs_GeometryValue3", true);
      ColumnZrs3 = _columnHelperService.GetGeometryColumnNameZrs(2);
      ColumnsZrs.Zrs_Color = _settingsService.Get("Zrs_Color", true);
      ColumnsZrs.Zrs_MeasurementCount = _settingsService.Get("Zrs_MeasurementCount", true);
      ColumnsZrs.Zrs_Serial = _settingsService.Get("Zrs_Serial", true);
      ColumnsZrs.Zrs_DateTime = _settingsService.Get("Zrs_DateTime", true);
      ColumnsZrs.Zrs_IsOnStandard = _settingsService.Get("Zrs_IsOnStandard", true);
      ColumnsZrs.Zrs_UserName = _settingsService.Get("Zrs_UserName", true);
      ColumnsZrs.Zrs_AirHumidity = _settingsService.Get("Zrs_AirHumidity", true);
      ColumnsZrs.Zrs_GPSLong = _settingsService.Get("Zrs_GPSLong", true);
      ColumnsZrs.Zrs_GPSLat = _settingsService.Get("Zrs_GPSLat", true);
      ColumnsZrs.Zrs_GPSAltitude = _settingsService.Get("Zrs_GPSAltitude", true);
      ColumnsZrs.Zrs_GPSHdop = _settingsService.Get("Zrs_GPSHdop", true);
      ColumnsZrs.Zrs_GPSSatCount = _settingsService.Get("Zrs_GPSSatCount", true);
      ColumnsZrs.Zrs_GPSIsValid = _settingsService.Get("Zrs_GPSIsValid", true);
      ColumnsZrs.Zrs_AirTemperature = _settingsService.Get("Zrs_AirTemperature", true);
      ColumnsZrs.Zrs_GeometryValue1Standard = _settingsService.Get("Zrs_GeometryValue1Standard", true);
      ColumnStandardZrs1 = _columnHelperService.GetGeometryColumnNameStandardZrs(0);
      ColumnsZrs.Zrs_GeometryValue2Standard = _settingsService.Get("Zrs_GeometryValue2Standard", true);
      ColumnStandardZrs2 = _columnHelperService.GetGeometryColumnNameStandardZrs(1);
      ColumnsZrs.Zrs_GeometryValue3Standard = _settingsService.Get("Zrs_GeometryValue3Standard", true);
      ColumnStandardZrs3 = _columnHelperService.GetGeometryColumnNameStandardZrs(2);
      ColumnsZrs.Zrs_Location = _settingsService.Get("Zrs_Location", true);
      ColumnsZrs.Zrs_Street = _settingsService.Get("Zrs_Street", true);
      ColumnsZrs.Zrs_Position = _settingsService.Get("Zrs_Position", true);
      ColumnsZrs.Zrs_Section = _settingsService.Get("Zrs_Section", true);
      ColumnsZrs.Zrs_Direction = _settingsService.Get("Zrs_Direction", true);
      ColumnsZrs.Zrs_Type = _settingsService.Get("Zrs_Type", true);
      ColumnsZrs.Zrs_MarkingMaterialManufacturer = _settingsService.Get("Zrs_MarkingMaterialManufacturer", true);
      ColumnsZrs.Zrs_MarkingMaterialProduct = _settingsService.Get("Zrs_MarkingMaterialProduct", true);
      ColumnsZrs.Zrs_MarkingMaterialCertificate = _settingsService.Get("Zrs_MarkingMaterialCertificate", true);
      ColumnsZrs.Zrs_MarkingMaterialNumber = _settingsService.Get("Zrs_MarkingMaterialNumber", true);
      ColumnsZrs.Zrs_Remarks = _settingsService.Get("Zrs_Remarks", true);
      ColumnsZrs.Zrs_SignName = _settingsService.Get("Zrs_SignName", true);
      ColumnsZrs.Zrs_OrderNumber = _settingsService.Get("Zrs_OrderNumber", true);
      ColumnsZrs.Zrs_Format = _settingsService.Get("Zrs_Format", true);
      ColumnsZrs.Zrs_Picture = _settingsService.Get("Zrs_Picture", true);
      ColumnsZrs.Zrs_Condition = _settingsService.Get("Zrs_Condition", true);
      ColumnsZrs.Zrs_SignCode = _settingsService.Get("Zrs_SignCode", true);
    }

    /// <summary>
    /// Writes every ColumnsZrs flag back under the keys LoadColumnSettingsZrs reads, then saves
    /// once.
    /// </summary>
    private void SaveColumnSettingsZrs()
    {
      _settingsService.Set("Zrs_GeometryValue1", ColumnsZrs.Zrs_GeometryValue1);
      _settingsService.Set("Zrs_GeometryValue2", ColumnsZrs.Zrs_GeometryValue2);
      _settingsService.Set("Zrs_GeometryValue3", ColumnsZrs.Zrs_GeometryValue3);
      _settingsService.Set("Zrs_Color", ColumnsZrs.Zrs_Color);
      _settingsService.Set("Zrs_MeasurementCount", ColumnsZrs.Zrs_MeasurementCount);
      _settingsService.Set("Zrs_Serial", ColumnsZrs.Zrs_Serial);
      _settingsService.Set("Zrs_DateTime", ColumnsZrs.Zrs_DateTime);
      _settingsService.Set("Zrs_IsOnStandard", ColumnsZrs.Zrs_IsOnStandard);
      _settingsService.Set("Zrs_UserName", ColumnsZrs.Zrs_UserName);
      _settingsService.Set("Zrs_AirHumidity", ColumnsZrs.Zrs_AirHumidity);
      _settingsService.Set("Zrs_GPSLong", ColumnsZrs.Zrs_GPSLong);
      _settingsService.Set("Zrs_GPSLat", ColumnsZrs.Zrs_GPSLat);
      _settingsService.Set("Zrs_GPSAltitude", ColumnsZrs.Zrs_GPSAltitude);
      _settingsService.Set("Zrs_GPSHdop", ColumnsZrs.Zrs_GPSHdop);
      _settingsService.Set("Zrs_GPSSatCount", ColumnsZrs.Zrs_GPSSatCount);
      _settingsService.Set("Zrs_GPSIsValid", ColumnsZrs.Zrs_GPSIsValid);
      _settingsService.Set("Zrs_AirTemperature", ColumnsZrs.Zrs_AirTemperature);
      _settingsService.Set("Zrs_GeometryValue1Standard", ColumnsZrs.Zrs_GeometryValue1Standard);
      _settingsService.Set("Zrs_GeometryValue2Standard", ColumnsZrs.Zrs_GeometryValue2Standard);
      _settingsService.Set("Zrs_GeometryValue3Standard", ColumnsZrs.Zrs_GeometryValue3Standard);
      _settingsService.Set("Zrs_Location", ColumnsZrs.Zrs_Location);
      _settingsService.Set("Zrs_Street", ColumnsZrs.Zrs_Street);
      _settingsService.Set("Zrs_Position", ColumnsZrs.Zrs_Position);
      _settingsService.Set("Zrs_Section", ColumnsZrs.Zrs_Section);
      _settingsService.Set("Zrs_Direction", ColumnsZrs.Zrs_Direction);
      _settingsService.Set("Zrs_Type", ColumnsZrs.Zrs_Type);
      _settingsService.Set("Zrs_MarkingMaterialManufacturer", ColumnsZrs.Zrs_MarkingMaterialManufacturer);
      _settingsService.Set("Zrs_MarkingMaterialProduct", ColumnsZrs.Zrs_MarkingMaterialProduct);
      _settingsService.Set("Zrs_MarkingMaterialCertificate", ColumnsZrs.Zrs_MarkingMaterialCertificate);
      _settingsService.Set("Zrs_MarkingMaterialNumber", ColumnsZrs.Zrs_MarkingMaterialNumber);
      _settingsService.Set("Zrs_Remarks", ColumnsZrs.Zrs_Remarks);
      _settingsService.Set("Zrs_SignName", ColumnsZrs.Zrs_SignName);
      _settingsService.Set("Zrs_OrderNumber", ColumnsZrs.Zrs_OrderNumber);
      _settingsService.Set("Zrs_Format", ColumnsZrs.Zrs_Format);
      _settingsService.Set("Zrs_Picture", ColumnsZrs.Zrs_Picture);
      _settingsService.Set("Zrs_Condition", ColumnsZrs.Zrs_Condition);
      _settingsService.Set("Zrs_SignCode", ColumnsZrs.Zrs_SignCode);
      _settingsService.Save();
    }

    /// <summary>
    /// Detail flags with the _Detail suffix. IsOnStandard and the three GPS quality flags default
    /// to false; the rest, including both entrance angles, default to true.
    /// </summary>
    private void LoadColumnDetailSettingsZrs()
    {
      ColumnsDetailZrs.Zrs_GeometryValue1 = _settingsService.Get("Zrs_GeometryValue1_Detail", true);
      ColumnsDetailZrs.Zrs_GeometryValue2 = _settingsService.Get("Zrs_GeometryValue2_Detail", true);
      ColumnsDetailZrs.Zrs_GeometryValue3 = _settingsService.Get("Zrs_GeometryValue3_Detail", true);
      ColumnsDetailZrs.Zrs_Color = _settingsService.Get("Zrs_Color_Detail", true);
      ColumnsDetailZrs.Zrs_MeasurementNumber = _settingsService.Get("Zrs_MeasurementNumber_Detail", true);
      ColumnsDetailZrs.Zrs_DateTime = _settingsService.Get("Zrs_DateTime_Detail", true);
      ColumnsDetailZrs.Zrs_IsOnStandard = _settingsService.Get("Zrs_IsOnStandard_Detail", false);
      ColumnsDetailZrs.Zrs_UserName = _settingsService.Get("Zrs_UserName_Detail", true);
      ColumnsDetailZrs.Zrs_AirHumidity = _settingsService.Get("Zrs_AirHumidity_Detail", true);
      ColumnsDetailZrs.Zrs_GPSLong = _settingsService.Get("Zrs_GPSLong_Detail", true);
      ColumnsDetailZrs.Zrs_GPSLat = _settingsService.Get("Zrs_GPSLat_Detail", true);
      ColumnsDetailZrs.Zrs_GPSAltitude = _settingsService.Get("Zrs_GPSAltitude_Detail", true);
      ColumnsDetailZrs.Zrs_GPSHdop = _settingsService.Get("Zrs_GPSHdop_Detail", false);
      ColumnsDetailZrs.Zrs_GPSSatCount = _settingsService.Get("Zrs_GPSSatCount_Detail", false);
      ColumnsDetailZrs.Zrs_GPSIsValid = _settingsService.Get("Zrs_GPSIsValid_Detail", false);
      ColumnsDetailZrs.Zrs_AirTemperature = _settingsService.Get("Zrs_AirTemperature_Detail", true);
      ColumnsDetailZrs.Zrs_GeometryValue1Standard = _settingsService.Get("Zrs_GeometryValue1Standard_Detail", true);
      ColumnsDetailZrs.Zrs_GeometryValue2Standard = _settingsService.Get("Zrs_GeometryValue2Standard_Detail", true);
      ColumnsDetailZrs.Zrs_GeometryValue3Standard = _settingsService.Get("Zrs_GeometryValue3Standard_Detail", true);
      ColumnsDetailZrs.Zrs_Picture = _settingsService.Get("Zrs_Picture_Detail", true);
      ColumnsDetailZrs.Zrs_EntranceAngle = _settingsService.Get("Zrs_EntranceAngle_Detail", true);
      ColumnsDetailZrs.Zrs_EntranceAngle2 = _settingsService.Get("Zrs_EntranceAngle2_Detail", true);
    }

    /// <summary>
    /// Mirror of LoadColumnDetailSettingsZrs, with one Save at the end.
    /// </summary>
    private void SaveColumnDetailSettingsZrs()
    {
      _settingsService.Set("Zrs_GeometryValue1_Detail", ColumnsDetailZrs.Zrs_GeometryValue1);
      _settingsService.Set("Zrs_GeometryValue2_Detail", ColumnsDetailZrs.Zrs_GeometryValue2);
      _settingsService.Set("Zrs_GeometryValue3_Detail", ColumnsDetailZrs.Zrs_GeometryValue3);
      _settingsService.Set("Zrs_Color_Detail", ColumnsDetailZrs.Zrs_Color);
      _settingsService.Set("Zrs_MeasurementNumber_Detail", ColumnsDetailZrs.Zrs_MeasurementNumber);
      _settingsService.Set("Zrs_DateTime_Detail", ColumnsDetailZrs.Zrs_DateTime);
      _settingsService.Set("Zrs_IsOnStandard_Detail", ColumnsDetailZrs.Zrs_IsOnStandard);
      _settingsService.Set("Zrs_UserName_Detail", ColumnsDetailZrs.Zrs_UserName);
      _settingsService.Set("Zrs_AirHumidity_Detail", ColumnsDetailZrs.Zrs_AirHumidity);
      _settingsService.Set("Zrs_GPSLong_Detail", ColumnsDetailZrs.Zrs_GPSLong);
      _settingsService.Set("Zrs_GPSLat_Detail", ColumnsDetailZrs.Zrs_GPSLat);
      _settingsService.Set("Zrs_GPSAltitude_Detail", ColumnsDetailZrs.Zrs_GPSAltitude);
      _settingsService.Set("Zrs_GPSHdop_Detail", ColumnsDetailZrs.Zrs_GPSHdop);
      _settingsService.Set("Zrs_GPSSatCount_Detail", ColumnsDetailZrs.Zrs_GPSSatCount);
      _settingsService.Set("Zrs_GPSIsValid_Detail", ColumnsDetailZrs.Zrs_GPSIsValid);
      _settingsService.Set("Zrs_AirTemperature_Detail", ColumnsDetailZrs.Zrs_AirTemperature);
      _settingsService.Set("Zrs_GeometryValue1Standard_Detail", ColumnsDetailZrs.Zrs_GeometryValue1Standard);
      _settingsService.Set("Zrs_GeometryValue2Standard_Detail", ColumnsDetailZrs.Zrs_GeometryValue2Standard);
      _settingsService.Set("Zrs_GeometryValue3Standard_Detail", ColumnsDetailZrs.Zrs_GeometryValue3Standard);
      _settingsService.Set("Zrs_Picture_Detail", ColumnsDetailZrs.Zrs_Picture);
      _settingsService.Set("Zrs_EntranceAngle_Detail", ColumnsDetailZrs.Zrs_EntranceAngle);
      _settingsService.Set("Zrs_EntranceAngle2_Detail", ColumnsDetailZrs.Zrs_EntranceAngle2);
      _settingsService.Save();
    }

    /// <summary>
    /// Info flags with the _Info suffix; all of them default to true.
    /// </summary>
    private void LoadColumnInfoSettingsZrs()
    {
      ColumnsInfoZrs.Zrs_Location = _settingsService.Get("Zrs_Location_Info", true);
      ColumnsInfoZrs.Zrs_Street = _settingsService.Get("Zrs_Street_Info", true);
      ColumnsInfoZrs.Zrs_Position = _settingsService.Get("Zrs_Position_Info", true);
      ColumnsInfoZrs.Zrs_Section = _settingsService.Get("Zrs_Section_Info", true);
      ColumnsInfoZrs.Zrs_Direction = _settingsService.Get("Zrs_Direction_Info", true);
      ColumnsInfoZrs.Zrs_Type = _settingsService.Get("Zrs_Type_Info", true);
      ColumnsInfoZrs.Zrs_MarkingMaterialManufacturer = _settingsService.Get("Zrs_MarkingMaterialManufacturer_Info", true);
      ColumnsInfoZrs.Zrs_MarkingMaterialProduct = _settingsService.Get("Zrs_MarkingMaterialProduct_Info", true);
      ColumnsInfoZrs.Zrs_MarkingMaterialCertificate = _settingsService.Get("Zrs_MarkingMaterialCertificate_Info", true);
      ColumnsInfoZrs.Zrs_MarkingMaterialNumber = _settingsService.Get("Zrs_MarkingMaterialNumber_Info", true);
      ColumnsInfoZrs.Zrs_Remarks = _settingsService.Get("Zrs_Remarks_Info", true);
      ColumnsInfoZrs.Zrs_SignName = _settingsService.Get("Zrs_SignName_Info", true);
      ColumnsInfoZrs.Zrs_OrderNumber = _settingsService.Get("Zrs_OrderNumber_Info", true);
      ColumnsInfoZrs.Zrs_Format = _settingsService.Get("Zrs_Format_Info", true);
      ColumnsInfoZrs.Zrs_Condition = _settingsService.Get("Zrs_Condition_Info", true);
      ColumnsInfoZrs.Zrs_SignCode = _settingsService.Get("Zrs_SignCode_Info", true);
    }

    /// <summary>
    /// Mirror of LoadColumnInfoSettingsZrs, saved in a single batch.
    /// </summary>
    private void SaveColumnInfoSettingsZrs()
    {
      _settingsService.Set("Zrs_Location_Info", ColumnsInfoZrs.Zrs_Location);
      _settingsService.Set("Zrs_Street_Info", ColumnsInfoZrs.Zrs_Street);
      _settingsService.Set("Zrs_Position_Info", ColumnsInfoZrs.Zrs_Position);
      _settingsService.Set("Zrs_Section_Info", ColumnsInfoZrs.Zrs_Section);
      _settingsService.Set("Zrs_Direction_Info", ColumnsInfoZrs.Zrs_Direction);
      _settingsService.Set("Zrs_Type_Info", ColumnsInfoZrs.Zrs_Type);
      _settingsService.Set("Zrs_MarkingMaterialManufacturer_Info", ColumnsInfoZrs.Zrs_MarkingMaterialManufacturer);
      _settingsService.Set("Zrs_MarkingMaterialProduct_Info", ColumnsInfoZrs.Zrs_MarkingMaterialProduct);
      _settingsService.Set("Zrs_MarkingMaterialCertificate_Info", ColumnsInfoZrs.Zrs_MarkingMaterialCertificate);
      _settingsService.Set("Zrs_MarkingMaterialNumber_Info", ColumnsInfoZrs.Zrs_MarkingMaterialNumber);
      _settingsService.Set("Zrs_Remarks_Info", ColumnsInfoZrs.Zrs_Remarks);
      _settingsService.Set("Zrs_SignName_Info", ColumnsInfoZrs.Zrs_SignName);
      _settingsService.Set("Zrs_OrderNumber_Info", ColumnsInfoZrs.Zrs_OrderNumber);
      _settingsService.Set("Zrs_Format_Info", ColumnsInfoZrs.Zrs_Format);
      _settingsService.Set("Zrs_Condition_Info", ColumnsInfoZrs.Zrs_Condition);
      _settingsService.Set("Zrs_SignCode_Info", ColumnsInfoZrs.Zrs_SignCode);
      _settingsService.Save();
    }

    /// <summary>
    /// Zdr has one column set, with no detail or info variant and no geometry labels, so
    /// LoadColumns builds no geometry list for it. Every flag defaults to true.
    /// </summary>
    private void LoadColumnSettingsZdr()
    {
      ColumnsZdr.Zdr_Color = _settingsService.Get("Zdr_Color", true);
      ColumnsZdr.Zdr_Position = _settingsService.Get("Zdr_Position", true);
      ColumnsZdr.Zdr_Date = _settingsService.Get("Zdr_Date", true);
      ColumnsZdr.Zdr_Rl = _settingsService.Get("Zdr_Rl", true);
      ColumnsZdr.Zdr_RlMax = _settingsService.Get("Zdr_RlMax", true);
      ColumnsZdr.Zdr_RlMin = _settingsService.Get("Zdr_RlMin", true);
      ColumnsZdr.Zdr_RlStdDev = _settingsService.Get("Zdr_RlStdDev", true);
      ColumnsZdr.Zdr_RlPass = _settingsService.Get("Zdr_RlPass", true);
      ColumnsZdr.Zdr_Temperature = _settingsService.Get("Zdr_Temperature", true);
      ColumnsZdr.Zdr_Humidity = _settingsService.Get("Zdr_Humidity", true);
      ColumnsZdr.Zdr_Speed = _settingsService.Get("Zdr_Speed", true);
      ColumnsZdr.Zdr_Reference = _settingsService.Get("Zdr_Reference", true);
      ColumnsZdr.Zdr_Marker = _settingsService.Get("Zdr_Marker", true);
      ColumnsZdr.Zdr_NrImages = _settingsService.Get("Zdr_NrImages", true);
      ColumnsZdr.Zdr_NrSpeech = _settingsService.Get("Zdr_NrSpeech", true);
      ColumnsZdr.Zdr_StartPosition = _settingsService.Get("Zdr_StartPosition", true);
      ColumnsZdr.Zdr_EndPosition = _settingsService.Get("Zdr_EndPosition", true);
      ColumnsZdr.Zdr_Dc = _settingsService.Get("Zdr_Dc", true);
    }

    /// <summary>
    /// Mirror of LoadColumnSettingsZdr, called from ZdrColumnChanged.
    /// </summary>
    private void SaveColumnSettingsZdr()
    {
      _settingsService.Set("Zdr_Color", ColumnsZdr.Zdr_Color);
      _settingsService.Set("Zdr_Position", ColumnsZdr.Zdr_Position);
      _settingsService.Set("Zdr_Date", ColumnsZdr.Zdr_Date);
      _settingsService.Set("Zdr_Rl", ColumnsZdr.Zdr_Rl);
      _settingsService.Set("Zdr_RlMax", ColumnsZdr.Zdr_RlMax);
      _settingsService.Set("Zdr_RlMin", ColumnsZdr.Zdr_RlMin);
      _settingsService.Set("Zdr_RlStdDev", ColumnsZdr.Zdr_RlStdDev);
      _settingsService.Set("Zdr_RlPass", ColumnsZdr.Zdr_RlPass);
      _settingsService.Set("Zdr_Temperature", ColumnsZdr.Zdr_Temperature);
      _settingsService.Set("Zdr_Humidity", ColumnsZdr.Zdr_Humidity);
      _settingsService.Set("Zdr_Speed", ColumnsZdr.Zdr_Speed);
      _settingsService.Set("Zdr_Reference", ColumnsZdr.Zdr_Reference);
      _settingsService.Set("Zdr_Marker", ColumnsZdr.Zdr_Marker);
      _settingsService.Set("Zdr_NrImages", ColumnsZdr.Zdr_NrImages);
      _settingsService.Set("Zdr_NrSpeech", ColumnsZdr.Zdr_NrSpeech);
      _settingsService.Set("Zdr_StartPosition", ColumnsZdr.Zdr_StartPosition);
      _settingsService.Set("Zdr_EndPosition", ColumnsZdr.Zdr_EndPosition);
      _settingsService.Set("Zdr_Dc", ColumnsZdr.Zdr_Dc);
      _settingsService.Save();
    }

    /// <summary>
    /// Created in the constructor and filled in place by LoadColumnSettingsZdr.
    /// </summary>
    [ObservableProperty]
    private ColumnsZdr _columnsZdr;

    [ObservableProperty]
    private double _rowHeightZrm;
    /// <summary>
    /// The row-height hooks store under keys made of a Data_, Detail_ or Info_ prefix, RowHeight_,
    /// and the section name, matching what InitializeAsync reads. Each sends the valueless
    /// SettingsChangedMessage.
    /// </summary>
    partial void OnRowHeightZrmChanged(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("Data_RowHeight_Zrm", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    [ObservableProperty]
    private double _rowHeightDetailZrm;
    /// <summary>
    /// Detail-view height for Zrm, stored under Detail_RowHeight_Zrm.
    /// </summary>
    partial void OnRowHeightDetailZrmChanged(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("Detail_RowHeight_Zrm", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    [ObservableProperty]
    private double _rowHeightInfoZrm;
    /// <summary>
    /// Info-view height for Zrm, stored under Info_RowHeight_Zrm.
    /// </summary>
    partial void OnRowHeightInfoZrmChanged(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("Info_RowHeight_Zrm", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    [ObservableProperty]
    private double _rowHeightZrs;
    /// <summary>
    /// Grid height for Zrs, stored under Data_RowHeight_Zrs.
    /// </summary>
    partial void OnRowHeightZrsChanged(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("Data_RowHeight_Zrs", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    [ObservableProperty]
    private double _rowHeightDetailZrs;
    /// <summary>
    /// Detail-view height for Zrs, stored under Detail_RowHeight_Zrs.
    /// </summary>
    partial void OnRowHeightDetailZrsChanged(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("Detail_RowHeight_Zrs", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    [ObservableProperty]
    private double _rowHeightInfoZrs;
    /// <summary>
    /// Info-view height for Zrs, stored under Info_RowHeight_Zrs.
    /// </summary>
    partial void OnRowHeightInfoZrsChanged(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("Info_RowHeight_Zrs", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    [ObservableProperty]
    private double _rowHeightZdr;
    /// <summary>
    /// Grid height for Zdr, stored under Data_RowHeight_Zdr; Zdr has no detail or info height.
    /// </summary>
    partial void OnRowHeightZdrChanged(double value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("Data_RowHeight_Zdr", value);
      WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
    }

    /// <summary>
    /// A plain List rather than an ObservableCollection, so the view sees a change only when the
    /// whole list is replaced. InitializeAsync and ProfileChangedHandler both replace it.
    /// </summary>
    [ObservableProperty]
    [NotNull]
    private List<Profile> _profiles;

    [ObservableProperty]
    private Profile _selectedProfileZrm0;
    /// <summary>
    /// Stores the chosen profile's Id for slot Zrm 0 and sends ProfilePairChangedMessage. That
    /// message carries no data, so receivers must read the stored Ids. A null selection is not
    /// stored.
    /// </summary>
    partial void OnSelectedProfileZrm0Changed(Profile value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        _settingsService.SetAndSave("Profile_Zrm_0", value.Id);
        WeakReferenceMessenger.Default.Send(new ProfilePairChangedMessage());
      }
    }

    [ObservableProperty]
    private Profile _selectedProfileZrm1;
    /// <summary>
    /// Same as slot Zrm 0, under Profile_Zrm_1.
    /// </summary>
    partial void OnSelectedProfileZrm1Changed(Profile value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        _settingsService.SetAndSave("Profile_Zrm_1", value.Id);
        WeakReferenceMessenger.Default.Send(new ProfilePairChangedMessage());
      }
    }

    [ObservableProperty]
    private Profile _selectedProfileZrm2;
    /// <summary>
    /// Same as slot Zrm 0, under Profile_Zrm_2.
    /// </summary>
    partial void OnSelectedProfileZrm2Changed(Profile value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        _settingsService.SetAndSave("Profile_Zrm_2", value.Id);
        WeakReferenceMessenger.Default.Send(new ProfilePairChangedMessage());
      }
    }

    [ObservableProperty]
    private Profile _selectedProfileZrs0;
    /// <summary>
    /// Same as slot Zrm 0, under Profile_Zrs_0.
    /// </summary>
    partial void OnSelectedProfileZrs0Changed(Profile value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        _settingsService.SetAndSave("Profile_Zrs_0", value.Id);
        WeakReferenceMessenger.Default.Send(new ProfilePairChangedMessage());
      }
    }

    [ObservableProperty]
    private Profile _selectedProfileZrs1;
    /// <summary>
    /// Same as slot Zrm 0, under Profile_Zrs_1.
    /// </summary>
    partial void OnSelectedProfileZrs1Changed(Profile value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        _settingsService.SetAndSave("Profile_Zrs_1", value.Id);
        WeakReferenceMessenger.Default.Send(new ProfilePairChangedMessage());
      }
    }

    [ObservableProperty]
    private Profile _selectedProfileZrs2;
    /// <summary>
    /// Same as slot Zrm 0, under Profile_Zrs_2.
    /// </summary>
    partial void OnSelectedProfileZrs2Changed(Profile value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        _settingsService.SetAndSave("Profile_Zrs_2", value.Id);
        WeakReferenceMessenger.Default.Send(new ProfilePairChangedMessage());
      }
    }

    [ObservableProperty]
    private Profile _selectedProfileZdr;
    /// <summary>
    /// Same as slot Zrm 0, under Profile_Zdr, the single Zdr slot.
    /// </summary>
    partial void OnSelectedProfileZdrChanged(Profile value)
    {
      if (_loadingData)
        return;

      if (value != null)
      {
        _settingsService.SetAndSave("Profile_Zdr", value.Id);
        WeakReferenceMessenger.Default.Send(new ProfilePairChangedMessage());
      }
    }

    [ObservableProperty]
    private bool _usbAutoOpen;
    /// <summary>
    /// The USB flags are only stored; no message is sent, so no listener is told of the change.
    /// </summary>
    partial void OnUsbAutoOpenChanged(bool value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("USB_AutoOpen", value);
    }

    [ObservableProperty]
    private bool _usbAllowDirectAccess;
    /// <summary>
    /// Same store-only pattern under USB_AllowDirectAccess.
    /// </summary>
    partial void OnUsbAllowDirectAccessChanged(bool value)
    {
      if (_loadingData)
        return;

      _settingsService.SetAndSave("USB_AllowDirectAccess", value);
    }

    [RelayCommand]
    private void ZrmColumnDetailChanged()
    {
      SaveColumnDetailSettingsZrm();
      WeakReferenceMessenger.Default.Send(new ColumnsDetailZrmChangedMessage());
    }

    [RelayCommand]
    private void ZrmColumnInfoChanged()
    {
      SaveColumnInfoSettingsZrm();
      WeakReferenceMessenger.Default.Send(new ColumnsInfoZrmChangedMessage());
    }

    [RelayCommand]
    private void ZrsColumnDetailChanged()
    {
      SaveColumnDetailSettingsZrs();
      WeakReferenceMessenger.Default.Send(new ColumnsDetailZrsChangedMessage());
    }

    [RelayCommand]
    private void ZrsColumnInfoChanged()
    {
      SaveColumnInfoSettingsZrs();
      WeakReferenceMessenger.Default.Send(new ColumnsInfoZrsChangedMessage());
    }

    [RelayCommand]
    private void ZdrColumnChanged()
    {
      SaveColumnSettingsZdr();
      WeakReferenceMessenger.Default.Send(new ColumnsZdrChangedMessage());
    }
  }
}
