/*
 * Pairs a KmlPictureMode with a name, defaulting to Tiny and an empty string.
 */
using MappingTools.Core.Interfaces;

namespace MappingTools.Core.Models;

public class PictureMode
{
    public PictureMode()
    {
        Unit = KmlPictureMode.Tiny;
        Name = string.Empty;
    }

    public KmlPictureMode Unit { get; set; }

    public string Name { get; set; }
}
