/*
 * KML picture size modes from Tiny to Original, numbered 1 to 4.
 */
namespace MappingTools.Core.Interfaces;
public enum KmlPictureMode
{
    Tiny = 1,
    Small = 2,
    Big = 3,
    Original = 4
}
