/*
 * Holds a device type string and a name, both defaulting to empty.
 */
namespace MappingTools.Core.Models;

public class SelectedDeviceType
{
    
    public SelectedDeviceType()
    {
        DeviceType = string.Empty;
        Name = string.Empty;
    }
    
    public string DeviceType { get; set; }
    
    public string Name { get; set; }
}
