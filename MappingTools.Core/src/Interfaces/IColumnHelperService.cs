namespace MappingTools.Core.Interfaces;

/// <summary>
/// Supplies display names for data columns and chart axes, with separate Zrm and Zrs variants of
/// the geometry names.
/// </summary>
public interface IColumnHelperService
{
    string GetGeometryColumnName(int id);

    string GetGeometryColumnNameShort(int id);

    string GetGeometryColumnNameStandard(int id);

    string GetGeometryColumnNameZrm(int id);

    string GetGeometryColumnNameShortZrm(int id);

    string GetGeometryColumnNameStandardZrm(int id);

    string GetGeometryColumnNameZrs(int id);

    string GetGeometryColumnNameShortZrs(int id);

    string GetGeometryColumnNameStandardZrs(int id);

    string GetAirTemperatureColumnName();

    string GetSpeedColumnName();

    /// <summary>
    /// A stored air temperature (°C) and a stored speed (m/s) in the units the two headings name.
    /// </summary>
    double? GetAirTemperature(double? celsius);

    double? GetSpeed(double? metresPerSecond);

    /// <summary>
    /// The passed name is combined with the current distance unit by the implementer.
    /// </summary>
    string GetDistanceColumnName(string name);

    string GetChartXAxisTitle();

    string GetChartYAxisTitle();
}
