/*
 * Turns the rows of the open measurement databases into the models shown by the data grids and
 * detail views, and writes edits back. For ZRM and ZRS, GetRowsAsync loads each set's measurements
 * with their geometries. These are either folded into one summary row per set, with the average,
 * min, max and a standard flag per geometry slot plus the set info, or mapped one to one into
 * detail rows. Deletes remove rows from the geometries up to the set, then the picture files. The
 * ZDR part reads and saves the file opened in IDataBaseProviderZdr and converts positions to the
 * requested distance unit. Read methods log and rethrow exceptions, while change methods log them
 * and return false.
 */
using MappingTools.Core.Interfaces;
using MappingTools.Core.Models;
using MappingTools.Domain;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MappingTools.Services
{
    /// <summary>
    /// Reads and changes measurements through the database that the caller has opened: the .zsdf
    /// in IDatabaseProvider for ZRM/ZRS, the .zmdf in IDataBaseProviderZdr for ZDR. One ZRM/ZRS row
    /// stands for one measurement set; geometry slot n holds the geometries with GeometryID n - 1.
    /// </summary>
    public class MeasurementService : IMeasurementService
    {
        /// <summary>
        /// Reads whatever ZRM/ZRS file was last opened through this provider. This class never
        /// opens a file itself.
        /// </summary>
        private readonly IDatabaseProvider _databaseProvider;
        /// <summary>
        /// The ZDR provider. Its changes reach the file only through SaveAsync.
        /// </summary>
        private readonly IDataBaseProviderZdr _dataBaseProviderZdr;
        private readonly ILogger<MeasurementService> _logger;

        public MeasurementService(IDatabaseProvider databaseProvider, IDataBaseProviderZdr dataBaseProviderZdr, ILogger<MeasurementService> logger)
        {
            _databaseProvider = databaseProvider;
            _dataBaseProviderZdr = dataBaseProviderZdr;
            _logger = logger;
        }

        #region ZRM, ZRS

        /// <summary>
        /// Returns the raw measurements of every set of the job, without geometries, concatenated
        /// in the order the provider returns the sets and their measurements.
        /// </summary>
        public async Task<List<Measurement>> GetMeasurementsAsync(Guid jobId)
        {
            try
            {
                var measurements = new List<Measurement>();
                foreach (var set in await _databaseProvider.GetMeasurementSetsAsync(jobId))
                {
                    measurements.AddRange(await _databaseProvider.GetMeasurementsAsync(set.MeasurementSetID));
                }
                return measurements;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve measurements. JobId: {JobId}", jobId);
                throw;
            }
        }

        public Task<List<MeasurementZrm>> GetMeasurementsZrmAsync(Guid jobId)
        {
            // Each row is the per-set summary from GetMeasurementZrmAsync.
            return GetSetsAsync(jobId, GetMeasurementZrmAsync, c => c.DateTime, "ZRM");
        }

        public Task<List<MeasurementZrs>> GetMeasurementsZrsAsync(Guid jobId)
        {
            // Same as ZRM, with the ZRS summary.
            return GetSetsAsync(jobId, GetMeasurementZrsAsync, c => c.DateTime, "ZRS");
        }

        /// <summary>
        /// One row per set of the job that has measurements, in time order.
        /// </summary>
        private async Task<List<T>> GetSetsAsync<T>(Guid jobId, Func<Guid, Task<T>> getSet, Func<T, DateTime?> dateTime, string deviceType)
        {
            try
            {
                var measurements = new List<T>();
                foreach (var set in await _databaseProvider.GetMeasurementSetsAsync(jobId))
                {
                    // Costs one query per set plus one geometry query per measurement. Sets
                    // without measurements come back as null and are left out.
                    var measurement = await getSet(set.MeasurementSetID);
                    if (measurement != null)
                    {
                        measurements.Add(measurement);
                    }
                }
                // OrderBy is stable, so sets with equal times keep the provider's order; sets with
                // a null DateTime come first.
                return measurements.OrderBy(dateTime).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve {DeviceType} measurements. JobId: {JobId}", deviceType, jobId);
                throw;
            }
        }

        /// <summary>
        /// Null when the set has no measurements.
        /// </summary>
        public async Task<MeasurementZrm> GetMeasurementZrmAsync(Guid measurementSetId)
        {
            try
            {
                var rows = await GetRowsAsync(measurementSetId);
                // An empty set gives a null summary, which GetSetsAsync drops.
                if (!rows.Any())
                {
                    return null!;
                }
                // The set row supplies only Serial, which is null when no set row is found.
                var set = await _databaseProvider.GetMeasurementSetAsync(measurementSetId);
                // Without an info row, the location and material fields take the defaults of a new
                // MeasurementSetInfo.
                var info = await _databaseProvider.GetMeasurementSetInfoAsync(measurementSetId) ?? new MeasurementSetInfo();
                // The first measurement, in provider order, supplies the time, user, climate and
                // inclination values of the summary.
                var first = rows[0].Measurement;
                // GPS comes from the first measurement with a valid fix. Only when none is valid
                // are the first measurement's own GPS values used.
                var gps = rows.Select(c => c.Measurement).FirstOrDefault(c => c.GPSIsValid) ?? first;
                // Per geometry slot, only valid readings are summed up. For example, slot 0
                // readings of 10 and 20 (valid) and 30 (invalid) give an average of 15, a min of
                // 10 and a max of 20. A slot with no valid reading gives null for all three.
                return new MeasurementZrm
                {
                    MeasurementID = first.MeasurementID,
                    MeasurementSetID = measurementSetId,
                    GeometryValue1 = Average(rows, 0),
                    GeometryValue1Min = Min(rows, 0),
                    GeometryValue1Max = Max(rows, 0),
                    GeometryValue2 = Average(rows, 1),
                    GeometryValue2Min = Min(rows, 1),
                    GeometryValue2Max = Max(rows, 1),
                    GeometryValue3 = Average(rows, 2),
                    GeometryValue3Min = Min(rows, 2),
                    GeometryValue3Max = Max(rows, 2),
                    GeometryValue1Standard = Standard(rows, 0),
                    GeometryValue2Standard = Standard(rows, 1),
                    GeometryValue3Standard = Standard(rows, 2),
                    MeasurementCount = rows.Count,
                    Serial = set?.InfoID,
                    DateTime = first.DateTime,
                    IsOnStandard = first.IsOnStandard,
                    UserName = first.UserName,
                    AirHumidity = first.AirHumidity,
                    AirTemperature = first.AirTemperature,
                    GPSLong = gps.GPSLong,
                    GPSLat = gps.GPSLat,
                    GPSAltitude = gps.GPSAltitude,
                    GPSHdop = gps.GPSHdop,
                    GPSSatCount = gps.GPSSatCount,
                    GPSIsValid = gps.GPSIsValid,
                    InclinoX = first.InclinoX,
                    InclinoY = first.InclinoY,
                    CompassAzimut = first.CompassAzimut,
                    Location = info.Location,
                    Street = info.Street,
                    Position = info.Position,
                    Section = info.Section,
                    Direction = info.Direction,
                    Line = info.Line,
                    Type = info.Type,
                    MarkingMaterialManufacturer = info.MarkingMaterialManufacturer,
                    MarkingMaterialProduct = info.MarkingMaterialProduct,
                    MarkingMaterialCertificate = info.MarkingMaterialCertificate,
                    MarkingMaterialNumber = info.MarkingMaterialNumber,
                    GritMaterialBeads = info.GritMaterialBeads,
                    GritMaterialType = info.GritMaterialType,
                    GritMaterialMixture = info.GritMaterialMixture,
                    GritMaterialNumber = info.GritMaterialNumber,
                    GripMaterialManufacturer = info.GripMaterialManufacturer,
                    GripMaterialProduct = info.GripMaterialProduct,
                    GripMaterialType = info.GripMaterialType,
                    GripMaterialNumber = info.GripMaterialNumber,
                    Remarks = info.Remarks,
                    Picture = info.Pictures
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve ZRM measurement. MeasurementSetId: {MeasurementSetId}", measurementSetId);
                throw;
            }
        }

        /// <summary>
        /// One detail row per measurement of the set. A geometry value is null when its reading is
        /// missing or invalid, while the standard flag is read from the reading whether it is valid
        /// or not.
        /// </summary>
        public async Task<List<MeasurementDetailZrm>> GetMeasurementsBySetZrmAsync(Guid measurementSetId)
        {
            try
            {
                return (await GetRowsAsync(measurementSetId)).Select(c => new MeasurementDetailZrm
                {
                    MeasurementID = c.Measurement.MeasurementID,
                    MeasurementSetID = c.Measurement.MeasurementSetID,
                    GeometryValue1 = Value(c.Geometries, 0),
                    GeometryValue2 = Value(c.Geometries, 1),
                    GeometryValue3 = Value(c.Geometries, 2),
                    GeometryValue1Standard = Standard(c.Geometries, 0),
                    GeometryValue2Standard = Standard(c.Geometries, 1),
                    GeometryValue3Standard = Standard(c.Geometries, 2),
                    MeasurementNumber = c.Measurement.MeasurementNumber,
                    DateTime = c.Measurement.DateTime,
                    IsOnStandard = c.Measurement.IsOnStandard,
                    UserName = c.Measurement.UserName,
                    AirHumidity = c.Measurement.AirHumidity,
                    AirTemperature = c.Measurement.AirTemperature,
                    GPSLong = c.Measurement.GPSLong,
                    GPSLat = c.Measurement.GPSLat,
                    GPSAltitude = c.Measurement.GPSAltitude,
                    GPSHdop = c.Measurement.GPSHdop,
                    GPSSatCount = c.Measurement.GPSSatCount,
                    GPSIsValid = c.Measurement.GPSIsValid,
                    InclinoX = c.Measurement.InclinoX,
                    InclinoY = c.Measurement.InclinoY,
                    CompassAzimut = c.Measurement.CompassAzimut,
                    Picture = c.Measurement.Picture
                }).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve ZRM measurements of set. MeasurementSetId: {MeasurementSetId}", measurementSetId);
                throw;
            }
        }

        /// <summary>
        /// Null when the set has no measurements.
        /// </summary>
        public async Task<MeasurementZrs> GetMeasurementZrsAsync(Guid measurementSetId)
        {
            try
            {
                // ZRS summary of a set, built the same way as the ZRM one.
                var rows = await GetRowsAsync(measurementSetId);
                if (!rows.Any())
                {
                    return null!;
                }
                var set = await _databaseProvider.GetMeasurementSetAsync(measurementSetId);
                var info = await _databaseProvider.GetMeasurementSetInfoAsync(measurementSetId) ?? new MeasurementSetInfo();
                var first = rows[0].Measurement;
                var gps = rows.Select(c => c.Measurement).FirstOrDefault(c => c.GPSIsValid) ?? first;
                // Differs from ZRM in taking Color from the first measurement and adding the sign
                // fields from the info. It has no Line, inclination or compass values.
                return new MeasurementZrs
                {
                    MeasurementID = first.MeasurementID,
                    MeasurementSetID = measurementSetId,
                    GeometryValue1 = Average(rows, 0),
                    GeometryValue1Min = Min(rows, 0),
                    GeometryValue1Max = Max(rows, 0),
                    GeometryValue2 = Average(rows, 1),
                    GeometryValue2Min = Min(rows, 1),
                    GeometryValue2Max = Max(rows, 1),
                    GeometryValue3 = Average(rows, 2),
                    GeometryValue3Min = Min(rows, 2),
                    GeometryValue3Max = Max(rows, 2),
                    GeometryValue1Standard = Standard(rows, 0),
                    GeometryValue2Standard = Standard(rows, 1),
                    GeometryValue3Standard = Standard(rows, 2),
                    Color = first.Color,
                    MeasurementCount = rows.Count,
                    Serial = set?.InfoID,
                    DateTime = first.DateTime,
                    IsOnStandard = first.IsOnStandard,
                    UserName = first.UserName,
                    AirHumidity = first.AirHumidity,
                    AirTemperature = first.AirTemperature,
                    GPSLong = gps.GPSLong,
                    GPSLat = gps.GPSLat,
                    GPSAltitude = gps.GPSAltitude,
                    GPSHdop = gps.GPSHdop,
                    GPSSatCount = gps.GPSSatCount,
                    GPSIsValid = gps.GPSIsValid,
                    Location = info.Location,
                    Street = info.Street,
                    Position = info.Position,
                    Section = info.Section,
                    Direction = info.Direction,
                    Type = info.Type,
                    MarkingMaterialManufacturer = info.MarkingMaterialManufacturer,
                    MarkingMaterialProduct = info.MarkingMaterialProduct,
                    MarkingMaterialCertificate = info.MarkingMaterialCertificate,
                    MarkingMaterialNumber = info.MarkingMaterialNumber,
                    Remarks = info.Remarks,
                    SignName = info.SignName,
                    OrderNumber = info.OrderNumber,
                    Format = info.Format,
                    Condition = info.Condition,
                    SignCode = info.SignCode,
                    Picture = info.Pictures
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve ZRS measurement. MeasurementSetId: {MeasurementSetId}", measurementSetId);
                throw;
            }
        }

        public async Task<List<MeasurementDetailZrs>> GetMeasurementsBySetZrsAsync(Guid measurementSetId)
        {
            try
            {
                // Like the ZRM details, plus Color and the two entrance angles of each
                // measurement.
                return (await GetRowsAsync(measurementSetId)).Select(c => new MeasurementDetailZrs
                {
                    MeasurementID = c.Measurement.MeasurementID,
                    MeasurementSetID = c.Measurement.MeasurementSetID,
                    GeometryValue1 = Value(c.Geometries, 0),
                    GeometryValue2 = Value(c.Geometries, 1),
                    GeometryValue3 = Value(c.Geometries, 2),
                    GeometryValue1Standard = Standard(c.Geometries, 0),
                    GeometryValue2Standard = Standard(c.Geometries, 1),
                    GeometryValue3Standard = Standard(c.Geometries, 2),
                    Color = c.Measurement.Color,
                    MeasurementNumber = c.Measurement.MeasurementNumber,
                    DateTime = c.Measurement.DateTime,
                    IsOnStandard = c.Measurement.IsOnStandard,
                    UserName = c.Measurement.UserName,
                    AirHumidity = c.Measurement.AirHumidity,
                    AirTemperature = c.Measurement.AirTemperature,
                    GPSLong = c.Measurement.GPSLong,
                    GPSLat = c.Measurement.GPSLat,
                    GPSAltitude = c.Measurement.GPSAltitude,
                    GPSHdop = c.Measurement.GPSHdop,
                    GPSSatCount = c.Measurement.GPSSatCount,
                    GPSIsValid = c.Measurement.GPSIsValid,
                    Picture = c.Measurement.Picture,
                    EntranceAngle = c.Measurement.EntranceAngle,
                    EntranceAngle2 = c.Measurement.EntranceAngle2
                }).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve ZRS measurements of set. MeasurementSetId: {MeasurementSetId}", measurementSetId);
                throw;
            }
        }

        public async Task<MeasurementSetInfo> GetSetInfoAsync(Guid measurementSetId)
        {
            try
            {
                // Returns the provider's info as it is, with no empty default, unlike the
                // summaries.
                return await _databaseProvider.GetMeasurementSetInfoAsync(measurementSetId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve measurement set info. MeasurementSetId: {MeasurementSetId}", measurementSetId);
                throw;
            }
        }

        /// <summary>
        /// Removes the geometries of each measurement, the measurements, the set info and the set,
        /// then the set's picture and the measurements' pictures from picturesPath.
        /// </summary>
        public async Task<bool> DeleteMeasurementSetAsync(Guid measurementSetId, string picturesPath)
        {
            try
            {
                // The measurements and the info are read before anything is deleted, so their
                // picture names are still known after their rows are gone.
                var measurements = await _databaseProvider.GetMeasurementsAsync(measurementSetId);
                var info = await _databaseProvider.GetMeasurementSetInfoAsync(measurementSetId);
                foreach (var measurement in measurements)
                {
                    // Child rows are removed before their parents: the geometries of each
                    // measurement, then the measurements, the info and the set.
                    await _databaseProvider.DeleteGeometriesAsync(measurement.MeasurementID);
                }
                await _databaseProvider.DeleteMeasurementsBySetAsync(measurementSetId);
                await _databaseProvider.DeleteMeasurementSetInfoAsync(measurementSetId);
                // The result reflects only whether the set row itself was removed.
                var deleted = await _databaseProvider.DeleteMeasurementSetAsync(measurementSetId) > 0;

                // Pictures are deleted only after every database delete has returned. An exception
                // before this point leaves the files in place, and DeletePicture handles its own
                // errors.
                DeletePicture(picturesPath, info?.Pictures);
                foreach (var measurement in measurements)
                {
                    DeletePicture(picturesPath, measurement.Picture);
                }
                _logger.LogInformation("Measurement set deleted. MeasurementSetId: {MeasurementSetId}, MeasurementCount: {Count}", measurementSetId, measurements.Count);
                return deleted;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to delete measurement set. MeasurementSetId: {MeasurementSetId}", measurementSetId);
                return false;
            }
        }

        public async Task<bool> DeleteMeasurementAsync(Guid measurementId, string picturesPath)
        {
            try
            {
                // Read first for its picture name. When the measurement is not found, no picture
                // is deleted.
                var measurement = await _databaseProvider.GetMeasurementAsync(measurementId);
                // The geometries are removed before the measurement row that they belong to.
                await _databaseProvider.DeleteGeometriesAsync(measurementId);
                var deleted = await _databaseProvider.DeleteMeasurementAsync(measurementId) > 0;
                DeletePicture(picturesPath, measurement?.Picture);
                _logger.LogInformation("Measurement deleted. MeasurementId: {MeasurementId}", measurementId);
                return deleted;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to delete measurement. MeasurementId: {MeasurementId}", measurementId);
                return false;
            }
        }

        public async Task<bool> SetPictureMeasurementSetInfoAsync(Guid measurementSetId, string fileName)
        {
            try
            {
                var info = await _databaseProvider.GetMeasurementSetInfoAsync(measurementSetId);
                // No info row is created here, so a set without one cannot store a picture.
                if (info == null)
                {
                    _logger.LogWarning("No measurement set info to store the picture in. MeasurementSetId: {MeasurementSetId}", measurementSetId);
                    return false;
                }
                // Only the stored name changes; a file named by the previous value stays on disk.
                info.Pictures = fileName;
                return await _databaseProvider.UpdateMeasurementSetInfoAsync(info);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to set picture of measurement set. MeasurementSetId: {MeasurementSetId}, FileName: {FileName}", measurementSetId, fileName);
                return false;
            }
        }

        public async Task<bool> SetPictureMeasurementAsync(Guid measurementId, string fileName)
        {
            try
            {
                // The provider stores the name on the measurement row; the result is its success
                // flag.
                return await _databaseProvider.UpdateMeasurementPictureAsync(measurementId, fileName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to set picture of measurement. MeasurementId: {MeasurementId}, FileName: {FileName}", measurementId, fileName);
                return false;
            }
        }

        /// <summary>
        /// The key is the name of the MeasurementSetInfo property to set, as the edit grids pass it
        /// (for example "Street").
        /// </summary>
        public async Task<bool> UpdateMeasurementSetInfoAsync(Guid measurementSetId, string key, string value)
        {
            try
            {
                // The lookup is case-sensitive and only string properties are accepted. For
                // example, key "Street" with value "Main" sets info.Street. An unknown or
                // non-string key, or a missing info row, returns false.
                var property = typeof(MeasurementSetInfo).GetProperty(key);
                var info = await _databaseProvider.GetMeasurementSetInfoAsync(measurementSetId);
                if (property == null || property.PropertyType != typeof(string) || info == null)
                {
                    _logger.LogWarning("Measurement set info not updated. MeasurementSetId: {MeasurementSetId}, Key: {Key}", measurementSetId, key);
                    return false;
                }
                // Every other info field is written back unchanged by the update below.
                property.SetValue(info, value);
                return await _databaseProvider.UpdateMeasurementSetInfoAsync(info);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to update measurement set info. MeasurementSetId: {MeasurementSetId}, Key: {Key}", measurementSetId, key);
                return false;
            }
        }

        private async Task<List<(Measurement Measurement, List<Geometry> Geometries)>> GetRowsAsync(Guid measurementSetId)
        {
            // Pairs each measurement with its geometries, in the provider's order, using one
            // geometry query per measurement.
            var rows = new List<(Measurement, List<Geometry>)>();
            foreach (var measurement in await _databaseProvider.GetMeasurementsAsync(measurementSetId))
            {
                rows.Add((measurement, await _databaseProvider.GetGeometriesAsync(measurement.MeasurementID)));
            }
            return rows;
        }

        /// <summary>
        /// Geometry IDs count from 0, so slot 0 is GeometryValue1. Only valid readings count.
        /// </summary>
        private static double? Value(List<Geometry> geometries, int slot)
            => geometries.FirstOrDefault(c => c.GeometryID == slot && c.Valid)?.Value;

        /// <summary>
        /// Takes the first geometry with the slot's ID, valid or not. The result is null when there
        /// is none.
        /// </summary>
        private static bool? Standard(List<Geometry> geometries, int slot)
            => geometries.FirstOrDefault(c => c.GeometryID == slot)?.CalibSecondStd;

        /// <summary>
        /// The set's flag is true when any measurement's flag is true, false when every known flag
        /// is false, and null when none is known. For example, [null, false, true] gives true.
        /// </summary>
        private static bool? Standard(List<(Measurement Measurement, List<Geometry> Geometries)> rows, int slot)
        {
            var flags = rows.Select(c => Standard(c.Geometries, slot)).Where(c => c.HasValue).ToList();
            return flags.Any() ? flags.Any(c => c == true) : null;
        }

        /// <summary>
        /// The valid readings of a slot across the set; invalid and missing readings are skipped.
        /// </summary>
        private static List<double> Values(List<(Measurement Measurement, List<Geometry> Geometries)> rows, int slot)
            => rows.Select(c => Value(c.Geometries, slot)).Where(c => c.HasValue).Select(c => c!.Value).ToList();

        private static double? Average(List<(Measurement Measurement, List<Geometry> Geometries)> rows, int slot)
        {
            var values = Values(rows, slot);
            // An empty list gives null instead of the exception that Average throws on an empty
            // sequence.
            return values.Any() ? values.Average() : null;
        }

        private static double? Min(List<(Measurement Measurement, List<Geometry> Geometries)> rows, int slot)
        {
            var values = Values(rows, slot);
            // Same empty-list rule as Average.
            return values.Any() ? values.Min() : null;
        }

        private static double? Max(List<(Measurement Measurement, List<Geometry> Geometries)> rows, int slot)
        {
            var values = Values(rows, slot);
            // Same empty-list rule as Average.
            return values.Any() ? values.Max() : null;
        }

        /// <summary>
        /// Only the file name part is used, inside picturesPath. A file that cannot be deleted is
        /// logged and left.
        /// </summary>
        private void DeletePicture(string picturesPath, string? fileName)
        {
            // A blank folder or file name means there is nothing to delete.
            if (string.IsNullOrWhiteSpace(picturesPath) || string.IsNullOrWhiteSpace(fileName))
            {
                return;
            }
            // Path.GetFileName drops any directory part, so a stored "sub/x.jpg" deletes x.jpg
            // directly inside picturesPath.
            var file = Path.Combine(picturesPath, Path.GetFileName(fileName));
            try
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                // A file that cannot be deleted is logged as a warning and does not fail the
                // delete it belongs to.
                _logger.LogWarning(ex, "Failed to delete picture file. File: {File}", file);
            }
        }

        #endregion

        #region ZDR

        /// <summary>
        /// Position stays in metres as stored, since callers look measurements up by it; the start
        /// and end of each section (Position and Position + Interval) come in distanceUnit.
        /// </summary>
        public List<MeasurementZdr> GetMeasurementsZdr(DistanceUnit distanceUnit)
        {
            try
            {
                // Without a header the interval is 0, so each row's EndPosition equals its
                // StartPosition.
                var interval = _dataBaseProviderZdr.GetHeader()?.Interval ?? 0;
                // One row per measurement in the provider's order. For example, Position 1500 with
                // an interval of 100 in Kilometer gives a StartPosition of 1.5 and an EndPosition
                // of 1.6, written in the current culture, so "1,5" under a comma culture. In
                // Miles, 1609 m gives 1. Files of type "image" and "sound" are counted, and
                // reference and marker names are joined with ", ".
                return _dataBaseProviderZdr.GetMeasurements().Select(c => new MeasurementZdr
                {
                    Position = c.Position,
                    Date = c.DateValue,
                    RL = c.RLValues?.RL,
                    RLMin = c.RLValues?.RLMin,
                    RLMax = c.RLValues?.RLMax,
                    RLStdDev = c.RLValues?.RLStdDev,
                    RLPass = c.RLValues?.RLPass,
                    DC = c.RLValues?.DC,
                    Temperature = c.Temperature,
                    Humidity = c.Humidity,
                    Speed = c.Speed,
                    NumberOfImages = Files(c, "image").Count,
                    NumberOfSpeechFiles = Files(c, "sound").Count,
                    StartGps = Gps(c.StartPosition),
                    EndGps = Gps(c.EndPosition),
                    Reference = string.Join(", ", c.References.Select(r => r.Name)),
                    Marker = string.Join(", ", c.Markers.Select(m => m.Name)),
                    StartPosition = ToDistance(c.Position, distanceUnit).ToString(CultureInfo.CurrentCulture),
                    EndPosition = ToDistance(c.Position + interval, distanceUnit).ToString(CultureInfo.CurrentCulture)
                }).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve ZDR measurements. DistanceUnit: {DistanceUnit}", distanceUnit);
                throw;
            }
        }

        /// <summary>
        /// Null when no measurement has this position (in metres). The returned Position is in
        /// distanceUnit.
        /// </summary>
        public MeasurementDetailZdr GetMeasurementZdr(int position, DistanceUnit distanceUnit)
        {
            try
            {
                // The position is the stored value in metres, as in the Position of the list rows.
                var measurement = _dataBaseProviderZdr.GetMeasurement(position);
                if (measurement == null)
                {
                    // A position that matches no measurement returns null.
                    return null!;
                }
                // The lists are built once and used both for the counts and for the file names in
                // the detail.
                var images = Files(measurement, "image");
                var speeches = Files(measurement, "sound");
                // Unlike the list rows, the detail's Position is converted to distanceUnit.
                return new MeasurementDetailZdr
                {
                    Position = ToDistance(measurement.Position, distanceUnit),
                    Date = measurement.DateValue,
                    RL = measurement.RLValues?.RL,
                    RLMin = measurement.RLValues?.RLMin,
                    RLMax = measurement.RLValues?.RLMax,
                    RLStdDev = measurement.RLValues?.RLStdDev,
                    RLPass = measurement.RLValues?.RLPass,
                    DC = measurement.RLValues?.DC,
                    Temperature = measurement.Temperature,
                    Humidity = measurement.Humidity,
                    Speed = measurement.Speed,
                    NumberOfImages = images.Count,
                    NumberOfSpeechFiles = speeches.Count,
                    Images = images,
                    Speeches = speeches
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve ZDR measurement. Position: {Position}, DistanceUnit: {DistanceUnit}", position, distanceUnit);
                throw;
            }
        }

        public async Task<bool> DeleteMeasurementZdrAsync(int position)
        {
            try
            {
                // When no measurement was removed, the method returns false without saving.
                // Otherwise the result of the save decides.
                if (_dataBaseProviderZdr.DeleteMeasurement(position) == 0)
                {
                    return false;
                }
                return await _dataBaseProviderZdr.SaveAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to delete ZDR measurement. Position: {Position}", position);
                return false;
            }
        }

        public MeasurementHeaderZdr GetMeasurementHeaderZdr()
        {
            try
            {
                var header = _dataBaseProviderZdr.GetHeader();
                if (header == null)
                {
                    // A null header returns null.
                    return null!;
                }
                // Only a stored Direction of 1 maps to true. A missing Order or TechnicalInfo
                // gives empty strings.
                return new MeasurementHeaderZdr
                {
                    SerialNumber = header.SerialNumber,
                    DeviceName = header.DeviceName,
                    DateValue = header.DateValue,
                    Name = header.Name,
                    Region = header.Region,
                    Street = header.Street,
                    Line = header.Line,
                    Side = header.Side,
                    Comment = header.Comment,
                    Driver = header.Driver,
                    OrderDate = header.Order?.OrderDate ?? string.Empty,
                    ClientName = header.Order?.ClientName ?? string.Empty,
                    OrderID = header.Order?.OrderID ?? string.Empty,
                    MarkingPreSettings = header.MarkingPreSettings,
                    RetroGrabberVersion = header.TechnicalInfo?.RetroGrabberVersion ?? string.Empty,
                    MKFirmware = header.TechnicalInfo?.MKFirmware ?? string.Empty,
                    GPSModule = header.TechnicalInfo?.GPSModule ?? string.Empty,
                    DeviceVersion = header.TechnicalInfo?.DeviceVersion ?? string.Empty,
                    Direction = header.Direction == 1,
                    Interval = header.Interval,
                    PositionOffset = header.PositionOffset
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to retrieve ZDR header");
                throw;
            }
        }

        public async Task<bool> UpdateMeasurementHeaderZdrAsync(MeasurementHeaderZdr header)
        {
            try
            {
                // The whole header is rebuilt from the model. Direction true is written as 1 and
                // false as 0, and new Order and TechnicalInfo objects are always written.
                var updated = _dataBaseProviderZdr.UpdateHeader(new ZMDFHeader
                {
                    SerialNumber = header.SerialNumber,
                    DeviceName = header.DeviceName,
                    DateValue = header.DateValue,
                    Name = header.Name,
                    Region = header.Region,
                    Street = header.Street,
                    Direction = header.Direction ? 1 : 0,
                    Interval = header.Interval,
                    PositionOffset = header.PositionOffset,
                    Line = header.Line,
                    Side = header.Side,
                    Comment = header.Comment,
                    Driver = header.Driver,
                    Order = new ZMDFHeaderOrder { OrderDate = header.OrderDate, ClientName = header.ClientName, OrderID = header.OrderID },
                    MarkingPreSettings = header.MarkingPreSettings,
                    TechnicalInfo = new ZMDFHeaderTechnicalInfo { RetroGrabberVersion = header.RetroGrabberVersion, MKFirmware = header.MKFirmware, GPSModule = header.GPSModule, DeviceVersion = header.DeviceVersion }
                });
                // The file is saved only when UpdateHeader succeeded, since && skips SaveAsync
                // otherwise.
                return updated && await _dataBaseProviderZdr.SaveAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to update ZDR header. Name: {Name}", header?.Name);
                return false;
            }
        }

        /// <summary>
        /// Keeps the file names of the measurement's files whose Type matches exactly, in stored
        /// order.
        /// </summary>
        private static List<string> Files(ZMDFMeasurement measurement, string type)
            => measurement.Files.Where(c => c.Type == type).Select(c => c.FileName).ToList();

        /// <summary>
        /// The file writes a missing fix as 0,0.
        /// </summary>
        private static MeasurementZdrGps? Gps(ZMDFMeasurementLatLng latLng)
            => latLng == null || (latLng.Lat == 0 && latLng.Lng == 0) ? null : new MeasurementZdrGps(latLng.Lat, latLng.Lng);

        /// <summary>
        /// Metres to the unit, with the factors and rounding of the chart's position labels.
        /// </summary>
        private static double ToDistance(double metres, DistanceUnit distanceUnit) => distanceUnit switch
        {
            DistanceUnit.Kilometer => Math.Round(metres / 1000.0, 3),
            DistanceUnit.Miles => Math.Round(metres / 1609.0, 3),
            _ => Math.Round(metres, 1)
        };

        #endregion
    }
}
