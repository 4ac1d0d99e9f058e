/*
 * Keeps one SQL Server Compact database file open behind a single engine and connection held as
 * instance state, and runs Dapper queries against it. OpenDatabase must succeed before any data
 * method is called. Each data method first checks that the engine exists and the connection is
 * open; otherwise it logs a warning and throws InvalidOperationException. Reads map rows of the
 * Job, MeasurementSet, Measurement, MeasurementSetInfo, Geometry and GeometryInfo tables onto
 * domain types. Deletes return affected row counts, and updates report whether exactly one row
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Dapper;
using MappingTools.Core.Interfaces;
using MappingTools.Domain;

namespace MappingTools.Persistence.SqlCe
{
    /// <summary>
    /// Every method shares the one _connection field without locking, and nothing in the class
    /// serializes calls made on it.
    /// </summary>
    public class DatabaseProvider : IDatabaseProvider
    {
        private readonly ILogger<DatabaseProvider> _logger;
        /// <summary>
        /// Set only when a database is opened and not cleared by CloseDatabase, so after closing it
        /// still holds the last opened name; IsOpen(string) compares against it.
        /// </summary>
        private string _databaseFileName;
        /// <summary>
        /// Built from the file name in OpenDatabase and passed to both the engine and the
        /// connection, so the two always point at the same file.
        /// </summary>
        private string _connectionString;
        /// <summary>
        /// No method is called on the engine after construction; across the class its non-null
        /// value serves as a marker, checked together with _connection.
        /// </summary>
        private SqlCeEngine _engine;
        /// <summary>
        /// The single connection used by every query; CloseDatabase disposes it together with the
        /// engine.
        /// </summary>
        private SqlCeConnection _connection;

        /// <summary>
        /// Nothing is opened here, so every data method throws until OpenDatabase returns true.
        /// </summary>
        public DatabaseProvider(ILogger<DatabaseProvider> logger)
        {
            _logger = logger;
            _databaseFileName = string.Empty;
            _connectionString = string.Empty;
            _engine = null;
            _connection = null;
        }

        /// <summary>
        /// Opens fileName, replacing any database already open, and returns true only when both
        /// engine and connection were created; any exception is logged and turned into false
        /// instead of propagating.
        /// </summary>
        public bool OpenDatabase(string fileName)
        {
            try
            {
                // Resets the fields first so the null checks below build fresh objects, even when
                // the same file is reopened.
                CloseDatabase();

                // Normally null at this point because CloseDatabase has just run; only then are
                // the file name and connection string replaced.
                if (_engine == null)
                {
                    _databaseFileName = fileName;
                    // For example, "jobs.sdf" gives the connection string "Data Source=jobs.sdf".
                    _connectionString = $@"Data Source={_databaseFileName}";
                    _engine = new SqlCeEngine(_connectionString);
                }

                if (_engine != null && _connection == null)
                {
                    _connection = new SqlCeConnection(_connectionString);
                    // Opening can throw, for example when the file cannot be opened; the catch
                    // below logs it and the method returns false.
                    _connection.Open();
                }

                // Both objects exist here only if every step above ran without throwing.
                if (_engine != null && _connection != null)
                    return true;
            }
            catch (Exception e)
            {
                // The file name is logged as a structured property so failed opens can be matched
                // to the file that was requested.
                _logger.LogError(e, "Failed to open database. FileName: {FileName}", fileName);
            }

            // Reached after a logged exception, or if the checks above found either field null.
            return false;
        }

        /// <summary>
        /// Does nothing unless both the engine and the connection are set. When both are set, it
        /// closes and disposes them and clears both fields.
        /// </summary>
        public void CloseDatabase()
        {
            if (_engine != null && _connection != null)
            {
                // Close is called only on an open connection; Dispose below runs either way and
                // releases it.
                if (_connection.State == ConnectionState.Open)
                {
                    _connection.Close();
                }

                _connection.Dispose();
                _engine.Dispose();
                // Clearing the fields is what IsOpen and the data-method guards detect as the
                // closed state, and it lets OpenDatabase create new objects.
                _connection = null;
                _engine = null;
            }
        }

        /// <summary>
        /// Checks State as well as the fields, because a connection object can exist while no
        /// longer being open.
        /// </summary>
        public bool IsOpen()
            => _engine != null && _connection != null && _connection.State == ConnectionState.Open;

        /// <summary>
        /// Uses ordinal string equality, so "Jobs.sdf" and "jobs.sdf" count as different files even
        /// when the same database is open.
        /// </summary>
        public bool IsOpen(string fileName) => IsOpen() && _databaseFileName == fileName;

        public async Task<DataBaseVersionInfo> GetDatabaseVersionAsync()
        {
            // This guard is repeated in every data method: without an engine, or without an open
            // connection, the call is logged and rejected before any SQL runs.
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            // Returns the first row Dapper reads, or the type's default when the table is empty.
            return await _connection.QueryFirstOrDefaultAsync<DataBaseVersionInfo>("SELECT * FROM [DataBaseVersionInfo]").ConfigureAwait(false);
        }

        public async Task<Info> GetInfoAsync()
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            // Loads every Info row and returns the last one read. The query has no ORDER BY, so
            // which row is last follows the order the database returns; an empty table gives null.
            var info = await _connection.QueryAsync<Info>("SELECT * FROM [Info]").ConfigureAwait(false);
            return !info.Any() ? null : info.LastOrDefault();
        }

        public async Task<List<Job>> GetJobsAsync()
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            // Unfiltered and unsorted; an empty table gives an empty list, not null.
            return (await _connection.QueryAsync<Job>("SELECT * FROM [Job]").ConfigureAwait(false)).ToList();
        }

        public async Task<Job> GetJobAsync(Guid jobId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            // Dapper binds the anonymous object's JobId property to @JobId; when no job matches,
            // the default is returned.
            return await _connection.QueryFirstOrDefaultAsync<Job>("SELECT * FROM [Job] WHERE JobID = @JobId", new
            {
                JobId = jobId
            }).ConfigureAwait(false);
        }

        public async Task<List<MeasurementSet>> GetMeasurementSetsAsync(Guid jobId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            // Lists every set whose JobID matches; an unknown job gives an empty list.
            return (await _connection.QueryAsync<MeasurementSet>("SELECT * FROM [MeasurementSet] WHERE JobID = @JobId", new
            {
                JobId = jobId
            }).ConfigureAwait(false)).ToList();
        }

        public async Task<MeasurementSet> GetMeasurementSetAsync(Guid measurementSetId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.QueryFirstOrDefaultAsync<MeasurementSet>("SELECT * FROM [MeasurementSet] WHERE MeasurementSetID = @MeasurementSetId", new
            {
                MeasurementSetId = measurementSetId
            }).ConfigureAwait(false);
        }

        public async Task<List<Measurement>> GetMeasurementsAsync(Guid measurementSetId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            // The SQL has no ORDER BY, so sorting by MeasurementNumber happens in memory after all
            // rows of the set are loaded.
            return (await _connection.QueryAsync<Measurement>("SELECT * FROM [Measurement] WHERE MeasurementSetID = @MeasurementSetId", new
            {
                MeasurementSetId = measurementSetId
            }).ConfigureAwait(false)).OrderBy(c => c.MeasurementNumber).ToList();
        }

        public async Task<int> CountMeasurementsAsync(Guid measurementSetId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            // Counts inside the database without loading rows; a set with no measurements, or an
            // unknown set, gives 0.
            return await _connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM [Measurement] WHERE MeasurementSetID = @MeasurementSetId", new
            {
                MeasurementSetId = measurementSetId
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Matches MeasurementNumber exactly within the given set: for a set numbered 1 to 5,
        /// lastNumber 5 returns the fifth measurement and 6 returns the default.
        /// </summary>
        public async Task<Measurement> GetMeasurementAsync(Guid measurementSetId, int lastNumber)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.QueryFirstOrDefaultAsync<Measurement>("SELECT * FROM [Measurement] WHERE MeasurementSetID = @MeasurementSetId AND MeasurementNumber = @LastNumber", new
            {
                MeasurementSetId = measurementSetId,
                LastNumber = lastNumber
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Looks up a measurement by its own ID, regardless of which set it belongs to.
        /// </summary>
        public async Task<Measurement> GetMeasurementAsync(Guid measurementId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.QueryFirstOrDefaultAsync<Measurement>("SELECT * FROM [Measurement] WHERE MeasurementID = @MeasurementId", new
            {
                MeasurementId = measurementId
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Filters on MeasurementSetID, while UpdateMeasurementSetInfoAsync below locates rows by
        /// MeasurementSetInfoID.
        /// </summary>
        public async Task<MeasurementSetInfo> GetMeasurementSetInfoAsync(Guid measurementSetId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.QueryFirstOrDefaultAsync<MeasurementSetInfo>("SELECT * FROM [MeasurementSetInfo] WHERE MeasurementSetID = @MeasurementSetId", new
            {
                MeasurementSetId = measurementSetId
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Issues one DELETE against the MeasurementSet table only; the return value is the number
        /// of rows removed, 0 when no set matches.
        /// </summary>
        public async Task<int> DeleteMeasurementSetAsync(Guid measurementSetId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.ExecuteAsync("DELETE FROM [MeasurementSet] WHERE MeasurementSetID = @MeasurementSetId", new
            {
                MeasurementSetId = measurementSetId
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the info rows of a set; like the other deletes it touches a single table and
        /// returns the affected row count.
        /// </summary>
        public async Task<int> DeleteMeasurementSetInfoAsync(Guid measurementSetId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.ExecuteAsync("DELETE FROM [MeasurementSetInfo] WHERE MeasurementSetID = @MeasurementSetId", new
            {
                MeasurementSetId = measurementSetId
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes every measurement of the set in one statement and returns how many were deleted.
        /// </summary>
        public async Task<int> DeleteMeasurementsBySetAsync(Guid measurementSetId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.ExecuteAsync("DELETE FROM [Measurement] WHERE MeasurementSetID = @MeasurementSetId", new
            {
                MeasurementSetId = measurementSetId
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a single measurement by ID; the result is 0 if it did not exist.
        /// </summary>
        public async Task<int> DeleteMeasurementAsync(Guid measurementId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.ExecuteAsync("DELETE FROM [Measurement] WHERE MeasurementID = @MeasurementId", new
            {
                MeasurementId = measurementId
            }).ConfigureAwait(false);
        }

        public async Task<bool> UpdateMeasurementSetInfoAsync(MeasurementSetInfo measurementSetInfo)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.ExecuteAsync("UPDATE MeasurementSetInfo SET Location = @Location, Street = @Street, Position = @Position, Section = @Section, Direction = @Direction, Line = @Line, Type = @Type, MarkingMaterialManufacturer = @MarkingMaterialManufacturer, MarkingMaterialProduct = @MarkingMaterialProduct, MarkingMaterialCertificate = @MarkingMaterialCertificate, MarkingMaterialNumber = @MarkingMaterialNumber, GritMaterialBeads = @GritMaterialBeads, GritMaterialType = @GritMaterialType, GritMaterialMixture = @GritMaterialMixture, GritMaterialNumber = @GritMaterialNumber, GripMaterialManufacturer = @GripMaterialManufacturer, GripMaterialProduct = @GripMaterialProduct, GripMaterialType = @GripMaterialType, GripMaterialNumber = @GripMaterialNumber, Remarks = @Remarks, SignName = @SignName, OrderNumber = @OrderNumber, Format = @Format, Pictures = @Pictures, Condition = @Condition, SignCode = @SignCode WHERE MeasurementSetInfoID = @MeasurementSetInfoID", measurementSetInfo) == 1;
        }

        /// <summary>
        /// Stores fileName in the Picture column of one measurement; true only when exactly one row
        /// was updated.
        /// </summary>
        public async Task<bool> UpdateMeasurementPictureAsync(Guid measurementId, string fileName)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.ExecuteAsync("UPDATE Measurement SET Picture = @FileName WHERE MeasurementID = @MeasurementId", new
            {
                FileName = fileName,
                MeasurementId = measurementId
            }).ConfigureAwait(false) == 1;
        }

        /// <summary>
        /// Sorted by GeometryID in memory because the SQL has no ORDER BY.
        /// </summary>
        public async Task<List<Geometry>> GetGeometriesAsync(Guid measurementId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return (await _connection.QueryAsync<Geometry>("SELECT * FROM [Geometry] WHERE MeasurementID = @MeasurementId", new
            {
                MeasurementId = measurementId
            }).ConfigureAwait(false)).OrderBy(c => c.GeometryID).ToList();
        }

        /// <summary>
        /// Returns every GeometryInfo row with no filter or ordering.
        /// </summary>
        public async Task<List<GeometryInfo>> GetGeometryInfosAllAsync()
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return (await _connection.QueryAsync<GeometryInfo>("SELECT * FROM [GeometryInfo]").ConfigureAwait(false)).ToList();
        }

        /// <summary>
        /// The int id is compared against the GeometryID column of GeometryInfo; no match gives the
        /// default.
        /// </summary>
        public async Task<GeometryInfo> GetGeometryInfoAsync(int id)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.QueryFirstOrDefaultAsync<GeometryInfo>("SELECT * FROM [GeometryInfo] WHERE GeometryID = @Id", new
            {
                Id = id
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes all geometries of the measurement in one statement and returns the number
        /// removed.
        /// </summary>
        public async Task<int> DeleteGeometriesAsync(Guid measurementId)
        {
            if (_engine == null || _connection == null || _connection.State != ConnectionState.Open)
            {
                _logger.LogWarning("Database not opened. Attempting operation without active database connection");
                throw new InvalidOperationException("Database not opened");
            }

            return await _connection.ExecuteAsync("DELETE FROM [Geometry] WHERE MeasurementID = @MeasurementId", new
            {
                MeasurementId = measurementId
            }).ConfigureAwait(false);
        }
    }
}
