using System.Collections.ObjectModel;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using MappingTools.Core.Models;
using MappingTools.Views;

namespace MappingTools.ViewModels
{
    /// <summary>
    ///    The view model for the <see cref="DataView"/>.
    /// </summary>
    public partial class DataViewModel : BaseViewModel
    {
        [ObservableProperty]
        private ObservableCollection<MeasurementZrs> _measurementsZrs;

        [ObservableProperty]
        private MeasurementZrs? _selectedMeasurementZrs;

        [ObservableProperty]
        private ColumnsZrs _columnsZrs;

        [ObservableProperty]
        private ObservableCollection<MeasurementZdr> _measurementsZdr;

        [ObservableProperty]
        private MeasurementZdr? _selectedMeasurementZdr;

        [ObservableProperty]
        private ColumnsZdr _columnsZdr;

        /// <summary>
        /// Starts true because no series are loaded until a job is selected.
        /// </summary>
        [ObservableProperty]
        private bool _hasNoMeasurements = true;

        [ObservableProperty]
        private int _selectedMapGeometryZrm;

        [ObservableProperty]
        private int _selectedMapGeometryZrs;

        /// <summary>
        /// Column captions are bindable so the view can rename headers without changing the
        /// columns.
        /// </summary>
        [ObservableProperty]
        private string _columnAirTemperature = "Lufttemperatur";

        [ObservableProperty]
        private string _columnSpeed = "Geschwindigkeit";

        [ObservableProperty]
        private string _columnDistance = "Entfernung";

        [ObservableProperty]
        private string _columnZrm1 = "ZRM1";

        [ObservableProperty]
        private string _columnZrm2 = "ZRM2";

        [ObservableProperty]
        private string _columnZrm3 = "ZRM3";

        [ObservableProperty]
        private string _columnStandardZrm1 = "ZRMSTD1";

        [ObservableProperty]
        private string _columnStandardZrm2 = "ZRMSTD2";

        [ObservableProperty]
        private string _columnStandardZrm3 = "ZRMSTD3";

        /// <summary>
        /// Row heights default to 30 device-independent units and are bound by the view.
        /// </summary>
        [ObservableProperty]
        private double _rowHeightZrm = 30;

        [ObservableProperty]
        private string _columnZrs1 = "ZRS1";

        [ObservableProperty]
        private string _columnZrs2 = "ZRS2";

        [ObservableProperty]
        private string _columnZrs3 = "ZRS3";

        [ObservableProperty]
        private string _columnStandardZrs1 = "ZRSSTD1";

        [ObservableProperty]
        private string _columnStandardZrs2 = "ZRSSTD2";

        [ObservableProperty]
        private string _columnStandardZrs3 = "ZRSSTD3";

        [ObservableProperty]
        private double _rowHeightZrs = 30;

        [ObservableProperty]
        private double _rowHeightZdr = 30;

        /// <summary>
        /// Runs whenever SelectedJob changes and reloads both measurement series for the newly
        /// selected job.
        /// </summary>
        partial void OnSelectedJobChanged(SelectedJob? value)
        {
            // While this flag is set, job changes do not trigger a reload.
            if (_ignoreSelectedJobChanged)
                return;

            // CurrentDispatcher is the dispatcher of the calling thread. The async lambda runs as
            // a fire-and-forget delegate, so Invoke returns once the handler reaches its first
            // incomplete await and the rest of the reload finishes later.
            Dispatcher.CurrentDispatcher.Invoke(async () =>
            {
                await HandleSelectedJobChangedAsync();
            });
        }
    }
}
