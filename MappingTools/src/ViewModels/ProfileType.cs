/*
 * Pairs an integer geometry number with a name; the constructor sets both, and both stay writable
 * afterwards.
 */
namespace MappingTools.ViewModels;

public class ProfileType
{
    public int GeometryNumber { get; set; }
    public string Name { get; set; }

    public ProfileType(int geometryNumber, string name)
    {
        GeometryNumber = geometryNumber;
        Name = name;
    }
}
