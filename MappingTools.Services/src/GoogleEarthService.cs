/*
 * Builds KMZ archives from measurement data for three kinds of measurement: Zrm and Zrs jobs, and
 * a Zdr data file. Each export method clears a fixed work folder, KMZ, under the system temp
 * directory. It then builds a SharpKml document, registers per-rule styles from colour profiles
 * through AddStylesForProfileAsync, and fills folders with placemarks whose ExtendedData feeds the
 * $[...] fields of a balloon template. When asked, it also copies or scales pictures into a files
 * subfolder through the GetImages helpers. The document is serialized, a logo ScreenOverlay is
 * spliced into the XML text, the .kml is written beside the files folder, that folder is zipped to
 * the target path and then deleted.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;
using MappingTools.Domain;
using SharpKml.Base;
using SharpKml.Dom;
using System.IO.Compression;
using System.Text;
using Color = SharpKml.Base.Color32;
using Profile = MappingTools.Core.Models.Profile;

namespace MappingTools.Services
{
    /// <summary>
    /// Holds no per-export state in fields; the only state shared between calls is the fixed temp
    /// work folder on disk, which every export deletes and recreates.
    /// </summary>
    public class GoogleEarthService : IGoogleEarthService
    {
        /// <summary>
        /// Injected services; each export reads settings, profiles and measurements through them on
        /// every call rather than caching anything.
        /// </summary>
        private readonly IJobService _jobService;
        private readonly IMeasurementService _measurementService;
        private readonly ISettingsService _settingsService;
        private readonly IGeometryInfoService _geometryInfoService;
        private readonly IProfileService _profileService;
        /// <summary>
        /// Used only by the Zdr export, which opens the data file with it, reads everything it
        /// needs, and closes it again.
        /// </summary>
        private readonly IDataBaseProviderZdr _dataBaseProviderZdr;

        /// <summary>
        /// Stores the dependencies as given; nothing is validated here, so a null service only
        /// fails when an export first uses it.
        /// </summary>
        public GoogleEarthService(IJobService jobService,
                                           IMeasurementService measurementService,
                                           ISettingsService settingsService,
                                           IGeometryInfoService geometryInfoService,
                                           IProfileService profileService,
                                           IDataBaseProviderZdr dataBaseProviderZdr)
        {
            _jobService = jobService;
            _measurementService = measurementService;
            _settingsService = settingsService;
            _geometryInfoService = geometryInfoService;
            _profileService = profileService;
            _dataBaseProviderZdr = dataBaseProviderZdr;
        }

        /// <summary>
        /// Exports one Zrm job. Each enabled geometry (addGeo1..3) gets a folder, and each
        /// measurement with GPS and a value for that geometry becomes a point placemark styled by
        /// the geometry's profile. The method returns true after the archive is written; failures
        /// propagate as exceptions.
        /// </summary>
        public async Task<bool> CreateKmzFileForZrmAsync(string fileName, Guid jobId, Guid tempId, string imageSourceFolder, bool addGeo1, bool addGeo2, bool addGeo3, bool addLogo, string? logoFileName, bool addPictures, KmlPictureMode pictureMode)
        {
            // Job, measurements and the geometry catalogue are loaded up front; the geometry list
            // supplies folder names and placemark labels.
            var jobInfo = await _jobService.GetJobAsync(jobId);
            List<MeasurementZrm> measurements = await _measurementService.GetMeasurementsZrmAsync(jobId);
            List<GeometryInfo> geometryInfos = await _geometryInfoService.GetAllAsync();

            // The .kml inside the archive is named after the target file, e.g. "Survey.kmz" gives
            // "Survey.kml"; any other extension is kept unchanged.
            string internalFileName = Path.GetFileName(fileName);
            string extension = Path.GetExtension(fileName);
            if (extension == ".kmz")
            {
                internalFileName = internalFileName.Replace(extension, ".kml");
            }

            // Pictures are read from the job's extracted data under temp/MappingTools/{tempId},
            // combined later with imageSourceFolder.
            string databasePath = Path.Combine(Path.GetTempPath(), "MappingTools", tempId.ToString());

            // Both the .kml and the files subfolder live here, and the whole folder becomes the
            // archive root.
            string tempPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ");
            string filesPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ", "files");
            // Removing any earlier contents keeps leftover pictures or .kml files from a previous
            // export out of this archive.
            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath, true);
            }
            // After the delete above this folder never exists, so it is always created here.
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            if (!Directory.Exists(filesPath))
            {
                Directory.CreateDirectory(filesPath);
            }
            // From here on internalFileName is a full path inside the work folder.
            internalFileName = Path.Combine(tempPath, internalFileName);

            // The Document is the single root feature; its name element is also the anchor the
            // logo splice searches for later.
            var kml = new Kml();
            var kmlDocument = new Document()
            {
                Name = jobInfo.Name
            };
            kml.Feature = kmlDocument;

            // Logo handling
            string? logoFileRef = null;
            // The logo is drawn 200 pixels wide, and its height keeps the source aspect ratio. For
            // example, a 600×150 image gives 150/600×200 = 50. When no logo is used the height
            // stays 0 and no overlay is added.
            int logoHeight = 0;
            if (addLogo && !string.IsNullOrWhiteSpace(logoFileName) && File.Exists(logoFileName))
            {
                string lfn = Path.GetFileName(logoFileName);
                var destLogo = Path.Combine(filesPath, lfn);
                // Copying with overwrite keeps a second export with the same logo name from
                // failing.
                File.Copy(logoFileName, destLogo, true);
                logoFileRef = lfn;
                var size = ImageScaler.ReadSize(logoFileName);
                logoHeight = (int)Math.Round(size.Height / (double)size.Width * 200d);
            }

            // Create folders per geometry
            var folders = geometryInfos.OrderBy(c => c.GeometryID).Select(geometryInfo => new Folder() { Name = geometryInfo.Friendlyname }).ToList();

            // Folders come from the geometry catalogue sorted by GeometryID, and only the enabled
            // ones are attached. Indexing folders[0..2] needs at least as many catalogue entries
            // as the highest enabled geometry, or an ArgumentOutOfRangeException is thrown.
            if (addGeo1)
                kmlDocument.AddFeature(folders[0]);
            if (addGeo2)
                kmlDocument.AddFeature(folders[1]);
            if (addGeo3)
                kmlDocument.AddFeature(folders[2]);

            // Get profiles and add styles
            Guid profileGeo1Id = _settingsService.Get("Profile_Zrm_0", Guid.Empty);
            Guid profileGeo2Id = _settingsService.Get("Profile_Zrm_1", Guid.Empty);
            Guid profileGeo3Id = _settingsService.Get("Profile_Zrm_2", Guid.Empty);

            // Each geometry's profile id comes from the settings keys Profile_Zrm_0..2, defaulting
            // to Guid.Empty. When the lookup yields null, GetProfileOrDefault substitutes the
            // default profile, so the three profiles are never null below.
            Profile? profileGeo1 = GetProfileOrDefault(await _profileService.GetAsync(profileGeo1Id));
            Profile? profileGeo2 = GetProfileOrDefault(await _profileService.GetAsync(profileGeo2Id));
            Profile? profileGeo3 = GetProfileOrDefault(await _profileService.GetAsync(profileGeo3Id));

            // Styles are registered for all three profiles even when a geometry is disabled. Style
            // maps whose ids already exist are skipped, so a profile shared by two geometries adds
            // its styles only once.
            AddStylesForProfileAsync(profileGeo1, kmlDocument, BalloonTemplateType.Zrm);
            AddStylesForProfileAsync(profileGeo2, kmlDocument, BalloonTemplateType.Zrm);
            AddStylesForProfileAsync(profileGeo3, kmlDocument, BalloonTemplateType.Zrm);

            // Measurements without both GPS coordinates are dropped, and the rest are emitted in
            // DateTime order, so each folder lists placemarks chronologically.
            foreach (MeasurementZrm measurement in measurements.Where(c => c.GPSLat.HasValue && c.GPSLong.HasValue).OrderBy(c => c.DateTime))
            {
                // A measurement contributes to a folder only when that geometry is enabled and its
                // value is present; one measurement can yield up to three placemarks at the same
                // spot.
                if (addGeo1 && measurement.GeometryValue1.HasValue)
                {
                    // SharpKml's Vector takes latitude then longitude and writes KML's
                    // longitude,latitude order. Clamping to ground ignores altitude.
                    Point point1 = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false
                    };
                    // The label shows the value with one decimal, e.g. "Name: 12.3". StyleUrl
                    // points to "#" plus the style-map id Profile.GetStyle picks for the value,
                    // and it resolves only if that id matches a map added by
                    // AddStylesForProfileAsync. The name and title are taken from geometryInfos by
                    // list position, while the placemark is stored in the folder list sorted by
                    // GeometryID.
                    Placemark placemark = new Placemark
                    {
                        Name = $"{geometryInfos[0].Friendlyname}: {measurement.GeometryValue1.Value:N1}",
                        Geometry = point1,
                        StyleUrl = new Uri("#" + profileGeo1.GetStyle(measurement.GeometryValue1), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };
                    // The Data names here must match the $[...] placeholders in
                    // GetBalloonTemplateZrm; the viewer substitutes each value into the balloon
                    // when it is opened.
                    placemark.ExtendedData.AddData(new Data() { Name = "BalloonTitle", Value = geometryInfos[0].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoName", Value = geometryInfos[0].Friendlyname });
                    // Values are stored as strings already wrapped in CDATA markers. N1 formats
                    // with one decimal in the current culture, e.g. 1234.56 becomes "1,234.6"
                    // under en-US.
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue1.Value:N1}]]>" });
                    // A null min or max interpolates to an empty string inside the CDATA wrapper,
                    // leaving the balloon cell blank.
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue1Min:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue1Max:N1}]]>" });                    
                    // The G format gives short date and long time in the current culture, so the
                    // text depends on the exporting machine's locale.
                    placemark.ExtendedData.AddData(new Data() { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    // The unit setting defaults to 1, and only the value 2 triggers conversion. It
                    // is re-read for every placemark.
                    var unitTemperature = _settingsService.Get("TemperatureUnit", 1);
                    double? temperature = measurement.AirTemperature;
                    if (unitTemperature == 2 && temperature != null) //  Convert to Fahrenheit
                    {
                        // Example: 20.0 becomes 20 × 9 / 5 + 32 = 68.0. A null temperature stays
                        // null and prints as an empty cell.
                        temperature = ((temperature * 9) / 5) + 32;
                    }
                    placemark.ExtendedData.AddData(new Data() { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    // Direction, Line and Serial are interpolated without a format string, so they
                    // appear exactly as their ToString output.
                    placemark.ExtendedData.AddData(new Data() { Name = "Direction", Value = $"<![CDATA[{measurement.Direction}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Line", Value = $"<![CDATA[{measurement.Line}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "InclinoX", Value = $"<![CDATA[{measurement.InclinoX:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "InclinoY", Value = $"<![CDATA[{measurement.InclinoY:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Compass", Value = $"<![CDATA[{measurement.CompassAzimut:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        // The picture helper runs once per placemark, so a measurement shown in
                        // three geometries has its pictures processed three times. Scaled copies
                        // are skipped once they exist, while originals are copied again with
                        // overwrite.
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = await GetImagesZrmAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        // An empty Images entry keeps $[Images] in the balloon resolving to
                        // nothing instead of showing the placeholder text.
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = string.Empty });
                    }

                    folders[0].AddFeature(placemark);
                }

                // Same construction as the first geometry, using the second value, profile,
                // catalogue entry and folder.
                if (addGeo2 && measurement.GeometryValue2.HasValue)
                {
                    Point point2 = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false
                    };
                    Placemark placemark = new Placemark
                    {
                        Name = $"{geometryInfos[1].Friendlyname}: {measurement.GeometryValue2.Value:N1}",
                        Geometry = point2,
                        StyleUrl = new Uri("#" + profileGeo2.GetStyle(measurement.GeometryValue2), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };
                    placemark.ExtendedData.AddData(new Data() { Name = "BalloonTitle", Value = geometryInfos[1].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoName", Value = geometryInfos[1].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue2.Value:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue2Min:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue2Max:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    var unitTemperature = _settingsService.Get("TemperatureUnit", 1);
                    double? temperature = measurement.AirTemperature;
                    if (unitTemperature == 2 && temperature != null) //  Convert to Fahrenheit
                    {
                        temperature = ((temperature * 9) / 5) + 32;
                    }
                    placemark.ExtendedData.AddData(new Data() { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Direction", Value = $"<![CDATA[{measurement.Direction}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Line", Value = $"<![CDATA[{measurement.Line}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "InclinoX", Value = $"<![CDATA[{measurement.InclinoX:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "InclinoY", Value = $"<![CDATA[{measurement.InclinoY:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Compass", Value = $"<![CDATA[{measurement.CompassAzimut:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = await GetImagesZrmAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = string.Empty });
                    }

                    folders[1].AddFeature(placemark);
                }

                // Same construction again for the third geometry, value, profile and folder.
                if (addGeo3 && measurement.GeometryValue3.HasValue)
                {
                    Point point3 = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false
                    };
                    Placemark placemark = new Placemark
                    {
                        Name = $"{geometryInfos[2].Friendlyname}: {measurement.GeometryValue3.Value:N1}",
                        Geometry = point3,
                        StyleUrl = new Uri("#" + profileGeo3.GetStyle(measurement.GeometryValue3), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };
                    placemark.ExtendedData.AddData(new Data() { Name = "BalloonTitle", Value = geometryInfos[2].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoName", Value = geometryInfos[2].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue3.Value:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue3Min:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue3Max:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    var unitTemperature = _settingsService.Get("TemperatureUnit", 1);
                    double? temperature = measurement.AirTemperature;
                    if (unitTemperature == 2 && temperature != null) //  Convert to Fahrenheit
                    {
                        temperature = ((temperature * 9) / 5) + 32;
                    }
                    placemark.ExtendedData.AddData(new Data() { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Direction", Value = $"<![CDATA[{measurement.Direction}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Line", Value = $"<![CDATA[{measurement.Line}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "InclinoX", Value = $"<![CDATA[{measurement.InclinoX:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "InclinoY", Value = $"<![CDATA[{measurement.InclinoY:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Compass", Value = $"<![CDATA[{measurement.CompassAzimut:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = await GetImagesZrmAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = string.Empty });
                    }

                    folders[2].AddFeature(placemark);
                }
            }            

            // Serialization produces the full KML text, which is edited as a string from here on.
            var serializer = new Serializer();
            serializer.Serialize(kml);
            string xml = serializer.Xml!;

            // Inject simple logo overlay
            if (!string.IsNullOrEmpty(logoFileRef))
            {
                    // The overlay pins the logo's top-left corner (overlayXY 0,1) to a screen
                    // point 20% from the left and 85% up from the bottom, sized 200 × logoHeight
                    // pixels. The href is relative to the archive root, where files/ holds the
                    // copied logo.
                    string screenOverlay = $@"  <ScreenOverlay>
    <name>Logo</name>
    <Icon>
      <href>files/{logoFileRef}</href>
    </Icon>
    <overlayXY x=""0"" y=""1"" xunits=""fraction"" yunits=""fraction"" />
    <screenXY x=""0.2"" y=""0.85"" xunits=""fraction"" yunits=""fraction"" />
    <rotationXY x=""0"" y=""0"" xunits=""fraction"" yunits=""fraction"" />
    <size x=""200"" y=""{logoHeight}"" xunits=""pixels"" yunits=""pixels"" />
  </ScreenOverlay>";

                // If the serialized text has no literal "<Document>" tag, nothing is inserted, and
                // the logo file is still packed but not shown.
                int docIdx = xml.IndexOf("<Document>");
                if (docIdx >= 0)
                {
                    // The overlay goes right after the first closing name tag following the
                    // Document tag, which is the document's own name. For example,
                    // "<Document><name>Job</name>" receives the overlay immediately after
                    // "</name>".
                    int insertIdx = xml.IndexOf("</name>", docIdx) + "</name>".Length;
                    xml = xml.Insert(insertIdx, "\n" + screenOverlay);
                }
            }
            
            // Writing the .kml inside the freshly recreated folder; the existence check only
            // matters if something created the file in between.
            if(File.Exists(internalFileName))
            {
                File.Delete(internalFileName);
            }
            await File.WriteAllTextAsync(internalFileName, xml, Encoding.UTF8);
            
            // ZipFile.CreateFromDirectory throws if the destination file exists, so an earlier
            // archive at the target path is removed first.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            // Entries are stored relative to the work folder, so the archive root holds the .kml
            // and the files/ folder, matching the relative hrefs used for pictures and logo.
            ZipFile.CreateFromDirectory(tempPath, fileName);

            // Deleting the work folder afterwards leaves only the archive; an exception before
            // this point leaves the folder behind until the next export clears it.
            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath, true);
            }
            
            // Reaching the end always yields true; this method has no path that returns false.
            return true;
        }

        /// <summary>
        /// Exports one Zrs job along the same path as the Zrm export. It differs in the Zrs
        /// measurements, the Profile_Zrs_0..2 settings and the Zrs balloon template, and its
        /// balloons carry Color and Type instead of the Zrm direction, line, inclinometer and
        /// compass fields.
        /// </summary>
        public async Task<bool> CreateKmzFileForZrsAsync(string fileName, Guid jobId, Guid tempId, string imageSourceFolder, bool addGeo1, bool addGeo2, bool addGeo3, bool addLogo, string? logoFileName, bool addPictures, KmlPictureMode pictureMode)
        {
            var jobInfo = await _jobService.GetJobAsync(jobId);
            List<MeasurementZrs> measurements = await _measurementService.GetMeasurementsZrsAsync(jobId);
            List<GeometryInfo> geometryInfos = await _geometryInfoService.GetAllAsync();

            string internalFileName = Path.GetFileName(fileName);
            string extension = Path.GetExtension(fileName);
            if (extension == ".kmz")
            {
                internalFileName = internalFileName.Replace(extension, ".kml");
            }

            // Pictures are read from the same temp/MappingTools/{tempId} layout as in the Zrm
            // export.
            string databasePath = Path.Combine(Path.GetTempPath(), "MappingTools", tempId.ToString());

            string tempPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ");
            string filesPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ", "files");
            // Clearing the shared work folder also removes anything a previous export of any kind
            // left there.
            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath, true);
            }
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            if (!Directory.Exists(filesPath))
            {
                Directory.CreateDirectory(filesPath);
            }
            internalFileName = Path.Combine(tempPath, internalFileName);

            var kml = new Kml();
            var kmlDocument = new Document()
            {
                Name = jobInfo.Name
            };
            kml.Feature = kmlDocument;

            // Logo handling
            string? logoFileRef = null;
            int logoHeight = 0;
            if (addLogo && !string.IsNullOrWhiteSpace(logoFileName) && File.Exists(logoFileName))
            {
                string lfn = Path.GetFileName(logoFileName);
                var destLogo = Path.Combine(filesPath, lfn);
                File.Copy(logoFileName, destLogo, true);
                logoFileRef = lfn;
                var size = ImageScaler.ReadSize(logoFileName);
                logoHeight = (int)Math.Round(size.Height / (double)size.Width * 200d);
            }

            // Create folders per geometry
            var folders = geometryInfos.OrderBy(c => c.GeometryID).Select(geometryInfo => new Folder() { Name = geometryInfo.Friendlyname }).ToList();

            // Folder order and the catalogue-size requirement are the same as in the Zrm export.
            if (addGeo1)
                kmlDocument.AddFeature(folders[0]);
            if (addGeo2)
                kmlDocument.AddFeature(folders[1]);
            if (addGeo3)
                kmlDocument.AddFeature(folders[2]);

            // Get profiles and add styles
            Guid profileGeo1Id = _settingsService.Get("Profile_Zrs_0", Guid.Empty);
            Guid profileGeo2Id = _settingsService.Get("Profile_Zrs_1", Guid.Empty);
            Guid profileGeo3Id = _settingsService.Get("Profile_Zrs_2", Guid.Empty);

            // A missing profile falls back to the default profile with its rules linked back to
            // it.
            Profile? profileGeo1 = GetProfileOrDefault(await _profileService.GetAsync(profileGeo1Id));
            Profile? profileGeo2 = GetProfileOrDefault(await _profileService.GetAsync(profileGeo2Id));
            Profile? profileGeo3 = GetProfileOrDefault(await _profileService.GetAsync(profileGeo3Id));

            // The Zrs template is chosen here, so the balloon fields written below must match
            // GetBalloonTemplateZrs.
            AddStylesForProfileAsync(profileGeo1, kmlDocument, BalloonTemplateType.Zrs);
            AddStylesForProfileAsync(profileGeo2, kmlDocument, BalloonTemplateType.Zrs);
            AddStylesForProfileAsync(profileGeo3, kmlDocument, BalloonTemplateType.Zrs);

            // Only measurements with both coordinates are exported, in DateTime order.
            foreach (MeasurementZrs measurement in measurements.Where(c => c.GPSLat.HasValue && c.GPSLong.HasValue).OrderBy(c => c.DateTime))
            {
                if (addGeo1 && measurement.GeometryValue1.HasValue)
                {
                    Point point1 = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false
                    };
                    // The style id comes from the second-geometry-independent profile for this
                    // geometry; labels use one decimal.
                    Placemark placemark = new Placemark
                    {
                        Name = $"{geometryInfos[0].Friendlyname}: {measurement.GeometryValue1.Value:N1}",
                        Geometry = point1,
                        StyleUrl = new Uri("#" + profileGeo1.GetStyle(measurement.GeometryValue1), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };
                    placemark.ExtendedData.AddData(new Data() { Name = "BalloonTitle", Value = geometryInfos[0].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoName", Value = geometryInfos[0].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue1.Value:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue1Min:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue1Max:N1}]]>" });                    
                    placemark.ExtendedData.AddData(new Data() { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    var unitTemperature = _settingsService.Get("TemperatureUnit", 1);
                    double? temperature = measurement.AirTemperature;
                    if (unitTemperature == 2 && temperature != null) //  Convert to Fahrenheit
                    {
                        temperature = ((temperature * 9) / 5) + 32;
                    }
                    placemark.ExtendedData.AddData(new Data() { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    // Color and Type have no format string and appear as their ToString output; a
                    // null prints as an empty cell.
                    placemark.ExtendedData.AddData(new Data() { Name = "Color", Value = $"<![CDATA[{measurement.Color}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Type", Value = $"<![CDATA[{measurement.Type}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    // Pictures come from GetImagesZrsAsync, which reads the measurement's own
                    // picture and those of its measurement set.
                    if (addPictures)
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = await GetImagesZrsAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = string.Empty });
                    }

                    folders[0].AddFeature(placemark);
                }

                // Second geometry: same fields with GeometryValue2 and its profile, placed in
                // folders[1].
                if (addGeo2 && measurement.GeometryValue2.HasValue)
                {
                    Point point2 = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false
                    };
                    Placemark placemark = new Placemark
                    {
                        Name = $"{geometryInfos[1].Friendlyname}: {measurement.GeometryValue2.Value:N1}",
                        Geometry = point2,
                        StyleUrl = new Uri("#" + profileGeo2.GetStyle(measurement.GeometryValue2), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };
                    placemark.ExtendedData.AddData(new Data() { Name = "BalloonTitle", Value = geometryInfos[1].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoName", Value = geometryInfos[1].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue2.Value:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue2Min:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue2Max:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    var unitTemperature = _settingsService.Get("TemperatureUnit", 1);
                    double? temperature = measurement.AirTemperature;
                    if (unitTemperature == 2 && temperature != null) //  Convert to Fahrenheit
                    {
                        temperature = ((temperature * 9) / 5) + 32;
                    }
                    placemark.ExtendedData.AddData(new Data() { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Color", Value = $"<![CDATA[{measurement.Color}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Type", Value = $"<![CDATA[{measurement.Type}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = await GetImagesZrsAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = string.Empty });
                    }

                    folders[1].AddFeature(placemark);
                }

                // Third geometry: same fields with GeometryValue3 and its profile, placed in
                // folders[2].
                if (addGeo3 && measurement.GeometryValue3.HasValue)
                {
                    Point point3 = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false
                    };
                    Placemark placemark = new Placemark
                    {
                        Name = $"{geometryInfos[2].Friendlyname}: {measurement.GeometryValue3.Value:N1}",
                        Geometry = point3,
                        StyleUrl = new Uri("#" + profileGeo3.GetStyle(measurement.GeometryValue3), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };
                    placemark.ExtendedData.AddData(new Data() { Name = "BalloonTitle", Value = geometryInfos[2].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoName", Value = geometryInfos[2].Friendlyname });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue3.Value:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue3Min:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue3Max:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    var unitTemperature = _settingsService.Get("TemperatureUnit", 1);
                    double? temperature = measurement.AirTemperature;
                    if (unitTemperature == 2 && temperature != null) //  Convert to Fahrenheit
                    {
                        temperature = ((temperature * 9) / 5) + 32;
                    }
                    placemark.ExtendedData.AddData(new Data() { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Color", Value = $"<![CDATA[{measurement.Color}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Type", Value = $"<![CDATA[{measurement.Type}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = await GetImagesZrsAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = string.Empty });
                    }

                    folders[2].AddFeature(placemark);
                }
            }            

            // From here the logo splice, file writing and zipping are the same as in the Zrm
            // export.
            var serializer = new Serializer();
            serializer.Serialize(kml);
            string xml = serializer.Xml!;

            // Inject simple logo overlay
            if (!string.IsNullOrEmpty(logoFileRef))
            {
                    string screenOverlay = $@"  <ScreenOverlay>
    <name>Logo</name>
    <Icon>
      <href>files/{logoFileRef}</href>
    </Icon>
    <overlayXY x=""0"" y=""1"" xunits=""fraction"" yunits=""fraction"" />
    <screenXY x=""0.2"" y=""0.85"" xunits=""fraction"" yunits=""fraction"" />
    <rotationXY x=""0"" y=""0"" xunits=""fraction"" yunits=""fraction"" />
    <size x=""200"" y=""{logoHeight}"" xunits=""pixels"" yunits=""pixels"" />
  </ScreenOverlay>";

                // The overlay is inserted after the document's name element only when the Document
                // tag is found.
                int docIdx = xml.IndexOf("<Document>");
                if (docIdx >= 0)
                {
                    int insertIdx = xml.IndexOf("</name>", docIdx) + "</name>".Length;
                    xml = xml.Insert(insertIdx, "\n" + screenOverlay);
                }
            }
            
            if(File.Exists(internalFileName))
            {
                File.Delete(internalFileName);
            }
            // The text is written as UTF-8, matching the encoding KML readers expect by default.
            await File.WriteAllTextAsync(internalFileName, xml, Encoding.UTF8);
            
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            // The archive root contains the .kml and the files/ folder.
            ZipFile.CreateFromDirectory(tempPath, fileName);

            if (Directory.Exists(tempPath))
            {
                // The work folder is removed once the archive exists.
                Directory.Delete(tempPath, true);
            }
            
            // True is returned whenever no exception occurred.
            return true;
        }        

        #region private methods
        /// <summary>
        /// Selects the balloon HTML in AddStylesForProfileAsync; any value outside the three maps
        /// to the Zrm template through the switch default arm.
        /// </summary>
        private enum BalloonTemplateType { Zrm, Zrs, Zdr }

        /// <summary>
        /// Returns the given profile, or the default profile with its rules attached when none is
        /// given.
        /// </summary>
        private Profile GetProfileOrDefault(Profile? profile)
        {
            // A loaded profile is returned as is, even when it has no rules, which then produces
            // no styles.
            if (profile != null)
                return profile;
            // The default profile is taken from the profile service each time this runs.
            Profile fallback = _profileService.GetDefault();
            // Each rule of the fallback is linked to its profile via SetParent before the profile
            // is used for styles and GetStyle lookups.
            foreach (var rule in fallback.Rules)
                rule.SetParent(fallback);
            return fallback;
        }

        /// <summary>
        /// Adds, for every rule of the profile, a normal style, a highlight style and a style map
        /// that switches between them. It runs synchronously despite its name. Placemarks reference
        /// the map id, not the individual styles.
        /// </summary>
        private void AddStylesForProfileAsync(Profile profile, Document kmlDocument, BalloonTemplateType templateType)
        {
            // Any SelectedStyle value other than the default 1 selects the hillshade colour
            // variant that GetAbgrColor returns for each rule.
            bool useHillshadeStyle = _settingsService.Get("SelectedStyle", 1) != 1;

            // Rules are handled in their Order; when two rules yield the same style name, only the
            // first one's colours are used.
            foreach (var rule in profile.Rules.OrderBy(c => c.Order))
            {
                // This name is the style-map id, and it must equal what Profile.GetStyle returns
                // for placemarks to pick up the style.
                string styleId = rule.GetStyleName();

                // Skipping ids already present lets several profiles, or the same profile passed
                // twice, share one set of styles without duplicate ids in the document.
                if (kmlDocument.Styles.FirstOrDefault(c => c.Id == styleId + "_Default") == null)
                {
                    Style styleNormal = new Style
                    {
                        Id = styleId + "_Default",
                        Icon = new IconStyle
                        {
                            Color = Color.Parse(rule.GetAbgrColor(useHillshadeStyle).TrimStart('#')),
                            Icon = new IconStyle.IconLink(new Uri("https://maps.google.com/mapfiles/kml/pushpin/wht-pushpin.png"))
                        },
                        Line = new LineStyle()
                        {
                            Color = Color.Parse(rule.GetAbgrColor(useHillshadeStyle).TrimStart('#')),
                            Width = 3
                        },
                        Label = new LabelStyle()
                        {
                            Scale = 0D
                        },
                        Balloon = new BalloonStyle()
                        {
                            Text = templateType switch
                            {
                                BalloonTemplateType.Zrm => GetBalloonTemplateZrm(),
                                BalloonTemplateType.Zrs => GetBalloonTemplateZrs(),
                                BalloonTemplateType.Zdr => GetBalloonTemplateZdr(),
                                _ => GetBalloonTemplateZrm()
                            }
                        }
                    };
                    // The normal style is added before the map that refers to it by "#id_Default".
                    kmlDocument.AddStyle(styleNormal);

                    Style styleOnHover = new Style
                    {
                        Id = styleId + "_Hover",
                        Icon = new IconStyle
                        {
                            Color = Color.Parse(rule.GetAbgrColor(useHillshadeStyle).TrimStart('#')),
                            Icon = new IconStyle.IconLink(new Uri("https://maps.google.com/mapfiles/kml/pushpin/wht-pushpin.png"))
                        },
                        Line = new LineStyle()
                        {
                            Color = Color.Parse(rule.GetAbgrColor(useHillshadeStyle).TrimStart('#')),
                            Width = 4
                        },
                        Label = new LabelStyle()
                        {
                            Scale = 1D
                        },
                        Balloon = new BalloonStyle()
                        {
                            Text = templateType switch
                            {
                                BalloonTemplateType.Zrm => GetBalloonTemplateZrm(),
                                BalloonTemplateType.Zrs => GetBalloonTemplateZrs(),
                                BalloonTemplateType.Zdr => GetBalloonTemplateZdr(),
                                _ => GetBalloonTemplateZrm()
                            }
                        }
                    };
                    // The hover style is registered under id "_Hover" so the map below can
                    // reference it.
                    kmlDocument.AddStyle(styleOnHover);

                    // The map's id is the bare style name, so a placemark's StyleUrl "#name"
                    // resolves here rather than to either concrete style.
                    StyleMapCollection styleMap = new StyleMapCollection
                    {
                        Id = styleId,
                    };
                    // The Normal pair applies when the placemark is idle and the Highlight pair
                    // applies on hover; both are relative fragment links into this document.
                    Pair styleNormalPair = new Pair() { StyleUrl = new Uri("#" + styleId + "_Default", UriKind.Relative), State = StyleState.Normal };
                    Pair styleOnHoverPair = new Pair() { StyleUrl = new Uri("#" + styleId + "_Hover", UriKind.Relative), State = StyleState.Highlight };
                    styleMap.Add(styleNormalPair);
                    styleMap.Add(styleOnHoverPair);
                    // Style maps are stored alongside the styles in the document's style list,
                    // which is also what the duplicate check above searches.
                    kmlDocument.AddStyle(styleMap);
                }
            }
        }

        /// <summary>
        /// Balloon HTML for Zrm placemarks. Each $[Name] is replaced by the viewer with the
        /// placemark's ExtendedData value of that name, and names missing from the data would show
        /// literally.
        /// </summary>
        private static string GetBalloonTemplateZrm()
        {
            // The GeoName label is reused for the value, min and max rows. Humidity gets a literal
            // % appended, and $[Images] inserts the picture HTML built by GetImagesZrmAsync.
            return @"<div style='min-height: 200px;'><h2>$[BalloonTitle]</h2>
                                      <table style='min-width: 200px;margin-bottom: 50px;'>
                                      <tr><td>$[GeoName]:</td><td align='right'><strong>$[GeoValue]</strong></td></tr>
                                      <tr><td>$[GeoName] Min:</td><td align='right'><strong>$[GeoValueMin]</strong></td></tr>
                                      <tr><td>$[GeoName] Max:</td><td align='right'><strong>$[GeoValueMax]</strong></td></tr>
                                      <tr><td>Date:</td><td align='right'><strong>$[Date]</strong></td></tr>
                                      <tr><td>Temperature:</td><td align='right'><strong>$[Temperature]</strong></td></tr>
                                      <tr><td>Humidity:</td><td align='right'><strong>$[Humidity]%</strong></td></tr>
                                      <tr><td>Direction:</td><td align='right'><strong>$[Direction]</strong></td></tr>
                                      <tr><td>Line:</td><td align='right'><strong>$[Line]</strong></td></tr>
                                        <tr><td>Inclino X:</td><td align='right'><strong>$[InclinoX]</strong></td></tr>
                                        <tr><td>Inclino Y:</td><td align='right'><strong>$[InclinoY]</strong></td></tr>
                                        <tr><td>Compass:</td><td align='right'><strong>$[Compass]</strong></td></tr>
                                        <tr><td>Serial:</td><td align='right'><strong>$[Serial]</strong></td></tr>
                                      </table>
                                      $[Images]</div>";
        }

        /// <summary>
        /// Balloon HTML for Zrs placemarks; the Color, Type and Serial rows match the Data entries
        /// written by the Zrs export.
        /// </summary>
        private static string GetBalloonTemplateZrs()
        {
            // Rows mirror the Zrm template up to humidity, then list Color, Type and Serial,
            // followed by the picture block.
            return @"<div style='min-height: 200px;'><h2>$[BalloonTitle]</h2>
                                      <table style='min-width: 200px;margin-bottom: 50px;'>
                                      <tr><td>$[GeoName]:</td><td align='right'><strong>$[GeoValue]</strong></td></tr>
                                      <tr><td>$[GeoName] Min:</td><td align='right'><strong>$[GeoValueMin]</strong></td></tr>
                                      <tr><td>$[GeoName] Max:</td><td align='right'><strong>$[GeoValueMax]</strong></td></tr>
                                      <tr><td>Date:</td><td align='right'><strong>$[Date]</strong></td></tr>
                                      <tr><td>Temperature:</td><td align='right'><strong>$[Temperature]</strong></td></tr>
                                      <tr><td>Humidity:</td><td align='right'><strong>$[Humidity]%</strong></td></tr>
                                        <tr><td>Color:</td><td align='right'><strong>$[Color]</strong></td></tr>
                                        <tr><td>Type:</td><td align='right'><strong>$[Type]</strong></td></tr>
                                        <tr><td>Serial:</td><td align='right'><strong>$[Serial]</strong></td></tr>
                                      </table>
                                      $[Images]</div>";
        }

        /// <summary>
        /// Balloon HTML for Zdr placemarks, keyed to the RL, Speed, Reference and Marker data
        /// written by the Zdr export.
        /// </summary>
        private static string GetBalloonTemplateZdr()
        {
            // RLStdDev is filled with two decimals and the other numbers with one; $[Images]
            // receives the HTML from GetImagesZdrAsync.
            return @"<div style='min-height: 200px;'>
                                      <h2>$[BalloonTitle]</h2>
                                      <table style='min-width: 200px;margin-bottom: 50px;'>
                                      <tr><td>RL:</td><td align='right'><strong>$[RLValue]</strong></td></tr>
                                      <tr><td>RL Min:</td><td align='right'><strong>$[RLMin]</strong></td></tr>
                                      <tr><td>RL Max:</td><td align='right'><strong>$[RLMax]</strong></td></tr>
                                      <tr><td>RL StdDev:</td><td align='right'><strong>$[RLStdDev]</strong></td></tr>
                                      <tr><td>RL Pass:</td><td align='right'><strong>$[RLPass]</strong></td></tr>
                                      <tr><td>Date:</td><td align='right'><strong>$[Date]</strong></td></tr>
                                      <tr><td>Temperature:</td><td align='right'><strong>$[Temperature]</strong></td></tr>
                                      <tr><td>Humidity:</td><td align='right'><strong>$[Humidity]%</strong></td></tr>
                                      <tr><td>Speed:</td><td align='right'><strong>$[Speed]</strong></td></tr>
                                      <tr><td>Reference:</td><td align='right'><strong>$[Reference]</strong></td></tr>
                                      <tr><td>Marker:</td><td align='right'><strong>$[Marker]</strong></td></tr>
                                      </table>
                                      $[Images]</div>";
        }

        /// <summary>
        /// Collects the measurement's own picture and the pictures of every detail in its
        /// measurement set. It copies or scales each existing file into filesPath and returns the
        /// matching img tags concatenated, or "" when no file was found.
        /// </summary>
        private async Task<string> GetImagesZrmAsync(MeasurementZrm measurement, string databasePath, string imageSourceFolder, string filesPath, KmlPictureMode pictureMode)
        {
            List<string> imagesList = new List<string>();
            // A null or empty picture path skips the main picture; set pictures are still checked
            // below.
            if (!string.IsNullOrEmpty(measurement.Picture))
            {
                // Only the file name is kept, so any directory part stored with the picture is
                // ignored and the file is looked up under the job's image folder.
                string imageName = Path.GetFileName(measurement.Picture);
                var sourcePath = Path.Combine(databasePath, imageSourceFolder, imageName);
                // Pictures listed in the data but absent on disk are silently left out of the
                // balloon and the archive.
                if (File.Exists(sourcePath))
                {
                    // The src is relative to the archive root, matching the files/ subfolder the
                    // image is written to.
                    Uri imageUri = new Uri("files/" + Path.GetFileName(measurement.Picture), UriKind.Relative);
                    imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imageUri}'/></div>");

                    // ORG copies the original with overwrite; every other mode writes a downscaled
                    // copy.
                    if (pictureMode == KmlPictureMode.ORG)
                    {
                        File.Copy(sourcePath, Path.Combine(filesPath, imageName), true);
                    }
                    else
                    {
                        // SD gives 150 px and HD gives 250 px; any other non-ORG mode gives 400
                        // px.
                        int width = pictureMode == KmlPictureMode.SD ? 150 : pictureMode == KmlPictureMode.HD ? 250 : 400;
                        var destPath = Path.Combine(filesPath, imageName);
                        // A scaled copy that already exists is kept, so a picture shared by
                        // several placemarks or geometries is scaled only once per export.
                        if (!File.Exists(destPath))
                        {
                            ImageScaler.ScaleToWidth(sourcePath, destPath, width);
                        }
                    }
                }
            }

            // The set id is cast from a nullable, so a measurement without MeasurementSetID throws
            // InvalidOperationException here. The set is queried anew for each call.
            foreach (MeasurementDetailZrm detail in await _measurementService.GetMeasurementsBySetZrmAsync((Guid)measurement.MeasurementSetID!))
            {
                // Whitespace-only detail paths are skipped, a slightly stricter test than the one
                // used for the main picture.
                if (!string.IsNullOrWhiteSpace(detail.Picture))
                {
                    var imageName = Path.GetFileName(detail.Picture);
                    var sourcePath = Path.Combine(databasePath, imageSourceFolder, imageName);
                    if (File.Exists(sourcePath))
                    {
                        Uri imageUri2 = new Uri("files/" + Path.GetFileName(detail.Picture), UriKind.Relative);
                        // Set pictures are appended after the main picture in the order the
                        // service returns them.
                        imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imageUri2}'></image></div>");
                        
                        if (pictureMode == KmlPictureMode.ORG)
                        {
                            File.Copy(sourcePath, Path.Combine(filesPath, imageName), true);
                        }
                        else
                        {
                            int width = pictureMode == KmlPictureMode.SD ? 150 : pictureMode == KmlPictureMode.HD ? 250 : 400;
                            var destPath = Path.Combine(filesPath, imageName);
                            if (!File.Exists(destPath))
                            {
                                ImageScaler.ScaleToWidth(sourcePath, destPath, width);
                            }
                        }
                    }
                }
            }

            // Tags are joined with no separator, so pictures stack as consecutive centred blocks.
            return imagesList.Any() ? string.Join("", imagesList) : "";
        }

        /// <summary>
        /// Zrs counterpart of GetImagesZrmAsync with the same lookup, copy and scaling rules, using
        /// Zrs measurement sets.
        /// </summary>
        private async Task<string> GetImagesZrsAsync(MeasurementZrs measurement, string databasePath, string imageSourceFolder, string filesPath, KmlPictureMode pictureMode)
        {
            List<string> imagesList = new List<string>();
            if (!string.IsNullOrEmpty(measurement.Picture))
            {
                string imageName = Path.GetFileName(measurement.Picture);
                var sourcePath = Path.Combine(databasePath, imageSourceFolder, imageName);
                if (File.Exists(sourcePath))
                {
                    Uri imageUri = new Uri("files/" + Path.GetFileName(measurement.Picture), UriKind.Relative);
                    imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imageUri}'/></div>");

                    if (pictureMode == KmlPictureMode.ORG)
                    {
                        File.Copy(sourcePath, Path.Combine(filesPath, imageName), true);
                    }
                    else
                    {
                        int width = pictureMode == KmlPictureMode.SD ? 150 : pictureMode == KmlPictureMode.HD ? 250 : 400;
                        var destPath = Path.Combine(filesPath, imageName);
                        if (!File.Exists(destPath))
                        {
                            ImageScaler.ScaleToWidth(sourcePath, destPath, width);
                        }
                    }
                }
            }

            // The same nullable cast applies: a missing MeasurementSetID throws.
            foreach (MeasurementDetailZrs detail in await _measurementService.GetMeasurementsBySetZrsAsync((Guid)measurement.MeasurementSetID!))
            {
                if (!string.IsNullOrWhiteSpace(detail.Picture))
                {
                    var imageName = Path.GetFileName(detail.Picture);
                    var sourcePath = Path.Combine(databasePath, imageSourceFolder, imageName);
                    if (File.Exists(sourcePath))
                    {
                        Uri imageUri2 = new Uri("files/" + Path.GetFileName(detail.Picture), UriKind.Relative);
                        imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imageUri2}'></image></div>");
                        
                        if (pictureMode == KmlPictureMode.ORG)
                        {
                            File.Copy(sourcePath, Path.Combine(filesPath, imageName), true);
                        }
                        else
                        {
                            int width = pictureMode == KmlPictureMode.SD ? 150 : pictureMode == KmlPictureMode.HD ? 250 : 400;
                            var destPath = Path.Combine(filesPath, imageName);
                            if (!File.Exists(destPath))
                            {
                                ImageScaler.ScaleToWidth(sourcePath, destPath, width);
                            }
                        }
                    }
                }
            }

            // The result is "" when neither the main picture nor any set picture exists on disk.
            return imagesList.Any() ? string.Join("", imagesList) : "";
        }

        /// <summary>
        /// Builds picture HTML for one Zdr measurement from the image list of its detailed record,
        /// resolving each file under the Zdr temp folder. Any failure yields "" rather than an
        /// exception.
        /// </summary>
        private async Task<string> GetImagesZdrAsync(MeasurementZdr measurement, string tempPath, string filesPath, KmlPictureMode pictureMode)
        {
            List<string> imagesList = new List<string>();
            
            // A zero or negative image count returns at once, without querying the detailed
            // record.
            if (measurement.NumberOfImages <= 0)
                return string.Empty;

            try
            {
                // The distance unit setting defaults to 1 and is cast to the enum before the
                // detail lookup.
                DistanceUnit distanceUnit = (DistanceUnit)_settingsService.Get("DistanceUnit", 1);
                // The detail is looked up by Position; a null Position makes the cast throw, which
                // the catch turns into "".
                MeasurementDetailZdr? detailed = _measurementService.GetMeasurementZdr((int)measurement.Position!, distanceUnit);
                
                // A missing detail or an empty image list gives no picture block.
                if (detailed?.Images == null || !detailed.Images.Any())
                    return string.Empty;

                foreach (string imageFileName in detailed.Images)
                {
                    // Image names are combined with the caller's Zdr temp folder, so they may
                    // contain subfolders.
                    string sourcePath = Path.Combine(tempPath, imageFileName);
                    
                    if (File.Exists(sourcePath))
                    {
                        // Only the file name is used inside the archive, so nested source paths
                        // end up flat under files/.
                        string destFileName = Path.GetFileName(imageFileName);
                        Uri imageUri = new Uri("files/" + destFileName, UriKind.Relative);
                        imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imageUri}'/></div>");

                        if (pictureMode == KmlPictureMode.ORG)
                        {
                            // ORG mode overwrites any existing copy with the original.
                            File.Copy(sourcePath, Path.Combine(filesPath, destFileName), true);
                        }
                        else
                        {
                            int width = pictureMode == KmlPictureMode.SD ? 150 : pictureMode == KmlPictureMode.HD ? 250 : 400;
                            var destPath = Path.Combine(filesPath, destFileName);
                            // An existing scaled copy is reused, as in the other picture helpers;
                            // widths are 150, 250 or 400 px.
                            if (!File.Exists(destPath))
                            {
                                ImageScaler.ScaleToWidth(sourcePath, destPath, width);
                            }
                        }
                    }
                }

                // The tags are concatenated in the order of the detail's image list.
                return imagesList.Any() ? string.Join("", imagesList) : string.Empty;
            }
            catch (Exception)
            {
                // Swallowing errors here lets the placemark be written without pictures instead of
                // failing the whole export.
                return string.Empty;
            }
        }

        /// <summary>
        /// Exports a Zdr data file found in tempPath. Each measurement with a start position and an
        /// RL value becomes a line (start to end) or a point in a single RL folder. Returns false
        /// when no data file exists or when anything throws; otherwise returns true after writing
        /// the archive.
        /// </summary>
        public async Task<bool> CreateKmzFileForZdrAsync(string fileName, string tempPath, bool addLogo, string? logoFileName, bool addPictures, KmlPictureMode pictureMode)
        {
            try
            {
                // Find the .zmdf file
                string? zmdfFile = Directory.GetFiles(tempPath, "*.zmdf").FirstOrDefault();
                // Without a .zmdf file nothing is touched, and the work folder is left as it was.
                if (string.IsNullOrEmpty(zmdfFile))
                    return false;

                // All reads happen between OpenAsync and CloseAsync, so measurements and header
                // are fully loaded before the KML is built.
                await _dataBaseProviderZdr.OpenAsync(zmdfFile);
                DistanceUnit distanceUnit = (DistanceUnit)_settingsService.Get("DistanceUnit", 1);
                // The distance unit setting, default 1, is passed to the measurement read.
                List<MeasurementZdr> measurements = _measurementService.GetMeasurementsZdr(distanceUnit);
                MeasurementHeaderZdr header = _measurementService.GetMeasurementHeaderZdr();
                await _dataBaseProviderZdr.CloseAsync();

                // The inner .kml name follows the same ".kmz" to ".kml" rule as the job exports.
                string internalFileName = Path.GetFileName(fileName);
                string extension = Path.GetExtension(fileName);
                if (extension == ".kmz")
                {
                    internalFileName = internalFileName.Replace(extension, ".kml");
                }

                // The same shared KMZ work folder as the other exports is cleared and rebuilt.
                string kmzTempPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ");
                string filesPath = Path.Combine(kmzTempPath, "files");
                
                if (Directory.Exists(kmzTempPath))
                {
                    Directory.Delete(kmzTempPath, true);
                }
                // The folder is created unconditionally after the delete; creating the files
                // subfolder ensures it exists even when no pictures or logo are copied.
                Directory.CreateDirectory(kmzTempPath);
                Directory.CreateDirectory(filesPath);
                
                internalFileName = Path.Combine(kmzTempPath, internalFileName);

                var kml = new Kml();
                // The fallback name guarantees a name element in the Document, which the logo
                // splice relies on as its anchor.
                var kmlDocument = new Document()
                {
                    Name = header?.Name ?? "ZDR Export"
                };
                kml.Feature = kmlDocument;

                // Logo handling
                string? logoFileRef = null;
                int logoHeight = 0;
                // Logo copy and height work as in the job exports; for example, a 400×100 image
                // gives a height of 50 for the 200-pixel width.
                if (addLogo && !string.IsNullOrWhiteSpace(logoFileName) && File.Exists(logoFileName))
                {
                    string lfn = Path.GetFileName(logoFileName);
                    var destLogo = Path.Combine(filesPath, lfn);
                    File.Copy(logoFileName, destLogo, true);
                    logoFileRef = lfn;
                    var size = ImageScaler.ReadSize(logoFileName);
                    logoHeight = (int)Math.Round(size.Height / (double)size.Width * 200d);
                }

                // Create folder for ZDR measurements
                var folder = new Folder() { Name = "RL" };
                // The single RL folder is always added, even when no measurement qualifies.
                kmlDocument.AddFeature(folder);

                // Get profile and add styles
                Guid profileZdrId = _settingsService.Get("Profile_Zdr", Guid.Empty);
                // The profile id comes from the Profile_Zdr setting, defaulting to Guid.Empty.
                Profile? profileZdr = await _profileService.GetAsync(profileZdrId);
                // Unlike GetProfileOrDefault, this fallback also applies when the stored profile
                // has no rules, so at least the default rules produce styles.
                if (profileZdr == null || profileZdr.Rules.Count == 0)
                {
                    profileZdr = _profileService.GetDefault();
                    foreach(var rule in profileZdr.Rules)
                        rule.SetParent(profileZdr);
                }

                // The Zdr balloon template is attached to every style of this profile.
                AddStylesForProfileAsync(profileZdr, kmlDocument, BalloonTemplateType.Zdr);

                // Only measurements with a start position and an RL value are exported, in Date
                // order.
                foreach (MeasurementZdr measurement in measurements.Where(m => m.StartGps != null && m.RL.HasValue).OrderBy(m => m.Date))
                {
                    Geometry? geometry;
                    Placemark placemark;

                    // A measurement with an end position is drawn as a two-point segment;
                    // otherwise only its start is drawn as a point.
                    if (measurement.EndGps != null)
                    {
                        var line = new LineString 
                        { 
                            AltitudeMode = AltitudeMode.ClampToGround, 
                            Extrude = false 
                        };
                        var coords = new CoordinateCollection();
                        // Each Vector takes latitude then longitude, written as longitude,latitude
                        // in the KML.
                        coords.Add(new Vector(measurement.StartGps.Lat, measurement.StartGps.Lng));
                        coords.Add(new Vector(measurement.EndGps.Lat, measurement.EndGps.Lng));
                        line.Coordinates = coords;
                        geometry = line;
                    }
                    else
                    {
                        // Without an end position the start is the only location available.
                        var point = new Point 
                        { 
                            Coordinate = new Vector(measurement.StartGps.Lat, measurement.StartGps.Lng), 
                            AltitudeMode = AltitudeMode.ClampToGround, 
                            Extrude = false 
                        };
                        geometry = point;
                    }

                    // The label shows RL with one decimal, e.g. "RL: 45.7", and the RL value also
                    // picks the style map through the profile.
                    placemark = new Placemark
                    {
                        Name = $"RL: {measurement.RL.Value:N1}",
                        Geometry = geometry,
                        StyleUrl = new Uri("#" + profileZdr.GetStyle(measurement.RL!), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };
                    // The Data names here must match the $[...] placeholders in
                    // GetBalloonTemplateZdr.
                    placemark.ExtendedData.AddData(new Data() { Name = "BalloonTitle", Value = "RL" });
                    placemark.ExtendedData.AddData(new Data() { Name = "RLValue", Value = $"<![CDATA[{measurement.RL.Value:N1}]]>" });
                    // GetValueOrDefault turns a missing min, max or pass value into 0.0 rather
                    // than a blank cell.
                    placemark.ExtendedData.AddData(new Data() { Name = "RLMin", Value = $"<![CDATA[{measurement.RLMin.GetValueOrDefault():N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "RLMax", Value = $"<![CDATA[{measurement.RLMax.GetValueOrDefault():N1}]]>" });
                    // The standard deviation uses two decimals, e.g. 0.456 becomes "0.46".
                    placemark.ExtendedData.AddData(new Data() { Name = "RLStdDev", Value = $"<![CDATA[{measurement.RLStdDev.GetValueOrDefault():N2}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "RLPass", Value = $"<![CDATA[{measurement.RLPass.GetValueOrDefault():N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Date", Value = $"<![CDATA[{measurement.Date:G}]]>" });
                    var unitTemperature = _settingsService.Get("TemperatureUnit", 1);
                    // A missing temperature becomes 0 and is not converted, so it shows as 0.0 in
                    // either unit.
                    double temperature = measurement.Temperature.GetValueOrDefault();
                    // With unit setting 2 a present value is converted, e.g. 25.0 becomes 77.0.
                    if (unitTemperature == 2 && measurement.Temperature.HasValue) //  Convert to Fahrenheit
                    {
                        temperature = ((temperature * 9) / 5) + 32;
                    }
                    placemark.ExtendedData.AddData(new Data() { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    // A missing humidity or speed shows as 0.0.
                    placemark.ExtendedData.AddData(new Data() { Name = "Humidity", Value = $"<![CDATA[{measurement.Humidity.GetValueOrDefault():N1}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Speed", Value = $"<![CDATA[{measurement.Speed.GetValueOrDefault():N1}]]>" });
                    // Reference and Marker have no format string; a null prints as an empty cell.
                    placemark.ExtendedData.AddData(new Data() { Name = "Reference", Value = $"<![CDATA[{measurement.Reference}]]>" });
                    placemark.ExtendedData.AddData(new Data() { Name = "Marker", Value = $"<![CDATA[{measurement.Marker}]]>" });

                    // Pictures are read from the caller's Zdr folder, tempPath, and written into
                    // the KMZ files folder.
                    if (addPictures)
                    {
                        // The helper returns "" on any failure, so a bad image record never aborts
                        // the export.
                        var imagesHtml = await GetImagesZdrAsync(measurement, tempPath, filesPath, pictureMode);
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = imagesHtml });
                    }
                    else
                    {
                        placemark.ExtendedData.AddData(new Data() { Name = "Images", Value = string.Empty });
                    }

                    // All placemarks go into the one RL folder.
                    folder.AddFeature(placemark);
                }

                // Serialize to KML
                var serializer = new Serializer();
                // The serialized text is edited as a string for the logo, as in the other exports.
                serializer.Serialize(kml);
                string xml = serializer.Xml!;

                // Inject logo overlay
                if (!string.IsNullOrEmpty(logoFileRef))
                {
                    // Same overlay layout as in the job exports: top-left corner pinned 20% from
                    // the left and 85% up from the bottom, 200 pixels wide.
                    string screenOverlay = $@"  <ScreenOverlay>
    <name>Logo</name>
    <Icon>
      <href>files/{logoFileRef}</href>
    </Icon>
    <overlayXY x=""0"" y=""1"" xunits=""fraction"" yunits=""fraction"" />
    <screenXY x=""0.2"" y=""0.85"" xunits=""fraction"" yunits=""fraction"" />
    <rotationXY x=""0"" y=""0"" xunits=""fraction"" yunits=""fraction"" />
    <size x=""200"" y=""{logoHeight}"" xunits=""pixels"" yunits=""pixels"" />
  </ScreenOverlay>";

                    // The overlay is spliced in after the document name only when the Document tag
                    // is found.
                    int docIdx = xml.IndexOf("<Document>");
                    if (docIdx >= 0)
                    {
                        // The document name is always present here because of the "ZDR Export"
                        // fallback.
                        int insertIdx = xml.IndexOf("</name>", docIdx) + "</name>".Length;
                        xml = xml.Insert(insertIdx, "\n" + screenOverlay);
                    }
                }

                // Write KML file
                if (File.Exists(internalFileName))
                {
                    File.Delete(internalFileName);
                }
                // The .kml is written as UTF-8 into the work folder root.
                await File.WriteAllTextAsync(internalFileName, xml, Encoding.UTF8);

                // Create KMZ
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                // The target archive was removed just before, because CreateFromDirectory refuses
                // an existing destination.
                ZipFile.CreateFromDirectory(kmzTempPath, fileName);

                if (Directory.Exists(kmzTempPath))
                {
                    // The work folder is removed after a successful zip.
                    Directory.Delete(kmzTempPath, true);
                }

                // Success is reported only after the archive is written and the work folder is
                // removed.
                return true;
            }
            catch (Exception)
            {
                // Any exception from opening, reading, writing or zipping is reported as false
                // instead of being thrown.
                return false;
            }
        }

        #endregion
    }
}
