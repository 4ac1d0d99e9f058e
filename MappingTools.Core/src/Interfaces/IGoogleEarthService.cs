/*
 * Declares KMZ creation for three data kinds. The Zrm and Zrs variants take a job Guid, a temp
 * Guid, an image folder and three geometry toggles; the Zdr variant takes a temp path instead. All
 * three share the logo and picture options and return Task<bool>.
 */
using System;
using System.Threading.Tasks;

namespace MappingTools.Core.Interfaces
{
    public interface IGoogleEarthService
    {
        Task<bool> CreateKmzFileForZrmAsync(string fileName, Guid jobId, Guid tempId, string imageSourceFolder, bool addGeo1, bool addGeo2, bool addGeo3, bool addLogo, string logoFileName, bool addPictures, KmlPictureMode pictureMode);

        Task<bool> CreateKmzFileForZrsAsync(string fileName, Guid jobId, Guid tempId, string imageSourceFolder, bool addGeo1, bool addGeo2, bool addGeo3, bool addLogo, string logoFileName, bool addPictures, KmlPictureMode pictureMode);

        Task<bool> CreateKmzFileForZdrAsync(string fileName, string tempPath, bool addLogo, string logoFileName, bool addPictures, KmlPictureMode pictureMode);
    }
}
