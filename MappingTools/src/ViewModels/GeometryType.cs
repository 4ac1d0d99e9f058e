namespace MappingTools.ViewModels;

/// <summary>
/// Represents a measurement geometry type with its number and display name.
/// </summary>
public class GeometryType(int geometryNumber, string name)
{
    /// <summary>
    /// Geometry number as used by the test data; carried alongside the display name so columns can
    /// be matched back to their geometry.
    /// </summary>
    public int GeometryNumber { get; set; } = geometryNumber;
    public string Name { get; set; } = name;
}
