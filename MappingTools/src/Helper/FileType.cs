/*
 * Enumerates recognized file formats, with Unknown as the default value zero.
 */
namespace MappingTools.Helper
{
    public enum FileType
    {
        Unknown,
        Jpeg,
        Bmp,
        Gif,
        Png,
        Pdf
    }
}
