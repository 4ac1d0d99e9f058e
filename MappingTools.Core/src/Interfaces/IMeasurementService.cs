/*
 * Declares the measurement data operations: reading, deleting, attaching pictures and editing set
 * info. Zrm and Zrs members come in parallel: a job Guid yields a list of measurements, and a
 * measurement set Guid yields either one summary or its detail rows. Zdr members take no Guid and
 * are keyed by an integer position instead. Deletes, picture setters and updates report their
 * outcome as a bool.
 */
using MappingTools.Core.Models;
using MappingTools.Domain;

namespace MappingTools.Core.Interfaces
{
    public interface IMeasurementService
    {
        Task<List<Measurement>> GetMeasurementsAsync(Guid jobId);
        Task<List<MeasurementZrm>> GetMeasurementsZrmAsync(Guid jobId);
        Task<MeasurementZrm> GetMeasurementZrmAsync(Guid measurementSetId);
        Task<List<MeasurementDetailZrm>> GetMeasurementsBySetZrmAsync(Guid measurementSetId);
        Task<List<MeasurementZrs>> GetMeasurementsZrsAsync(Guid jobId);
        Task<MeasurementZrs> GetMeasurementZrsAsync(Guid measurementSetId);
        Task<List<MeasurementDetailZrs>> GetMeasurementsBySetZrsAsync(Guid measurementSetId);
        Task<MeasurementSetInfo> GetSetInfoAsync(Guid measurementSetId);
        Task<bool> DeleteMeasurementSetAsync(Guid measurementSetId, string picturesPath);
        Task<bool> DeleteMeasurementAsync(Guid measurementId, string picturesPath);
        Task<bool> SetPictureMeasurementSetInfoAsync(Guid measurementSetId, string fileName);
        Task<bool> SetPictureMeasurementAsync(Guid measurementId, string fileName);
        /// <summary>
        /// Set info is edited one string key and string value at a time, not as a whole object.
        /// </summary>
        Task<bool> UpdateMeasurementSetInfoAsync(Guid measurementSetId, string key, string value);

        /// <summary>
        /// Zdr reads are synchronous and take the DistanceUnit in which distances are returned;
        /// only the Zdr delete and header update are asynchronous.
        /// </summary>
        List<MeasurementZdr> GetMeasurementsZdr(DistanceUnit distanceUnit);
        MeasurementDetailZdr GetMeasurementZdr(int position, DistanceUnit distanceUnit);
        Task<bool> DeleteMeasurementZdrAsync(int position);
        MeasurementHeaderZdr GetMeasurementHeaderZdr();
        Task<bool> UpdateMeasurementHeaderZdrAsync(MeasurementHeaderZdr header);
    }
}
