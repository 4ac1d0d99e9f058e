using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using MappingTools.Core.Interfaces;
using MappingTools.Core.Messaging;
using MappingTools.Core.Models;
using MappingTools.Domain;
using MappingTools.Properties;
using Microsoft.Extensions.Logging;

namespace MappingTools.Services;

/// <summary>
/// Builds headings from the last job received by message; until a job arrives every geometry
/// heading falls back to the generic numbered text.
/// </summary>
public class ColumnHelperService : IColumnHelperService
{
    private readonly IGeometryInfoService _geometryInfoService;
    private readonly ILogger<ColumnHelperService> _logger;

    private SelectedJob? _selectedJob;
    private List<GeometryInfo> _geometryInfos;
    public ColumnHelperService(IGeometryInfoService geometryInfoService, ILogger<ColumnHelperService> logger)
    {
        _geometryInfoService = geometryInfoService;
        _logger = logger;

        _selectedJob = null;
        _geometryInfos = [];

        // Guards against a second registration for the same recipient, which the messenger would
        // reject.
        if (!WeakReferenceMessenger.Default.IsRegistered<JobSelectedMessage>(this))
        {
            WeakReferenceMessenger.Default.Register<JobSelectedMessage>(this, SelectedJobChangedHandler);
        }
    }

    /// <summary>
    /// Handle selected job change, update selected job and geometry infos
    /// </summary>
    private async void SelectedJobChangedHandler(object? sender, JobSelectedMessage message)
    {
        // The job is stored before the await, so headings requested while geometry infos load see
        // the new job with the previous job's list.
        _selectedJob = message.Value;

        // ZDR jobs, and a cleared selection, keep no geometry infos, so every lookup falls back to
        // the numbered generic heading.
        if (_selectedJob != null && _selectedJob.DeviceType != "ZDR")
        {
            _geometryInfos = await _geometryInfoService.GetAllAsync();
        }
        else
        {
            // Cleared in place; any list obtained from a previous load is emptied too.
            _geometryInfos.Clear();
        }
    }

    /// <summary>
    /// Get geometry column name by select job and geometry id from geometry info
    /// </summary>
    /// <param name="id">Geometry ID from the test data</param>
    /// <returns>Geometry column name with measurement unit</returns>
    public string GetGeometryColumnName(int id)
    {
        if (_selectedJob != null)
        {
            // When several entries share an ID, only the first one is used.
            GeometryInfo? geometryInfo = _geometryInfos.FirstOrDefault(c => c.GeometryID == id);
            if (geometryInfo != null)
            {
                // Apply unit conversions for superscripts using Unicode characters
                string displayUnit = geometryInfo.ValueUnit;
                // Only these three spellings are rewritten; any other unit text is shown exactly
                // as stored.
                displayUnit = displayUnit switch {
                    "mcd/lx/m²" => "mcd·m⁻²·lx⁻¹",
                    "cd/lx/m²" => "cd·lx⁻¹·m⁻²",
                    "mcd/lx/m2" => "mcd·m⁻²·lx⁻¹", // Handle old ASCII format
                    _ => displayUnit
                };

                // Example: a unit of "mcd/lx/m2" gives "<Friendlyname> (mcd·m⁻²·lx⁻¹)".
                return geometryInfo.Friendlyname + " (" + displayUnit + ")";
            }
        }

        // Geometry IDs are zero-based while headings count from one, so ID 0 becomes "<Geometry>
        // 1".
        return $"{Text.Common_Geometry} {id + 1}";
    }

    /// <summary>
    /// Get geometry column name (short name) by select job and geometry id from geometry info
    /// </summary>
    /// <param name="id">Geometry ID from the test data</param>
    /// <returns>Geometry column name</returns>
    public string GetGeometryColumnNameShort(int id)
    {
        if (_selectedJob != null)
        {
            GeometryInfo? geometryInfo = _geometryInfos.FirstOrDefault(c => c.GeometryID == id);
            if (geometryInfo != null)
            {
                return geometryInfo.Friendlyname ?? "";
            }
        }

        return $"{Text.Common_Geometry} {id + 1}";
    }

    /// <summary>
    /// Get geometry standard column name by select job and geometry id from geometry info
    /// </summary>
    /// <param name="id">Geometry ID from the test data</param>
    /// <returns>Geometry standard column name</returns>
    public string GetGeometryColumnNameStandard(int id)
    {
        if (_selectedJob != null)
        {
            GeometryInfo? geometryInfo = _geometryInfos.FirstOrDefault(c => c.GeometryID == id);
            if (geometryInfo != null)
            {
                // ZRM puts the standard label after the geometry name; every other device type
                // puts the calibrate-standard label before it.
                if (_selectedJob.DeviceType == "ZRM")
                {
                    return geometryInfo.Friendlyname + " " + Text.Common_Standard;
                }
                else
                {
                    return Text.Common_GeometryCalibrateStandard + " " + geometryInfo.Friendlyname;
                }
            }
        }

        return $"{Text.Common_GeometryStandard} {id + 1}";
    }


    /// <summary>
    /// Get ZRM geometry column name by geometry ID
    /// </summary>
    /// <param name="id">Geometry ID from the test data</param>
    /// <returns>ZRM geometry column name or generic name if not ZRM job</returns>
    public string GetGeometryColumnNameZrm(int id)
    {
        // For ZRM jobs the heading comes from the loaded geometry infos; otherwise IDs 0 to 2 get
        // fixed resource texts and higher IDs the numbered fallback.
        if (_selectedJob?.DeviceType == "ZRM")
        {
            return GetGeometryColumnName(id);
        }

        // This branch is also taken when no job is selected.
        return id switch
        {
            0 => Text.Zrm_GeometryValue1,
            1 => Text.Zrm_GeometryValue2,
            2 => Text.Zrm_GeometryValue3,
            _ => $"{Text.Common_Geometry} {id + 1}"
        };
    }

    /// <summary>
    /// Get ZRM geometry short column name by geometry ID
    /// </summary>
    /// <param name="id">Geometry ID from the test data</param>
    /// <returns>ZRM geometry short column name or generic name if not ZRM job</returns>
    public string GetGeometryColumnNameShortZrm(int id)
    {
        if (_selectedJob?.DeviceType == "ZRM")
        {
            return GetGeometryColumnNameShort(id);
        }

        return id switch
        {
            0 => Text.Zrm_GeometryValue1_Short,
            1 => Text.Zrm_GeometryValue2_Short,
            2 => Text.Zrm_GeometryValue3_Short,
            _ => $"{Text.Common_Geometry} {id + 1}"
        };
    }

    /// <summary>
    /// Get ZRM geometry standard column name by geometry ID
    /// </summary>
    /// <param name="id">Geometry ID from the test data</param>
    /// <returns>ZRM geometry standard column name or generic name if not ZRM job</returns>
    public string GetGeometryColumnNameStandardZrm(int id)
    {
        if (_selectedJob?.DeviceType == "ZRM")
        {
            return GetGeometryColumnNameStandard(id);
        }

        return id switch
        {
            0 => Text.Zrm_GeometryValue1Standard,
            1 => Text.Zrm_GeometryValue2Standard,
            2 => Text.Zrm_GeometryValue3Standard,
            _ => $"{Text.Common_GeometryStandard} {id + 1}"
        };
    }

    /// <summary>
    /// Get ZRS geometry column name by geometry ID
    /// </summary>
    /// <param name="id">Geometry ID from the test data</param>
    /// <returns>ZRS geometry column name or generic name if not ZRS job</returns>
    public string GetGeometryColumnNameZrs(int id)
    {
        // Outside ZRS jobs no per-job name is looked up, even when geometry infos are loaded.
        if (_selectedJob?.DeviceType == "ZRS")
        {
            return GetGeometryColumnName(id);
        }
        return $"{Text.Common_Geometry} {id + 1}";
    }

    /// <summary>
    /// Get ZRS geometry short column name by geometry ID
    /// </summary>
    /// <param name="id">Geometry ID from the test data</param>
    /// <returns>ZRS geometry short column name or generic name if not ZRS job</returns>
    public string GetGeometryColumnNameShortZrs(int id)
    {
        if (_selectedJob?.DeviceType == "ZRS")
        {
            return GetGeometryColumnNameShort(id);
        }
        return $"{Text.Common_Geometry} {id + 1}";
    }

    /// <summary>
    /// Get ZRS geometry standard column name by geometry ID
    /// </summary>
    /// <param name="id">Geometry ID from the test data</param>
    /// <returns>ZRS geometry standard column name or generic name if not ZRS job</returns>
    public string GetGeometryColumnNameStandardZrs(int id)
    {
        if (_selectedJob?.DeviceType == "ZRS")
        {
            return GetGeometryColumnNameStandard(id);
        }
        // This fallback uses the calibrate-standard text, unlike the other standard fallbacks,
        // which use the plain standard text.
        return $"{Text.Common_GeometryCalibrateStandard} {id + 1}";
    }

    /// <summary>
    /// Get temperature column name by user configuration, celsius or fahrenheit
    /// </summary>
    /// <returns>Temperature column name with measurement unit</returns>
    public string GetAirTemperatureColumnName()
    {
        // Only the setting value 1 means Celsius; any other value, including unset ones, yields
        // Fahrenheit.
        if (Settings.Default.TemperatureUnit == (int)TemperatureUnit.Celsius)
        {
            return Text.Common_AirTemperature + " °C";
        }
        return Text.Common_AirTemperature + " °F";
    }

    /// <summary>
    /// Get speed column name by user configuration, km/h, m/s or mph
    /// </summary>
    /// <returns>Speed column name with measurement unit</returns>
    public string GetSpeedColumnName()
    {
        // Value 1 is km/h and 2 is m/s; any other value falls through to mph.
        switch (Settings.Default.SpeedUnit)
        {
            case (int)SpeedUnit.KilometerPerHour:
                return Text.Common_Speed + " (km/h)";
            case (int)SpeedUnit.MeterPerSecond:
                return Text.Common_Speed + " (m/s)";
            default:
                return Text.Common_Speed + " (mph)";
        }
    }

    /// <summary>
    /// Get air temperature in the unit of the temperature column name
    /// </summary>
    /// <param name="celsius">Air temperature as stored, in °C</param>
    /// <returns>Air temperature in °C, or in °F rounded to two decimals</returns>
    public double? GetAirTemperature(double? celsius)
    {
        // The same branches as GetAirTemperatureColumnName: only the setting value 1 keeps °C.
        if (celsius == null || Settings.Default.TemperatureUnit == (int)TemperatureUnit.Celsius)
        {
            return celsius;
        }
        return Math.Round(celsius.Value * 9 / 5 + 32, 2);
    }

    /// <summary>
    /// Get speed in the unit of the speed column name
    /// </summary>
    /// <param name="metresPerSecond">Speed as stored, in m/s</param>
    /// <returns>Speed in m/s, or in km/h or mph rounded to two decimals</returns>
    public double? GetSpeed(double? metresPerSecond)
    {
        if (metresPerSecond == null)
        {
            return null;
        }
        // The same branches as GetSpeedColumnName; a mile per hour is 0.44704 m/s.
        switch (Settings.Default.SpeedUnit)
        {
            case (int)SpeedUnit.KilometerPerHour:
                return Math.Round(metresPerSecond.Value * 3.6, 2);
            case (int)SpeedUnit.MeterPerSecond:
                return metresPerSecond;
            default:
                return Math.Round(metresPerSecond.Value / 0.44704, 2);
        }
    }

    /// <summary>
    /// Get distance column name by user configuration, km, m or mi
    /// </summary>
    /// <param name="name">Base name for the distance column</param>
    /// <returns>Distance column name with measurement unit</returns>
    public string GetDistanceColumnName(string name)
    {
        // Value 1 is km and 2 is m; any other value falls through to miles.
        switch (Settings.Default.DistanceUnit)
        {
            case (int)DistanceUnit.Kilometer:
                return name + " (km)";
            case (int)DistanceUnit.Meter:
                return name + " (m)";
            default:
                return name + " (mi)";
        }
    }

    /// <summary>
    /// Get chart X-axis title, position in km, m or mi
    /// </summary>
    /// <returns>Chart X-axis title with measurement unit</returns>
    public string GetChartXAxisTitle()
    {
        // The same branches as GetDistanceColumnName; the text is not taken from the localized
        // resources.
        switch (Settings.Default.DistanceUnit)
        {
            case (int)DistanceUnit.Kilometer:
                return "Position [km]";
            case (int)DistanceUnit.Meter:
                return "Position [m]";
            default:
                return "Position [mi]";
        }
    }

    /// <summary>
    /// Get chart Y-axis title, RL in mcd/m²/lx
    /// </summary>
    /// <returns>Chart Y-axis title with measurement unit</returns>
    public string GetChartYAxisTitle()
    {
        // Fixed unit text that ignores the units of the job's geometry infos.
        return "RL [mcd/m²/lx]";
    }
}
