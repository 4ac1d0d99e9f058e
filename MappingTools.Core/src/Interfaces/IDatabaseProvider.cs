/*
 * Declares the data-access contract for a job database. Opening, closing and the IsOpen checks are
 * synchronous and work by file name, while every read, delete and update returns a Task. Records
 * are keyed by Guid along a chain: job, then measurement set, then measurement, then geometries.
 * Geometry infos are keyed by an int id instead.
 */
using MappingTools.Domain;

namespace MappingTools.Core.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IDatabaseProvider
    {
        bool OpenDatabase(string fileName);
        void CloseDatabase();

        bool IsOpen();
        bool IsOpen(string fileName);

        Task<DataBaseVersionInfo> GetDatabaseVersionAsync();

        Task<Info> GetInfoAsync();

        Task<List<Job>> GetJobsAsync();
        Task<Job> GetJobAsync(Guid jobId);

        Task<List<MeasurementSet>> GetMeasurementSetsAsync(Guid jobId);
        Task<MeasurementSet> GetMeasurementSetAsync(Guid measurementSetId);

        Task<List<Measurement>> GetMeasurementsAsync(Guid measurementSetId);
        Task<int> CountMeasurementsAsync(Guid measurementSetId);
        /// <summary>
        /// There are two lookups for a measurement: this one finds it within a set by an int
        /// number, and the next finds it directly by its own Guid.
        /// </summary>
        Task<Measurement> GetMeasurementAsync(Guid measurementSetId, int lastNumber);
        Task<Measurement> GetMeasurementAsync(Guid measurementId);

        Task<MeasurementSetInfo> GetMeasurementSetInfoAsync(Guid measurementSetId);

        /// <summary>
        /// Deletes are split by level: the set, the set info, all measurements of a set, a single
        /// measurement, and the geometries of a measurement. Each returns an int.
        /// </summary>
        Task<int> DeleteMeasurementSetAsync(Guid measurementSetId);
        Task<int> DeleteMeasurementSetInfoAsync(Guid measurementSetId);
        Task<int> DeleteMeasurementsBySetAsync(Guid measurementSetId);
        Task<int> DeleteMeasurementAsync(Guid measurementId);

        Task<bool> UpdateMeasurementSetInfoAsync(MeasurementSetInfo measurementSetInfo);

        Task<bool> UpdateMeasurementPictureAsync(Guid measurementId, string fileName);

        Task<List<Geometry>> GetGeometriesAsync(Guid measurementId);

        Task<List<GeometryInfo>> GetGeometryInfosAllAsync();
        Task<GeometryInfo> GetGeometryInfoAsync(int id);

        Task<int> DeleteGeometriesAsync(Guid measurementId);
    }
}
