/*
 * Backs the settings screen. It reads every stored option from the settings service into
 * observable properties, then writes each one back as soon as the user changes it, usually
 * followed by a messenger notification. InitializeAsync and ProfileChangedHandler fill the
 * properties while _loadingData is true, and every generated change hook returns early in that
 * state, so loading never echoes values back to storage or triggers messages. Column visibility
 * flags live in nested holder objects and are stored only when a column-changed command runs; that
 * command writes the whole group with Set and then calls Save once. Theme, units, map options, row
 * heights, profile slots and USB options are each stored by their own hook through SetAndSave.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;
using MappingTools.Core.Messaging;
using MappingTools.Helper;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;

namespace MappingTools.ViewModels
{
    public partial class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// Store read with Get&lt;T&gt;(key, default). It is written in two ways: Set for each key
        /// followed by a single Save call, or SetAndSave for one key at a time.
        /// </summary>
        private readonly ISettingsService _settingsService;
        private readonly ILanguageService _languageService;
        private readonly IColumnHelperService _columnHelperService;
        private readonly IProfileService _profileService;
        /// <summary>
        /// While true, every partial On...Changed hook below returns at once. The constructor,
        /// InitializeAsync, ProfileChangedHandler and LoadColumns raise it while they assign
        /// properties in bulk, so loaded values are not saved again or broadcast. LoadColumns
        /// always lowers it on exit, whatever its value was on entry.
        /// </summary>
        private bool _loadingData;

        /// <summary>
        /// The eight Selected* section flags work as a menu selection. ResetMenu makes
        /// SelectedCommon the only true one, and no hook in this class reacts to any of them.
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
        /// Filled from the language service in InitializeAsync. LanguageSelected is matched against
        /// the current culture, not against a stored setting.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<Language> _languages;
        [ObservableProperty]
        private Language _languageSelected;
        /// <summary>
        /// Each unit list comes from UnitGenerator and is paired with a Selected* property restored
        /// from a stored enum value. Changing the selection stores that enum as an int and, except
        /// for the decimal separator, broadcasts it.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<Temperature> _temperatures;
        [ObservableProperty]
        private Temperature _selectedTemperature;
        [ObservableProperty]
        private ObservableCollection<Distance> _distances;
        [ObservableProperty]
        private Distance _selectedDistance;
        [ObservableProperty]
        private ObservableCollection<Speed> _speeds;
        [ObservableProperty]
        private Speed _selectedSpeed;
        [ObservableProperty]
        private ObservableCollection<DecimalSeparator> _decimalSeparators;
        [ObservableProperty]
        private DecimalSeparator _selectedDecimalSeparator;
        /// <summary>
        /// IsDarkMode and IsLightMode are both derived from the single stored SelectedStyle value,
        /// and SwitchTheme keeps them opposite. Neither has a change hook, so setting one directly
        /// stores nothing.
        /// </summary>
        [ObservableProperty]
        private bool _isDarkMode;
        [ObservableProperty]
        private bool _isLightMode;
        /// <summary>
        /// Choices for the map's default geometry. Each list holds three entries numbered 0 to 2,
        /// labelled with the ColumnZrm1..3 or ColumnZrs1..3 names, and LoadColumns rebuilds both
        /// lists.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<GeometryType> _geometryTypesZrm;
        [ObservableProperty]
        private GeometryType _selectedGeometryTypeZrm;
        [ObservableProperty]
        private ObservableCollection<GeometryType> _geometryTypesZrs;
        [ObservableProperty]
        private GeometryType _selectedGeometryTypeZrs;
        /// <summary>
        /// Three opacity values with defaults 1, 0.5 and 0. Each change is saved under its own
        /// OpenStreetMapOpacity key and announced with a general SettingsChangedMessage.
        /// </summary>
        [ObservableProperty]
        private double _openStreetMapOpacity1;
        [ObservableProperty]
        private double _openStreetMapOpacity2;
        [ObservableProperty]
        private double _openStreetMapOpacity3;
        /// <summary>
        /// Loaded from the MapDefaultZoom key, default 4. It is the only map value whose change
        /// message carries the new number.
        /// </summary>
        [ObservableProperty]
        private double _defaultZoomLevel;
        [ObservableProperty]
        private bool _mapShowZoomBar;
        [ObservableProperty]
        private bool _mapShowMinimap;
        /// <summary>
        /// Holder objects whose bool properties are the column visibility flags for one grid. The
        /// constructor creates each instance once; loaders overwrite its properties rather than
        /// replacing it. Edits to those flags are stored by the matching column-changed command,
        /// not by any hook here.
        /// </summary>
        [ObservableProperty]
        private ColumnsZrm _columnsZrm;
        [ObservableProperty]
        private ColumnsDetailZrm _columnsDetailZrm;
        [ObservableProperty]
        private ColumnsInfoZrm _columnsInfoZrm;
        /// <summary>
        /// Display names for the three geometry value columns, fetched from the column helper
        /// service by index 0, 1 and 2. They also become the labels of the GeometryTypesZrm
        /// entries.
        /// </summary>
        [ObservableProperty]
        private string _columnZrm1;
        [ObservableProperty]
        private string _columnZrm2;
        [ObservableProperty]
        private string _columnZrm3;
        /// <summary>
        /// Names for the standard counterparts of the three ZRM geometry columns, fetched with the
        /// same indices 0 to 2.
        /// </summary>
        [ObservableProperty]
        private string _columnStandardZrm1;
        [ObservableProperty]
        private string _columnStandardZrm2;
        [ObservableProperty]
        private string _columnStandardZrm3;
        /// <summary>
        /// Row heights for the ZRM main, detail and info grids. Each defaults to 41 when nothing is
        /// stored.
        /// </summary>
        [ObservableProperty]
        private double _rowHeightZrm;
        [ObservableProperty]
        private double _rowHeightDetailZrm;
        [ObservableProperty]
        private double _rowHeightInfoZrm;
        /// <summary>
        /// The ZRS group mirrors the ZRM fields above: three column holders, three geometry names,
        /// three standard names and three row heights.
        /// </summary>
        [ObservableProperty]
        private ColumnsZrs _columnsZrs;
        [ObservableProperty]
        private ColumnsDetailZrs _columnsDetailZrs;
        [ObservableProperty]
        private ColumnsInfoZrs _columnsInfoZrs;
        [ObservableProperty]
        private string _columnZrs1;
        [ObservableProperty]
        private string _columnZrs2;
        [ObservableProperty]
        private string _columnZrs3;
        [ObservableProperty]
        private string _columnStandardZrs1;
        [ObservableProperty]
        private string _columnStandardZrs2;
        [ObservableProperty]
        private string _columnStandardZrs3;
        [ObservableProperty]
        private double _rowHeightZrs;
        [ObservableProperty]
        private double _rowHeightDetailZrs;
        [ObservableProperty]
        private double _rowHeightInfoZrs;
        /// <summary>
        /// Zdr has a single grid, so it gets just one column holder and one row height.
        /// </summary>
        [ObservableProperty]
        private ColumnsZdr _columnsZdr;
        [ObservableProperty]
        private double _rowHeightZdr;
        /// <summary>
        /// A plain List raises no collection notifications. Only replacing the whole list, as
        /// InitializeAsync and ProfileChangedHandler do, tells the view about new contents.
        /// </summary>
        [ObservableProperty]
        private List<Profile> _profiles;
        /// <summary>
        /// Seven profile slots: three for Zrm, three for Zrs and one for Zdr. Each slot is stored
        /// as the selected profile's Id under its own Profile_* key.
        /// </summary>
        [ObservableProperty]
        private Profile _selectedProfileZrm0;
        [ObservableProperty]
        private Profile _selectedProfileZrm1;
        [ObservableProperty]
        private Profile _selectedProfileZrm2;
        [ObservableProperty]
        private Profile _selectedProfileZrs0;
        [ObservableProperty]
        private Profile _selectedProfileZrs1;
        [ObservableProperty]
        private Profile _selectedProfileZrs2;
        [ObservableProperty]
        private Profile _selectedProfileZdr;
        /// <summary>
        /// USB options are stored on change, but no message is broadcast for them.
        /// </summary>
        [ObservableProperty]
        private bool _usbAutoOpen;
        [ObservableProperty]
        private bool _usbAllowDirectAccess;


        /// <summary>
        /// Starts with _loadingData true and every collection and column holder non-null, so
        /// bindings have objects before InitializeAsync fills them. The flag stays true until
        /// InitializeAsync finishes, so no hook stores anything before then.
        /// </summary>
        public SettingsViewModel(ISettingsService settingsService, ILanguageService languageService, IColumnHelperService columnHelperService, IProfileService profileService)
        {
            _settingsService = settingsService;
            _languageService = languageService;
            _columnHelperService = columnHelperService;
            _profileService = profileService;
            _loadingData = true;
            Languages = [];
            ColumnsZrm = new ColumnsZrm();
            ColumnsDetailZrm = new ColumnsDetailZrm();
            ColumnsInfoZrm = new ColumnsInfoZrm();
            ColumnsZrs = new ColumnsZrs();
            ColumnsDetailZrs = new ColumnsDetailZrs();
            ColumnsInfoZrs = new ColumnsInfoZrs();
            ColumnsZdr = new ColumnsZdr();
            // Empty until InitializeAsync loads the profiles. Any slot lookup against it before
            // then yields null.
            Profiles = [];
            GeometryTypesZrm = [];
            GeometryTypesZrs = [];

        }

        /// <summary>
        /// Only asks for the settings view to close. Every setting has already been written by its
        /// change hook or column command, so nothing is stored here.
        /// </summary>
        [RelayCommand]
        public void Save()
        {
            WeakReferenceMessenger.Default.Send(new CloseSettingsMessage());
        }

        /// <summary>
        /// Sends the same close message as Save. It restores no earlier values, because changes
        /// were stored as they were made.
        /// </summary>
        [RelayCommand]
        public void Cancel()
        {
            WeakReferenceMessenger.Default.Send(new CloseSettingsMessage());
        }

        /// <summary>
        /// Applies "Dark" or "Light"; any other argument does nothing. Each branch runs only when
        /// its theme is not already active, so repeated clicks do not reload resources or resend
        /// ThemeChangedMessage.
        /// </summary>
        [RelayCommand]
        public void SwitchTheme(string theme)
        {
            if (theme == "Dark" && !IsDarkMode)
            {
                IsDarkMode = true;
                IsLightMode = false;
                // Stored as the enum's int value, which InitializeAsync reads back with
                // Get<AppTheme>.
                _settingsService.SetAndSave("SelectedStyle", (int)AppTheme.Dark);
                // Replaces the source of the second merged resource dictionary. The application's
                // resources must therefore keep the theme dictionary at index 1; with fewer than
                // two entries the indexer throws.
                Application.Current.Resources.MergedDictionaries[1].Source = new Uri("Resources/Styles/DarkTheme.xaml", UriKind.RelativeOrAbsolute);
                // Switches the Telerik Windows11 palette to match the new XAML dictionary before
                // other views are told about the change.
                Windows11Palette.LoadPreset(Windows11Palette.ColorVariation.Dark);
                // Sent last, after the resources and palette are in place, so receivers react with
                // the new theme already applied.
                WeakReferenceMessenger.Default.Send(new ThemeChangedMessage());
            }
            if (theme == "Light" && !IsLightMode)
            {
                IsDarkMode = false;
                IsLightMode = true;
                // Same steps as the dark branch, in the same order: flags, stored value,
                // dictionary, palette, message.
                _settingsService.SetAndSave("SelectedStyle", (int)AppTheme.Light);
                Application.Current.Resources.MergedDictionaries[1].Source = new Uri("Resources/Styles/LightTheme.xaml", UriKind.RelativeOrAbsolute);
                // Light mode loads the Light variation.
                Windows11Palette.LoadPreset(Windows11Palette.ColorVariation.Light);
                WeakReferenceMessenger.Default.Send(new ThemeChangedMessage());
            }
        }

        /// <summary>
        /// Only broadcasts a request; this view model keeps no layout state of its own.
        /// </summary>
        [RelayCommand]
        private void ResetLayout()
        {
            WeakReferenceMessenger.Default.Send(new ResetLayoutMessage());
        }

        /// <summary>
        /// Writes every ZRM main-grid flag from ColumnsZrm to storage, then tells listeners that
        /// the columns changed. Saving first means the stored values are already current when the
        /// message goes out.
        /// </summary>
        [RelayCommand]
        private void ZrmColumnChanged()
        {
            SaveColumnSettingsZrm();
            WeakReferenceMessenger.Default.Send(new ColumnsZrmChangedMessage());
        }

        /// <summary>
        /// Same save-then-notify order for the ZRM detail grid's flags.
        /// </summary>
        [RelayCommand]
        private void ZrmColumnDetailChanged()
        {
            SaveColumnDetailSettingsZrm();
            WeakReferenceMessenger.Default.Send(new ColumnsDetailZrmChangedMessage());
        }

        /// <summary>
        /// Same save-then-notify order for the ZRM info grid's flags.
        /// </summary>
        [RelayCommand]
        private void ZrmColumnInfoChanged()
        {
            SaveColumnInfoSettingsZrm();
            WeakReferenceMessenger.Default.Send(new ColumnsInfoZrmChangedMessage());
        }

        /// <summary>
        /// Stores the whole ZRS main-grid group, not only the flag that changed, then notifies.
        /// </summary>
        [RelayCommand]
        private void ZrsColumnChanged()
        {
            SaveColumnSettingsZrs();
            WeakReferenceMessenger.Default.Send(new ColumnsZrsChangedMessage());
        }

        /// <summary>
        /// Stores every ZRS detail flag, including both entrance angle flags, then notifies.
        /// </summary>
        [RelayCommand]
        private void ZrsColumnDetailChanged()
        {
            SaveColumnDetailSettingsZrs();
            WeakReferenceMessenger.Default.Send(new ColumnsDetailZrsChangedMessage());
        }

        /// <summary>
        /// Stores every ZRS info flag, then notifies.
        /// </summary>
        [RelayCommand]
        private void ZrsColumnInfoChanged()
        {
            SaveColumnInfoSettingsZrs();
            WeakReferenceMessenger.Default.Send(new ColumnsInfoZrsChangedMessage());
        }

        /// <summary>
        /// Stores all eighteen Zdr flags, then notifies.
        /// </summary>
        [RelayCommand]
        private void ZdrColumnChanged()
        {
            SaveColumnSettingsZdr();
            WeakReferenceMessenger.Default.Send(new ColumnsZdrChangedMessage());
        }

        /// <summary>
        /// Loads every setting into the properties while _loadingData is true, then lowers it so
        /// later user edits reach the change hooks. It can run more than once; each run rebuilds
        /// the lists and reselects their entries from storage.
        /// </summary>
        public override async System.Threading.Tasks.Task InitializeAsync(object sender)
        {
            await base.InitializeAsync(sender);
            // Awaiting a 1 ms delay hands control back to the caller before any property is
            // loaded. The rest of the method runs as a later continuation.
            await System.Threading.Tasks.Task.Delay(1);
            // Raised again because LoadColumns or ProfileChangedHandler may have lowered it since
            // the constructor ran.
            _loadingData = true;

            Languages = new ObservableCollection<Language>(_languageService.GetAll());
            // Matches the current culture's two-letter code against each Iso2, ignoring case. For
            // example, culture de-DE gives "de", which matches an entry whose Iso2 is "DE". With
            // no match LanguageSelected is null.
            LanguageSelected = Languages.FirstOrDefault(c => c.Iso2.ToLowerInvariant() == CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLowerInvariant());
            Temperatures = new ObservableCollection<Temperature>(UnitGenerator.GetTemperatures());
            // The stored enum value, default Celsius, picks the matching entry; if UnitGenerator
            // offers no entry with that unit, the selection is null. Distance, speed and decimal
            // separator follow the same pattern with defaults Meter, KilometerPerHour and Comma.
            SelectedTemperature = Temperatures.FirstOrDefault(c => c.Unit == _settingsService.Get<TemperatureUnit>("TemperatureUnit", TemperatureUnit.Celsius));
            Distances = new ObservableCollection<Distance>(UnitGenerator.GetDistances());
            SelectedDistance = Distances.FirstOrDefault(c => c.Unit == _settingsService.Get<DistanceUnit>("DistanceUnit", DistanceUnit.Meter));
            Speeds = new ObservableCollection<Speed>(UnitGenerator.GetSpeeds());
            SelectedSpeed = Speeds.FirstOrDefault(c => c.Unit == _settingsService.Get<SpeedUnit>("SpeedUnit", SpeedUnit.KilometerPerHour));
            DecimalSeparators = new ObservableCollection<DecimalSeparator>(UnitGenerator.GetDecimalSeparators());
            SelectedDecimalSeparator = DecimalSeparators.FirstOrDefault(c => c.Unit == _settingsService.Get<DecimalSeparatorUnit>("DecimalSeparatorUnit", DecimalSeparatorUnit.Comma));
            // Both flags read the same key with default Light. With nothing stored, the result is
            // IsDarkMode false and IsLightMode true.
            IsDarkMode = _settingsService.Get<AppTheme>("SelectedStyle", AppTheme.Light) == AppTheme.Dark;
            IsLightMode = _settingsService.Get<AppTheme>("SelectedStyle", AppTheme.Light) == AppTheme.Light;
            OpenStreetMapOpacity1 = _settingsService.Get<double>("OpenStreetMapOpacity1", 1);
            OpenStreetMapOpacity2 = _settingsService.Get<double>("OpenStreetMapOpacity2", 0.5);
            OpenStreetMapOpacity3 = _settingsService.Get<double>("OpenStreetMapOpacity3", 0);
            DefaultZoomLevel = _settingsService.Get<double>("MapDefaultZoom", 4);
            // With nothing stored, both the zoom bar and the minimap are shown.
            MapShowZoomBar = _settingsService.Get<bool>("MapShowZoomBar", true);
            MapShowMinimap = _settingsService.Get<bool>("MapShowMinimap", true);
            // Row height keys are built from a grid prefix (Data_, Detail_ or Info_), RowHeight_
            // and a type suffix. All seven default to 41.
            RowHeightZrm = _settingsService.Get<double>("Data_RowHeight_Zrm", 41);
            RowHeightDetailZrm = _settingsService.Get<double>("Detail_RowHeight_Zrm", 41);
            RowHeightInfoZrm = _settingsService.Get<double>("Info_RowHeight_Zrm", 41);
            RowHeightZrs = _settingsService.Get<double>("Data_RowHeight_Zrs", 41);
            RowHeightDetailZrs = _settingsService.Get<double>("Detail_RowHeight_Zrs", 41);
            RowHeightInfoZrs = _settingsService.Get<double>("Info_RowHeight_Zrs", 41);
            RowHeightZdr = _settingsService.Get<double>("Data_RowHeight_Zdr", 41);
            // Both USB options default to off.
            UsbAutoOpen = _settingsService.Get<bool>("USB_AutoOpen", false);
            UsbAllowDirectAccess = _settingsService.Get<bool>("USB_AllowDirectAccess", false);
            // The list must be loaded before the slot lookups below, which search it.
            Profiles = await _profileService.GetAsync();
            Guid profileZrm0 = _settingsService.Get<Guid>("Profile_Zrm_0", Guid.Empty);
            // Picks the profile whose Id equals the stored one. If none matches, it falls back to
            // the first profile; if the list is empty, the slot is null. The same lookup repeats
            // for all seven slots, and ProfileChangedHandler uses it too.
            SelectedProfileZrm0 = Profiles.FirstOrDefault(c => c.Id == profileZrm0) ?? Profiles.FirstOrDefault();
            Guid profileZrm1 = _settingsService.Get<Guid>("Profile_Zrm_1", Guid.Empty);
            SelectedProfileZrm1 = Profiles.FirstOrDefault(c => c.Id == profileZrm1) ?? Profiles.FirstOrDefault();
            Guid profileZrm2 = _settingsService.Get<Guid>("Profile_Zrm_2", Guid.Empty);
            SelectedProfileZrm2 = Profiles.FirstOrDefault(c => c.Id == profileZrm2) ?? Profiles.FirstOrDefault();
            Guid profileZrs0 = _settingsService.Get<Guid>("Profile_Zrs_0", Guid.Empty);
            SelectedProfileZrs0 = Profiles.FirstOrDefault(c => c.Id == profileZrs0) ?? Profiles.FirstOrDefault();
            Guid profileZrs1 = _settingsService.Get<Guid>("Profile_Zrs_1", Guid.Empty);
            SelectedProfileZrs1 = Profiles.FirstOrDefault(c => c.Id == profileZrs1) ?? Profiles.FirstOrDefault();
            Guid profileZrs2 = _settingsService.Get<Guid>("Profile_Zrs_2", Guid.Empty);
            SelectedProfileZrs2 = Profiles.FirstOrDefault(c => c.Id == profileZrs2) ?? Profiles.FirstOrDefault();
            Guid profileZdr = _settingsService.Get<Guid>("Profile_Zdr", Guid.Empty);
            SelectedProfileZdr = Profiles.FirstOrDefault(c => c.Id == profileZdr) ?? Profiles.FirstOrDefault();

            // ResetMenu and LoadColumns run after the scalar settings. LoadColumns lowers
            // _loadingData itself when it finishes.
            ResetMenu();
            LoadColumns();

            // Checked first because InitializeAsync may run again on the same instance. The weak
            // messenger holds this view model only weakly, so no unregister is done here.
            if (!WeakReferenceMessenger.Default.IsRegistered<ProfileChangedMessage>(this))
                WeakReferenceMessenger.Default.Register<ProfileChangedMessage>(this, ProfileChangedHandler);


            // From here on, user edits to the bound properties are stored and broadcast by the
            // hooks.
            _loadingData = false;
        }

        /// <summary>
        /// Reloads the profile list when a ProfileChangedMessage arrives and reselects the seven
        /// slots from their stored Ids. It is async void because the messenger's handler delegate
        /// returns void. The flag stays raised across both awaits, so user edits to hooked
        /// properties during the 100 ms wait and the load are not stored.
        /// </summary>
        private async void ProfileChangedHandler(object recipient, ProfileChangedMessage message)
        {
            _loadingData = true;
            await System.Threading.Tasks.Task.Delay(100);
            // Each slot below is looked up again by Id in the new list rather than kept. A slot
            // whose profile is no longer present therefore falls back to the first profile.
            Profiles = await _profileService.GetAsync();
            Guid profileZrm0 = _settingsService.Get<Guid>("Profile_Zrm_0", Guid.Empty);
            SelectedProfileZrm0 = Profiles.FirstOrDefault(c => c.Id == profileZrm0) ?? Profiles.FirstOrDefault();
            Guid profileZrm1 = _settingsService.Get<Guid>("Profile_Zrm_1", Guid.Empty);
            SelectedProfileZrm1 = Profiles.FirstOrDefault(c => c.Id == profileZrm1) ?? Profiles.FirstOrDefault();
            Guid profileZrm2 = _settingsService.Get<Guid>("Profile_Zrm_2", Guid.Empty);
            SelectedProfileZrm2 = Profiles.FirstOrDefault(c => c.Id == profileZrm2) ?? Profiles.FirstOrDefault();
            Guid profileZrs0 = _settingsService.Get<Guid>("Profile_Zrs_0", Guid.Empty);
            SelectedProfileZrs0 = Profiles.FirstOrDefault(c => c.Id == profileZrs0) ?? Profiles.FirstOrDefault();
            Guid profileZrs1 = _settingsService.Get<Guid>("Profile_Zrs_1", Guid.Empty);
            SelectedProfileZrs1 = Profiles.FirstOrDefault(c => c.Id == profileZrs1) ?? Profiles.FirstOrDefault();
            Guid profileZrs2 = _settingsService.Get<Guid>("Profile_Zrs_2", Guid.Empty);
            SelectedProfileZrs2 = Profiles.FirstOrDefault(c => c.Id == profileZrs2) ?? Profiles.FirstOrDefault();
            Guid profileZdr = _settingsService.Get<Guid>("Profile_Zdr", Guid.Empty);
            SelectedProfileZdr = Profiles.FirstOrDefault(c => c.Id == profileZdr) ?? Profiles.FirstOrDefault();

            // Lowered only at the end, so the reselection above is not written back or broadcast
            // as ProfilePairChangedMessage.
            _loadingData = false;
        }

        /// <summary>
        /// Makes Common the only selected section, so each InitializeAsync starts on that entry.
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
        /// Loads all seven column groups first, then rebuilds the two geometry lists. The order
        /// matters: the lists read ColumnZrm1..3 and ColumnZrs1..3, which only the loaders fetch.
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

            // Raised so that assigning the selected geometry types below does not store
            // MapDefaultGeometry* or send map messages. It is lowered at the end whatever its
            // value was on entry, so a caller that still needs it raised must raise it again.
            _loadingData = true;
            // Map
            GeometryTypesZrm =
            [
                new GeometryType(0, ColumnZrm1),
                new GeometryType(1, ColumnZrm2),
                new GeometryType(2, ColumnZrm3)
            ];
            // Stored geometry number, default 0. For example, a stored 2 selects the entry
            // labelled ColumnZrm3. A number outside 0 to 2 matches nothing and leaves the
            // selection null.
            int mapDefaultGeometryZrm = _settingsService.Get<int>("MapDefaultGeometryZrm", 0);
            SelectedGeometryTypeZrm = GeometryTypesZrm.FirstOrDefault(c => c.GeometryNumber == mapDefaultGeometryZrm);

            GeometryTypesZrs =
            [
                new GeometryType(0, ColumnZrs1),
                new GeometryType(1, ColumnZrs2),
                new GeometryType(2, ColumnZrs3)
            ];
            // Same lookup for ZRS, under its own MapDefaultGeometryZrs key.
            int mapDefaultGeometryZrs = _settingsService.Get<int>("MapDefaultGeometryZrs", 0);
            SelectedGeometryTypeZrs = GeometryTypesZrs.FirstOrDefault(c => c.GeometryNumber == mapDefaultGeometryZrs);
            _loadingData = false;
        }

        /// <summary>
        /// Copies each stored ZRM main-grid flag into ColumnsZrm, and fetches display names
        /// alongside the three geometry value flags and their standard variants. Geometry value 3,
        /// IsOnStandard, GPS HDOP, satellite count, GPS validity and Picture default to hidden;
        /// every other flag defaults to shown.
        /// </summary>
        private void LoadColumnSettingsZrm()
        {
            // ColumnsZrm
            ColumnsZrm.Zrm_GeometryValue1 = _settingsService.Get<bool>("Zrm_GeometryValue1", true);
            // The name is fetched by index 0 whatever the flag's value, so it is set even when the
            // column is hidden.
            ColumnZrm1 = _columnHelperService.GetGeometryColumnNameZrm(0);

            ColumnsZrm.Zrm_GeometryValue2 = _settingsService.Get<bool>("Zrm_GeometryValue2", true);
            ColumnZrm2 = _columnHelperService.GetGeometryColumnNameZrm(1);

            ColumnsZrm.Zrm_GeometryValue3 = _settingsService.Get<bool>("Zrm_GeometryValue3", false);
            ColumnZrm3 = _columnHelperService.GetGeometryColumnNameZrm(2);

            ColumnsZrm.Zrm_MeasurementCount = _settingsService.Get<bool>("Zrm_MeasurementCount", true);

            ColumnsZrm.Zrm_Serial = _settingsService.Get<bool>("Zrm_Serial", true);

            ColumnsZrm.Zrm_DateTime = _settingsService.Get<bool>("Zrm_DateTime", true);

            ColumnsZrm.Zrm_IsOnStandard = _settingsService.Get<bool>("Zrm_IsOnStandard", false);

            ColumnsZrm.Zrm_UserName = _settingsService.Get<bool>("Zrm_UserName", true);

            ColumnsZrm.Zrm_AirHumidity = _settingsService.Get<bool>("Zrm_AirHumidity", true);

            ColumnsZrm.Zrm_GPSLong = _settingsService.Get<bool>("Zrm_GPSLong", true);

            ColumnsZrm.Zrm_GPSLat = _settingsService.Get<bool>("Zrm_GPSLat", true);

            ColumnsZrm.Zrm_GPSAltitude = _settingsService.Get<bool>("Zrm_GPSAltitude", true);

            ColumnsZrm.Zrm_GPSHdop = _settingsService.Get<bool>("Zrm_GPSHdop", false);

            ColumnsZrm.Zrm_GPSSatCount = _settingsService.Get<bool>("Zrm_GPSSatCount", false);

            ColumnsZrm.Zrm_GPSIsValid = _settingsService.Get<bool>("Zrm_GPSIsValid", false);

            ColumnsZrm.Zrm_InclinoX = _settingsService.Get<bool>("Zrm_InclinoX", true);

            ColumnsZrm.Zrm_InclinoY = _settingsService.Get<bool>("Zrm_InclinoY", true);

            ColumnsZrm.Zrm_CompassAzimut = _settingsService.Get<bool>("Zrm_CompassAzimut", true);

            ColumnsZrm.Zrm_AirTemperature = _settingsService.Get<bool>("Zrm_AirTemperature", true);

            ColumnsZrm.Zrm_GeometryValue1Standard = _settingsService.Get<bool>("Zrm_GeometryValue1Standard", true);
            // Standard-variant names use the same indices 0 to 2 but come from a separate helper
            // method.
            ColumnStandardZrm1 = _columnHelperService.GetGeometryColumnNameStandardZrm(0);

            ColumnsZrm.Zrm_GeometryValue2Standard = _settingsService.Get<bool>("Zrm_GeometryValue2Standard", true);
            ColumnStandardZrm2 = _columnHelperService.GetGeometryColumnNameStandardZrm(1);

            ColumnsZrm.Zrm_GeometryValue3Standard = _settingsService.Get<bool>("Zrm_GeometryValue3Standard", true);
            ColumnStandardZrm3 = _columnHelperService.GetGeometryColumnNameStandardZrm(2);

            ColumnsZrm.Zrm_Location = _settingsService.Get<bool>("Zrm_Location", true);

            ColumnsZrm.Zrm_Street = _settingsService.Get<bool>("Zrm_Street", true);

            ColumnsZrm.Zrm_Position = _settingsService.Get<bool>("Zrm_Position", true);

            ColumnsZrm.Zrm_Section = _settingsService.Get<bool>("Zrm_Section", true);

            ColumnsZrm.Zrm_Direction = _settingsService.Get<bool>("Zrm_Direction", true);

            ColumnsZrm.Zrm_Line = _settingsService.Get<bool>("Zrm_Line", true);

            ColumnsZrm.Zrm_Type = _settingsService.Get<bool>("Zrm_Type", true);

            ColumnsZrm.Zrm_MarkingMaterialManufacturer = _settingsService.Get<bool>("Zrm_MarkingMaterialManufacturer", true);

            ColumnsZrm.Zrm_MarkingMaterialProduct = _settingsService.Get<bool>("Zrm_MarkingMaterialProduct", true);

            ColumnsZrm.Zrm_MarkingMaterialCertificate = _settingsService.Get<bool>("Zrm_MarkingMaterialCertificate", true);

            ColumnsZrm.Zrm_MarkingMaterialNumber = _settingsService.Get<bool>("Zrm_MarkingMaterialNumber", true);

            ColumnsZrm.Zrm_GritMaterialBeads = _settingsService.Get<bool>("Zrm_GritMaterialBeads", true);

            ColumnsZrm.Zrm_GritMaterialType = _settingsService.Get<bool>("Zrm_GritMaterialType", true);

            ColumnsZrm.Zrm_GritMaterialMixture = _settingsService.Get<bool>("Zrm_GritMaterialMixture", true);

            ColumnsZrm.Zrm_GritMaterialNumber = _settingsService.Get<bool>("Zrm_GritMaterialNumber", true);

            ColumnsZrm.Zrm_GripMaterialManufacturer = _settingsService.Get<bool>("Zrm_GripMaterialManufacturer", true);

            ColumnsZrm.Zrm_GripMaterialProduct = _settingsService.Get<bool>("Zrm_GripMaterialProduct", true);

            ColumnsZrm.Zrm_GripMaterialType = _settingsService.Get<bool>("Zrm_GripMaterialType", true);

            ColumnsZrm.Zrm_GripMaterialNumber = _settingsService.Get<bool>("Zrm_GripMaterialNumber", true);

            ColumnsZrm.Zrm_Remarks = _settingsService.Get<bool>("Zrm_Remarks", true);

            ColumnsZrm.Zrm_Picture = _settingsService.Get<bool>("Zrm_Picture", false);
        }

        /// <summary>
        /// Buffers every flag with Set and writes them all out with one Save call at the end. Each
        /// key here must match the key read in LoadColumnSettingsZrm; otherwise a saved value would
        /// never be loaded back.
        /// </summary>
        private void SaveColumnSettingsZrm()
        {
            _settingsService.Set<bool>("Zrm_GeometryValue1", ColumnsZrm.Zrm_GeometryValue1);
            _settingsService.Set<bool>("Zrm_GeometryValue2", ColumnsZrm.Zrm_GeometryValue2);
            _settingsService.Set<bool>("Zrm_GeometryValue3", ColumnsZrm.Zrm_GeometryValue3);
            _settingsService.Set<bool>("Zrm_MeasurementCount", ColumnsZrm.Zrm_MeasurementCount);
            _settingsService.Set<bool>("Zrm_Serial", ColumnsZrm.Zrm_Serial);
            _settingsService.Set<bool>("Zrm_DateTime", ColumnsZrm.Zrm_DateTime);
            _settingsService.Set<bool>("Zrm_IsOnStandard", ColumnsZrm.Zrm_IsOnStandard);
            _settingsService.Set<bool>("Zrm_UserName", ColumnsZrm.Zrm_UserName);
            _settingsService.Set<bool>("Zrm_AirHumidity", ColumnsZrm.Zrm_AirHumidity);
            _settingsService.Set<bool>("Zrm_GPSLong", ColumnsZrm.Zrm_GPSLong);
            _settingsService.Set<bool>("Zrm_GPSLat", ColumnsZrm.Zrm_GPSLat);
            _settingsService.Set<bool>("Zrm_GPSAltitude", ColumnsZrm.Zrm_GPSAltitude);
            _settingsService.Set<bool>("Zrm_GPSHdop", ColumnsZrm.Zrm_GPSHdop);
            _settingsService.Set<bool>("Zrm_GPSSatCount", ColumnsZrm.Zrm_GPSSatCount);
            _settingsService.Set<bool>("Zrm_GPSIsValid", ColumnsZrm.Zrm_GPSIsValid);
            _settingsService.Set<bool>("Zrm_InclinoX", ColumnsZrm.Zrm_InclinoX);
            _settingsService.Set<bool>("Zrm_InclinoY", ColumnsZrm.Zrm_InclinoY);
            _settingsService.Set<bool>("Zrm_CompassAzimut", ColumnsZrm.Zrm_CompassAzimut);
            _settingsService.Set<bool>("Zrm_AirTemperature", ColumnsZrm.Zrm_AirTemperature);
            _settingsService.Set<bool>("Zrm_GeometryValue1Standard", ColumnsZrm.Zrm_GeometryValue1Standard);
            _settingsService.Set<bool>("Zrm_GeometryValue2Standard", ColumnsZrm.Zrm_GeometryValue2Standard);
            _settingsService.Set<bool>("Zrm_GeometryValue3Standard", ColumnsZrm.Zrm_GeometryValue3Standard);
            _settingsService.Set<bool>("Zrm_Location", ColumnsZrm.Zrm_Location);
            _settingsService.Set<bool>("Zrm_Street", ColumnsZrm.Zrm_Street);
            _settingsService.Set<bool>("Zrm_Position", ColumnsZrm.Zrm_Position);
            _settingsService.Set<bool>("Zrm_Section", ColumnsZrm.Zrm_Section);
            _settingsService.Set<bool>("Zrm_Direction", ColumnsZrm.Zrm_Direction);
            _settingsService.Set<bool>("Zrm_Line", ColumnsZrm.Zrm_Line);
            _settingsService.Set<bool>("Zrm_Type", ColumnsZrm.Zrm_Type);
            _settingsService.Set<bool>("Zrm_MarkingMaterialManufacturer", ColumnsZrm.Zrm_MarkingMaterialManufacturer);
            _settingsService.Set<bool>("Zrm_MarkingMaterialProduct", ColumnsZrm.Zrm_MarkingMaterialProduct);
            _settingsService.Set<bool>("Zrm_MarkingMaterialCertificate", ColumnsZrm.Zrm_MarkingMaterialCertificate);
            _settingsService.Set<bool>("Zrm_MarkingMaterialNumber", ColumnsZrm.Zrm_MarkingMaterialNumber);
            _settingsService.Set<bool>("Zrm_GritMaterialBeads", ColumnsZrm.Zrm_GritMaterialBeads);
            _settingsService.Set<bool>("Zrm_GritMaterialType", ColumnsZrm.Zrm_GritMaterialType);
            _settingsService.Set<bool>("Zrm_GritMaterialMixture", ColumnsZrm.Zrm_GritMaterialMixture);
            _settingsService.Set<bool>("Zrm_GritMaterialNumber", ColumnsZrm.Zrm_GritMaterialNumber);
            _settingsService.Set<bool>("Zrm_GripMaterialManufacturer", ColumnsZrm.Zrm_GripMaterialManufacturer);
            _settingsService.Set<bool>("Zrm_GripMaterialProduct", ColumnsZrm.Zrm_GripMaterialProduct);
            _settingsService.Set<bool>("Zrm_GripMaterialType", ColumnsZrm.Zrm_GripMaterialType);
            _settingsService.Set<bool>("Zrm_GripMaterialNumber", ColumnsZrm.Zrm_GripMaterialNumber);
            _settingsService.Set<bool>("Zrm_Remarks", ColumnsZrm.Zrm_Remarks);
            _settingsService.Set<bool>("Zrm_Picture", ColumnsZrm.Zrm_Picture);
            _settingsService.Save();
        }

        /// <summary>
        /// Detail-grid flags use the main key plus _Detail and are stored separately from the main
        /// grid, so hiding a column in one grid leaves the other unchanged. Unlike the main grid,
        /// GeometryValue3Standard defaults to hidden here, and MeasurementNumber takes the place of
        /// MeasurementCount.
        /// </summary>
        private void LoadColumnDetailSettingsZrm()
        {
            ColumnsDetailZrm.Zrm_GeometryValue1 = _settingsService.Get<bool>("Zrm_GeometryValue1_Detail", true);

            ColumnsDetailZrm.Zrm_GeometryValue2 = _settingsService.Get<bool>("Zrm_GeometryValue2_Detail", true);

            ColumnsDetailZrm.Zrm_GeometryValue3 = _settingsService.Get<bool>("Zrm_GeometryValue3_Detail", false);

            ColumnsDetailZrm.Zrm_MeasurementNumber = _settingsService.Get<bool>("Zrm_MeasurementNumber_Detail", true);

            ColumnsDetailZrm.Zrm_DateTime = _settingsService.Get<bool>("Zrm_DateTime_Detail", true);

            ColumnsDetailZrm.Zrm_IsOnStandard = _settingsService.Get<bool>("Zrm_IsOnStandard_Detail", false);

            ColumnsDetailZrm.Zrm_UserName = _settingsService.Get<bool>("Zrm_UserName_Detail", true);

            ColumnsDetailZrm.Zrm_AirHumidity = _settingsService.Get<bool>("Zrm_AirHumidity_Detail", true);

            ColumnsDetailZrm.Zrm_GPSLong = _settingsService.Get<bool>("Zrm_GPSLong_Detail", true);

            ColumnsDetailZrm.Zrm_GPSLat = _settingsService.Get<bool>("Zrm_GPSLat_Detail", true);

            ColumnsDetailZrm.Zrm_GPSAltitude = _settingsService.Get<bool>("Zrm_GPSAltitude_Detail", true);

            ColumnsDetailZrm.Zrm_GPSHdop = _settingsService.Get<bool>("Zrm_GPSHdop_Detail", false);

            ColumnsDetailZrm.Zrm_GPSSatCount = _settingsService.Get<bool>("Zrm_GPSSatCount_Detail", false);

            ColumnsDetailZrm.Zrm_GPSIsValid = _settingsService.Get<bool>("Zrm_GPSIsValid_Detail", false);

            ColumnsDetailZrm.Zrm_InclinoX = _settingsService.Get<bool>("Zrm_InclinoX_Detail", true);

            ColumnsDetailZrm.Zrm_InclinoY = _settingsService.Get<bool>("Zrm_InclinoY_Detail", true);

            ColumnsDetailZrm.Zrm_CompassAzimut = _settingsService.Get<bool>("Zrm_CompassAzimut_Detail", true);

            ColumnsDetailZrm.Zrm_AirTemperature = _settingsService.Get<bool>("Zrm_AirTemperature_Detail", true);

            ColumnsDetailZrm.Zrm_GeometryValue1Standard = _settingsService.Get<bool>("Zrm_GeometryValue1Standard_Detail", true);

            ColumnsDetailZrm.Zrm_GeometryValue2Standard = _settingsService.Get<bool>("Zrm_GeometryValue2Standard_Detail", true);

            ColumnsDetailZrm.Zrm_GeometryValue3Standard = _settingsService.Get<bool>("Zrm_GeometryValue3Standard_Detail", false);

            ColumnsDetailZrm.Zrm_Picture = _settingsService.Get<bool>("Zrm_Picture_Detail", false);
        }

        /// <summary>
        /// Mirrors LoadColumnDetailSettingsZrm key for key, with one Save at the end.
        /// </summary>
        private void SaveColumnDetailSettingsZrm()
        {
            _settingsService.Set<bool>("Zrm_GeometryValue1_Detail", ColumnsDetailZrm.Zrm_GeometryValue1);
            _settingsService.Set<bool>("Zrm_GeometryValue2_Detail", ColumnsDetailZrm.Zrm_GeometryValue2);
            _settingsService.Set<bool>("Zrm_GeometryValue3_Detail", ColumnsDetailZrm.Zrm_GeometryValue3);
            _settingsService.Set<bool>("Zrm_MeasurementNumber_Detail", ColumnsDetailZrm.Zrm_MeasurementNumber);
            _settingsService.Set<bool>("Zrm_DateTime_Detail", ColumnsDetailZrm.Zrm_DateTime);
            _settingsService.Set<bool>("Zrm_IsOnStandard_Detail", ColumnsDetailZrm.Zrm_IsOnStandard);
            _settingsService.Set<bool>("Zrm_UserName_Detail", ColumnsDetailZrm.Zrm_UserName);
            _settingsService.Set<bool>("Zrm_AirHumidity_Detail", ColumnsDetailZrm.Zrm_AirHumidity);
            _settingsService.Set<bool>("Zrm_GPSLong_Detail", ColumnsDetailZrm.Zrm_GPSLong);
            _settingsService.Set<bool>("Zrm_GPSLat_Detail", ColumnsDetailZrm.Zrm_GPSLat);
            _settingsService.Set<bool>("Zrm_GPSAltitude_Detail", ColumnsDetailZrm.Zrm_GPSAltitude);
            _settingsService.Set<bool>("Zrm_GPSHdop_Detail", ColumnsDetailZrm.Zrm_GPSHdop);
            _settingsService.Set<bool>("Zrm_GPSSatCount_Detail", ColumnsDetailZrm.Zrm_GPSSatCount);
            _settingsService.Set<bool>("Zrm_GPSIsValid_Detail", ColumnsDetailZrm.Zrm_GPSIsValid);
            _settingsService.Set<bool>("Zrm_InclinoX_Detail", ColumnsDetailZrm.Zrm_InclinoX);
            _settingsService.Set<bool>("Zrm_InclinoY_Detail", ColumnsDetailZrm.Zrm_InclinoY);
            _settingsService.Set<bool>("Zrm_CompassAzimut_Detail", ColumnsDetailZrm.Zrm_CompassAzimut);
            _settingsService.Set<bool>("Zrm_AirTemperature_Detail", ColumnsDetailZrm.Zrm_AirTemperature);
            _settingsService.Set<bool>("Zrm_GeometryValue1Standard_Detail", ColumnsDetailZrm.Zrm_GeometryValue1Standard);
            _settingsService.Set<bool>("Zrm_GeometryValue2Standard_Detail", ColumnsDetailZrm.Zrm_GeometryValue2Standard);
            _settingsService.Set<bool>("Zrm_GeometryValue3Standard_Detail", ColumnsDetailZrm.Zrm_GeometryValue3Standard);
            _settingsService.Set<bool>("Zrm_Picture_Detail", ColumnsDetailZrm.Zrm_Picture);
            _settingsService.Save();
        }

        /// <summary>
        /// Info flags cover location, marking, grit and grip material fields and remarks. All of
        /// them default to shown, under keys ending in _Info.
        /// </summary>
        private void LoadColumnInfoSettingsZrm()
        {
            ColumnsInfoZrm.Zrm_Location = _settingsService.Get<bool>("Zrm_Location_Info", true);

            ColumnsInfoZrm.Zrm_Street = _settingsService.Get<bool>("Zrm_Street_Info", true);

            ColumnsInfoZrm.Zrm_Position = _settingsService.Get<bool>("Zrm_Position_Info", true);

            ColumnsInfoZrm.Zrm_Section = _settingsService.Get<bool>("Zrm_Section_Info", true);

            ColumnsInfoZrm.Zrm_Direction = _settingsService.Get<bool>("Zrm_Direction_Info", true);

            ColumnsInfoZrm.Zrm_Line = _settingsService.Get<bool>("Zrm_Line_Info", true);

            ColumnsInfoZrm.Zrm_Type = _settingsService.Get<bool>("Zrm_Type_Info", true);

            ColumnsInfoZrm.Zrm_MarkingMaterialManufacturer = _settingsService.Get<bool>("Zrm_MarkingMaterialManufacturer_Info", true);

            ColumnsInfoZrm.Zrm_MarkingMaterialProduct = _settingsService.Get<bool>("Zrm_MarkingMaterialProduct_Info", true);

            ColumnsInfoZrm.Zrm_MarkingMaterialCertificate = _settingsService.Get<bool>("Zrm_MarkingMaterialCertificate_Info", true);

            ColumnsInfoZrm.Zrm_MarkingMaterialNumber = _settingsService.Get<bool>("Zrm_MarkingMaterialNumber_Info", true);

            ColumnsInfoZrm.Zrm_GritMaterialBeads = _settingsService.Get<bool>("Zrm_GritMaterialBeads_Info", true);

            ColumnsInfoZrm.Zrm_GritMaterialType = _settingsService.Get<bool>("Zrm_GritMaterialType_Info", true);

            ColumnsInfoZrm.Zrm_GritMaterialMixture = _settingsService.Get<bool>("Zrm_GritMaterialMixture_Info", true);

            ColumnsInfoZrm.Zrm_GritMaterialNumber = _settingsService.Get<bool>("Zrm_GritMaterialNumber_Info", true);

            ColumnsInfoZrm.Zrm_GripMaterialManufacturer = _settingsService.Get<bool>("Zrm_GripMaterialManufacturer_Info", true);

            ColumnsInfoZrm.Zrm_GripMaterialProduct = _settingsService.Get<bool>("Zrm_GripMaterialProduct_Info", true);

            ColumnsInfoZrm.Zrm_GripMaterialType = _settingsService.Get<bool>("Zrm_GripMaterialType_Info", true);

            ColumnsInfoZrm.Zrm_GripMaterialNumber = _settingsService.Get<bool>("Zrm_GripMaterialNumber_Info", true);

            ColumnsInfoZrm.Zrm_Remarks = _settingsService.Get<bool>("Zrm_Remarks_Info", true);
        }

        /// <summary>
        /// Mirrors the info loader key for key, then saves once.
        /// </summary>
        private void SaveColumnInfoSettingsZrm()
        {
            _settingsService.Set<bool>("Zrm_Location_Info", ColumnsInfoZrm.Zrm_Location);
            _settingsService.Set<bool>("Zrm_Street_Info", ColumnsInfoZrm.Zrm_Street);
            _settingsService.Set<bool>("Zrm_Position_Info", ColumnsInfoZrm.Zrm_Position);
            _settingsService.Set<bool>("Zrm_Section_Info", ColumnsInfoZrm.Zrm_Section);
            _settingsService.Set<bool>("Zrm_Direction_Info", ColumnsInfoZrm.Zrm_Direction);
            _settingsService.Set<bool>("Zrm_Line_Info", ColumnsInfoZrm.Zrm_Line);
            _settingsService.Set<bool>("Zrm_Type_Info", ColumnsInfoZrm.Zrm_Type);
            _settingsService.Set<bool>("Zrm_MarkingMaterialManufacturer_Info", ColumnsInfoZrm.Zrm_MarkingMaterialManufacturer);
            _settingsService.Set<bool>("Zrm_MarkingMaterialProduct_Info", ColumnsInfoZrm.Zrm_MarkingMaterialProduct);
            _settingsService.Set<bool>("Zrm_MarkingMaterialCertificate_Info", ColumnsInfoZrm.Zrm_MarkingMaterialCertificate);
            _settingsService.Set<bool>("Zrm_MarkingMaterialNumber_Info", ColumnsInfoZrm.Zrm_MarkingMaterialNumber);
            _settingsService.Set<bool>("Zrm_GritMaterialBeads_Info", ColumnsInfoZrm.Zrm_GritMaterialBeads);
            _settingsService.Set<bool>("Zrm_GritMaterialType_Info", ColumnsInfoZrm.Zrm_GritMaterialType);
            _settingsService.Set<bool>("Zrm_GritMaterialMixture_Info", ColumnsInfoZrm.Zrm_GritMaterialMixture);
            _settingsService.Set<bool>("Zrm_GritMaterialNumber_Info", ColumnsInfoZrm.Zrm_GritMaterialNumber);
            _settingsService.Set<bool>("Zrm_GripMaterialManufacturer_Info", ColumnsInfoZrm.Zrm_GripMaterialManufacturer);
            _settingsService.Set<bool>("Zrm_GripMaterialProduct_Info", ColumnsInfoZrm.Zrm_GripMaterialProduct);
            _settingsService.Set<bool>("Zrm_GripMaterialType_Info", ColumnsInfoZrm.Zrm_GripMaterialType);
            _settingsService.Set<bool>("Zrm_GripMaterialNumber_Info", ColumnsInfoZrm.Zrm_GripMaterialNumber);
            _settingsService.Set<bool>("Zrm_Remarks_Info", ColumnsInfoZrm.Zrm_Remarks);
            _settingsService.Save();
        }

        /// <summary>
        /// Same pattern as ZRM, plus a Color column and sign fields (SignName, OrderNumber, Format,
        /// Condition, SignCode). It has no inclinometer, compass, line, grit or grip columns, and
        /// every ZRS main-grid flag defaults to shown.
        /// </summary>
        private void LoadColumnSettingsZrs()
        {
            // ColumnsZrs
            ColumnsZrs.Zrs_GeometryValue1 = _settingsService.Get<bool>("Zrs_GeometryValue1", true);
            ColumnZrs1 = _columnHelperService.GetGeometryColumnNameZrs(0);

            ColumnsZrs.Zrs_GeometryValue2 = _settingsService.Get<bool>("Zrs_GeometryValue2", true);
            ColumnZrs2 = _columnHelperService.GetGeometryColumnNameZrs(1);

            ColumnsZrs.Zrs_GeometryValue3 = _settingsService.Get<bool>("Zrs_GeometryValue3", true);
            ColumnZrs3 = _columnHelperService.GetGeometryColumnNameZrs(2);

            ColumnsZrs.Zrs_Color = _settingsService.Get<bool>("Zrs_Color", true);

            ColumnsZrs.Zrs_MeasurementCount = _settingsService.Get<bool>("Zrs_MeasurementCount", true);

            ColumnsZrs.Zrs_Serial = _settingsService.Get<bool>("Zrs_Serial", true);

            ColumnsZrs.Zrs_DateTime = _settingsService.Get<bool>("Zrs_DateTime", true);

            ColumnsZrs.Zrs_IsOnStandard = _settingsService.Get<bool>("Zrs_IsOnStandard", true);

            ColumnsZrs.Zrs_UserName = _settingsService.Get<bool>("Zrs_UserName", true);

            ColumnsZrs.Zrs_AirHumidity = _settingsService.Get<bool>("Zrs_AirHumidity", true);

            ColumnsZrs.Zrs_GPSLong = _settingsService.Get<bool>("Zrs_GPSLong", true);

            ColumnsZrs.Zrs_GPSLat = _settingsService.Get<bool>("Zrs_GPSLat", true);

            ColumnsZrs.Zrs_GPSAltitude = _settingsService.Get<bool>("Zrs_GPSAltitude", true);

            ColumnsZrs.Zrs_GPSHdop = _settingsService.Get<bool>("Zrs_GPSHdop", true);

            ColumnsZrs.Zrs_GPSSatCount = _settingsService.Get<bool>("Zrs_GPSSatCount", true);

            ColumnsZrs.Zrs_GPSIsValid = _settingsService.Get<bool>("Zrs_GPSIsValid", true);

            ColumnsZrs.Zrs_AirTemperature = _settingsService.Get<bool>("Zrs_AirTemperature", true);

            ColumnsZrs.Zrs_GeometryValue1Standard = _settingsService.Get<bool>("Zrs_GeometryValue1Standard", true);
            ColumnStandardZrs1 = _columnHelperService.GetGeometryColumnNameStandardZrs(0);

            ColumnsZrs.Zrs_GeometryValue2Standard = _settingsService.Get<bool>("Zrs_GeometryValue2Standard", true);
            ColumnStandardZrs2 = _columnHelperService.GetGeometryColumnNameStandardZrs(1);

            ColumnsZrs.Zrs_GeometryValue3Standard = _settingsService.Get<bool>("Zrs_GeometryValue3Standard", true);
            ColumnStandardZrs3 = _columnHelperService.GetGeometryColumnNameStandardZrs(2);

            ColumnsZrs.Zrs_Location = _settingsService.Get<bool>("Zrs_Location", true);

            ColumnsZrs.Zrs_Street = _settingsService.Get<bool>("Zrs_Street", true);

            ColumnsZrs.Zrs_Position = _settingsService.Get<bool>("Zrs_Position", true);

            ColumnsZrs.Zrs_Section = _settingsService.Get<bool>("Zrs_Section", true);

            ColumnsZrs.Zrs_Direction = _settingsService.Get<bool>("Zrs_Direction", true);

            ColumnsZrs.Zrs_Type = _settingsService.Get<bool>("Zrs_Type", true);

            ColumnsZrs.Zrs_MarkingMaterialManufacturer = _settingsService.Get<bool>("Zrs_MarkingMaterialManufacturer", true);

            ColumnsZrs.Zrs_MarkingMaterialProduct = _settingsService.Get<bool>("Zrs_MarkingMaterialProduct", true);

            ColumnsZrs.Zrs_MarkingMaterialCertificate = _settingsService.Get<bool>("Zrs_MarkingMaterialCertificate", true);

            ColumnsZrs.Zrs_MarkingMaterialNumber = _settingsService.Get<bool>("Zrs_MarkingMaterialNumber", true);

            ColumnsZrs.Zrs_Remarks = _settingsService.Get<bool>("Zrs_Remarks", true);

            ColumnsZrs.Zrs_SignName = _settingsService.Get<bool>("Zrs_SignName", true);

            ColumnsZrs.Zrs_OrderNumber = _settingsService.Get<bool>("Zrs_OrderNumber", true);

            ColumnsZrs.Zrs_Format = _settingsService.Get<bool>("Zrs_Format", true);

            ColumnsZrs.Zrs_Picture = _settingsService.Get<bool>("Zrs_Picture", true);

            ColumnsZrs.Zrs_Condition = _settingsService.Get<bool>("Zrs_Condition", true);

            ColumnsZrs.Zrs_SignCode = _settingsService.Get<bool>("Zrs_SignCode", true);
        }

        /// <summary>
        /// Mirrors LoadColumnSettingsZrs key for key, then saves once.
        /// </summary>
        private void SaveColumnSettingsZrs()
        {
            _settingsService.Set<bool>("Zrs_GeometryValue1", ColumnsZrs.Zrs_GeometryValue1);
            _settingsService.Set<bool>("Zrs_GeometryValue2", ColumnsZrs.Zrs_GeometryValue2);
            _settingsService.Set<bool>("Zrs_GeometryValue3", ColumnsZrs.Zrs_GeometryValue3);
            _settingsService.Set<bool>("Zrs_Color", ColumnsZrs.Zrs_Color);
            _settingsService.Set<bool>("Zrs_MeasurementCount", ColumnsZrs.Zrs_MeasurementCount);
            _settingsService.Set<bool>("Zrs_Serial", ColumnsZrs.Zrs_Serial);
            _settingsService.Set<bool>("Zrs_DateTime", ColumnsZrs.Zrs_DateTime);
            _settingsService.Set<bool>("Zrs_IsOnStandard", ColumnsZrs.Zrs_IsOnStandard);
            _settingsService.Set<bool>("Zrs_UserName", ColumnsZrs.Zrs_UserName);
            _settingsService.Set<bool>("Zrs_AirHumidity", ColumnsZrs.Zrs_AirHumidity);
            _settingsService.Set<bool>("Zrs_GPSLong", ColumnsZrs.Zrs_GPSLong);
            _settingsService.Set<bool>("Zrs_GPSLat", ColumnsZrs.Zrs_GPSLat);
            _settingsService.Set<bool>("Zrs_GPSAltitude", ColumnsZrs.Zrs_GPSAltitude);
            _settingsService.Set<bool>("Zrs_GPSHdop", ColumnsZrs.Zrs_GPSHdop);
            _settingsService.Set<bool>("Zrs_GPSSatCount", ColumnsZrs.Zrs_GPSSatCount);
            _settingsService.Set<bool>("Zrs_GPSIsValid", ColumnsZrs.Zrs_GPSIsValid);
            _settingsService.Set<bool>("Zrs_AirTemperature", ColumnsZrs.Zrs_AirTemperature);
            _settingsService.Set<bool>("Zrs_GeometryValue1Standard", ColumnsZrs.Zrs_GeometryValue1Standard);
            _settingsService.Set<bool>("Zrs_GeometryValue2Standard", ColumnsZrs.Zrs_GeometryValue2Standard);
            _settingsService.Set<bool>("Zrs_GeometryValue3Standard", ColumnsZrs.Zrs_GeometryValue3Standard);
            _settingsService.Set<bool>("Zrs_Location", ColumnsZrs.Zrs_Location);
            _settingsService.Set<bool>("Zrs_Street", ColumnsZrs.Zrs_Street);
            _settingsService.Set<bool>("Zrs_Position", ColumnsZrs.Zrs_Position);
            _settingsService.Set<bool>("Zrs_Section", ColumnsZrs.Zrs_Section);
            _settingsService.Set<bool>("Zrs_Direction", ColumnsZrs.Zrs_Direction);
            _settingsService.Set<bool>("Zrs_Type", ColumnsZrs.Zrs_Type);
            _settingsService.Set<bool>("Zrs_MarkingMaterialManufacturer", ColumnsZrs.Zrs_MarkingMaterialManufacturer);
            _settingsService.Set<bool>("Zrs_MarkingMaterialProduct", ColumnsZrs.Zrs_MarkingMaterialProduct);
            _settingsService.Set<bool>("Zrs_MarkingMaterialCertificate", ColumnsZrs.Zrs_MarkingMaterialCertificate);
            _settingsService.Set<bool>("Zrs_MarkingMaterialNumber", ColumnsZrs.Zrs_MarkingMaterialNumber);
            _settingsService.Set<bool>("Zrs_Remarks", ColumnsZrs.Zrs_Remarks);
            _settingsService.Set<bool>("Zrs_SignName", ColumnsZrs.Zrs_SignName);
            _settingsService.Set<bool>("Zrs_OrderNumber", ColumnsZrs.Zrs_OrderNumber);
            _settingsService.Set<bool>("Zrs_Format", ColumnsZrs.Zrs_Format);
            _settingsService.Set<bool>("Zrs_Picture", ColumnsZrs.Zrs_Picture);
            _settingsService.Set<bool>("Zrs_Condition", ColumnsZrs.Zrs_Condition);
            _settingsService.Set<bool>("Zrs_SignCode", ColumnsZrs.Zrs_SignCode);
            _settingsService.Save();
        }

        /// <summary>
        /// Adds the two entrance angle flags. IsOnStandard and the GPS HDOP, satellite count and
        /// validity flags default to hidden; everything else defaults to shown.
        /// </summary>
        private void LoadColumnDetailSettingsZrs()
        {
            ColumnsDetailZrs.Zrs_GeometryValue1 = _settingsService.Get<bool>("Zrs_GeometryValue1_Detail", true);

            ColumnsDetailZrs.Zrs_GeometryValue2 = _settingsService.Get<bool>("Zrs_GeometryValue2_Detail", true);

            ColumnsDetailZrs.Zrs_GeometryValue3 = _settingsService.Get<bool>("Zrs_GeometryValue3_Detail", true);

            ColumnsDetailZrs.Zrs_Color = _settingsService.Get<bool>("Zrs_Color_Detail", true);

            ColumnsDetailZrs.Zrs_MeasurementNumber = _settingsService.Get<bool>("Zrs_MeasurementNumber_Detail", true);

            ColumnsDetailZrs.Zrs_DateTime = _settingsService.Get<bool>("Zrs_DateTime_Detail", true);

            ColumnsDetailZrs.Zrs_IsOnStandard = _settingsService.Get<bool>("Zrs_IsOnStandard_Detail", false);

            ColumnsDetailZrs.Zrs_UserName = _settingsService.Get<bool>("Zrs_UserName_Detail", true);

            ColumnsDetailZrs.Zrs_AirHumidity = _settingsService.Get<bool>("Zrs_AirHumidity_Detail", true);

            ColumnsDetailZrs.Zrs_GPSLong = _settingsService.Get<bool>("Zrs_GPSLong_Detail", true);

            ColumnsDetailZrs.Zrs_GPSLat = _settingsService.Get<bool>("Zrs_GPSLat_Detail", true);

            ColumnsDetailZrs.Zrs_GPSAltitude = _settingsService.Get<bool>("Zrs_GPSAltitude_Detail", true);

            ColumnsDetailZrs.Zrs_GPSHdop = _settingsService.Get<bool>("Zrs_GPSHdop_Detail", false);

            ColumnsDetailZrs.Zrs_GPSSatCount = _settingsService.Get<bool>("Zrs_GPSSatCount_Detail", false);

            ColumnsDetailZrs.Zrs_GPSIsValid = _settingsService.Get<bool>("Zrs_GPSIsValid_Detail", false);

            ColumnsDetailZrs.Zrs_AirTemperature = _settingsService.Get<bool>("Zrs_AirTemperature_Detail", true);

            ColumnsDetailZrs.Zrs_GeometryValue1Standard = _settingsService.Get<bool>("Zrs_GeometryValue1Standard_Detail", true);

            ColumnsDetailZrs.Zrs_GeometryValue2Standard = _settingsService.Get<bool>("Zrs_GeometryValue2Standard_Detail", true);

            ColumnsDetailZrs.Zrs_GeometryValue3Standard = _settingsService.Get<bool>("Zrs_GeometryValue3Standard_Detail", true);

            ColumnsDetailZrs.Zrs_Picture = _settingsService.Get<bool>("Zrs_Picture_Detail", true);

            ColumnsDetailZrs.Zrs_EntranceAngle = _settingsService.Get<bool>("Zrs_EntranceAngle_Detail", true);

            ColumnsDetailZrs.Zrs_EntranceAngle2 = _settingsService.Get<bool>("Zrs_EntranceAngle2_Detail", true);
        }

        /// <summary>
        /// Mirrors the ZRS detail loader, including both entrance angle keys, then saves once.
        /// </summary>
        private void SaveColumnDetailSettingsZrs()
        {
            _settingsService.Set<bool>("Zrs_GeometryValue1_Detail", ColumnsDetailZrs.Zrs_GeometryValue1);
            _settingsService.Set<bool>("Zrs_GeometryValue2_Detail", ColumnsDetailZrs.Zrs_GeometryValue2);
            _settingsService.Set<bool>("Zrs_GeometryValue3_Detail", ColumnsDetailZrs.Zrs_GeometryValue3);
            _settingsService.Set<bool>("Zrs_Color_Detail", ColumnsDetailZrs.Zrs_Color);
            _settingsService.Set<bool>("Zrs_MeasurementNumber_Detail", ColumnsDetailZrs.Zrs_MeasurementNumber);
            _settingsService.Set<bool>("Zrs_DateTime_Detail", ColumnsDetailZrs.Zrs_DateTime);
            _settingsService.Set<bool>("Zrs_IsOnStandard_Detail", ColumnsDetailZrs.Zrs_IsOnStandard);
            _settingsService.Set<bool>("Zrs_UserName_Detail", ColumnsDetailZrs.Zrs_UserName);
            _settingsService.Set<bool>("Zrs_AirHumidity_Detail", ColumnsDetailZrs.Zrs_AirHumidity);
            _settingsService.Set<bool>("Zrs_GPSLong_Detail", ColumnsDetailZrs.Zrs_GPSLong);
            _settingsService.Set<bool>("Zrs_GPSLat_Detail", ColumnsDetailZrs.Zrs_GPSLat);
            _settingsService.Set<bool>("Zrs_GPSAltitude_Detail", ColumnsDetailZrs.Zrs_GPSAltitude);
            _settingsService.Set<bool>("Zrs_GPSHdop_Detail", ColumnsDetailZrs.Zrs_GPSHdop);
            _settingsService.Set<bool>("Zrs_GPSSatCount_Detail", ColumnsDetailZrs.Zrs_GPSSatCount);
            _settingsService.Set<bool>("Zrs_GPSIsValid_Detail", ColumnsDetailZrs.Zrs_GPSIsValid);
            _settingsService.Set<bool>("Zrs_AirTemperature_Detail", ColumnsDetailZrs.Zrs_AirTemperature);
            _settingsService.Set<bool>("Zrs_GeometryValue1Standard_Detail", ColumnsDetailZrs.Zrs_GeometryValue1Standard);
            _settingsService.Set<bool>("Zrs_GeometryValue2Standard_Detail", ColumnsDetailZrs.Zrs_GeometryValue2Standard);
            _settingsService.Set<bool>("Zrs_GeometryValue3Standard_Detail", ColumnsDetailZrs.Zrs_GeometryValue3Standard);
            _settingsService.Set<bool>("Zrs_Picture_Detail", ColumnsDetailZrs.Zrs_Picture);
            _settingsService.Set<bool>("Zrs_EntranceAngle_Detail", ColumnsDetailZrs.Zrs_EntranceAngle);
            _settingsService.Set<bool>("Zrs_EntranceAngle2_Detail", ColumnsDetailZrs.Zrs_EntranceAngle2);
            _settingsService.Save();
        }

        /// <summary>
        /// ZRS info flags add the sign fields to the location and marking material ones. All
        /// default to shown.
        /// </summary>
        private void LoadColumnInfoSettingsZrs()
        {
            ColumnsInfoZrs.Zrs_Location = _settingsService.Get<bool>("Zrs_Location_Info", true);

            ColumnsInfoZrs.Zrs_Street = _settingsService.Get<bool>("Zrs_Street_Info", true);

            ColumnsInfoZrs.Zrs_Position = _settingsService.Get<bool>("Zrs_Position_Info", true);

            ColumnsInfoZrs.Zrs_Section = _settingsService.Get<bool>("Zrs_Section_Info", true);

            ColumnsInfoZrs.Zrs_Direction = _settingsService.Get<bool>("Zrs_Direction_Info", true);

            ColumnsInfoZrs.Zrs_Type = _settingsService.Get<bool>("Zrs_Type_Info", true);

            ColumnsInfoZrs.Zrs_MarkingMaterialManufacturer = _settingsService.Get<bool>("Zrs_MarkingMaterialManufacturer_Info", true);

            ColumnsInfoZrs.Zrs_MarkingMaterialProduct = _settingsService.Get<bool>("Zrs_MarkingMaterialProduct_Info", true);

            ColumnsInfoZrs.Zrs_MarkingMaterialCertificate = _settingsService.Get<bool>("Zrs_MarkingMaterialCertificate_Info", true);

            ColumnsInfoZrs.Zrs_MarkingMaterialNumber = _settingsService.Get<bool>("Zrs_MarkingMaterialNumber_Info", true);

            ColumnsInfoZrs.Zrs_Remarks = _settingsService.Get<bool>("Zrs_Remarks_Info", true);

            ColumnsInfoZrs.Zrs_SignName = _settingsService.Get<bool>("Zrs_SignName_Info", true);

            ColumnsInfoZrs.Zrs_OrderNumber = _settingsService.Get<bool>("Zrs_OrderNumber_Info", true);

            ColumnsInfoZrs.Zrs_Format = _settingsService.Get<bool>("Zrs_Format_Info", true);

            ColumnsInfoZrs.Zrs_Condition = _settingsService.Get<bool>("Zrs_Condition_Info", true);

            ColumnsInfoZrs.Zrs_SignCode = _settingsService.Get<bool>("Zrs_SignCode_Info", true);
        }

        /// <summary>
        /// Mirrors the ZRS info loader key for key, then saves once.
        /// </summary>
        private void SaveColumnInfoSettingsZrs()
        {
            _settingsService.Set<bool>("Zrs_Location_Info", ColumnsInfoZrs.Zrs_Location);
            _settingsService.Set<bool>("Zrs_Street_Info", ColumnsInfoZrs.Zrs_Street);
            _settingsService.Set<bool>("Zrs_Position_Info", ColumnsInfoZrs.Zrs_Position);
            _settingsService.Set<bool>("Zrs_Section_Info", ColumnsInfoZrs.Zrs_Section);
            _settingsService.Set<bool>("Zrs_Direction_Info", ColumnsInfoZrs.Zrs_Direction);
            _settingsService.Set<bool>("Zrs_Type_Info", ColumnsInfoZrs.Zrs_Type);
            _settingsService.Set<bool>("Zrs_MarkingMaterialManufacturer_Info", ColumnsInfoZrs.Zrs_MarkingMaterialManufacturer);
            _settingsService.Set<bool>("Zrs_MarkingMaterialProduct_Info", ColumnsInfoZrs.Zrs_MarkingMaterialProduct);
            _settingsService.Set<bool>("Zrs_MarkingMaterialCertificate_Info", ColumnsInfoZrs.Zrs_MarkingMaterialCertificate);
            _settingsService.Set<bool>("Zrs_MarkingMaterialNumber_Info", ColumnsInfoZrs.Zrs_MarkingMaterialNumber);
            _settingsService.Set<bool>("Zrs_Remarks_Info", ColumnsInfoZrs.Zrs_Remarks);
            _settingsService.Set<bool>("Zrs_SignName_Info", ColumnsInfoZrs.Zrs_SignName);
            _settingsService.Set<bool>("Zrs_OrderNumber_Info", ColumnsInfoZrs.Zrs_OrderNumber);
            _settingsService.Set<bool>("Zrs_Format_Info", ColumnsInfoZrs.Zrs_Format);
            _settingsService.Set<bool>("Zrs_Condition_Info", ColumnsInfoZrs.Zrs_Condition);
            _settingsService.Set<bool>("Zrs_SignCode_Info", ColumnsInfoZrs.Zrs_SignCode);
            _settingsService.Save();
        }

        /// <summary>
        /// All eighteen Zdr flags default to shown, and no column names are fetched for this grid.
        /// </summary>
        private void LoadColumnSettingsZdr()
        {
            // ColumnsZdr
            ColumnsZdr.Zdr_Color = _settingsService.Get<bool>("Zdr_Color", true);

            ColumnsZdr.Zdr_Position = _settingsService.Get<bool>("Zdr_Position", true);

            ColumnsZdr.Zdr_Date = _settingsService.Get<bool>("Zdr_Date", true);

            ColumnsZdr.Zdr_Rl = _settingsService.Get<bool>("Zdr_Rl", true);

            ColumnsZdr.Zdr_RlMax = _settingsService.Get<bool>("Zdr_RlMax", true);

            ColumnsZdr.Zdr_RlMin = _settingsService.Get<bool>("Zdr_RlMin", true);

            ColumnsZdr.Zdr_RlStdDev = _settingsService.Get<bool>("Zdr_RlStdDev", true);

            ColumnsZdr.Zdr_RlPass = _settingsService.Get<bool>("Zdr_RlPass", true);

            ColumnsZdr.Zdr_Temperature = _settingsService.Get<bool>("Zdr_Temperature", true);

            ColumnsZdr.Zdr_Humidity = _settingsService.Get<bool>("Zdr_Humidity", true);

            ColumnsZdr.Zdr_Speed = _settingsService.Get<bool>("Zdr_Speed", true);

            ColumnsZdr.Zdr_Reference = _settingsService.Get<bool>("Zdr_Reference", true);

            ColumnsZdr.Zdr_Marker = _settingsService.Get<bool>("Zdr_Marker", true);

            ColumnsZdr.Zdr_NrImages = _settingsService.Get<bool>("Zdr_NrImages", true);

            ColumnsZdr.Zdr_NrSpeech = _settingsService.Get<bool>("Zdr_NrSpeech", true);

            ColumnsZdr.Zdr_StartPosition = _settingsService.Get<bool>("Zdr_StartPosition", true);

            ColumnsZdr.Zdr_EndPosition = _settingsService.Get<bool>("Zdr_EndPosition", true);

            ColumnsZdr.Zdr_Dc = _settingsService.Get<bool>("Zdr_Dc", true);
        }

        /// <summary>
        /// Mirrors LoadColumnSettingsZdr key for key, then saves once.
        /// </summary>
        private void SaveColumnSettingsZdr()
        {
            _settingsService.Set<bool>("Zdr_Color", ColumnsZdr.Zdr_Color);
            _settingsService.Set<bool>("Zdr_Position", ColumnsZdr.Zdr_Position);
            _settingsService.Set<bool>("Zdr_Date", ColumnsZdr.Zdr_Date);
            _settingsService.Set<bool>("Zdr_Rl", ColumnsZdr.Zdr_Rl);
            _settingsService.Set<bool>("Zdr_RlMax", ColumnsZdr.Zdr_RlMax);
            _settingsService.Set<bool>("Zdr_RlMin", ColumnsZdr.Zdr_RlMin);
            _settingsService.Set<bool>("Zdr_RlStdDev", ColumnsZdr.Zdr_RlStdDev);
            _settingsService.Set<bool>("Zdr_RlPass", ColumnsZdr.Zdr_RlPass);
            _settingsService.Set<bool>("Zdr_Temperature", ColumnsZdr.Zdr_Temperature);
            _settingsService.Set<bool>("Zdr_Humidity", ColumnsZdr.Zdr_Humidity);
            _settingsService.Set<bool>("Zdr_Speed", ColumnsZdr.Zdr_Speed);
            _settingsService.Set<bool>("Zdr_Reference", ColumnsZdr.Zdr_Reference);
            _settingsService.Set<bool>("Zdr_Marker", ColumnsZdr.Zdr_Marker);
            _settingsService.Set<bool>("Zdr_NrImages", ColumnsZdr.Zdr_NrImages);
            _settingsService.Set<bool>("Zdr_NrSpeech", ColumnsZdr.Zdr_NrSpeech);
            _settingsService.Set<bool>("Zdr_StartPosition", ColumnsZdr.Zdr_StartPosition);
            _settingsService.Set<bool>("Zdr_EndPosition", ColumnsZdr.Zdr_EndPosition);
            _settingsService.Set<bool>("Zdr_Dc", ColumnsZdr.Zdr_Dc);
            _settingsService.Save();
        }

        /// <summary>
        /// Skipped during loading; otherwise it broadcasts the new Iso2 code. Nothing is written to
        /// the settings service here.
        /// </summary>
        partial void OnLanguageSelectedChanged(Language value)
        {
            if (_loadingData)
                return;

            WeakReferenceMessenger.Default.Send(new LanguageChangedMessage(value.Iso2));
        }

        /// <summary>
        /// Unit hooks ignore null, which arises when no list entry matches or the selection is
        /// cleared, so a stored unit is never overwritten by an empty choice. The enum is saved as
        /// its int value before the change is broadcast.
        /// </summary>
        partial void OnSelectedTemperatureChanged(Temperature value)
        {
            if (_loadingData)
                return;

            if (value != null)
            {
                _settingsService.SetAndSave("TemperatureUnit", (int)value.Unit);
                WeakReferenceMessenger.Default.Send(new TemperatureUnitChangedMessage(value.Unit));
            }
        }

        /// <summary>
        /// Same rule as temperature, under the DistanceUnit key.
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

        /// <summary>
        /// Same rule as temperature, under the SpeedUnit key.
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

        /// <summary>
        /// Stores the separator but sends no message for it.
        /// </summary>
        partial void OnSelectedDecimalSeparatorChanged(DecimalSeparator value)
        {
            if (_loadingData)
                return;

            if (value != null)
                _settingsService.SetAndSave("DecimalSeparatorUnit", (int)value.Unit);
        }

        /// <summary>
        /// Stores and broadcasts the chosen geometry number, 0, 1 or 2, from the list built in
        /// LoadColumns.
        /// </summary>
        partial void OnSelectedGeometryTypeZrmChanged(GeometryType value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("MapDefaultGeometryZrm", value.GeometryNumber);
            WeakReferenceMessenger.Default.Send(new MapGeometryZrmChangedMessage(value.GeometryNumber));
        }

        /// <summary>
        /// Same as the ZRM hook, using the ZRS key and message.
        /// </summary>
        partial void OnSelectedGeometryTypeZrsChanged(GeometryType value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("MapDefaultGeometryZrs", value.GeometryNumber);
            WeakReferenceMessenger.Default.Send(new MapGeometryZrsChangedMessage(value.GeometryNumber));
        }

        /// <summary>
        /// All three opacity hooks save their own key and send the same parameterless
        /// SettingsChangedMessage. Receivers cannot tell from the message alone which value
        /// changed.
        /// </summary>
        partial void OnOpenStreetMapOpacity1Changed(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("OpenStreetMapOpacity1", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }

        partial void OnOpenStreetMapOpacity2Changed(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("OpenStreetMapOpacity2", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }

        partial void OnOpenStreetMapOpacity3Changed(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("OpenStreetMapOpacity3", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }

        /// <summary>
        /// Unlike the opacity and row height hooks, the zoom message carries the new value.
        /// </summary>
        partial void OnDefaultZoomLevelChanged(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("MapDefaultZoom", value);
            WeakReferenceMessenger.Default.Send(new DefaultZoomLevelChangedMessage(value));
        }

        /// <summary>
        /// The stored key is MapShowZoomBar, and the flag is sent in the message.
        /// </summary>
        partial void OnMapShowZoomBarChanged(bool value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("MapShowZoomBar", value);
            WeakReferenceMessenger.Default.Send(new MapShowZoombarChangedMessage(value));
        }

        /// <summary>
        /// The stored key is MapShowMinimap, and the flag is sent in the message.
        /// </summary>
        partial void OnMapShowMinimapChanged(bool value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("MapShowMinimap", value);
            WeakReferenceMessenger.Default.Send(new MapShowMinimapChangedMessage(value));
        }

        /// <summary>
        /// Row height hooks save under their prefixed key, here Data_RowHeight_Zrm, and send the
        /// general SettingsChangedMessage.
        /// </summary>
        partial void OnRowHeightZrmChanged(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("Data_RowHeight_Zrm", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }

        /// <summary>
        /// Detail grid height, key Detail_RowHeight_Zrm.
        /// </summary>
        partial void OnRowHeightDetailZrmChanged(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("Detail_RowHeight_Zrm", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }

        /// <summary>
        /// Info grid height, key Info_RowHeight_Zrm.
        /// </summary>
        partial void OnRowHeightInfoZrmChanged(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("Info_RowHeight_Zrm", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }


        /// <summary>
        /// ZRS main grid height, key Data_RowHeight_Zrs.
        /// </summary>
        partial void OnRowHeightZrsChanged(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("Data_RowHeight_Zrs", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }

        /// <summary>
        /// ZRS detail grid height, key Detail_RowHeight_Zrs.
        /// </summary>
        partial void OnRowHeightDetailZrsChanged(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("Detail_RowHeight_Zrs", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }

        /// <summary>
        /// ZRS info grid height, key Info_RowHeight_Zrs.
        /// </summary>
        partial void OnRowHeightInfoZrsChanged(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("Info_RowHeight_Zrs", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }

        /// <summary>
        /// Zdr's only grid height, key Data_RowHeight_Zdr.
        /// </summary>
        partial void OnRowHeightZdrChanged(double value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("Data_RowHeight_Zdr", value);
            WeakReferenceMessenger.Default.Send(new SettingsChangedMessage());
        }

        /// <summary>
        /// Profile slot hooks save the profile's Id and send ProfilePairChangedMessage, which
        /// carries no data. Null is ignored, so if the view clears a slot, its stored Id is kept.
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

        /// <summary>
        /// Same rule for slot Zrm 1.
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

        /// <summary>
        /// Same rule for slot Zrm 2.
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

        /// <summary>
        /// Same rule for slot Zrs 0.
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

        /// <summary>
        /// Same rule for slot Zrs 1.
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

        /// <summary>
        /// Same rule for slot Zrs 2.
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

        /// <summary>
        /// Same rule for the single Zdr slot.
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

        /// <summary>
        /// Stored only; nothing is broadcast.
        /// </summary>
        partial void OnUsbAutoOpenChanged(bool value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("USB_AutoOpen", value);
        }

        /// <summary>
        /// Stored only, like USB_AutoOpen.
        /// </summary>
        partial void OnUsbAllowDirectAccessChanged(bool value)
        {
            if (_loadingData)
                return;

            _settingsService.SetAndSave("USB_AllowDirectAccess", value);
        }
    }
}
