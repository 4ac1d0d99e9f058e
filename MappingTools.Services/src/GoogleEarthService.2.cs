/*
 * Builds Google Earth KMZ archives from measurement data. Two near-identical exports read a job's
 * ZRM or ZRS measurements and plot up to three measured values as pin placemarks. A third export
 * opens a ZDR database file and plots RL readings as pins or two-point lines. Each export clears a
 * shared temp folder, builds a SharpKml document whose styles come from profile rules, and fills
 * each placemark's ExtendedData to feed a balloon template, optionally copying or shrinking
 * pictures and a logo into a files subfolder. The serialized KML gets a logo overlay spliced in as
 * text, is written next to files, and the folder is zipped to the target path and removed.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;
using MappingTools.Domain;
using SharpKml.Base;
using SharpKml.Dom;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using System.IO.Compression;
using System.Text;
using Geometry = SharpKml.Dom.Geometry;
using Point = SharpKml.Dom.Point;

namespace MappingTools.Services
{
    /// <summary>
    /// Holds no state of its own beyond the injected services. All three exports stage their output
    /// in the same MappingTools/KMZ folder under the temp path, deleting it at the start and at the
    /// end. Two exports must therefore not run at the same time, or one would wipe or zip the
    /// other's files.
    /// </summary>
    public class GoogleEarthService : IGoogleEarthService
    {
        /// <summary>
        /// Supplies the job whose name becomes the KML Document name in the ZRM and ZRS exports.
        /// </summary>
        private readonly IJobService _jobService;
        /// <summary>
        /// Source of the measurements for all three exports and of the per-set picture lists. Its
        /// ZDR calls are made only between the OpenAsync and CloseAsync calls on
        /// _dataBaseProviderZdr.
        /// </summary>
        private readonly IMeasurementService _measurementService;
        /// <summary>
        /// Read for the profile ids, the theme and the temperature, distance and speed units. Every
        /// Get call here passes an explicit default value of the matching type.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Provides the geometry descriptions whose Friendlyname labels the value folders, the
        /// placemark names and the balloon titles.
        /// </summary>
        private readonly IGeometryInfoService _geometryInfoService;
        /// <summary>
        /// Looks up colour profiles by id and also supplies the default profile that the exports
        /// fall back to.
        /// </summary>
        private readonly IProfileService _profileService;
        /// <summary>
        /// Opened on the .zmdf file at the start of the ZDR export and closed after its last
        /// placemark, so the ZDR measurement and picture queries run in between.
        /// </summary>
        private readonly IDataBaseProviderZdr _dataBaseProviderZdr;

        /// <summary>
        /// Only stores the six services; nothing is loaded or touched on disk until an export
        /// method runs.
        /// </summary>
        public GoogleEarthService(IJobService jobService, IMeasurementService measurementService, ISettingsService settingsService, IGeometryInfoService geometryInfoService, IProfileService profileService, IDataBaseProviderZdr dataBaseProviderZdr)
        {
            _jobService = jobService;
            _measurementService = measurementService;
            _settingsService = settingsService;
            _geometryInfoService = geometryInfoService;
            _profileService = profileService;
            _dataBaseProviderZdr = dataBaseProviderZdr;
        }
        /// <summary>
        /// Writes a KMZ to fileName for the ZRM measurements of jobId. tempId names the folder
        /// under the temp path where the job's pictures sit, below the optional imageSourceFolder.
        /// Each addGeo flag adds one value folder and its placemarks, and a measurement gets a
        /// placemark in a folder only if it has both GPS coordinates and that value. Returns true
        /// when done; errors surface as exceptions, not as false.
        /// </summary>
        public async Task<bool> CreateKmzFileForZrmAsync(string fileName, Guid jobId, Guid tempId, string? imageSourceFolder, bool addGeo1, bool addGeo2, bool addGeo3, bool addLogo, string? logoFileName, bool addPictures, KmlPictureMode pictureMode)
        {
            // The three loads are independent of each other. geometryInfos is indexed by position
            // further down, so it must hold at least three entries whenever any addGeo flag is
            // set.
            var jobInfo = await _jobService.GetJobAsync(jobId);
            var measurements = await _measurementService.GetMeasurementsZrmAsync(jobId);
            var geometryInfos = await _geometryInfoService.GetAllAsync();

            // internalFileName is the name of the KML entry inside the archive. Only the file name
            // part of the target path is kept, so the KML always sits at the archive root.
            var internalFileName = Path.GetFileName(fileName);
            var fileNameExtension = Path.GetExtension(fileName);
            // The extension check ignores case. For example, "site.kmz" becomes "site.kml" inside
            // the archive, and "site.KMZ" becomes "site.kml".
            if (fileNameExtension.Equals(".kmz", StringComparison.OrdinalIgnoreCase))
            {
                internalFileName = internalFileName.Replace(fileNameExtension, ".kml");
            }

            // Pictures are looked up as temp/MappingTools/{tempId}/{imageSourceFolder}/{picture
            // file name}. Only the final file name of each stored picture path is used.
            var databasePath = Path.Combine(Path.GetTempPath(), "MappingTools", tempId.ToString());
            // tempPath is the staging folder whose whole contents become the archive. filesPath is
            // its files subfolder, which the relative files/... links written into the KML point
            // into.
            var tempPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ");
            var filesPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ", "files");

            // Deleting first drops any KML, pictures or logo left by an earlier export, which
            // would otherwise be zipped into this archive as well.
            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath, true);
            }

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            // The files folder is created up front because the logo copy and the picture copies
            // and saves write into it without creating it themselves.
            if (!Directory.Exists(filesPath))
            {
                Directory.CreateDirectory(filesPath);
            }

            // From here on internalFileName is a full path inside the staging folder.
            internalFileName = Path.Combine(tempPath, internalFileName);

            // The Document is the single root feature. Folders and styles are attached to it, and
            // its name element is the anchor the logo splice looks for after serialization.
            var kml = new Kml();
            var kmlDocument = new Document { Name = jobInfo.Name };
            kml.Feature = kmlDocument;

            // Process logo/watermark if provided
            string? logoFileRef = null;
            // logoHeight stays 0 when no logo is used. Otherwise it keeps the overlay at a fixed
            // 200-pixel width with the logo's own aspect ratio.
            int logoHeight = 0;
            // The logo is used only when requested, named and present on disk. In any other case
            // logoFileRef stays null and no overlay is spliced into the KML.
            if (addLogo && !string.IsNullOrWhiteSpace(logoFileName) && File.Exists(logoFileName))
            {
                var logoName = Path.GetFileName(logoFileName);
                // The copy keeps the logo's file name and overwrites a same-named file in files.
                // That name is what the overlay href refers to.
                File.Copy(logoFileName, Path.Combine(filesPath, logoName), true);
                logoFileRef = logoName;
                using (var image = await Image.LoadAsync(logoFileName))
                {
                    // Height is 200 times height over width, rounded. For example, a 400x100 logo
                    // gives 100/400*200 = 50 pixels, and an 800x1000 logo gives 250.
                    logoHeight = (int)Math.Round(((double)image.Height / image.Width) * 200);
                }
            }

            // Builds one folder per geometry description, ordered by GeometryID. Only the folders
            // whose flag is set are attached below; the others are built but never written.
            var folders = geometryInfos.OrderBy(c => c.GeometryID).Select(geometryInfo => new Folder { Name = geometryInfo.Friendlyname }).ToList();

            if (addGeo1)
            {
                // Folders are attached before any placemark exists. Placemarks added to them in
                // the loop still end up in the file, because serialization happens only after the
                // loop.
                kmlDocument.AddFeature(folders[0]);
            }

            if (addGeo2)
            {
                kmlDocument.AddFeature(folders[1]);
            }

            if (addGeo3)
            {
                kmlDocument.AddFeature(folders[2]);
            }

            // Each of the three values has its own profile setting, indexed 0 to 2, with
            // Guid.Empty passed as the fallback. GetProfileOrDefaultAsync turns a lookup that
            // yields null into the default profile.
            var profileGeo1Id = _settingsService.Get("Profile_Zrm_0", Guid.Empty);
            var profileGeo2Id = _settingsService.Get("Profile_Zrm_1", Guid.Empty);
            var profileGeo3Id = _settingsService.Get("Profile_Zrm_2", Guid.Empty);

            var profileGeo1 = await GetProfileOrDefaultAsync(profileGeo1Id);
            var profileGeo2 = await GetProfileOrDefaultAsync(profileGeo2Id);
            var profileGeo3 = await GetProfileOrDefaultAsync(profileGeo3Id);

            // Styles are added for all three profiles even when a value is not exported. A rule
            // whose style name is already present is skipped, so a profile used for several values
            // adds its styles only once.
            AddStylesForProfileAsync(profileGeo1, kmlDocument, BalloonTemplateType.Zrm);
            AddStylesForProfileAsync(profileGeo2, kmlDocument, BalloonTemplateType.Zrm);
            AddStylesForProfileAsync(profileGeo3, kmlDocument, BalloonTemplateType.Zrm);

            // Measurements lacking latitude or longitude are dropped, which is what makes the
            // .Value reads below valid. The rest are taken oldest first, so placemarks in each
            // folder follow measurement time.
            foreach (var measurement in measurements.Where(c => c.GPSLat != null && c.GPSLong != null).OrderBy(c => c.DateTime))
            {
                // The three blocks in this loop differ only in value, geometry description,
                // profile and folder index. A change to one usually has to be repeated in the
                // other two and in the ZRS export.
                if (addGeo1 && measurement.GeometryValue1.HasValue)
                {
                    // Geo1
                    // Create a new Point
                    var geo1Coordinate = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false // Required when using AltitudeMode.ClampToGround
                    };

                    // Create a new Placemark
                    var geo1Placemark = new Placemark()
                    {
                        Name = $"{geometryInfos[0].Friendlyname}: {measurement.GeometryValue1.Value:N1}",
                        Geometry = geo1Coordinate,
                        StyleUrl = new Uri("#" + profileGeo1.GetStyle(measurement.GeometryValue1), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };

                    // Each Data name matches a $[name] entity in GetBalloonTemplateZrm, which
                    // Google Earth replaces with that value when the balloon opens. Renaming one
                    // side without the other leaves the entity unfilled. BalloonTitle and GeoName
                    // both carry the friendly name: one heads the balloon, the other labels the
                    // value rows.
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "BalloonTitle", Value = geometryInfos[0].Friendlyname });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "GeoName", Value = geometryInfos[0].Friendlyname });
                    // N1 rounds to one decimal and uses the current culture's separators. For
                    // example, 1234.56 shows as 1,234.6 under en-US, and the placemark name above
                    // reads like "Name: 1,234.6".
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue1.Value:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue1Min:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue1Max:N1}]]>" });
                    // The G format writes the short date followed by the long time, in the current
                    // culture of the exporting machine.
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    // The unit setting is read again for every placemark, with Celsius passed as
                    // the fallback value.
                    var temperatureUnit = _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius);
                    var temperature = measurement.AirTemperature;
                    if (temperatureUnit == (int)TemperatureUnit.Fahrenheit)
                    {
                        // Converts Celsius to Fahrenheit. For example, 20 gives 20*9/5+32 = 68,
                        // shown as 68.0.
                        temperature = temperature * 9 / 5 + 32;
                    }
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    // Direction, Line and Serial are written with their default string form,
                    // without the N1 rounding used for the numeric readings.
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Direction", Value = $"<![CDATA[{measurement.Direction}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Line", Value = $"<![CDATA[{measurement.Line}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "InclinoX", Value = $"<![CDATA[{measurement.InclinoX:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "InclinoY", Value = $"<![CDATA[{measurement.InclinoY:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Compass", Value = $"<![CDATA[{measurement.CompassAzimut:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    // With pictures on, GetImagesZrmAsync returns the HTML for the Images entity
                    // and also copies or shrinks the files into files. It runs once per placemark,
                    // so a measurement exported under three values is processed three times. Its
                    // existing-file checks keep a shrunken picture from being saved twice.
                    if (addPictures)
                    {
                        geo1Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = await GetImagesZrmAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        // An empty Images value is still added, so every placemark carries the
                        // same set of Data names and $[Images] always has a value to take.
                        geo1Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = string.Empty });
                    }

                    // folders[0] was attached to the document above only when addGeo1 is set, and
                    // this block runs only under the same flag.
                    folders[0].AddFeature(geo1Placemark);
                }

                // Same steps as the first value, using GeometryValue2, the second geometry
                // description, profileGeo2 and folders[1].
                if (addGeo2 && measurement.GeometryValue2.HasValue)
                {
                    // Geo2
                    // Create a new Point
                    var geo2Coordinate = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false // Required when using AltitudeMode.ClampToGround
                    };

                    // Create a new Placemark
                    var geo2Placemark = new Placemark()
                    {
                        Name = $"{geometryInfos[1].Friendlyname}: {measurement.GeometryValue2.Value:N1}",
                        Geometry = geo2Coordinate,
                        StyleUrl = new Uri("#" + profileGeo2.GetStyle(measurement.GeometryValue2), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };

                    geo2Placemark.ExtendedData.AddData(new Data { Name = "BalloonTitle", Value = geometryInfos[1].Friendlyname });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "GeoName", Value = geometryInfos[1].Friendlyname });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue2.Value:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue2Min:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue2Max:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    // Same per-placemark unit lookup and conversion as for the first value. For
                    // example, 25 Celsius becomes 77.0 when Fahrenheit is selected.
                    var temperatureUnit = _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius);
                    var temperature = measurement.AirTemperature;
                    if (temperatureUnit == (int)TemperatureUnit.Fahrenheit)
                    {
                        temperature = temperature * 9 / 5 + 32;
                    }
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Direction", Value = $"<![CDATA[{measurement.Direction}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Line", Value = $"<![CDATA[{measurement.Line}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "InclinoX", Value = $"<![CDATA[{measurement.InclinoX:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "InclinoY", Value = $"<![CDATA[{measurement.InclinoY:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Compass", Value = $"<![CDATA[{measurement.CompassAzimut:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        geo2Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = await GetImagesZrmAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        geo2Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = string.Empty });
                    }

                    folders[1].AddFeature(geo2Placemark);
                }

                // Same steps again for the third value, using GeometryValue3, the third geometry
                // description, profileGeo3 and folders[2].
                if (addGeo3 && measurement.GeometryValue3.HasValue)
                {
                    // Geo3
                    // Create a new Point
                    var geo3Coordinate = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false // Required when using AltitudeMode.ClampToGround
                    };

                    // Create a new Placemark
                    var geo3Placemark = new Placemark()
                    {
                        Name = $"{geometryInfos[2].Friendlyname}: {measurement.GeometryValue3.Value:N1}",
                        Geometry = geo3Coordinate,
                        StyleUrl = new Uri("#" + profileGeo3.GetStyle(measurement.GeometryValue3), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };

                    geo3Placemark.ExtendedData.AddData(new Data { Name = "BalloonTitle", Value = geometryInfos[2].Friendlyname });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "GeoName", Value = geometryInfos[2].Friendlyname });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue3.Value:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue3Min:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue3Max:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    var temperatureUnit = _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius);
                    var temperature = measurement.AirTemperature;
                    if (temperatureUnit == (int)TemperatureUnit.Fahrenheit)
                    {
                        temperature = temperature * 9 / 5 + 32;
                    }
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Direction", Value = $"<![CDATA[{measurement.Direction}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Line", Value = $"<![CDATA[{measurement.Line}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "InclinoX", Value = $"<![CDATA[{measurement.InclinoX:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "InclinoY", Value = $"<![CDATA[{measurement.InclinoY:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Compass", Value = $"<![CDATA[{measurement.CompassAzimut:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        geo3Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = await GetImagesZrmAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        geo3Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = string.Empty });
                    }

                    folders[2].AddFeature(geo3Placemark);
                }
            }

            // Serialize the KML document to a string
            var serializer = new Serializer();
            // Serialization happens once, after every folder is filled. The logo overlay is then
            // inserted into the resulting XML text rather than built as a SharpKml element.
            serializer.Serialize(kml);
            string kmlString = serializer.Xml;

            // Inject the logo ScreenOverlay element if available
            if (!string.IsNullOrEmpty(logoFileRef))
            {
                // Pins the logo's top-left corner (overlayXY 0,1 in fractions of the image) to a
                // point 20% from the left and 85% up the screen, sized 200 by logoHeight pixels.
                // The href is relative, so it resolves to the copy in the archive's files folder.
                var logoElement = $@"  <ScreenOverlay>
    <name>Logo</name>
    <Icon>
      <href>files/{logoFileRef}</href>
    </Icon>
    <overlayXY x=""0"" y=""1"" xunits=""fraction"" yunits=""fraction"" />
    <screenXY x=""0.2"" y=""0.85"" xunits=""fraction"" yunits=""fraction"" />
    <rotationXY x=""0"" y=""0"" xunits=""fraction"" yunits=""fraction"" />
    <size x=""200"" y=""{logoHeight}"" xunits=""pixels"" yunits=""pixels"" />
  </ScreenOverlay>";
                // Insert after the <Document> tag and its <name> element
                var docTagIndex = kmlString.IndexOf("<Document>");
                // When <Document> is found, the overlay goes right after the first </name> that
                // follows it, which is taken as the end of the document's name element. Without a
                // <Document> tag the overlay is left out.
                if (docTagIndex >= 0)
                {
                    var nameTagEnd = kmlString.IndexOf("</name>", docTagIndex) + "</name>".Length;
                    kmlString = kmlString.Insert(nameTagEnd, "\n" + logoElement);
                }
            }

            // Any earlier KML of that name is removed before writing. WriteAllTextAsync with
            // Encoding.UTF8 writes a UTF-8 byte-order mark before the XML.
            if (File.Exists(internalFileName))
            {
                File.Delete(internalFileName);
            }

            // Save the KML string to a file
            await File.WriteAllTextAsync(internalFileName, kmlString, Encoding.UTF8);

            // ZipFile.CreateFromDirectory throws if the destination file already exists, so an
            // earlier archive at fileName is deleted first.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            // Entries are named relative to tempPath, so the archive holds the KML at its root and
            // the pictures and logo under files/. This matches the relative links written into the
            // KML.
            ZipFile.CreateFromDirectory(tempPath, fileName);

            if (Directory.Exists(tempPath))
            {
                // The staging folder is removed only on success. If an exception occurs earlier,
                // the folder is left behind until the next export clears it at its start.
                Directory.Delete(tempPath, true);
            }

            // Reached only when every step above succeeded; failures leave the method as
            // exceptions.
            return true;
        }
        /// <summary>
        /// Same pipeline as CreateKmzFileForZrmAsync, applied to the job's ZRS measurements.
        /// Profiles come from the Profile_Zrs_0 to Profile_Zrs_2 settings, styles use the ZRS
        /// balloon template, and placemarks carry Color and Type in place of the ZRM orientation
        /// fields. Pictures go through GetImagesZrsAsync.
        /// </summary>
        public async Task<bool> CreateKmzFileForZrsAsync(string fileName, Guid jobId, Guid tempId, string? imageSourceFolder, bool addGeo1, bool addGeo2, bool addGeo3, bool addLogo, string? logoFileName, bool addPictures, KmlPictureMode pictureMode)
        {
            var jobInfo = await _jobService.GetJobAsync(jobId);
            // ZRS measurements come from their own query, but the geometry descriptions are the
            // same list used by the ZRM export, indexed the same way.
            var measurements = await _measurementService.GetMeasurementsZrsAsync(jobId);
            var geometryInfos = await _geometryInfoService.GetAllAsync();

            var internalFileName = Path.GetFileName(fileName);
            var fileNameExtension = Path.GetExtension(fileName);
            // A ".kmz" extension in any case is swapped for ".kml" here. For example,
            // "field.kmz" becomes "field.kml".
            if (fileNameExtension.Equals(".kmz", StringComparison.OrdinalIgnoreCase))
            {
                internalFileName = internalFileName.Replace(fileNameExtension, ".kml");
            }

            // Same layout as the ZRM export: pictures are looked up under the tempId folder, and
            // output is staged in the shared MappingTools/KMZ folder.
            var databasePath = Path.Combine(Path.GetTempPath(), "MappingTools", tempId.ToString());
            var tempPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ");
            var filesPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ", "files");

            // A stale staging folder is removed with everything in it before the new one is
            // created.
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
            var kmlDocument = new Document { Name = jobInfo.Name };
            kml.Feature = kmlDocument;

            string? logoFileRef = null;
            int logoHeight = 0;
            // Logo handling matches the ZRM export: the logo is copied into files and the overlay
            // is sized 200 pixels wide, with the height following the logo's aspect ratio.
            if (addLogo && !string.IsNullOrWhiteSpace(logoFileName) && File.Exists(logoFileName))
            {
                var logoName = Path.GetFileName(logoFileName);
                File.Copy(logoFileName, Path.Combine(filesPath, logoName), true);
                logoFileRef = logoName;
                using (var image = await Image.LoadAsync(logoFileName))
                {
                    logoHeight = (int)Math.Round(((double)image.Height / image.Width) * 200);
                }
            }

            var folders = geometryInfos.OrderBy(c => c.GeometryID).Select(geometryInfo => new Folder { Name = geometryInfo.Friendlyname }).ToList();

            if (addGeo1)
            {
                kmlDocument.AddFeature(folders[0]);
            }

            if (addGeo2)
            {
                kmlDocument.AddFeature(folders[1]);
            }

            if (addGeo3)
            {
                kmlDocument.AddFeature(folders[2]);
            }

            // ZRS value profiles are stored under their own keys, indexed 0 to 2, separate from
            // the ZRM ones.
            var profileGeo1Id = _settingsService.Get("Profile_Zrs_0", Guid.Empty);
            var profileGeo2Id = _settingsService.Get("Profile_Zrs_1", Guid.Empty);
            var profileGeo3Id = _settingsService.Get("Profile_Zrs_2", Guid.Empty);

            var profileGeo1 = await GetProfileOrDefaultAsync(profileGeo1Id);
            var profileGeo2 = await GetProfileOrDefaultAsync(profileGeo2Id);
            var profileGeo3 = await GetProfileOrDefaultAsync(profileGeo3Id);

            // Passing Zrs makes every style added here carry the ZRS balloon template with its
            // Color and Type rows.
            AddStylesForProfileAsync(profileGeo1, kmlDocument, BalloonTemplateType.Zrs);
            AddStylesForProfileAsync(profileGeo2, kmlDocument, BalloonTemplateType.Zrs);
            AddStylesForProfileAsync(profileGeo3, kmlDocument, BalloonTemplateType.Zrs);

            // Same filter and ordering as the ZRM export: both GPS coordinates are required, and
            // measurements are taken oldest first.
            foreach (var measurement in measurements.Where(c => c.GPSLat != null && c.GPSLong != null).OrderBy(c => c.DateTime))
            {
                if (addGeo1 && measurement.GeometryValue1.HasValue)
                {
                    // Geo1
                    // Create a new Point
                    var geo1Coordinate = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false // Required when using AltitudeMode.ClampToGround
                    };

                    // Create a new Placemark
                    var geo1Placemark = new Placemark()
                    {
                        Name = $"{geometryInfos[0].Friendlyname}: {measurement.GeometryValue1.Value:N1}",
                        Geometry = geo1Coordinate,
                        StyleUrl = new Uri("#" + profileGeo1.GetStyle(measurement.GeometryValue1), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };

                    geo1Placemark.ExtendedData.AddData(new Data { Name = "BalloonTitle", Value = geometryInfos[0].Friendlyname });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "GeoName", Value = geometryInfos[0].Friendlyname });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue1.Value:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue1Min:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue1Max:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    var temperatureUnit = _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius);
                    var temperature = measurement.AirTemperature;
                    if (temperatureUnit == (int)TemperatureUnit.Fahrenheit)
                    {
                        temperature = temperature * 9 / 5 + 32;
                    }
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    // Color and Type replace ZRM's Direction, Line, Inclino and Compass entries.
                    // These Data names must match the $[Color] and $[Type] entities in
                    // GetBalloonTemplateZrs.
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Color", Value = $"<![CDATA[{measurement.Color}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Type", Value = $"<![CDATA[{measurement.Type}]]>" });
                    geo1Placemark.ExtendedData.AddData(new Data { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        // GetImagesZrsAsync gathers this measurement's own picture plus those of
                        // every member of its ZRS measurement set.
                        geo1Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = await GetImagesZrsAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        geo1Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = string.Empty });
                    }

                    folders[0].AddFeature(geo1Placemark);
                }

                // Second value, built the same way with GeometryValue2, profileGeo2 and
                // folders[1].
                if (addGeo2 && measurement.GeometryValue2.HasValue)
                {
                    // Geo2
                    // Create a new Point
                    var geo2Coordinate = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false // Required when using AltitudeMode.ClampToGround
                    };

                    // Create a new Placemark
                    var geo2Placemark = new Placemark()
                    {
                        Name = $"{geometryInfos[1].Friendlyname}: {measurement.GeometryValue2.Value:N1}",
                        Geometry = geo2Coordinate,
                        StyleUrl = new Uri("#" + profileGeo2.GetStyle(measurement.GeometryValue2), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };

                    geo2Placemark.ExtendedData.AddData(new Data { Name = "BalloonTitle", Value = geometryInfos[1].Friendlyname });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "GeoName", Value = geometryInfos[1].Friendlyname });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue2.Value:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue2Min:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue2Max:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    var temperatureUnit = _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius);
                    var temperature = measurement.AirTemperature;
                    if (temperatureUnit == (int)TemperatureUnit.Fahrenheit)
                    {
                        temperature = temperature * 9 / 5 + 32;
                    }
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Color", Value = $"<![CDATA[{measurement.Color}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Type", Value = $"<![CDATA[{measurement.Type}]]>" });
                    geo2Placemark.ExtendedData.AddData(new Data { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        geo2Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = await GetImagesZrsAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        geo2Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = string.Empty });
                    }

                    folders[1].AddFeature(geo2Placemark);
                }

                // Third value, built the same way with GeometryValue3, profileGeo3 and folders[2].
                if (addGeo3 && measurement.GeometryValue3.HasValue)
                {
                    // Geo3
                    // Create a new Point
                    var geo3Coordinate = new Point
                    {
                        Coordinate = new Vector(measurement.GPSLat.Value, measurement.GPSLong.Value),
                        AltitudeMode = AltitudeMode.ClampToGround,
                        Extrude = false // Required when using AltitudeMode.ClampToGround
                    };

                    // Create a new Placemark
                    var geo3Placemark = new Placemark()
                    {
                        Name = $"{geometryInfos[2].Friendlyname}: {measurement.GeometryValue3.Value:N1}",
                        Geometry = geo3Coordinate,
                        StyleUrl = new Uri("#" + profileGeo3.GetStyle(measurement.GeometryValue3), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };

                    geo3Placemark.ExtendedData.AddData(new Data { Name = "BalloonTitle", Value = geometryInfos[2].Friendlyname });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "GeoName", Value = geometryInfos[2].Friendlyname });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "GeoValue", Value = $"<![CDATA[{measurement.GeometryValue3.Value:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMin", Value = $"<![CDATA[{measurement.GeometryValue3Min:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "GeoValueMax", Value = $"<![CDATA[{measurement.GeometryValue3Max:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Date", Value = $"<![CDATA[{measurement.DateTime:G}]]>" });
                    var temperatureUnit = _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius);
                    var temperature = measurement.AirTemperature;
                    if (temperatureUnit == (int)TemperatureUnit.Fahrenheit)
                    {
                        temperature = temperature * 9 / 5 + 32;
                    }
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Humidity", Value = $"<![CDATA[{measurement.AirHumidity:N1}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Color", Value = $"<![CDATA[{measurement.Color}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Type", Value = $"<![CDATA[{measurement.Type}]]>" });
                    geo3Placemark.ExtendedData.AddData(new Data { Name = "Serial", Value = $"<![CDATA[{measurement.Serial}]]>" });

                    if (addPictures)
                    {
                        geo3Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = await GetImagesZrsAsync(measurement, databasePath, imageSourceFolder, filesPath, pictureMode) });
                    }
                    else
                    {
                        geo3Placemark.ExtendedData.AddData(new Data { Name = "Images", Value = string.Empty });
                    }

                    folders[2].AddFeature(geo3Placemark);
                }
            }

            // Serialize the KML document to a string
            var serializer = new Serializer();
            // Serialization and the logo splice that follows are identical to the ZRM export,
            // including the overlay placement after the document's name element.
            serializer.Serialize(kml);
            string kmlString = serializer.Xml;

            // Inject the logo ScreenOverlay element if available
            if (!string.IsNullOrEmpty(logoFileRef))
            {
                var logoElement = $@"  <ScreenOverlay>
    <name>Logo</name>
    <Icon>
      <href>files/{logoFileRef}</href>
    </Icon>
    <overlayXY x=""0"" y=""1"" xunits=""fraction"" yunits=""fraction"" />
    <screenXY x=""0.2"" y=""0.85"" xunits=""fraction"" yunits=""fraction"" />
    <rotationXY x=""0"" y=""0"" xunits=""fraction"" yunits=""fraction"" />
    <size x=""200"" y=""{logoHeight}"" xunits=""pixels"" yunits=""pixels"" />
  </ScreenOverlay>";
                // Insert after the <Document> tag and its <name> element
                var docTagIndex = kmlString.IndexOf("<Document>");
                if (docTagIndex >= 0)
                {
                    var nameTagEnd = kmlString.IndexOf("</name>", docTagIndex) + "</name>".Length;
                    kmlString = kmlString.Insert(nameTagEnd, "\n" + logoElement);
                }
            }

            if (File.Exists(internalFileName))
            {
                File.Delete(internalFileName);
            }

            // Save the KML string to a file
            await File.WriteAllTextAsync(internalFileName, kmlString, Encoding.UTF8);

            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            ZipFile.CreateFromDirectory(tempPath, fileName);

            if (Directory.Exists(tempPath))
            {
                Directory.Delete(tempPath, true);
            }

            return true;
        }
        /// <summary>
        /// Selects which balloon HTML AddStylesForProfileAsync puts into every style it creates.
        /// Each value maps to one GetBalloonTemplate method.
        /// </summary>
        enum BalloonTemplateType
        {
            Zrm,
            Zrs,
            Zdr
        }

        /// <summary>
        /// Returns the stored profile for profileId, or the default profile when the lookup yields
        /// null. Only for the default are the rules linked to their profile with SetParent; a found
        /// profile is returned as it is. A found profile with no rules is kept, and it then adds no
        /// styles.
        /// </summary>
        private async Task<Profile> GetProfileOrDefaultAsync(Guid profileId)
        {
            var profile = await _profileService.GetAsync(profileId);
            if (profile == null)
            {
                profile = _profileService.GetDefault();
                foreach (var rule in profile.Rules)
                {
                    rule.SetParent(profile);
                }
            }
            return profile;
        }

        /// <summary>
        /// For every rule of the profile, adds a normal style, a highlight style and a StyleMap
        /// pairing them, all keyed by the rule's style name. Placemarks point at the StyleMap id,
        /// so Google Earth shows the normal look and switches to the highlight look on mouse-over.
        /// The method returns void, runs synchronously and changes only kmlDocument.
        /// </summary>
        private void AddStylesForProfileAsync(Profile profile, Document kmlDocument, BalloonTemplateType templateType)
        {
            // Any SelectedStyle other than AppTheme.Light (the default) counts as dark mode, which
            // GetAbgrColor uses for fully transparent rule colours.
            var isDarkMode = _settingsService.Get("SelectedStyle", (int)AppTheme.Light) != (int)AppTheme.Light;
            // Rules are visited in their Order. When two rules give the same style name, the first
            // one in that order defines the style.
            var profileRules = profile.Rules.OrderBy(c => c.Order);
            // Define custom styles for each category
            foreach (var profileRule in profileRules)
            {
                // styleId is both the StyleMap id and the prefix of the two style ids. For
                // example, a style name S yields S, S_Default and S_Hover.
                string? styleId = profileRule.GetStyleName();

                // Check if styles already exist to avoid duplicates
                if (kmlDocument.Styles.FirstOrDefault(c => c.Id == $"{styleId}_Default") == null)
                {
                    // Only the _Default id is checked, but all three entries are added together,
                    // so within one document they are present or absent as a set. Color32.Parse
                    // reads the hex after '#' in KML's aabbggrr order, which is why the rule
                    // supplies ABGR. The same colour tints the white pushpin icon and any line.
                    Style defaultStyle = new()
                    {
                        Id = $"{styleId}_Default",
                        Icon = new IconStyle
                        {
                            Color = Color32.Parse(profileRule.GetAbgrColor(isDarkMode).TrimStart('#')),
                            Icon = new IconStyle.IconLink(new Uri("https://maps.google.com/mapfiles/kml/pushpin/wht-pushpin.png"))
                        },
                        Line = new LineStyle
                        {
                            Color = Color32.Parse(profileRule.GetAbgrColor(isDarkMode).TrimStart('#')),
                            Width = 3
                        },
                        Label = new LabelStyle
                        {
                            Scale = 0
                        },
                        Balloon = new BalloonStyle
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

                    kmlDocument.AddStyle(defaultStyle);

                    // The highlight style differs only in line width 4 and label scale 1, so
                    // hovering a pin shows its name and hovering a ZDR line thickens it.
                    Style highlightStyle = new()
                    {
                        Id = $"{styleId}_Hover",
                        Icon = new IconStyle
                        {
                            Color = Color32.Parse(profileRule.GetAbgrColor(isDarkMode).TrimStart('#')),
                            Icon = new IconStyle.IconLink(new Uri("https://maps.google.com/mapfiles/kml/pushpin/wht-pushpin.png"))
                        },
                        Line = new LineStyle
                        {
                            Color = Color32.Parse(profileRule.GetAbgrColor(isDarkMode).TrimStart('#')),
                            Width = 4
                        },
                        Label = new LabelStyle
                        {
                            Scale = 1
                        },
                        Balloon = new BalloonStyle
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

                    kmlDocument.AddStyle(highlightStyle);

                    // The StyleMap takes the bare style name as its id. This is the id that
                    // placemark StyleUrl values of the form '#' + GetStyle(value) refer to, so
                    // pins pick up a colour only when GetStyle returns a name that GetStyleName
                    // produced here.
                    var styleMap = new StyleMapCollection
                    {
                        Id = styleId
                    };
                    styleMap.Add(new Pair()
                    {
                        StyleUrl = new Uri("#" + $"{styleId}_Default", UriKind.Relative),
                        State = StyleState.Normal
                    });
                    styleMap.Add(new Pair()
                    {
                        StyleUrl = new Uri("#" + $"{styleId}_Hover", UriKind.Relative),
                        State = StyleState.Highlight
                    });
                    // The map is added last. All three entries are document-level styles shared by
                    // every folder and placemark in the file.
                    kmlDocument.AddStyle(styleMap);
                }
            }
        }
        /// <summary>
        /// Returns the balloon HTML shared by every ZRM style. Each $[name] entity is filled by
        /// Google Earth from the placemark's ExtendedData entry of that name. The names are the
        /// ones the ZRM export adds: the value with its min and max, date, temperature, humidity,
        /// direction, line, both inclino readings, compass, serial and the Images HTML. Humidity
        /// gets a literal % after its value.
        /// </summary>
        private static string GetBalloonTemplateZrm()
        {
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
        /// ZRS variant of the balloon, with the same title, value rows, date and climate rows.
        /// Color and Type replace the orientation rows, and its entity names match the Data names
        /// added by the ZRS export.
        /// </summary>
        private static string GetBalloonTemplateZrs()
        {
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
        /// ZDR variant of the balloon: rows for RL with its min, max, standard deviation and pass,
        /// then date, temperature, humidity, speed, reference and marker. It has no $[GeoName]
        /// rows, and its title is the BalloonTitle that the ZDR export always sets to RL.
        /// </summary>
        private static string GetBalloonTemplateZdr()
        {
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
        /// Builds the Images HTML for one ZRM measurement: a centred img block for its own picture,
        /// then one for each picture of every measurement in its set, each pointing at
        /// files/{name}. As a side effect, each listed picture is copied or shrunk into filesPath,
        /// so the link resolves inside the archive. A picture missing on disk is left out of both
        /// the HTML and the archive. Returns an empty string when nothing is found.
        /// </summary>
        private async Task<string> GetImagesZrmAsync(MeasurementZrm measurement, string databasePath, string? imageSourceFolder, string filesPath, KmlPictureMode pictureMode)
        {
            var imagesList = new List<string>();
            // Only the file name of the stored picture path is used; any folder part in it is
            // ignored when looking the file up and when naming the copy.
            if (!string.IsNullOrEmpty(measurement.Picture))
            {
                var imageFileName = Path.GetFileName(measurement.Picture);
                if (File.Exists(Path.Combine(databasePath, imageSourceFolder, imageFileName)))
                {
                    // The link is relative and must match where the file is written below,
                    // filesPath being the files folder at the archive root.
                    var imagePath = new Uri($"files/{Path.GetFileName(measurement.Picture)}", UriKind.Relative);
                    imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imagePath}'/></div>");
                    // Original mode copies the file byte for byte and overwrites a same-named
                    // copy. The other modes load the picture and save a shrunken version instead.
                    if (pictureMode == KmlPictureMode.Original)
                    {
                        File.Copy(Path.Combine(databasePath, imageSourceFolder, imageFileName), Path.Combine(filesPath, imageFileName), true);
                    }
                    else
                    {
                        // Small gives a width of 250 pixels, Big gives 400, and any other mode
                        // gives 150.
                        var maxWidth = pictureMode switch
                        {
                            KmlPictureMode.Small => 250,
                            KmlPictureMode.Big => 400,
                            _ => 150
                        };
                        // Resize with a height of 0 keeps the aspect ratio, so a 2000x1000 picture
                        // in Small mode becomes 250x125. A picture narrower than maxWidth is
                        // enlarged to that width.
                        using (var image = await Image.LoadAsync(Path.Combine(databasePath, imageSourceFolder, imageFileName)))
                        {
                            image.Mutate(x => x.Resize(maxWidth, 0));
                            // A shrunken file already present in files is kept, so a picture
                            // reached from several placemarks or set members is saved once. The
                            // format it is saved in follows the file's extension.
                            if (!File.Exists(Path.Combine(filesPath, imageFileName)))
                            {
                                await image.SaveAsync(Path.Combine(filesPath, imageFileName));
                            }
                        }
                    }
                }
            }

            // MeasurementSetID must have a value here; reading .Value on a null throws. Every call
            // queries the set again.
            var measurementDetails = await _measurementService.GetMeasurementsBySetZrmAsync(measurement.MeasurementSetID.Value);
            foreach (var measurementDetail in measurementDetails)
            {
                // Set members with a null, empty or blank picture path contribute nothing.
                if (!string.IsNullOrWhiteSpace(measurementDetail.Picture))
                {
                    var imageFileName = Path.GetFileName(measurementDetail.Picture);
                    if (File.Exists(Path.Combine(databasePath, imageSourceFolder, imageFileName)))
                    {
                        var imagePath = new Uri($"files/{Path.GetFileName(measurementDetail.Picture)}", UriKind.Relative);
                        imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imagePath}'></image></div>");
                        if (pictureMode == KmlPictureMode.Original)
                        {
                            File.Copy(Path.Combine(databasePath, imageSourceFolder, imageFileName), Path.Combine(filesPath, imageFileName), true);
                        }
                        else
                        {
                            var maxWidth = pictureMode switch
                            {
                                KmlPictureMode.Small => 250,
                                KmlPictureMode.Big => 400,
                                _ => 150
                            };
                            using (var image = await Image.LoadAsync(Path.Combine(databasePath, imageSourceFolder, imageFileName)))
                            {
                                image.Mutate(x => x.Resize(maxWidth, 0));
                                if (!File.Exists(Path.Combine(filesPath, imageFileName)))
                                {
                                    await image.SaveAsync(Path.Combine(filesPath, imageFileName));
                                }
                            }
                        }
                    }
                }

            }

            // Fragments are joined without separators. An empty list gives an empty string, the
            // same value a placemark gets when pictures are off.
            return imagesList.Any() ? string.Join("", imagesList) : "";
        }
        /// <summary>
        /// Same as GetImagesZrmAsync for a ZRS measurement: it gathers its own picture and then
        /// those of its set, with the same lookup path, link form and copy or shrink rules.
        /// </summary>
        private async Task<string> GetImagesZrsAsync(MeasurementZrs measurement, string databasePath, string? imageSourceFolder, string filesPath, KmlPictureMode pictureMode)
        {
            var imagesList = new List<string>();
            if (!string.IsNullOrEmpty(measurement.Picture))
            {
                var imageFileName = Path.GetFileName(measurement.Picture);
                if (File.Exists(Path.Combine(databasePath, imageSourceFolder, imageFileName)))
                {
                    var imagePath = new Uri($"files/{Path.GetFileName(measurement.Picture)}", UriKind.Relative);
                    imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imagePath}'/></div>");
                    if (pictureMode == KmlPictureMode.Original)
                    {
                        File.Copy(Path.Combine(databasePath, imageSourceFolder, imageFileName), Path.Combine(filesPath, imageFileName), true);
                    }
                    else
                    {
                        var maxWidth = pictureMode switch
                        {
                            KmlPictureMode.Small => 250,
                            KmlPictureMode.Big => 400,
                            _ => 150
                        };
                        using (var image = await Image.LoadAsync(Path.Combine(databasePath, imageSourceFolder, imageFileName)))
                        {
                            image.Mutate(x => x.Resize(maxWidth, 0));
                            if (!File.Exists(Path.Combine(filesPath, imageFileName)))
                            {
                                await image.SaveAsync(Path.Combine(filesPath, imageFileName));
                            }
                        }
                    }
                }
            }

            // The set's members come from the ZRS set query; as in the ZRM version,
            // MeasurementSetID must have a value.
            var measurementDetails = await _measurementService.GetMeasurementsBySetZrsAsync(measurement.MeasurementSetID.Value);
            foreach (var measurementDetail in measurementDetails)
            {
                if (!string.IsNullOrWhiteSpace(measurementDetail.Picture))
                {
                    var imageFileName = Path.GetFileName(measurementDetail.Picture);
                    if (File.Exists(Path.Combine(databasePath, imageSourceFolder, imageFileName)))
                    {
                        var imagePath = new Uri($"files/{Path.GetFileName(measurementDetail.Picture)}", UriKind.Relative);
                        imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imagePath}'></image></div>");
                        if (pictureMode == KmlPictureMode.Original)
                        {
                            File.Copy(Path.Combine(databasePath, imageSourceFolder, imageFileName), Path.Combine(filesPath, imageFileName), true);
                        }
                        else
                        {
                            var maxWidth = pictureMode switch
                            {
                                KmlPictureMode.Small => 250,
                                KmlPictureMode.Big => 400,
                                _ => 150
                            };
                            using (var image = await Image.LoadAsync(Path.Combine(databasePath, imageSourceFolder, imageFileName)))
                            {
                                image.Mutate(x => x.Resize(maxWidth, 0));
                                if (!File.Exists(Path.Combine(filesPath, imageFileName)))
                                {
                                    await image.SaveAsync(Path.Combine(filesPath, imageFileName));
                                }
                            }
                        }
                    }
                }
            }

            return imagesList.Any() ? string.Join("", imagesList) : "";
        }
        /// <summary>
        /// Builds the Images HTML for one ZDR measurement from the image names in its detail
        /// record, looked up by Position. Images are read from tempPath, the folder holding the
        /// database file, and are copied or shrunk into filesPath like the job pictures. Any
        /// exception, including a missing Position, ends the method with an empty string, so that
        /// placemark simply has no pictures.
        /// </summary>
        private async Task<string> GetImagesZdrAsync(MeasurementZdr measurement, string tempPath, string filesPath, KmlPictureMode pictureMode)
        {
            // A NumberOfImages of zero or below skips the detail lookup altogether.
            if (measurement.NumberOfImages <= 0)
            {
                return string.Empty;
            }

            var imagesList = new List<string>();
            try
            {
                // The detail query takes a distance unit, read from settings with metres as the
                // fallback, although only its Images list is used here.
                var distanceUnit = (DistanceUnit)_settingsService.Get("DistanceUnit", (int)DistanceUnit.Meter);

                // Get single measurement detail to get its images
                var measurementDetail = _measurementService.GetMeasurementZdr((int)measurement.Position!.Value, distanceUnit);
                
                // A missing detail record or an empty image list yields an empty string.
                if (measurementDetail?.Images == null || !measurementDetail.Images.Any())
                {
                    return string.Empty;
                }

                foreach (var imageName in measurementDetail.Images)
                {
                    // Image names are resolved against tempPath as given. Only their file name
                    // part is used for the link and for the copy in files.
                    var imagePath = Path.Combine(tempPath, imageName);
                    if (File.Exists(imagePath))
                    {
                        var imageFileName = Path.GetFileName(imageName);
                        var imageUri = new Uri($"files/{imageFileName}", UriKind.Relative);
                        imagesList.Add($"<div style='text-align: center; margin-bottom: 25px; margin-right: 20px;'><img src='{imageUri}'/></div>");
                        
                        if (pictureMode == KmlPictureMode.Original)
                        {
                            File.Copy(imagePath, Path.Combine(filesPath, imageFileName), true);
                        }
                        else
                        {
                            // Small gives a width of 250 pixels, Big gives 400, and anything
                            // else gives 150. Original mode is handled above.
                            var maxWidth = pictureMode switch
                            {
                                KmlPictureMode.Small => 250,
                                KmlPictureMode.Big => 400,
                                _ => 150
                            };
                            // Same shrink rule as the other picture helpers: the width is set to
                            // maxWidth, the height follows the aspect ratio, and a file already
                            // present in files is not saved again.
                            using (var image = await Image.LoadAsync(imagePath))
                            {
                                image.Mutate(x => x.Resize(maxWidth, 0));
                                var destPath = Path.Combine(filesPath, imageFileName);
                                if (!File.Exists(destPath))
                                {
                                    await image.SaveAsync(destPath);
                                }
                            }
                        }
                    }
                }

                return imagesList.Any() ? string.Join("", imagesList) : string.Empty;
            }
            catch (Exception)
            {
                // Errors from the lookup, from file access or from image decoding are swallowed
                // here, leaving the placemark without pictures instead of failing the export.
                return string.Empty;
            }
        }
        /// <summary>
        /// Writes a KMZ for the ZDR readings stored in the first *.zmdf file in tempPath. It takes
        /// no job id and puts everything in a single RL folder. It draws a line when a reading has
        /// an end GPS point and uses one profile, taken from the Profile_Zdr setting. Every
        /// failure, including a missing database file, is caught and reported as false.
        /// </summary>
        public async Task<bool> CreateKmzFileForZdrAsync(string fileName, string tempPath, bool addLogo, string? logoFileName, bool addPictures, KmlPictureMode pictureMode)
        {
            try
            {
                // Find the .zmdf database file in the temp directory
                var databaseFile = Directory.GetFiles(tempPath, "*.zmdf").FirstOrDefault();
                // No database file means nothing is written and false is returned. With several
                // .zmdf files, Directory.GetFiles guarantees no order, so which one is read is not
                // fixed.
                if (string.IsNullOrEmpty(databaseFile))
                {
                    return false;
                }

                // Open the database to read measurements
                await _dataBaseProviderZdr.OpenAsync(databaseFile);

                // Distance and speed units are read once for the whole export. Measurements are
                // fetched in the distance unit, and speed is converted per placemark below.
                var distanceUnit = (DistanceUnit)_settingsService.Get("DistanceUnit", (int)DistanceUnit.Meter);
                var speedUnit = (SpeedUnit)_settingsService.Get("SpeedUnit", (int)SpeedUnit.KilometerPerHour);

                // Both reads go to the database opened above.
                var measurements = _measurementService.GetMeasurementsZdr(distanceUnit);
                // The header's name becomes the document name when it is present.
                var header = _measurementService.GetMeasurementHeaderZdr();


                var internalFileName = Path.GetFileName(fileName);
                var fileNameExtension = Path.GetExtension(fileName);
                // A ".kmz" in any case is turned into ".kml". For example, "road.KMZ" becomes
                // "road.kml".
                if (fileNameExtension.Equals(".kmz", StringComparison.OrdinalIgnoreCase))
                {
                    internalFileName = internalFileName.Replace(fileNameExtension, ".kml");
                }

                // Create export temp folder
                var kmzTempPath = Path.Combine(Path.GetTempPath(), "MappingTools", "KMZ");
                // Staging uses the same MappingTools/KMZ folder as the job exports. tempPath,
                // which holds the database and its images, is a different folder and is never
                // deleted here.
                var filesPath = Path.Combine(kmzTempPath, "files");

                if (Directory.Exists(kmzTempPath))
                {
                    Directory.Delete(kmzTempPath, true);
                }

                if (!Directory.Exists(kmzTempPath))
                {
                    Directory.CreateDirectory(kmzTempPath);
                }


                if (!Directory.Exists(filesPath))
                {
                    Directory.CreateDirectory(filesPath);
                }

                internalFileName = Path.Combine(kmzTempPath, internalFileName);

                var kml = new Kml();
                // The document takes the header's name, or "ZDR Export" when the header or its
                // name is null.
                var kmlDocument = new Document { Name = header?.Name ?? "ZDR Export" };
                kml.Feature = kmlDocument;

                // Process logo/watermark if provided
                string? logoFileRef = null;
                int logoHeight = 0;
                if (addLogo && !string.IsNullOrWhiteSpace(logoFileName) && File.Exists(logoFileName))
                {
                    var logoName = Path.GetFileName(logoFileName);
                    File.Copy(logoFileName, Path.Combine(filesPath, logoName), true);
                    logoFileRef = logoName;
                    using (var logoImage = await Image.LoadAsync(logoFileName))
                    {
                        logoHeight = (int)Math.Round(((double)logoImage.Height / logoImage.Width) * 200);
                    }
                }

                // All ZDR placemarks go into one folder named RL, which is attached to the
                // document right away.
                var folder = new Folder { Name = "RL" };
                kmlDocument.AddFeature(folder);

                // The setting falls back to Guid.Empty when no profile id is stored.
                var profileZdrId = _settingsService.Get("Profile_Zdr", Guid.Empty);
                var profileZdr = await _profileService.GetAsync(profileZdrId);
                
                // If profile not found or has no rules, use default profile
                if (profileZdr == null || profileZdr.Rules.Count == 0)
                {
                    // Here the fallback also applies when the stored profile has no rules, because
                    // a profile without rules would add no styles. As in GetProfileOrDefaultAsync,
                    // the default's rules are linked back to it.
                    profileZdr = _profileService.GetDefault();
                    foreach (var rule in profileZdr.Rules)
                    {
                        rule.SetParent(profileZdr);
                    }
                }

                // Every style created for this export carries the ZDR balloon template.
                AddStylesForProfileAsync(profileZdr, kmlDocument, BalloonTemplateType.Zdr);

                // Readings without a start GPS point or an RL value are skipped, and the rest are
                // taken in date order. The ! operators below rely on this filter.
                foreach (var measurement in measurements.Where(m => m.StartGps != null && m.RL != null).OrderBy(m => m.Date))
                {
                    // A reading with an end point becomes a two-vertex LineString from start to
                    // end, drawn with the line colour and width of its style. A reading without an
                    // end point becomes a Point at the start position.
                    Geometry geometry;

                    // Check if this is a line (start and end GPS points)
                    if (measurement.EndGps != null)
                    {
                        // Create a Line
                        geometry = new LineString
                        {
                            AltitudeMode = AltitudeMode.ClampToGround,
                            Extrude = false,
                            Coordinates = new CoordinateCollection
                            {
                                new Vector(measurement.StartGps!.Lat, measurement.StartGps.Lng),
                                new Vector(measurement.EndGps.Lat, measurement.EndGps.Lng)
                            }
                        };
                    }
                    else
                    {
                        // Create a Point
                        geometry = new Point
                        {
                            Coordinate = new Vector(measurement.StartGps!.Lat, measurement.StartGps.Lng),
                            AltitudeMode = AltitudeMode.ClampToGround,
                            Extrude = false
                        };
                    }

                    // The name and the style both come from RL. For example, an RL of 123.46 gives
                    // the name "RL: 123.5" under N1, and the style is the one profileZdr.GetStyle
                    // picks for that value.
                    var placemark = new Placemark()
                    {
                        Name = $"RL: {measurement.RL!.Value:N1}",
                        Geometry = geometry,
                        StyleUrl = new Uri("#" + profileZdr.GetStyle(measurement.RL), UriKind.Relative),
                        ExtendedData = new ExtendedData()
                    };

                    // BalloonTitle is always the fixed text RL. The other Data names match the
                    // entities of GetBalloonTemplateZdr.
                    placemark.ExtendedData.AddData(new Data { Name = "BalloonTitle", Value = "RL" });
                    placemark.ExtendedData.AddData(new Data { Name = "RLValue", Value = $"<![CDATA[{measurement.RL!.Value:N1}]]>" });
                    // Missing statistics show as 0.0, because GetValueOrDefault turns null into
                    // zero. The standard deviation is the only value written with two decimals.
                    placemark.ExtendedData.AddData(new Data { Name = "RLMin", Value = $"<![CDATA[{measurement.RLMin.GetValueOrDefault():N1}]]>" });
                    placemark.ExtendedData.AddData(new Data { Name = "RLMax", Value = $"<![CDATA[{measurement.RLMax.GetValueOrDefault():N1}]]>" });
                    placemark.ExtendedData.AddData(new Data { Name = "RLStdDev", Value = $"<![CDATA[{measurement.RLStdDev.GetValueOrDefault():N2}]]>" });
                    placemark.ExtendedData.AddData(new Data { Name = "RLPass", Value = $"<![CDATA[{measurement.RLPass.GetValueOrDefault():N1}]]>" });
                    placemark.ExtendedData.AddData(new Data { Name = "Date", Value = $"<![CDATA[{measurement.Date:G}]]>" });
                    
                    // A missing temperature stays 0.0 instead of becoming 32.0, because the
                    // conversion runs only when a value exists. A reading of 25 Celsius shows as
                    // 77.0 in Fahrenheit.
                    var temperatureUnit = _settingsService.Get("TemperatureUnit", (int)TemperatureUnit.Celsius);
                    var temperature = measurement.Temperature.GetValueOrDefault();
                    if (temperatureUnit == (int)TemperatureUnit.Fahrenheit && measurement.Temperature.HasValue)
                    {
                        temperature = temperature * 9 / 5 + 32;
                    }
                    placemark.ExtendedData.AddData(new Data { Name = "Temperature", Value = $"<![CDATA[{temperature:N1}]]>" });
                    placemark.ExtendedData.AddData(new Data { Name = "Humidity", Value = $"<![CDATA[{measurement.Humidity.GetValueOrDefault():N1}]]>" });
                    // Speed is stored in m/s and shown in the speed unit; miles are 1609 m, as for distances.
                    var speed = speedUnit switch
                    {
                        SpeedUnit.KilometerPerHour => measurement.Speed.GetValueOrDefault() * 3.6,
                        SpeedUnit.MeterPerSecond => measurement.Speed.GetValueOrDefault(),
                        _ => measurement.Speed.GetValueOrDefault() * 3600 / 1609
                    };
                    // For a reading of 10 m/s: km/h gives 36.0, m/s gives 10.0, and any other unit
                    // gives 10*3600/1609 = 22.37, shown as 22.4.
                    placemark.ExtendedData.AddData(new Data { Name = "Speed", Value = $"<![CDATA[{speed:N1}]]>" });
                    // Reference and Marker are written with their default string form, without
                    // rounding.
                    placemark.ExtendedData.AddData(new Data { Name = "Reference", Value = $"<![CDATA[{measurement.Reference}]]>" });
                    placemark.ExtendedData.AddData(new Data { Name = "Marker", Value = $"<![CDATA[{measurement.Marker}]]>" });

                    // Add images if requested
                    if (addPictures)
                    {
                        // tempPath is passed so that picture names resolve against the folder
                        // holding the database. The call runs before the database is closed.
                        var imagesHtml = await GetImagesZdrAsync(measurement, tempPath, filesPath, pictureMode);
                        placemark.ExtendedData.AddData(new Data { Name = "Images", Value = imagesHtml });
                    }
                    else
                    {
                        placemark.ExtendedData.AddData(new Data { Name = "Images", Value = string.Empty });
                    }

                    folder.AddFeature(placemark);
                }

                // Closed only now: the picture lookups in GetImagesZdrAsync read from it.
                await _dataBaseProviderZdr.CloseAsync();

                // Serialize the KML document
                var serializer = new Serializer();
                // Serialization runs after the database is closed, because the whole document is
                // already built in memory.
                serializer.Serialize(kml);
                var kmlString = serializer.Xml;

                // Inject the logo ScreenOverlay element if available
                if (!string.IsNullOrEmpty(logoFileRef))
                {
                    var logoElement = $@"  <ScreenOverlay>
    <name>Logo</name>
    <Icon>
      <href>files/{logoFileRef}</href>
    </Icon>
    <overlayXY x=""0"" y=""1"" xunits=""fraction"" yunits=""fraction"" />
    <screenXY x=""0.2"" y=""0.85"" xunits=""fraction"" yunits=""fraction"" />
    <rotationXY x=""0"" y=""0"" xunits=""fraction"" yunits=""fraction"" />
    <size x=""200"" y=""{logoHeight}"" xunits=""pixels"" yunits=""pixels"" />
  </ScreenOverlay>";
                    // Insert after the <Document> tag and its <name> element
                    var docTagIndex = kmlString.IndexOf("<Document>");
                    // Same splice as in the job exports: the overlay goes after the first </name>
                    // following <Document>, and it is left out when that tag is not found.
                    if (docTagIndex >= 0)
                    {
                        var nameTagEnd = kmlString.IndexOf("</name>", docTagIndex) + "</name>".Length;
                        kmlString = kmlString.Insert(nameTagEnd, "\n" + logoElement);
                    }
                }

                // Save KML file
                if (File.Exists(internalFileName))
                {
                    File.Delete(internalFileName);
                }

                // Written as UTF-8 with a byte-order mark into the staging folder, next to the
                // files subfolder.
                await File.WriteAllTextAsync(internalFileName, kmlString, Encoding.UTF8);

                // Create KMZ file
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }

                // The archive holds the KML at its root and any pictures and logo under files/. An
                // existing fileName was removed just above, since CreateFromDirectory would throw
                // otherwise.
                ZipFile.CreateFromDirectory(kmzTempPath, fileName);

                // Clean up export temp folder
                if (Directory.Exists(kmzTempPath))
                {
                    // The staging folder is removed only on success. After an exception the catch
                    // returns false, and the folder remains until the next export clears it.
                    Directory.Delete(kmzTempPath, true);
                }

                return true;
            }
            catch (Exception)
            {
                // Every exception in the export, whether from the database, the file system or
                // image decoding, ends up here as false, with no details passed on to the caller.
                return false;
            }
        }
    }
}
