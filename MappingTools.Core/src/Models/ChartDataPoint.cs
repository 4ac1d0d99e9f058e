namespace MappingTools.Core.Models;

/// <summary>
/// One point of the RL chart. A record, so the chart view model can copy a point with another
/// selection state.
/// </summary>
public record ChartDataPoint
{
    public double Position { get; init; }
    public string PositionLabel { get; init; } = string.Empty;
    public double? RLValue { get; init; }
    public int MeasurementPosition { get; init; }
    public bool IsSelected { get; init; }
    public string? Color { get; init; }
}
